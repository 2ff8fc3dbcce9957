namespace PelteLin.NET
{
	/// <summary>
	/// States of a PelteLinObject as the collection handles them (PelteLinConstants.OS_*).
	/// </summary>
	public class EDBState
	{
		public const int OBJ_UNCHANGED = PelteLinConstants.OS_NORM;
		public const int OBJ_NEW = PelteLinConstants.OS_NEW;
		/// <summary>marked as to be deleted: the next store deletes the record</summary>
		public const int OBJ_STORE_ERR = PelteLinConstants.OS_DELETE;
		public const int OBJ_DELETED = PelteLinConstants.OS_DELETED;
	}

	/// <summary>
	/// Field types of SWDataFieldDef.Fieldtype (PelteLinConstants.FT_*).
	/// </summary>
	public class EFieldtype
	{
		public const int IDID = PelteLinConstants.FT_DBKEYID;
	}

	/// <summary>
	/// Data states set on a PelteLinObject (PelteLinConstants.OS_*).
	/// </summary>
	public class SJDBFieldDataStates
	{
		public const int sJDBFieldDataStateDel = PelteLinConstants.OS_DELETE;
	}
}
