/*
 * Describes the table tblLVSCtrl to its PelteLinObjects base: the constructor passes LVSCtrl as
 * the item type, then names the table and registers each column in order with its codes and flags.
 */
using PelteLin.NET;

using log4net;

namespace DraleLia
{
	/// <summary>
	/// Represents a class containing all properties of tblLVSCtrl
	/// </summary>
	public class LVSCtrls : PelteLinObjects
	{
		private static ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// The base receives the item type, taken from a newly created LVSCtrl.
		/// </summary>
		public LVSCtrls():base((new LVSCtrl()).GetType())
		{
			// InitBlock has an empty body, so this call does nothing.
			InitBlock();
			
			if (log.IsDebugEnabled) { log.Debug("LVSCtrls is instantiated"); }
			
			// The table name is set before any column is added.
			this.FieldDefs.Tablename = "tblLVSCtrl";
			this.FieldDefs.add("idLVSCtrl",3,4,true);
			this.FieldDefs.add("Projectname",200,1,true,50);
			this.FieldDefs.add("Parttype",3,1,true);
			this.FieldDefs.add("Token",3,1,true);
			this.FieldDefs.add("isVisible",11,1,true);
			this.FieldDefs.add("isInternal",11,1,true);
			this.FieldDefs.add("isReadOnly",11,1,true);
			this.FieldDefs.add("Sortorder",3,1,true);
			this.FieldDefs.add("Datatype",3,1,true);
			this.FieldDefs.add("Caption",200,1,true,250);
			this.FieldDefs.add("Created",135,1,true);
			this.FieldDefs.add("CreatedBy",200,1,true,40);
			this.FieldDefs.add("Modified",135,1,true);
			this.FieldDefs.add("ModifiedBy",200,1,true,40);
		}

		private void InitBlock()
		{

		}
	}
}
