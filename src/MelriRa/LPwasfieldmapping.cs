/*
 * Declares FieldMapping as an item type and FieldMappings as its collection, mapped to table
 * tblFieldMapping. Each row holds a shop index, a field name, a control name of up to 255
 * characters and an XPath of up to 4000.
 */
using PelteLin.NET;

namespace MelriRa
{
	/// <summary>
	/// Summary description for LPwasfieldmapping.
	/// </summary>
	public class FieldMapping : PelteLinObject
	{
		
		private static log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		public FieldMapping() : base()
		{
		}
	}

	public class FieldMappings: PelteLinObjects
	{
		public FieldMappings() : base(typeof(FieldMapping))
		{
			FieldDefs.Tablename = "tblFieldMapping";
			FieldDefs.add("idFieldMapping", MKENUM.SWTypes.SWT_INTEGER, MKENUM.FieldFlags.FF_PRIMARYKEY, false);
			// idxShop is the only column flagged FF_INDEX.
			FieldDefs.add("idxShop", MKENUM.SWTypes.SWT_INTEGER, MKENUM.FieldFlags.FF_INDEX, false);
			FieldDefs.add("Field", MKENUM.SWTypes.SWT_STRING, MKENUM.FieldFlags.FF_DEFAULT, false, 255);
			FieldDefs.add("Control", MKENUM.SWTypes.SWT_STRING, MKENUM.FieldFlags.FF_DEFAULT, false, 255);
			FieldDefs.add("XPath", MKENUM.SWTypes.SWT_STRING, MKENUM.FieldFlags.FF_DEFAULT, true, 4000);
		}
	}

}
