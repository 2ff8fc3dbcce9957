/*
 * Declares Blacklists, a PelteLinObjects collection typed to Blacklist items. Its constructor maps
 * the collection to table tblBlacklist by registering seven column definitions in FieldDefs,
 * starting with the key idBlacklist.
 */
using System.Data.SqlClient;
using log4net;
using PelteLin.NET;
namespace DraleLia
{
	public class Blacklists : PelteLinObjects
	{
		//======================
		private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
		//======================

		#region constructor
		public Blacklists()
			: base((new Blacklist()).GetType())
		{
			InitBlock();
			if (log.IsDebugEnabled)
			{
				log.Debug("Blacklists is instantiated");
			}
			
			// The table name is set before any columns are added. Only Projectname, Condition,
			// CreatedBy and ModifiedBy pass a fifth argument.
			FieldDefs.Tablename = "tblBlacklist";
			FieldDefs.add("idBlacklist", 3, 4, false);
			FieldDefs.add("Projectname", 200, 1, true, 255);
			FieldDefs.add("Condition", 200, 1, true, 255);
			FieldDefs.add("Created", 135, 1, true);
			FieldDefs.add("CreatedBy", 200, 1, true, 40);
			FieldDefs.add("Modified", 135, 1, true);
			FieldDefs.add("ModifiedBy", 200, 1, true, 40);
		}
		#endregion

		#region Private
		private void InitBlock()
		{
		}
		#endregion


	}
}
