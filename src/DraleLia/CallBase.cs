/*
 * Wraps one incoming request around two sets: asrps holds the decoded request parameters, read by
 * token, and asrrs is the result set, created in the constructor from the request's ControlType
 * and RPW. The result set collects the return code, message, acknowledgement and named results
 * until getResultString packs it. The getParamByToken, getResultByToken and setResultByToken
 * helpers catch and log any exception; the getters then fall back to the caller's default.
 * fillAdvRequest copies a fixed list of parameter tokens into an LPAdvRequest.
 */
using System;
using PelteLin.NET;

using log4net;
using System.Reflection;

namespace DraleLia
{
    public class CallBase
    {
        /// <summary>
        /// Request parameters indexed by token; every reader below treats a null lookup as an
        /// absent token.
        /// </summary>
        public ASRPs asrps;
        /// <summary>
        /// Result set built in the constructor; Returncode, ReturnMessage and Ack read and write it
        /// directly, with no try/catch.
        /// </summary>
        public ASRRs asrrs;
        /// <summary>
        /// Gets the Projectname, which is used for the request, e.g. Default
        /// </summary>
        public string Projectname
        {
            // Reads the PN token outside any try/catch; an absent token is logged as an error and
            // gives an empty string.
            get
            {
                string sres;
                ASRP asrp;
                asrp = asrps["PN"];
                if (asrp != null)
                {
                    sres = asrp.ValueString;
                }
                else
                {
                    log.Error("Projectname does not exist in Params!");
                    sres = "";
                }
                return (sres);
            }
        }

        public int Returncode
        {
            get { return (asrrs.Returncode); }
            set { asrrs.Returncode = value; }
        }
        public string ReturnMessage
        {
            get { return asrrs.Message; }
            set { asrrs.Message = value; }
        }
        public int Ack
        {
            get { return asrrs.Ack; }
            set { asrrs.Ack = value; }
        }

        /// <summary>
        /// Get the result string
        /// </summary>
        /// <returns> the package for the page, to be used in SDPage </returns>
        public string getResultString()
        {
            // Only delegates to the result set, so call it after all codes, messages and results
            // have been set.
            return (asrrs.packResult());
        }

        /// <summary>
        /// Gets an ASR param by token
        /// </summary>
        public string getParamByToken(string tok, string def)
        {
            // A present value is returned as it is, even when empty; def is used only when the
            // token is absent or the lookup throws.
            string swr;
            try
            {
                ASRP temp;
                temp = asrps[tok];
                if (temp != null)
                {
                    swr = temp.ValueString;
                }
                else
                {
                    swr = def;
                }
            }
            catch (Exception e)
            {
                log.Error("Error getting param by token " + tok, e);
                swr = def;
            }
            return (swr);
        }
        public int getParamByToken(string tok, int def)
        {
            int swr;
            try
            {
                ASRP temp;
                temp = asrps[tok];
                if (temp != null)
                {
                    // Conversion of a present value is left to strToIntDef, which also receives
                    // def.
                    swr = SWUtil.strToIntDef(temp.ValueString, def);
                }
                else
                {
                    swr = def;
                }
            }
            catch (Exception e)
            {
                log.Error("Error getting param by token " + tok, e);
                swr = def;
            }
            return (swr);
        }
        public DateTime getParamByToken(string tok, DateTime def)
        {
            DateTime swr;
            try
            {
                ASRP temp;
                temp = asrps[tok];
                if (temp != null)
                {
                    swr = SWUtil.getDateTimeFromISOString(temp.ValueString);
                    // MinValue from the parser counts as a failed parse, so a parameter that
                    // really holds DateTime.MinValue also comes back as def.
                    if (swr == System.DateTime.MinValue)
                    {
                        swr = def;
                    }
                }
                else
                {
                    swr = def;
                }
            }
            catch (Exception e)
            {
                log.Error("Error getting param by token " + tok, e);
                swr = def;
            }
            return (swr);
        }

