/*
 * Row type with no members of its own; CompanyInformations defines its table columns.
 */
using PelteLin.NET;

public class CompanyInformation : PelteLinObject
	{
	public CompanyInformation()
		{
		}
	}
