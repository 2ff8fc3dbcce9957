/*
 * Maps licence value set activations to the table tblLVSActivation. The constructor passes the
 * LVSActivation type to the PelteLinObjects base and registers seven columns in FieldDefs, keeping
 * the numeric arguments as given. Only the two user-name columns get a fifth argument, 40.
 */
using System.Web;
using System.Data.SqlClient;
using System.Data.Odbc;
using log4net;
using PelteLin.NET;

namespace DraleLia
{
    /// <summary>
    /// DB Mapping of the licence value set activations
    /// 
    /// 
    /// </summary>
    public class LVSActivations : PelteLinObjects
    {
        //-----------------------------------------------------------------
        // Logging...
        //-----------------------------------------------------------------
        private static ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        //-----------------------------------------------------------------

        public LVSActivations()
            : base(new LVSActivation().GetType())
        {
            if (log.IsDebugEnabled)
            {
                log.Debug("LVSActivations is instantiated");
            }

			// The table name and column definitions are set in the constructor, right after base
			// construction, so the collection has them before any other call.
			FieldDefs.Tablename = "tblLVSActivation";
            FieldDefs.add("idLVSActivation", 3, 4, true);
			FieldDefs.add("idxLicValueSet", 3, 1, true);
			FieldDefs.add("idxWASActivation", 3, 1, true);
			FieldDefs.add("Created", 135, 1, true);
            FieldDefs.add("CreatedBy", 200, 1, true, 40);           
			FieldDefs.add("Modified", 135, 1, true);
            FieldDefs.add("ModifiedBy", 200, 1, true, 40);

        }

    }
}