        /// <summary>
        /// Gets an ASRR result by token
        /// </summary>
        public string getResultByToken(string tok, string def)
        {
            // Same pattern as getParamByToken, but it reads the result set asrrs instead of the
            // request parameters.
            string swr;
            try
            {
                ASRR temp;
                temp = asrrs[tok];
                if (temp != null)
                {
                    swr = temp.ValueString;
                }
                else
                {
                    swr = def;
                }
            }
            catch (Exception e)
            {
                log.Error("Error getting result by token " + tok, e);
                swr = def;
            }
            return (swr);
        }
        public void setResultByToken(string tok, string val)
        {
            try
            {
                // A failure is only logged; the caller gets no sign that the value was not stored.
                asrrs.setParam(tok, val);
            }
            catch (Exception e)
            {
                log.Error("Error setting result by token " + tok, e);
            }
        }
        public int getResultByToken(string tok, int def)
        {
            int swr;
            try
            {
                ASRR temp;
                temp = asrrs[tok];
                if (temp != null)
                {
                    swr = SWUtil.strToIntDef(temp.ValueString, def);
                }
                else
                {
                    swr = def;
                }
            }
            catch (Exception e)
            {
                log.Error("Error getting result by token " + tok, e);
                swr = def;
            }
            return (swr);
        }
        public void setResultByToken(string tok, int val)
        {
            try
            {
                // The integer is stored as its string form, e.g. 42 becomes "42", the same form
                // getResultByToken(tok, int) reads back.
                asrrs.setParam(tok, Convert.ToString(val));
            }
            catch (Exception e)
            {
                log.Error("Error setting result by token " + tok, e);
            }
        }
        /// <summary>
        /// Always returns 0. String fields default to empty, LicFileVersion and RunNo to -1, and
        /// DownloadMode to 0, so an absent token never leaves a field unset.
        /// </summary>
        public int fillAdvRequest(LPAdvRequest advreq)
        {
            advreq.Projectname = this.Projectname;
            advreq.EntryKey = this.getParamByToken("EK", "");
            advreq.LicFileID = this.getParamByToken("LID", "");
            advreq.EMailAdr = this.getParamByToken("EM", "");
            advreq.LicFileVersion = this.getParamByToken("LFV", -1);
            // LPVersion is LPT and LPV joined by a colon. For example, LPT "X" and LPV "5" give
            // "X:5". Without LPT only LPV remains, and with LPT but no LPV the value ends in a
            // colon.
            advreq.LPVersion = this.getParamByToken("LPT", "");
            if (!String.IsNullOrEmpty(advreq.LPVersion))
            {
                advreq.LPVersion += ":";
            }
            advreq.LPVersion += this.getParamByToken("LPV", "");
            advreq.Customername = this.getParamByToken("CN", "");
            advreq.RunNo = this.getParamByToken("RN", -1);
            advreq.Modulename = this.getParamByToken("MID", "");
            advreq.OEMName = this.getParamByToken("ON", "");
            advreq.Hostname = this.getParamByToken("HN", "");
            advreq.InstCodes = this.getParamByToken("IC", "");
            advreq.Domain = this.getParamByToken("DM", "");
            advreq.Username = this.getParamByToken("UN", "");
            advreq.OS = this.getParamByToken("OS", "");
            advreq.LVSName = this.getParamByToken("LVS", "");
            advreq.Code = this.getParamByToken("CD", "");
            advreq.DownloadMode = this.getParamByToken("DMD", 0);
            advreq.Reseller = this.getParamByToken("RS", "");
            advreq.AppVersion = this.getParamByToken("AV", "");
            advreq.Additional = this.getParamByToken("ADD", "");
            return (0);
        }

        #region private internals
        /// <summary>
        /// Constructs an API call object for an incoming web service request.
        /// </summary>
        /// <param name="myASRPs">ASRPs object, which is decoded from XML.</param>
        public CallBase(ASRPs myASRPs)
        {
            // myASRPs is dereferenced on the next line, so a null argument fails here at
            // construction.
            asrps = myASRPs;
            asrrs = new ASRRs(myASRPs.ControlType, myASRPs.RPW);
        }

        #endregion

        private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
    }
}
