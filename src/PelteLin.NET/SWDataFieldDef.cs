namespace PelteLin.NET
{
	/// <summary>
	/// SWDataFieldDef.
	/// Definition of one column of a table: name, data type (PelteLinConstants.INTEGER, VARCHAR, ...),
	/// field type (PelteLinConstants.FT_*), whether NULL may be written and the maximal length of a string.
	/// </summary>
	public class SWDataFieldDef
	{
		private string fFieldname;
		private int fDatatype;
		private int fFieldtype;
		private bool fAllowedNULL;
		private int fFieldsize;
		private int fOrder;

		public SWDataFieldDef(string fieldname, int datatype, int fieldtype, bool allowNull, int size, int order)
		{
			fFieldname = fieldname;
			fDatatype = datatype;
			fFieldtype = fieldtype;
			fAllowedNULL = allowNull;
			fFieldsize = size;
			fOrder = order;
		}

		public string Fieldname { get { return fFieldname; } }
		public int Datatype { get { return fDatatype; } }
		public int Fieldtype { get { return fFieldtype; } }
		public bool AllowedNULL { get { return fAllowedNULL; } }
		/// <summary>maximal length of a string, 0 = unlimited</summary>
		public int Fieldsize { get { return fFieldsize; } }
		/// <summary>position in the definition list</summary>
		public int Order { get { return fOrder; } }

		/// <summary>values are stored as given, not scrambled</summary>
		public bool Coded { get { return false; } }
		public int FktType { get { return (int)SWDSDefLoader.FieldFktType.NONE; } }
		public bool ReadLocked { get { return false; } }
		public bool WriteLocked { get { return false; } }

		/// <summary>true if the field is a column that INSERT and UPDATE write</summary>
		public bool Written
		{
			get
			{
				return fFieldtype == PelteLinConstants.FT_DATABASE || fFieldtype == PelteLinConstants.FT_DBKEY;
			}
		}
	}
}
