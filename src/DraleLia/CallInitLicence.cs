/*
 * Adapts the request wrapper to licence initialisation. It adds typed readers for system type,
 * system ID, e-mail and customer name, and a Licfile property that encodes the licence file into
 * the LF result and decodes it back. SystemID and Licfile transform data only for control type
 * 101, using keys from LPUtils built from the project password and ticket time, or from RPW. For
 * any other control type they give or store an empty string. fillAdvRequest runs the base copy
 * first, then resets the identity fields and sets request type 31.
 */
using PelteLin.NET;

using System.Web;
using System.Reflection;
using log4net;

namespace DraleLia
{
    public class CallInitLicence : CallBase
    {
        /// <summary>
        /// ST is parsed with -1 passed as the default. An absent token is logged and also gives -1.
        /// </summary>
        public int Systemtype
        {
            get
            {
                int itemp;
                ASRP asrp;
                asrp = asrps["ST"];
                if (asrp != null)
                {
                    itemp = SWUtil.strToIntDef(asrp.ValueString, -1);
                }
                else
                {
                    log.Error("Systemtype does not exist in Params!");
                    itemp = -1;
                }
                return (itemp);
            }
        }
        public string SystemID
        {
            get
            {
                string stemp = "";
                ASRP asrp;
                asrp = asrps["SID"];
                if (asrp != null)
                {
                    // Only control type 101 decodes the value, with a key from getMacPw8 over
                    // ProjectPassword and TicketTSinUTC. For 49 and any other type the result
                    // stays empty, so the raw SID is never returned.
                    switch (asrps.ControlType)
                    {
                        case 49:
                            break;

                        case 101:
                            stemp = LPUtils.decodeStringForMac(asrp.ValueString, LPUtils.getMacPw8(this.asrps.ProjectPassword, this.asrps.TicketTSinUTC));
                            break;

                        default:
                            break;
                    }
                }
                else
                {
                    log.Error("SystemID does not exist in Params!");
                    stemp = ""; // Perhaps we should return "Default" in such cases
                }
                return (stemp);
            }
        }
        public string EMailAdr
        {
            get
            {
                return (this.getParamByToken("EM", ""));
            }
        }
        public string Customername
        {
            get
            {
                return (this.getParamByToken("CN", ""));
            }
        }
        public string Licfile
        {
            get
            {
                string stemp = "";
                string licfile;
                // Reads the LF entry of the result set, the same token the setter writes, and
                // decodes it with the same getMacPw2(RPW) key derivation.
                licfile = asrrs.getParam("LF");
                switch (asrps.ControlType)
                {
                    case 49:
                        break;

                    case 101:
                        stemp = LPUtils.decodeStringForMac(licfile, LPUtils.getMacPw2(this.asrps.RPW));
                        break;

                    default:
                        log.Error("Getting Licfile: controltype " + asrps.ControlType + " not supported.");
                        stemp = "";
                        break;
                }
                return (stemp);
            }
            set
            {
                string stemp = "";
                // For 101 the value is encoded with a key from RPW. For 49 an empty LF is written
                // without logging. For other types an error is logged and an empty LF is written.
                switch (asrps.ControlType)
                {
                    case 49:
                        break;

                    case 101:
                        stemp = LPUtils.codeStringForMac(value, LPUtils.getMacPw2(this.asrps.RPW));
                        break;

                    default:
                        log.Error("Setting Licfile: controltype " + asrps.ControlType + " not supported.");
                        stemp = "";
                        break;
                }
                asrrs.setParam("LF", stemp);
            }
        }

        #region Public helpers

        /// <summary>
        /// Declared without override, so it hides the base method; only calls through a
        /// CallInitLicence reference reach this version.
        /// </summary>
        public int fillAdvRequest(LPAdvRequest advreq)
        {
            int itemp;
            itemp = base.fillAdvRequest(advreq);
            if (itemp == 0)
            {
                // Runs only when the base copy returned 0, which the base always does. EntryKey
                // gets the decoded SystemID instead of the EK token, and Projectname, Customername
                // and EMailAdr are set again from the same sources.
                advreq.Requesttype = 31;
                advreq.Projectname = this.Projectname;
                advreq.EntryKey = this.SystemID;
                advreq.Customername = this.Customername;
                advreq.EMailAdr = this.EMailAdr;
                advreq.SystemID = this.SystemID;
            }
            return (itemp);
        }

        #endregion

        #region private internals
        /// <summary>
        /// Constructs an API call object for an incoming licence initialisation request.
        /// </summary>
        /// <param name="myASRPs">ASRPs object, which is decoded from XML.</param>
        public CallInitLicence(ASRPs myASRPs)
            : base(myASRPs)
        {
        }

        #endregion

        private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
    }
}
