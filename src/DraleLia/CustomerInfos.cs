/*
 * Declares the column layout of table tblCustomerInfo for a PelteLinObjects collection whose items
 * are of type CustomerInfo. The constructor sets the table name and registers each column in turn
 * on the inherited FieldDefs, giving its name, SWTypes data type, FieldFlags, a boolean flag and,
 * for strings, a maximum length. The columns are mostly strings, plus four boolean newsletter
 * flags, an integer address type and two date columns.
 */
using PelteLin.NET;

namespace DraleLia
{
	public class CustomerInfos : PelteLinObjects
	{
		/// <summary>
		/// Logger named after the declaring type, CustomerInfos, which reflection resolves once
		/// when the class is first used.
		/// </summary>
		private static log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// The base constructor receives typeof(CustomerInfo) as the item type before any field
		/// definitions exist, so FieldDefs is filled only after base construction has finished.
		/// </summary>
		public CustomerInfos() : base(typeof(CustomerInfo))
		{
			InitBlock();
			if (log.IsDebugEnabled)
			{
				log.Debug("CustomerInfos is instantiated");
			}
			// idCustomerInfo is the only column flagged FF_PRIMARYKEY and the only one whose
			// fourth argument is false; every other column passes true.
			FieldDefs.Tablename = "tblCustomerInfo";
			FieldDefs.add("idCustomerInfo", MKENUM.SWTypes.SWT_INTEGER, MKENUM.FieldFlags.FF_PRIMARYKEY, false);
			// String columns pass a fifth argument as their length: 250 for most, 255 for
			// EntryKey, 50 for Projectname and 40 for CreatedBy and ModifiedBy. Boolean, integer
			// and date columns pass no length.
			FieldDefs.add("CustomerNumber", MKENUM.SWTypes.SWT_STRING, MKENUM.FieldFlags.FF_DEFAULT, true, 250);
			FieldDefs.add("CompanyName", MKENUM.SWTypes.SWT_STRING, MKENUM.FieldFlags.FF_DEFAULT, true, 250);
			FieldDefs.add("FirstName", MKENUM.SWTypes.SWT_STRING, MKENUM.FieldFlags.FF_DEFAULT, true, 250);
			FieldDefs.add("LastName", MKENUM.SWTypes.SWT_STRING, MKENUM.FieldFlags.FF_DEFAULT, true, 250);
			FieldDefs.add("Salutation", MKENUM.SWTypes.SWT_STRING, MKENUM.FieldFlags.FF_DEFAULT, true, 250);
			FieldDefs.add("AcademicTitle", MKENUM.SWTypes.SWT_STRING, MKENUM.FieldFlags.FF_DEFAULT, true, 250);
			FieldDefs.add("JobTitle", MKENUM.SWTypes.SWT_STRING, MKENUM.FieldFlags.FF_DEFAULT, true, 250);
			FieldDefs.add("StreetAddress1", MKENUM.SWTypes.SWT_STRING, MKENUM.FieldFlags.FF_DEFAULT, true, 250);
			FieldDefs.add("StreetAddress2", MKENUM.SWTypes.SWT_STRING, MKENUM.FieldFlags.FF_DEFAULT, true, 250);
			FieldDefs.add("ZIP", MKENUM.SWTypes.SWT_STRING, MKENUM.FieldFlags.FF_DEFAULT, true, 250);
			FieldDefs.add("City", MKENUM.SWTypes.SWT_STRING, MKENUM.FieldFlags.FF_DEFAULT, true, 250);
			FieldDefs.add("State", MKENUM.SWTypes.SWT_STRING, MKENUM.FieldFlags.FF_DEFAULT, true, 250);
			FieldDefs.add("Country", MKENUM.SWTypes.SWT_STRING, MKENUM.FieldFlags.FF_DEFAULT, true, 250);
			FieldDefs.add("Phone1", MKENUM.SWTypes.SWT_STRING, MKENUM.FieldFlags.FF_DEFAULT, true, 250);
			FieldDefs.add("Phone2", MKENUM.SWTypes.SWT_STRING, MKENUM.FieldFlags.FF_DEFAULT, true, 250);
			FieldDefs.add("eMail", MKENUM.SWTypes.SWT_STRING, MKENUM.FieldFlags.FF_DEFAULT, true, 250);
			FieldDefs.add("Language", MKENUM.SWTypes.SWT_STRING, MKENUM.FieldFlags.FF_DEFAULT, true, 250);
			FieldDefs.add("WebAddress", MKENUM.SWTypes.SWT_STRING, MKENUM.FieldFlags.FF_DEFAULT, true, 250);
			FieldDefs.add("Newsletter1", MKENUM.SWTypes.SWT_BOOLEAN, MKENUM.FieldFlags.FF_DEFAULT, true);
			FieldDefs.add("Newsletter2", MKENUM.SWTypes.SWT_BOOLEAN, MKENUM.FieldFlags.FF_DEFAULT, true);
			FieldDefs.add("Newsletter3", MKENUM.SWTypes.SWT_BOOLEAN, MKENUM.FieldFlags.FF_DEFAULT, true);
			FieldDefs.add("Newsletter4", MKENUM.SWTypes.SWT_BOOLEAN, MKENUM.FieldFlags.FF_DEFAULT, true);
			FieldDefs.add("Customer1", MKENUM.SWTypes.SWT_STRING, MKENUM.FieldFlags.FF_DEFAULT, true, 250);
			FieldDefs.add("Customer2", MKENUM.SWTypes.SWT_STRING, MKENUM.FieldFlags.FF_DEFAULT, true, 250);
			FieldDefs.add("EntryKey", MKENUM.SWTypes.SWT_STRING, MKENUM.FieldFlags.FF_DEFAULT, true, 255);
			FieldDefs.add("Projectname", MKENUM.SWTypes.SWT_STRING, MKENUM.FieldFlags.FF_DEFAULT, true, 50);
			FieldDefs.add("AddressType", MKENUM.SWTypes.SWT_INTEGER, MKENUM.FieldFlags.FF_DEFAULT, true);
			FieldDefs.add("Created", MKENUM.SWTypes.SWT_DATE, MKENUM.FieldFlags.FF_DEFAULT, true);
			FieldDefs.add("CreatedBy", MKENUM.SWTypes.SWT_STRING, MKENUM.FieldFlags.FF_DEFAULT, true, 40);
			FieldDefs.add("Modified", MKENUM.SWTypes.SWT_DATE, MKENUM.FieldFlags.FF_DEFAULT, true);
			FieldDefs.add("ModifiedBy", MKENUM.SWTypes.SWT_STRING, MKENUM.FieldFlags.FF_DEFAULT, true, 40);
		}
		private void InitBlock()
		{
		}
	}
}
