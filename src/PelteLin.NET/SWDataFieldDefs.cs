using System.Collections;

namespace PelteLin.NET
{
	/// <summary>
	/// SWDataFieldDefs.
	/// The table name and the column definitions of one PelteLinObjects collection.
	/// Each collection declares them in its constructor by FieldDefs.add(...).
	/// </summary>
	public class SWDataFieldDefs : IEnumerable
	{
		private ArrayList fDefs = new ArrayList();
		private string fTablename = "";

		public SWDataFieldDefs()
		{
		}

		public string Tablename
		{
			get { return fTablename; }
			set { fTablename = value; }
		}

		public int Count
		{
			get { return fDefs.Count; }
		}

		public SWDataFieldDef this[int index]
		{
			get { return (SWDataFieldDef)fDefs[index]; }
		}

		/// <summary>adds a column without size limit</summary>
		public void add(string fieldname, int datatype, int fieldtype, bool allowNull)
		{
			add(fieldname, datatype, fieldtype, allowNull, 0);
		}

		/// <summary>adds a column; strings are cut to size when written</summary>
		public void add(string fieldname, int datatype, int fieldtype, bool allowNull, int size)
		{
			fDefs.Add(new SWDataFieldDef(fieldname, datatype, fieldtype, allowNull, size, fDefs.Count));
		}

		public IEnumerator GetEnumerator()
		{
			return fDefs.GetEnumerator();
		}
	}
}
