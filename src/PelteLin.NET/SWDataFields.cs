using System;
using System.Collections;
using System.Data.SqlClient;

namespace PelteLin.NET
{
	/// <summary>
	/// SWDataFields.
	/// The fields of one PelteLinObject, one SWDataField per definition of the collection.
	/// Reads them from a record and builds the INSERT, UPDATE and key phrases of the object.
	/// </summary>
	public class SWDataFields : IEnumerable
	{
		/// <summary>definitions of the fields (those of the collection)</summary>
		public SWDataFieldDefs MyDefs;
		private ArrayList fFields = new ArrayList();
		private PelteLinObject fObject;

		private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		public SWDataFields(SWDataFieldDefs defs)
		{
			MyDefs = defs;
		}

		/// <summary>the object the fields belong to</summary>
		public PelteLinObject Object
		{
			get { return fObject; }
			set { fObject = value; }
		}

		/// <summary>the value of the identity field as string, "" without one</summary>
		public string ID
		{
			get
			{
				foreach (SWDataField f in fFields)
				{
					if (f.FieldtypeFromDef == PelteLinConstants.FT_DBKEYID)
						return f.AsString;
				}
				return "";
			}
		}

		/// <summary>creates one field for every definition</summary>
		public void createAll()
		{
			fFields.Clear();
			for (int i = 0; i < MyDefs.Count; i++)
			{
				fFields.Add(new SWDataField(this, i));
			}
		}

		public IEnumerator GetEnumerator()
		{
			return fFields.GetEnumerator();
		}

		/// <summary>returns the field of that name (case ignored) or null</summary>
		public SWDataField getItemByName(string name)
		{
			if (name == null)
				return null;
			foreach (SWDataField f in fFields)
			{
				if (f.FieldnameFromDef.Equals(name, StringComparison.OrdinalIgnoreCase))
					return f;
			}
			return null;
		}

		public void readFromRecord(SqlDataReader ds)
		{
			foreach (SWDataField f in fFields)
			{
				f.readFromRecord(ds);
			}
		}

		/// <summary>
		/// builds "INSERT INTO table (columns) VALUES (values)" of the written fields.
		/// Returns 1 when the statement also selects the new identity (column "id"),
		/// 0 for a plain insert and 2 when there is no field to write.
		/// </summary>
		public int buildInsertStmt(SJDBProperty dbp, string tablename, ref string stmt)
		{
			string cols = "";
			string vals = "";
			bool hasIdentity = false;
			foreach (SWDataField f in fFields)
			{
				SWDataFieldDef def = MyDefs[f.Index];
				if (def.Fieldtype == PelteLinConstants.FT_DBKEYID)
					hasIdentity = true;
				if (def.Written)
				{
					cols += (cols.Length > 0 ? ", " : "") + def.Fieldname;
					vals += (vals.Length > 0 ? ", " : "") + f.getQueryString(dbp);
				}
			}
			if (cols.Length == 0)
			{
				stmt = "";
				return 2;
			}
			stmt = "INSERT INTO " + tablename + " (" + cols + ") VALUES (" + vals + ")";
			if (hasIdentity)
			{
				stmt += dbp.addInsertStmtIDphrase();
				return 1;
			}
			return 0;
		}

		/// <summary>
		/// builds "UPDATE table SET column = value, ... WHERE key" of the changed written fields,
		/// "" when none changed.
		/// </summary>
		public string buildUpdateStmt(SJDBProperty dbp, string tablename)
		{
			string sets = "";
			foreach (SWDataField f in fFields)
			{
				if (MyDefs[f.Index].Written && f.Changed)
				{
					sets += (sets.Length > 0 ? ", " : "") + f.FieldnameFromDef + " = " + f.getQueryString(dbp);
				}
			}
			if (sets.Length == 0)
				return "";
			string pk = getPKString(dbp);
			if (pk.Length == 0)
			{
				log.Error("buildUpdateStmt: table " + tablename + " has no key field, no update.");
				return "";
			}
			return "UPDATE " + tablename + " SET " + sets + " WHERE " + pk;
		}

		/// <summary>
		/// returns the key condition "idField = value" of the identity field; without one the
		/// key fields (FT_DBKEY) joined by AND.
		/// </summary>
		public string getPKString(SJDBProperty dbp)
		{
			string pk = getKeyPhrase(dbp, PelteLinConstants.FT_DBKEYID);
			if (pk.Length == 0)
				pk = getKeyPhrase(dbp, PelteLinConstants.FT_DBKEY);
			return pk;
		}

		private string getKeyPhrase(SJDBProperty dbp, int fieldtype)
		{
			string pk = "";
			foreach (SWDataField f in fFields)
			{
				if (f.FieldtypeFromDef == fieldtype)
					pk += (pk.Length > 0 ? " AND " : "") + f.FieldnameFromDef + " = " + f.getQueryString(dbp);
			}
			return pk;
		}

		/// <summary>puts the identity the database gave a new record into the identity field</summary>
		public void valueToIDField(int newId)
		{
			foreach (SWDataField f in fFields)
			{
				if (f.FieldtypeFromDef == PelteLinConstants.FT_DBKEYID)
					f.putAsInteger(newId);
			}
		}

		/// <summary>true if a field that is written to the database has changed</summary>
		public bool hasChanges()
		{
			foreach (SWDataField f in fFields)
			{
				if (MyDefs[f.Index].Written && f.Changed)
					return true;
			}
			return false;
		}

		public void setOrgData()
		{
			foreach (SWDataField f in fFields)
				f.setOrgData();
		}

		public void resetData()
		{
			foreach (SWDataField f in fFields)
				f.resetDataToOrg();
		}

		public string fieldValString(string name, string def)
		{
			SWDataField f = getItemByName(name);
			return (f == null || f.Null) ? def : f.AsString;
		}

		public DateTime fieldValDate(string name, DateTime def)
		{
			SWDataField f = getItemByName(name);
			return (f == null || f.Null) ? def : f.AsDate;
		}

		public double fieldValDouble(string name, double def)
		{
			SWDataField f = getItemByName(name);
			return (f == null || f.Null) ? def : f.AsDouble;
		}

		public bool fieldValBoolean(string name, bool def)
		{
			SWDataField f = getItemByName(name);
			return (f == null || f.Null) ? def : f.AsBoolean;
		}

		public int fieldValInteger(string name, int def)
		{
			SWDataField f = getItemByName(name);
			return (f == null || f.Null) ? def : f.AsInteger;
		}

		public void setStringField(string name, string value)
		{
			SWDataField f = getItemByName(name);
			if (f != null)
				f.AsString = value;
		}

		public void setDateField(string name, DateTime value)
		{
			SWDataField f = getItemByName(name);
			if (f != null)
				f.AsDate = value;
		}

		/// <summary>one line "name = value" per field, with the original value if showOrg</summary>
		public string getValuesToLog(bool showOrg)
		{
			string s = "";
			foreach (SWDataField f in fFields)
			{
				s += f.FieldnameFromDef + " = " + f.ValToLog;
				if (showOrg)
					s += " (org: " + f.OrgValToLog + ")";
				s += "\n";
			}
			return s;
		}
	}
}
