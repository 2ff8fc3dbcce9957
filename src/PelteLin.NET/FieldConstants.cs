/*
 * Gives the PelteLinConstants codes other class names, so a column declared through any of them
 * gets the same SWDataFieldDef values: data type names go in the datatype argument of
 * SWDataFieldDefs.add and field type names in its fieldtype argument.
 */
namespace PelteLin.NET
{
	// Other names the table classes use for the data type and field type codes of
	// SWDataFieldDefs.add; each is the PelteLinConstants code of the same kind.

	public class SWFieldDef
	{
		/// <summary>
		/// Despite the FT_ prefix, these are data types, not PelteLinConstants.FT_* field types.
		/// </summary>
		public const int FT_INT = PelteLinConstants.INTEGER;
		public const int FT_STRING = PelteLinConstants.VARCHAR;
		/// <summary>
		/// FT_DATETIME maps to TIMESTAMP, while SWT_DATE and date map to DATE, so these date names
		/// give different data types.
		/// </summary>
		public const int FT_DATETIME = PelteLinConstants.TIMESTAMP;
		public const int FT_BOOL = PelteLinConstants.BOOLEAN;
	}

	public class MKENUM
	{
		public class SWTypes
		{
			public const int SWT_INTEGER = PelteLinConstants.INTEGER;
			public const int SWT_STRING = PelteLinConstants.VARCHAR;
			public const int SWT_DATE = PelteLinConstants.DATE;
			public const int SWT_BOOLEAN = PelteLinConstants.BOOLEAN;
		}

		public class FieldFlags
		{
			/// <summary>
			/// INSERT and UPDATE write FF_DEFAULT and FF_INDEX columns (SWDataFieldDef.Written) but
			/// not FF_PRIMARYKEY ones, which getPKString uses as the key before any FF_INDEX
			/// column.
			/// </summary>
			public const int FF_DEFAULT = PelteLinConstants.FT_DATABASE;
			public const int FF_INDEX = PelteLinConstants.FT_DBKEY;
			public const int FF_PRIMARYKEY = PelteLinConstants.FT_DBKEYID;
			/// <summary>read if the query joins it in, never written</summary>
			public const int FF_READONLY = PelteLinConstants.FT_DBIFEXISTS;
		}
	}

	public class eFieldDataType
	{
		public const int integer = PelteLinConstants.INTEGER;
		public const int varchar = PelteLinConstants.VARCHAR;
		public const int boolean = PelteLinConstants.BOOLEAN;
		public const int date = PelteLinConstants.DATE;
		public const int datetime = PelteLinConstants.TIMESTAMP;
	}

	public class eFieldType
	{
		/// <summary>
		/// After an insert, valueToIDField fills identity columns with the new id.
		/// </summary>
		public const int indb = PelteLinConstants.FT_DATABASE;
		public const int identity = PelteLinConstants.FT_DBKEYID;
	}

	public class PelteLinField
	{
		public class FieldType
		{
			/// <summary>database id, held as text (SWDSDefLoader.DataType.DBID)</summary>
			public const int typeDatenbankid = PelteLinConstants.CHAR;
			public const int typeInteger = PelteLinConstants.INTEGER;
			public const int typeString = PelteLinConstants.VARCHAR;
			public const int typeBoolean = PelteLinConstants.BOOLEAN;
			public const int typeDate = PelteLinConstants.DATE;
			public const int typeDateTime = PelteLinConstants.TIMESTAMP;
		}
	}

	public class FieldDef
	{
		public class fieldtype
		{
			public const int INTEGER = PelteLinConstants.INTEGER;
			public const int TEXT = PelteLinConstants.VARCHAR;
			public const int BOOLEAN = PelteLinConstants.BOOLEAN;
			public const int DATE = PelteLinConstants.DATE;
			public const int TIMESTAMP = PelteLinConstants.TIMESTAMP;
		}
	}
}
