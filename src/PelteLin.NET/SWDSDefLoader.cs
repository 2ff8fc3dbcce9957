namespace PelteLin.NET
{
	/// <summary>
	/// SWDSDefLoader.
	/// Codes of the field definitions (SWDataFieldDef) as SWDataField reads them.
	/// The definitions come from SWDataFieldDefs.add, which gets the codes of PelteLinConstants,
	/// so every code here is the PelteLinConstants value of the same kind.
	/// </summary>
	public class SWDSDefLoader
	{
		/// <summary>column data types (ADO codes of PelteLinConstants)</summary>
		public enum DataType
		{
			DBID = PelteLinConstants.CHAR,					// ID as text
			integers = PelteLinConstants.INTEGER,
			booleanAsInteger = PelteLinConstants.TINYINT,
			EnumAsInteger = PelteLinConstants.SMALLINT,
			bigIntegers = PelteLinConstants.BIGINT,
			booleanAsDouble = PelteLinConstants.BOOLEAN,	// written by SJDBProperty.getSQLBoolean
			floats = PelteLinConstants.FLOAT,
			doubles = PelteLinConstants.DOUBLE,
			decimals = PelteLinConstants.NUMERIC,
			dateAsInteger = PelteLinConstants.TIME,
			dateAsDouble = PelteLinConstants.TIMESTAMP,
			dateAsDate = PelteLinConstants.DATE,
			stringVar = PelteLinConstants.VARCHAR,
			stringAsClob = PelteLinConstants.LONGVARCHAR
		}

		/// <summary>field types that are read from a record (PelteLinConstants.FT_*);
		/// FT_ADD fields are held in memory only and neither read nor written.</summary>
		public enum FieldType
		{
			DB = PelteLinConstants.FT_DATABASE,				// plain column
			CALCULATED = PelteLinConstants.FT_DBKEY,		// key column, value set by the application
			SQLFUNCTION = PelteLinConstants.FT_DBKEYID,		// identity column, value set by the database
			XMLIMPORT = PelteLinConstants.FT_DBIFEXISTS		// read only if the result holds it, never written
		}

		/// <summary>how a read value is combined with the field's value (PelteLinConstants.FKT*)</summary>
		public enum FieldFktType
		{
			NONE = PelteLinConstants.FKTOVERWRITE,
			READNOT = PelteLinConstants.FKTIGNORE,
			ADD = PelteLinConstants.FKTSUM,
			SUBTRACT = PelteLinConstants.FKTSUB,
			MULTIPLY = PelteLinConstants.FKTMULT,
			DIVIDE = PelteLinConstants.FKTDIV
		}
	}
}
