/*
 * Declares LPWASProjectUser items and their collection, mapped to tblProjectUser. Each row pairs a
 * project index with a user index and also carries ProjectId and Projectname, which are flagged
 * FF_READONLY.
 */
using PelteLin.NET;

namespace MelriRa

{
	/// <summary>
	/// Summary description for LPwasusersprojects.
	/// </summary>
	public class LPWASProjectUser : PelteLinObject
	{
		public LPWASProjectUser() : base()
		{
		}
	}

	/// <summary>
	/// Summary description for LPwasusersprojects.
	/// </summary>
	public class LPWASProjectUsers : PelteLinObjects
	{
		/// <summary>
		/// Hides the base indexer so that callers get typed items. The as cast yields null, rather
		/// than throwing, when the stored item is of another type.
		/// </summary>
		public new LPWASProjectUser this[int index]
		{
			get { return base[index] as LPWASProjectUser; }
			set { base[index] = value; }
		}

		public LPWASProjectUsers() : base(typeof(LPWASProjectUser))
		{
			FieldDefs.Tablename = "tblProjectUser";
			FieldDefs.add("idProjectUser", MKENUM.SWTypes.SWT_INTEGER, MKENUM.FieldFlags.FF_PRIMARYKEY, false);
			FieldDefs.add("idxProject", MKENUM.SWTypes.SWT_INTEGER, MKENUM.FieldFlags.FF_DEFAULT, true);
			FieldDefs.add("idxUser", MKENUM.SWTypes.SWT_INTEGER, MKENUM.FieldFlags.FF_DEFAULT, true);
			FieldDefs.add("ProjectId", MKENUM.SWTypes.SWT_STRING, MKENUM.FieldFlags.FF_READONLY, true, 255);
			FieldDefs.add("Projectname", MKENUM.SWTypes.SWT_STRING, MKENUM.FieldFlags.FF_READONLY, true, 50);
		}
	}
}
