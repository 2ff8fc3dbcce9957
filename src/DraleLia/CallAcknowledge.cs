/*
 * Exposes two typed values read from the inherited asrps parameter list. The ACK parameter is
 * returned as an integer and the S parameter as a yes/no flag. Each property logs an error and
 * falls back to -1 or false when its parameter is absent.
 */
namespace DraleLia
{
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;
    using System.Reflection;

    using BrimeVik;
    using log4net;
    using PelteLin.NET;
    using System.Web.SessionState;

    /// <summary>
    /// Summary description for CallAcknowledge.
    /// </summary>
    public class CallAcknowledge : CallBase
    {
private static ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		public CallAcknowledge(ASRPs myASRPs): base(myASRPs){
		}


        public int AckID
        {
            get
            {
                ASRP theASRP = asrps["ACK"];
                int res = -1;
                if (theASRP != null)
                {
                    // -1 is passed to SWUtil.strToIntDef as its default, matching the value used
                    // when ACK is missing.
                    res = SWUtil.strToIntDef(theASRP.ValueString,-1);
                } else {
                    log.Error("AckID does not exist in Params!");
                    res = -1;
                }
                return res;
            }
        }


        public bool Success
        {
            get
            {
                ASRP theASRP = asrps["S"];
                bool res = false;
                if (theASRP != null)
                {
                    // The text is judged by SWUtil.isStrYes. A missing S parameter counts as
                    // false.
                    res = SWUtil.isStrYes(theASRP.ValueString);
                } else {
                    log.Error("Success does not exist in Params!");
                    res = false;
                }
                return res;
            }
        }
    }
}
