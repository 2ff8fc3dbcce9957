/*
 * Collection that maps CompanyInformation rows onto the tblCompanyInformation table. The
 * constructor passes the row type to the base class, then registers each column with FieldDefs.add
 * in a fixed order.
 */
using PelteLin.NET;

public class CompanyInformations : PelteLinObjects
	{
	public CompanyInformations()
	: base( (new CompanyInformation()).GetType() )
		{
		FieldDefs.Tablename = "tblCompanyInformation";
		// idCompanyInformation is the only column registered with false as its fourth argument;
		// every other column passes true.
		FieldDefs.add( "idCompanyInformation", 3, 4, false );
		FieldDefs.add( "CompanyName", 200, 1, true, 250 );
		FieldDefs.add( "Logo", 200, 1, true, 250 );
		FieldDefs.add( "HostingPackage", 3, 1, true );
		FieldDefs.add( "Created", 133, 1, true );
		FieldDefs.add( "CreatedBy", 200, 1, true, 40 );
		FieldDefs.add( "Modified", 133, 1, true );
		FieldDefs.add( "ModifiedBy", 200, 1, true, 40 );
		FieldDefs.add( "GTCAccepted", 11, 1, true );
		FieldDefs.add( "GTCAcceptedBy", 200, 1, true, 40 );
		FieldDefs.add( "HostingID", 200, 1, true, 20 );
		FieldDefs.add( "HostingValidFrom", 133, 1, true );
		FieldDefs.add( "HostingValidTo", 133, 1, true );
		FieldDefs.add( "Timezone", 200, 1, true, 250 );
		}
	}
