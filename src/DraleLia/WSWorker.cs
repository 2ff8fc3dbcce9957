/*
 * Handles licence activation web service calls against a set of configured projects and one shared
 * database. Each public entry point checks the request, finds the project, records the request
 * through a DataWorker and sends it through processActivationTypes to a handler for its request
 * type, then persists the outcome with storeAll. The activation handlers share
 * checkIncreaseAndSecureEntry, which decides whether an entry key is new, reusable, reactivated or
 * refused, and sets the history result and acknowledge type on the DataWorker. An isAbused flag
 * travels by reference from each entry point through the handlers and decides whether the returned
 * ticket is real or a marker. The dbp object is built and opened by refresh, which the constructor
 * runs, and every handler and DataWorker uses that same object. ASReq and ChkLic wrap the same
 * logic for plain-string callers.
 */
using System;
using System.Linq;
using PelteLin.NET;
using log4net;
using MelriRa;

namespace DraleLia
{
    /// <summary>
    /// Each instance builds and opens its own SJDBProperty in the constructor, and all of its
    /// methods then share it. Creating one instance per call therefore opens one database object
    /// per instance.
    /// </summary>
    public class WSWorker
    {

        /// <summary>
        /// The logger is named after the declaring type, found by reflection, so the logger name
        /// follows the class if it is renamed or moved.
        /// </summary>
        private static ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// The three sCallTicketKey parts are joined in the order 1+2+3 to build every ticket this
        /// class returns. The three sTicketKey parts are joined in the same order to check incoming
        /// tickets in UploadLic and DownloadLic, and to build the test ticket in TestConfiguration.
        /// Changing a part or the order changes the ticket that is produced or accepted.
        /// </summary>
        public const string sCallTicketKey2 = "<call-ticket-key-2>";
        public const string sTicketKey1 = "<ticket-key-1>";
        public const string sTicketKey3 = "<ticket-key-3>";
        private const string sCallTicketKey1 = "<call-ticket-key-1>";
        private const string sCallTicketKey3 = "<call-ticket-key-3>";
        private const string sTicketKey2 = "<ticket-key-2>";

        /// <summary>
        /// checkLicenceForCType compares these two request channel types. Any other ctype value
        /// goes to the Win licence check.
        /// </summary>
        private const int CTYPECLASSIC = 49;
        private const int CTYPEMAC = 101;

        /// <summary>
        /// refresh fills this from ASConfiguration.ConnectionString, and the SJDBProperty it builds
        /// uses the same value.
        /// </summary>
        private string dbconnection;
        public string DBConnection { get { return dbconnection; } set { dbconnection = value; } }

        /// <summary>
        /// This stays null until refresh gets as far as creating it. If refresh throws before that
        /// step, the previous instance is kept, which is null on first construction. Handlers then
        /// fail with exceptions that their own catch blocks turn into return codes.
        /// </summary>
        private SJDBProperty dbp = null;
        public WSWorker()
        {
            refresh();
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside the N'...' literals built in this
        /// class. For example, O'Neil becomes O''Neil. A null value becomes an empty string, so the
        /// query gets '' and not the text null.
        /// </summary>
        private static string sqlEscape(string value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }

        /// <summary>
        /// Reloads the project configuration, then replaces the database object with a new one
        /// built from the current connection string and tries to open it. Every exception is caught
        /// and logged, and a failed open is only logged at debug level, so callers such as Refresh
        /// and TestConfiguration get no failure signal from here.
        /// </summary>
        public void refresh()
        {
            log.Info("calling refresh()...");
            try
            {
                // The resolved config path is only written to the log here. The project data
                // itself comes from ASConfiguration.RefreshProjects.
                string cfg = SWUtil.getAppConfig("licprotectorwsconfig", "licprotectorws.config", true);
                log.Debug("Used LicProtectorWS config is '" + cfg + "'");

                ASConfiguration.RefreshProjects();
                
                this.DBConnection = ASConfiguration.ConnectionString;
                // An empty connection string is only logged, and the database object is still
                // built from it. A null value makes Equals throw, and the catch then logs "refresh
                // failed" and leaves dbp unchanged.
                if (this.DBConnection.Equals(""))
                {
                    log.Error("DBConnection is not properly set!");
                }

                // Each call replaces the previous SJDBProperty with a new instance. DataWorkers
                // created afterwards get the new one, because they receive this.dbp when they are
                // constructed.
                dbp = new SJDBProperty("DraleLiaDB", DBConnection);
                dbp.CurrentUser = SWUtil.getAppConfig("dbuser", "licprotector");
                // The database object is kept even when open returns false. Later queries through
                // it will report the failure in their own return codes.
                if (dbp.open("", ""))
                {
                    log.Debug("DB opened successfully");
                }
                else
                {
                    log.Debug("DB open failed");
                }
                log.Debug("cleaning ToAcknowledge removed...");
            }
            catch (Exception e)
            {
                log.Error("refresh failed", e);
            }
        }


        /// <summary>
        /// Rolls back pending acknowledgements. It loads every activation that has a
        /// tblToAcknowledge row, joined to that row's request id, and calls doRollbackByAcknowledge
        /// on them. It then writes the changed activations back and, only if both steps succeeded,
        /// deletes from tblToAcknowledge. The read uses the instance's dbp, while the rollback,
        /// store and delete use the dbp argument. Returns false on any failed step or exception.
        /// </summary>
        public bool cleanToAcknowledge(SJDBProperty dbp, int idxAct)
        {
            log.Info("calling cleanToAcknowledge()...");
            bool ret = true;
            try
            {
                WASActivations WAs = new WASActivations();
                string query = "select e.*, a.idxWASRequest " +
                    " from tblWASActivation e, tblToAcknowledge a " +
                    " where a.idxWASActivation = e.idWASActivation";
                // An idxAct of zero or less means all pending rows. A positive value, for example
                // 17, appends "and a.idxWASRequest = 17". The later delete has no filter and
                // clears the whole table either way.
                if (idxAct > 0)
                {
                    query += " and a.idxWASRequest = " + Convert.ToString(idxAct);
                }
                if (WAs.readCollFromDB(this.dbp, query))
                {
                    // A false result from the rollback is kept, but the store is still attempted.
                    // A failed store also forces false, and either failure skips the delete below.
                    ret = WAs.doRollbackByAcknowledge(dbp);
                    if (!WAs.storeCollInDB(dbp))
                    {
                        log.Error("Error at storing entries in cleanToAcknowledge.");
                        ret = false;
                    }
                }
                else
                {
                    log.Error("Clean up ToAcknowledge failed at filtering entries.");
                    ret = false;
                }
                if (ret)
                {
                    // The delete runs only when the read, rollback and store all reported success,
                    // so rows that could not be rolled back stay in the table.
                    if (dbp.execQuery("delete from tblToAcknowledge"))
                    {
                        log.Info("Cleared tblToAcknowledge successfully.");
                    }
                    else
                    {
                        log.Error("Could not clean tblToAcknowledge.");
                        ret = false;
                    }

                }
            }
            catch (Exception e)
            {
                log.Error("cleanToAcknowledge failed", e);
                ret = false;
            }
            log.Debug("leaving cleanToAcknowledge...");
            return ret;
        }

        /// <summary>
        /// Entry point for the basic request format. The ticket check is always on. After
        /// checkRequest passes and the project exists, the request is recorded and then handled by
        /// processActivationTypes with empty LVS code, empty licence data, download mode 0, no
        /// Unicode, action mode 0, control type 0 and no password. A missing project or any
        /// exception gives AsDbSql, and a failed request insert gives AsDbInsert. The ticket is
        /// decided at the end from the abuse flag.
        /// </summary>
        public LPAdvResult ActivateModule(LPRequest req, string ip, string reqID)
        {
            LPAdvResult ret = new LPAdvResult();
            // The abuse flag starts from the global setting. Handlers can raise it through the ref
            // parameter during processing.
            bool isAbused = ASConfiguration.AbuseProtectionAlwaysOn;
            try
            {
                log.Info(LPUtils.outputID(reqID) + "Called ActivateModule for project " +
                    req.Projectname + "/" + req.Modulename + " entry " + req.EntryKey +
                    " from ip " + ip);

                string errMess = "";
                // The third argument forces ticket validation for this entry point. Any non-okay
                // code, with its message, is returned without touching the database.
                int retCheck = req.checkRequest(ref errMess, ASConfiguration.Projects, true, reqID);
                if (retCheck != (int)TASResult.AsOkay)
                {
                    ret.Returncode = retCheck;
                    ret.Errormessage = errMess;
                }
                else
                {
                    WebProject proj = ASConfiguration.Projects.findProject(req.Projectname);
                    if (proj == null)
                    {
                        // The exception is caught below and becomes AsDbSql, not
                        // ASProjectNotFound.
                        throw new Exception(LPUtils.outputID(reqID) + "Can not find project " + req.Projectname);
                    }
                    ret.NewWebActivationState = proj.NewWebActivationForModule;
                    DataWorker dataworker = new DataWorker(this.dbp, reqID);
                    if (dataworker.protocolRequest(ip, req))
                    {
                        int instCodeType = -1;
                        // getValidInstcode picks an installation code from the request using the
                        // project's accepted types and reports the chosen type through
                        // instCodeType, which starts at -1. That type is then passed on in the
                        // usedCopyProtection position.
                        string instcode = req.getValidInstcode(proj.InstCodeTypes, ref instCodeType);
                        string customerInfo = req.Customername;
                        // The customer name is followed by " / " only when it is non-empty, and
                        // then by the second field that getNthSubstrDelimitedBy takes from
                        // OEMName. The result goes into the lvsname position of
                        // processActivationTypes, while the plain Customername goes into
                        // customername.
                        if (!customerInfo.Equals("")) customerInfo += " / ";
                        customerInfo += SWUtil.getNthSubstrDelimitedBy(req.OEMName, "-+##.#", 2);
                        ret = processActivationTypes(req.Projectname,
                            req.Modulename,
                            req.EntryKey,
                            req.Requesttype,
                            instcode,
                            instCodeType,
                            req.Customername,
                            customerInfo,
                            "", "",
                            0, false, 0,
                            proj,
                            dataworker,
                            0,
                            "",
                            ref isAbused,
                            proj.ExpiresAfterDay,
                            proj.DefaultLicenceInfo,
                            proj.DefaultMaxVersion,
                            req.LPVersion);
                    }
                    else
                    {
                        log.Error(LPUtils.outputID(reqID) + "Request could not be stored");
                        ret.Returncode = (int)TASResult.AsDbInsert;
                    }
                }

            }
            catch (Exception e)
            {
                log.Error(LPUtils.outputID(reqID) + "Worker:ActivateModule failed.", e);
                ret.Returncode = (int)TASResult.AsDbSql;
            }
            // A real ticket is issued when the call was not flagged as abused, or when
            // ignoreAbusiveForReturncode accepts the final return code. Otherwise the caller gets
            // the ###ABUSED### marker in place of a ticket. This also runs after an exception,
            // with the AsDbSql code.
            if (!isAbused || DraleLiaConstants.ignoreAbusiveForReturncode(ret.Returncode))
            {
                ret.Ticket = SWUtil.getTicket(sCallTicketKey1 + sCallTicketKey2 + sCallTicketKey3);
            }
            else
            {
                ret.Ticket = "###ABUSED###";
            }
            return ret;
        }

        /// <summary>
        /// Common path for all activation-type requests. DataWorker.createObjects must succeed
        /// first, or the result is AsDbInsert and nothing is stored. The request type selects one
        /// handler, and each handler builds its own LPAdvResult, which replaces ret. storeAll then
        /// always runs with the handler's code, including for an unknown type, and its acknowledge
        /// number is copied into the result. Exceptions are not caught here, so they reach the
        /// entry point's catch and storeAll is skipped.
        /// </summary>
        private LPAdvResult processActivationTypes(string projectname, string module, string entryKey, int requesttype,
            string instcode, int usedCopyProtection, string customername, string lvsname, string code, string licData,
            int downloadmode, bool useUnicode, int actionmode, WebProject proj, DataWorker dataworker, int controltype, string rpw,
            ref bool isAbused, int days, string licenceinfo, string maxversion, string currentversion)
        {
            LPAdvResult ret = new LPAdvResult();
            if (dataworker.createObjects())
            {
                if (requesttype == TRequestType.LPRT_CheckKey)
                {
                    ret = doCheckKey(projectname, entryKey, proj, dataworker, ref isAbused, days, licenceinfo, maxversion, currentversion);
                }
                else if (requesttype == TRequestType.LPRT_ActivateModule)
                {
                    ret = doActivateModule(projectname, module, entryKey,
                        proj, customername, instcode, usedCopyProtection, dataworker, lvsname, code, ref isAbused, days, licenceinfo, maxversion, currentversion);
                }
                else if (requesttype == TRequestType.LPRT_CheckModule ||
                    requesttype == TRequestType.LPRT_CheckAndDownloadModule)
                {
                    ret = doCheckModule(projectname, module, entryKey,
                        proj, customername, instcode, usedCopyProtection, downloadmode, useUnicode, actionmode, dataworker, lvsname, code, ref isAbused, days, licenceinfo, maxversion, currentversion);
                }
                else if (requesttype == TRequestType.LPRT_DeactivateModule)
                {
                    // The deactivate handlers take no isAbused argument, so these request types
                    // never change the abuse flag.
                    ret = doDeactivateModule(projectname, module, entryKey, licData, lvsname, code, dataworker, proj);
                }
                else if (requesttype == TRequestType.LPRT_DeactivateLicence)
                {
                    ret = doDeactivateLicence(projectname, entryKey, dataworker,proj);
                }
                else if (requesttype == TRequestType.LPRT_CheckLicence)
                {
                    // Module is passed in the product position, and only currentversion is
                    // forwarded. doCheckLicence uses the project defaults for expiry, licence info
                    // and maximum version in place of days, licenceinfo and maxversion.
                    ret = doCheckLicence(projectname, entryKey, module, customername,
                        usedCopyProtection, instcode, proj, dataworker, ref isAbused, currentversion);
                }
                else if (requesttype == TRequestType.LPRT_InitLicence)
                {
                    ret = doInitLicence(projectname, entryKey, controltype, rpw, proj,
                        dataworker, ref isAbused, days, licenceinfo, maxversion, currentversion);
                }
                else if (requesttype == TRequestType.LPRT_CheckAndGetLicenceInfo)
                {
                    ret = doCheckAndGetLicenceInfo(projectname, entryKey, proj, customername, instcode, usedCopyProtection, dataworker,
                        ref isAbused, days,licenceinfo,maxversion,currentversion);
                }
                else
                {
                    // An unknown type still reaches storeAll below, so the request is persisted
                    // with ArgUnknownRequesttype as its result.
                    log.Error("No valid Requesttype '" + requesttype + "'");
                    ret.Returncode = (int)TASResult.ArgUnknownRequesttype;
                }
                int AckNo = -1;
                // AckNo starts at -1 and is set by storeAll through the ref parameter. The caller
                // receives it in ret.Ack whether or not storing succeeded.
                int back = dataworker.storeAll(ret.Returncode, ref AckNo);
                if (back != (int)TASResult.AsOkay)
                {
                    log.Error("Storing failed!");
                }
                ret.Ack = AckNo;
                // A storing failure replaces only a successful handler code. If the handler
                // returned ASKeyLocked and storeAll also failed, ASKeyLocked is kept. If the
                // handler returned AsOkay, storeAll's code becomes the result.
                if (ret.Returncode == (int)TASResult.AsOkay)
                {
                    ret.Returncode = back;
                }
            }
            else
            {
                log.Error("Objects in DataWorker could not be created");
                ret.Returncode = (int)TASResult.AsDbInsert;
            }
            return ret;
        }


        /// <summary>
        /// Overload for callers with no control type or password. It passes control type 0 and an
        /// empty password.
        /// </summary>
        public LPAdvResult AdvActivateModule(LPAdvRequest req, string ip, bool checkTicket, string reqID)
        {
            return AdvActivateModule( req,  ip,  checkTicket,  reqID, 0, "");
        }

        /// <summary>
        /// Advanced entry point, also used by the ASReq wrappers and by TestConfiguration.
        /// checkTicket chooses whether checkRequest validates the ticket. The LVS name falls back
        /// to the project default when empty. DownloadMode is split into its low two bits, giving
        /// the download mode, and bit value 4, giving the Unicode flag. For example, 6 gives mode 2
        /// with Unicode, and 1 gives mode 1 without. Failures map to codes and the ticket is
        /// decided in the same way as in ActivateModule.
        /// </summary>
        public LPAdvResult AdvActivateModule(LPAdvRequest req, string ip, bool checkTicket, string reqID,
            int controlType, string rpw)
        {
            
            LPAdvResult ret = new LPAdvResult();
            bool isAbused = ASConfiguration.AbuseProtectionAlwaysOn;
            try
            {
                log.Info(LPUtils.outputID(reqID) + "Called AdvActivateModule for project " + 
                    req.Projectname + "/" + req.Modulename + " entry " + req.EntryKey +
                    " from ip " + ip);

                string errMess = "";
                int retCheck = req.checkRequest(ref errMess, ASConfiguration.Projects, checkTicket, reqID);
                if (retCheck != (int)TASResult.AsOkay)
                {
                    ret.Returncode = retCheck;
                    ret.Errormessage = errMess;
                }
                else
                {
                    WebProject proj = ASConfiguration.Projects.findProject(req.Projectname);
                    if (proj == null)
                    {
                        // As in ActivateModule, the exception is caught below and reported as
                        // AsDbSql.
                        throw new Exception("Can not find project " + req.Projectname);
                    }
                    DataWorker dataworker = new DataWorker(this.dbp, reqID);
                    if (dataworker.protocolAdvRequest(ip, req))
                    {
                        int instCodeType = -1;
                        string instcode = req.getValidInstcode(proj.InstCodeTypes, ref instCodeType);
                        string lvsname = req.LVSName;
                        if (lvsname.Equals(""))
                        {
                            lvsname = proj.LvsDefaultName;
                        }
                        ret = processActivationTypes(req.Projectname,
                            req.Modulename,
                            req.EntryKey,
                            req.Requesttype,
                            instcode,
                            instCodeType,
                            req.Customername,
                            lvsname,
                            req.Code,
                            req.LicData,
                            req.DownloadMode & 3,
                            (req.DownloadMode & 4) == 4, req.Actionmode,
                            proj,
                            dataworker,
                            controlType,
                            rpw,
                            ref isAbused,
                            proj.ExpiresAfterDay,
                            proj.DefaultLicenceInfo,
                            proj.DefaultMaxVersion,
                            req.LPVersion);
                        // This is set after processActivationTypes because that method returns a
                        // new result object, so a value set earlier would be lost. Only
                        // secure-mode requests get the project's new web activation state.
                        if (req.Actionmode == (int)TRequestAction.LPAC_Secure)
                        {
                            ret.NewWebActivationState = proj.NewWebActivationForModule;
                        }
                    }
                    else
                    {
                        log.Error("Request could not be stored");
                        ret.Returncode = (int)TASResult.AsDbInsert;
                    }
                }

            }
            catch (Exception e)
            {
                log.Error("Worker:AdvActivateModule failed.", e);
                ret.Returncode = (int)TASResult.AsDbSql;
            }
            if (!isAbused || DraleLiaConstants.ignoreAbusiveForReturncode(ret.Returncode))
            {
                ret.Ticket = SWUtil.getTicket(sCallTicketKey1 + sCallTicketKey2 + sCallTicketKey3);
            }
            else
            {
                ret.Ticket = "###ABUSED###";
            }
            return ret;
        }


        /// <summary>
        /// Plain-string entry point. It finds the project, checks that the server licence allows
        /// this ctype, unpacks the parameter string with ASRPs, and sends the request to a wrapper
        /// based on its Requesttype text. Every failure, including a missing project, a refused
        /// ctype, an unpacking error or an exception, gives an empty string. An unsupported request
        /// type also gives an empty string, with only a log entry.
        /// </summary>
        public string ASReq(string projectname, int ctype, string parms, string ip, string reqID)
        {
            string ret = "";
            log.Debug("### ASReq");
            log.Debug("### projectname=" + projectname);
            log.Debug("### ctype=" + ctype);
            log.Debug("### parms='" + parms + "'");
            try
            {
                WebProject proj = ASConfiguration.Projects.findProject(projectname);
                if (proj == null)
                {
                    throw new Exception("Can not find project " + projectname);
                }
                // A refused ctype throws here, and the catch below turns that into an empty
                // result.
                if (!checkLicenceForCType(ctype))
                {
                    throw new Exception("Unsuffcient licence for type " + ctype + "!");
                }
                
                ASRPs myasrps = new ASRPs(ctype, proj);
                int parOk = myasrps.unpackParams(parms);
                if (parOk == (int)TASResult.AsOkay)
                {
                    //Request command interpreter
                    switch (myasrps.Requesttype)
                    {
                        // This request type is accepted but produces no output, so the caller gets
                        // the same empty string as on failure.
                        case "InitLic_Java":
                            break;
                        case "InitLic_Mac": //Start of an Init
                            ret = ASReq_InitLic(myasrps, ctype, ip, reqID);
                            break;
                        case "Ack": //Acknowledge of a serversite error
                            ret = ASReq_Ack(myasrps, ctype, ip, reqID);
                            break;
                        case "CheckModule_Mac":
                            ret = ASReq_CheckModule(myasrps, ctype, ip, reqID);
                            break;
                        default:
                            log.Error(LPUtils.outputID(reqID) + "Unsupported Request " + myasrps.Requesttype);
                            break;
                    }
                }
                else
                {
                    log.Error(LPUtils.outputID(reqID) + "Unpacking Parameter failed with error " + parOk);
                    ret = "";
                }
            }
            catch (Exception e)
            {
                log.Error(LPUtils.outputID(reqID) + "Worker:ASReq failed.", e);
                ret = "";
            }
            return ret;
        }

        /// <summary>
        /// Turns unpacked init parameters into an LPAdvRequest through CallInitLicence and runs
        /// AdvActivateModule without a ticket check, passing ctype as the control type and the
        /// unpacked RPW as the password. The acknowledge number, return code, message and licence
        /// data are copied back and serialised by getResultString.
        /// </summary>
        private string ASReq_InitLic(ASRPs asrps, int ctype, string ip, string reqID)
        {
            string ret = "";
            CallInitLicence cil = new CallInitLicence(asrps);
            LPAdvRequest req = new LPAdvRequest();
            cil.fillAdvRequest(req);
            LPAdvResult result = this.AdvActivateModule(req, ip, false, reqID, ctype, asrps.RPW);
            cil.Ack = result.Ack;
            cil.Returncode = result.Returncode;
            cil.ReturnMessage = result.Errormessage;
            cil.Licfile = result.licData;
            ret = cil.getResultString();
            return ret;
        }

        /// <summary>
        /// Works like ASReq_InitLic but uses CallCheckModule, and also copies the web activation
        /// state and both validation dates into the response. The web activation state is only
        /// filled by AdvActivateModule for secure-mode requests, so other action modes return the
        /// result object's default.
        /// </summary>
        private string ASReq_CheckModule(ASRPs asrps, int ctype, string ip, string reqID)
        {
            string ret = "";
            CallCheckModule chm = new CallCheckModule(asrps);
            LPAdvRequest req = new LPAdvRequest();
            chm.fillAdvRequest(req);
            LPAdvResult result = this.AdvActivateModule(req, ip, false, reqID, ctype, asrps.RPW);
            chm.Ack = result.Ack;
            chm.Returncode = result.Returncode;
            chm.ReturnMessage = result.Errormessage;
            chm.NewWebActivationState = result.NewWebActivationState;
            chm.NextValidation = result.NextValidation;
            chm.EndValidation = result.EndValidation;
            ret = chm.getResultString();
            return ret;
        }

        /// <summary>
        /// Passes an empty ticket to Acknowledge, which does not read its ticket parameter.
        /// Acknowledge accepts the request only if its IP matches the one stored with the original
        /// request. ReturnMessage is always empty, so the caller only gets the numeric code.
        /// </summary>
        private string ASReq_Ack(ASRPs asrps, int ctype, string ip, string reqID)
        {
            string ret = "";
            CallAcknowledge ack = new CallAcknowledge(asrps);
            
            int result = this.Acknowledge(ip, "", ack.AckID, ack.Success, reqID);
            ack.Returncode = result;
            ack.ReturnMessage = "";
            ret = ack.getResultString();
            return ret;
        }


        /// <summary>
        /// When the project checks activation keys, the key is run through
        /// checkIncreaseAndSecureEntry as an activation-key entry with no module, using the
        /// project's key occurrence limit and key-required flag. When key checking is off, only the
        /// request is stored and AsOkay is returned. onlyStoreRequest is cleared before the check
        /// because the check may create or update an activation, and the check can set it again on
        /// refusal.
        /// </summary>
        public LPAdvResult doCheckKey(string project, string entrykey, WebProject proj, DataWorker dw, 
            ref bool isAbused, int days, string licenceinfo, string maxversion, string currentversion)
        {
            LPAdvResult ret = new LPAdvResult();
            ret.Returncode = (int)TASResult.AsOkay;
            log.Debug("called doCheckKey(" + project + ", " + entrykey + ", Request="
                + dw.getWASRequestID() + ")...");
            try
            {
                if (proj.CheckActivationKeys)
                {
                    dw.onlyStoreRequest = false;

                    ret.Returncode = this.checkIncreaseAndSecureEntry(project, "", entrykey,
                        TLicTableKeyType.LTKT_ActivationKey, proj.NoOfAllowedKeyOccur,
                        proj.ActivationKeyRequired, (int)TWASHistRequest.WASHIST_ActivateModule, dw, 
                        ref isAbused, days, licenceinfo, maxversion, currentversion);
                }
                else
                {
                    dw.onlyStoreRequest = true;
                    log.Warn("Key checking is off...");
                }
            }
            catch (Exception ex)
            {
                log.Error("doCheckKey failed.", ex);
                // Exceptions become CriticalError here, so processActivationTypes still reaches
                // storeAll with that code.
                ret.Returncode = (int)TASResult.CriticalError;
            }
            return ret;
        }

        /// <summary>
        /// Checks the entry as a module activation. On success it runs the project's external
        /// generator through ALGWorker to build keys for the module, registration name and
        /// installation code, then adds the keys, the validation dates and the web-sourced licence
        /// data to the result. A generator failure invalidates the try and returns the generator's
        /// code and message. With entry checks off, it returns AsOkay with no keys and only stores
        /// the request.
        /// </summary>
        public LPAdvResult doActivateModule(string project, string module, string entrykey, WebProject proj
            , string regname, string instcode, int usedCopyProtection, DataWorker dw, string lvsname, string code,
            ref bool isAbused, int days, string licenceinfo, string maxversion, string currentversion)
        {
            LPAdvResult ret = new LPAdvResult();
            ret.Returncode = (int)TASResult.AsOkay;
            log.Debug("called doActivateModule(project=" + project + ", module=" + module +
                ", entrykey=" + entrykey + ", request=" + dw.getWASRequestID() + ", regname=" + regname +
                ", instcode=" + instcode + ", usedCopyProtection= " +
                Convert.ToString(usedCopyProtection) + ")...");
            try
            {
                if (proj.CheckEntries)
                {
                    dw.onlyStoreRequest = false;
                    ret.Returncode = this.checkIncreaseAndSecureEntry(project, module, entrykey,
                        TLicTableKeyType.LTKT_Module, proj.NoOfAllowedEntryOccur,
                        proj.EntryRequired, (int)TWASHistRequest.WASHIST_ActivateModule, dw, ref isAbused, days, licenceinfo, maxversion, currentversion);
                    if (ret.Returncode == (int)TASResult.AsOkay)
                    {
                        log.Debug("Now do ALG...");
                        ALGWorker alg = new ALGWorker();
                        ALGkeys keyarray = new ALGkeys();
                        string errmess = "";
                        int retALG = alg.execALG(proj.GeneratorPath, proj.GeneratorApp, proj.GeneratorConfig,
                            module, regname, instcode, usedCopyProtection, ref keyarray, ref errmess);
                        if (retALG == (int)TASResult.AsOkay)
                        {
                            string keys = "";
                            // The key protocolling result replaces the return code, but the
                            // validation dates and licence data below are still filled even when
                            // that result is not okay.
                            ret.Returncode = keyarray.returnAndProtocollAnswerKeys(dbp, dw, usedCopyProtection, ref keys);
                            ret.Keys = keys;
                            log.Debug("returnAndProtocollAnswerKeys returns " + Convert.ToString(ret.Returncode));
                            ret.NextValidation = dw.getNextValidation(proj, module);
                            ret.EndValidation = dw.getEndValidation(proj, module);
                            int idLVS = 0;
                            // Passes the Web source-type constant where doCheckModule passes the
                            // client's download mode, and always asks for non-Unicode data.
                            ret.licData = dw.getLicData((int)TLicValueSetSourceType.LVSST_Web, false, lvsname, code, ref idLVS);
                            // The LVS id reported by getLicData is kept on the DataWorker before
                            // storeAll runs in processActivationTypes.
                            dw.downloadedLVS = idLVS;
                        }
                        else
                        {
                            // The current reactivation state is passed along, so invalidateTry is
                            // told whether this try had been treated as a reactivation.
                            dw.invalidateTry(TRequestType.LPRT_ActivateModule, dw.itIsAReactivation);
                            log.Error("execALG failed with error " + retALG + ": " + errmess);
                            ret.Returncode = retALG;
                            ret.Errormessage = errmess;
                        }
                    }
                    else
                    {
                        log.Debug("ActivateModule failed.");
                    }
                }
                else
                {
                    dw.onlyStoreRequest = true;
                    log.Warn("WASActivation check not activated.");
                }
            }
            catch (Exception ex)
            {
                log.Error("doActivateModule failed.", ex);
                ret.Returncode = (int)TASResult.CriticalError;
            }
            return ret;
        }

        /// <summary>
        /// Runs the same entry check as doActivateModule, also recorded under the ActivateModule
        /// history code. Only secure action mode runs the generator and returns keys. Other modes
        /// return empty keys but still return the validation dates and licence data. Unlike
        /// doActivateModule, licence data is fetched with the client's download mode and Unicode
        /// flag.
        /// </summary>
        public LPAdvResult doCheckModule(string project, string module, string entrykey, WebProject proj
            , string regname, string instcode, int usedCopyProtection, int downloadMode, bool useUnicode, 
            int actionmode, DataWorker dw, string lvsname, string code, ref bool isAbused, int days, string licenceinfo,string maxversion, string currentversion)
        {
            LPAdvResult ret = new LPAdvResult();
            ret.Returncode = (int)TASResult.AsOkay;
            log.Debug("called doCheckModule(project=" + project + ", module=" + module +
                ", entrykey=" + entrykey + ", request=" + dw.getWASRequestID() + ", regname=" + regname +
                ", instcode=" + instcode + ", usedCopyProtection= " +
                Convert.ToString(usedCopyProtection) + ", downloadMode= " + downloadMode +
                ", actionmode= " + actionmode + ")...");
            try
            {
                if (proj.CheckEntries)
                {
                    dw.onlyStoreRequest = false;
                    ret.Returncode = this.checkIncreaseAndSecureEntry(project, module, entrykey,
                        TLicTableKeyType.LTKT_Module, proj.NoOfAllowedEntryOccur,
                        proj.EntryRequired, (int)TWASHistRequest.WASHIST_ActivateModule, 
                        dw, ref isAbused, days, licenceinfo,maxversion,currentversion);
                    if (ret.Returncode == (int)TASResult.AsOkay)
                    {
                        // Only secure mode consumes generator output. A generator failure
                        // invalidates the try under the ActivateModule request type, as in
                        // doActivateModule.
                        if (actionmode == (int)TRequestAction.LPAC_Secure)
                        {
                            log.Debug("Now do ALG...");
                            ALGWorker alg = new ALGWorker();
                            ALGkeys keyarray = new ALGkeys();
                            string errmess = "";
                            int retALG = alg.execALG(proj.GeneratorPath, proj.GeneratorApp, proj.GeneratorConfig,
                                module, regname, instcode, usedCopyProtection, ref keyarray, ref errmess);
                            if (retALG == (int)TASResult.AsOkay)
                            {
                                string keys = "";
                                ret.Returncode = keyarray.returnAndProtocollAnswerKeys(dbp, dw, usedCopyProtection, ref keys);
                                ret.Keys = keys;
                                log.Debug("returnAndProtocollAnswerKeys returns " + Convert.ToString(ret.Returncode));
                                ret.NextValidation = dw.getNextValidation(proj, module);
                                ret.EndValidation = dw.getEndValidation(proj, module);
                                int idLVS = 0;
                                ret.licData = dw.getLicData(downloadMode, useUnicode, lvsname, code, ref idLVS);
                                dw.downloadedLVS = idLVS;
                            }
                            else
                            {
                                dw.invalidateTry(TRequestType.LPRT_ActivateModule, dw.itIsAReactivation);
                                log.Error("execALG failed with error " + retALG + ": " + errmess);
                                ret.Returncode = retALG;
                                ret.Errormessage = errmess;
                            }
                        }
                        else
                        {
                            // Non-secure check: no keys are generated, but the entry check above
                            // has already counted the use and written history.
                            ret.Keys = "";
                            ret.NextValidation = dw.getNextValidation(proj, module);
                            ret.EndValidation = dw.getEndValidation(proj, module);
                            int idLVS = 0;
                            ret.licData = dw.getLicData(downloadMode, useUnicode, lvsname, code, ref idLVS);
                            dw.downloadedLVS = idLVS;
                        }
                    }
                    else
                    {
                        log.Debug("doCheckModule failed.");
                    }
                }
                else
                {
                    dw.onlyStoreRequest = true;
                    log.Warn("WASActivation check not activated.");
                }
            }
            catch (Exception ex)
            {
                log.Error("doCheckModule failed.", ex);
                ret.Returncode = (int)TASResult.CriticalError;
            }
            return ret;
        }

        /// <summary>
        /// Deactivates a whole licence through processDeactivate, with no module and the Licence
        /// key type. Any non-okay result, including an exception mapped to CriticalError, sets the
        /// acknowledge type to none, so no acknowledgement is expected for a failed deactivation.
        /// </summary>
        public LPAdvResult doDeactivateLicence(string project, string entrykey, DataWorker dw, WebProject proj)
        {
            LPAdvResult ret = new LPAdvResult();
            ret.Returncode = (int)TASResult.AsOkay;
            log.Debug("called doDeactivateLicence(" + project + ", " + entrykey + ", Act="
                + dw.getWASRequestID() + ")...");
            try
            {
                ret.Returncode = dw.processDeactivate(project, "", entrykey,
                    TLicTableKeyType.LTKT_Licence, proj);
            }
            catch (Exception ex)
            {
                log.Error("doDeactivateLicence failed.", ex);
                ret.Returncode = (int)TASResult.CriticalError;
            }
            if (ret.Returncode != (int)TASResult.AsOkay)
            {
                dw.setAckType((int)TWASAck.WACK_None);
            }
            return ret;
        }

        /// <summary>
        /// Deactivates one module. When that succeeds and the client sent licence data, the data is
        /// parsed by the DataWorker's licence uploader as a client-sourced LVS tied to the current
        /// activation, using the project's multiple-LVS, default-name and overwrite settings.
        /// useLicUploader is set before parsing so the DataWorker knows its uploader holds data. A
        /// parse failure code becomes the result and clears the acknowledge type.
        /// </summary>
        public LPAdvResult doDeactivateModule(string project, string module, string entrykey,
            string licData, string lvsname, string code, DataWorker dw, WebProject proj)
        {
            LPAdvResult ret = new LPAdvResult();
            ret.Returncode = (int)TASResult.AsOkay;
            log.Debug("called doDeactivateModule(" + project + ", " + module + ", " + entrykey + ", Act="
                + dw.getWASRequestID() + ")...");
            try
            {
                ret.Returncode = dw.processDeactivate(project, module, entrykey,
                    TLicTableKeyType.LTKT_Module, proj);
                if (ret.Returncode == (int)TASResult.AsOkay)
                {
                    if (!licData.Equals(""))
                    {
                        dw.useLicUploader = true;
                        // The activation id is read from dw.act, which processDeactivate must have
                        // loaded. A null act throws and is reported as CriticalError.
                        ret.Returncode = dw.licuploader.buildObjectsFromTransportstring(dbp, lvsname, licData,
                            dw.act.getFieldByName("idWASActivation").AsInteger, (int)TLicValueSetSourceType.LVSST_Client,
                            code, proj.MultipleLVS, proj.LvsDefaultName, proj.LvsOverwriteServerChanges);
                    }
                    else
                    {
                        log.Debug("No licence data to save in DeactivateModule");
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("doDeactivateModule failed.", ex);
                ret.Returncode = (int)TASResult.CriticalError;
            }
            if (ret.Returncode != (int)TASResult.AsOkay)
            {
                dw.setAckType((int)TWASAck.WACK_None);
            }
            return ret;
        }

        /// <summary>
        /// Passes the check entirely to DataWorker.processCheckLicence, which fills keys and an
        /// error message through ref parameters and may set isAbused. There is no try/catch here,
        /// so an exception reaches the calling entry point's catch and skips storeAll.
        /// </summary>
        public LPAdvResult doCheckLicence(string project, string entrykey, string product, 
            string regname, int usedCopyProtection, string instcode, WebProject proj, DataWorker dw,
            ref bool isAbused, string currentversion)
        {
            LPAdvResult ret = new LPAdvResult();
            ret.Returncode = (int)TASResult.AsOkay;
            log.Debug("called doCheckLicence(" + project + ", " + entrykey + ", Request="
                + dw.getWASRequestID() + ")...");
            string keysAsString = "";
            string errmess = "";
            ret.Returncode = dw.processCheckLicence(project, entrykey, product, regname, usedCopyProtection,
                instcode, proj, ref keysAsString, ref errmess, ref isAbused,
                proj.ExpiresAfterDay,proj.DefaultLicenceInfo, proj.DefaultMaxVersion, currentversion);
            
            ret.Keys = keysAsString;
            ret.Errormessage = errmess;
            return ret;
        }

        /// <summary>
        /// Needs the project's CheckInits switch. Unlike the other handlers, a disabled switch
        /// gives AsInitNotActive, not AsOkay. The system id is checked as an Init entry against the
        /// project's init occurrence limit and InitSystemIDRequired, under the InitLicence history
        /// code. On success, the project XML for the given control type and password is returned as
        /// licData. If building the XML fails, the try is invalidated and its code is returned.
        /// </summary>
        public LPAdvResult doInitLicence(string project, string entrykey, int controltype, string pw,
            WebProject proj, DataWorker dw, ref bool isAbused, int days, string licenceinfo, string maxversion, string currentversion)
        {
            LPAdvResult ret = new LPAdvResult();
            ret.Returncode = (int)TASResult.AsOkay;
            log.Debug("called doInitLicence(" + project + ", " + entrykey + ", ct=" + controltype + ", Request="
                + dw.getWASRequestID() + ")...");
            try
            {
                if (proj.CheckInits)
                {
                    dw.onlyStoreRequest = false;
                    ret.Returncode = this.checkIncreaseAndSecureEntry(project, "", entrykey,
                        TLicTableKeyType.LTKT_Init, proj.NoOfAllowedInitOccur,
                        proj.InitSystemIDRequired, (int)TWASHistRequest.WASHIST_InitLicence, dw, 
                        ref isAbused, days,licenceinfo,maxversion,currentversion);
                    if (ret.Returncode == (int)TASResult.AsOkay)
                    {
                        string keysAsString = "";
                        int result = proj.getProjectXMLasString(controltype, pw, ref keysAsString);
                        if (result == (int)TASResult.AsOkay)
                        {
                            ret.licData = keysAsString;
                        }
                        else
                        {
                            dw.invalidateTry(TRequestType.LPRT_InitLicence, dw.itIsAReactivation);
                            log.Error("getProjectXMLasString failed with error " + result);
                            ret.Returncode = result;
                        }
                    }
                    else
                    {
                        log.Error("doInitLicence failed.");
                    }
                }
                else
                {
                    dw.onlyStoreRequest = true;
                    log.Error("CheckInit is not turned on...");
                    ret.Returncode = (int)TASResult.AsInitNotActive;
                }
            }
            catch (Exception ex)
            {
                log.Error("doInitLicence failed.", ex);
                ret.Returncode = (int)TASResult.CriticalError;
            }
            return ret;
        }

        /// <summary>
        /// Checks the licence entry under the Licence key type with no module and, on success,
        /// returns the activation's LicenceInfo field as licData. The acknowledge type is set to
        /// none whenever the check runs, so no acknowledgement follows. The code starts as
        /// CriticalError, so a project with entry checks switched off returns CriticalError and
        /// only stores the request.
        /// </summary>
        public LPAdvResult doCheckAndGetLicenceInfo(string project, string entrykey, WebProject proj,
            string regname, string instcode, int usedCopyProtection, DataWorker dw,
            ref bool isAbused, int days, string licenceinfo, string maxversion, string currentversion)
        {
            LPAdvResult ret = new LPAdvResult();
            ret.Returncode = (int)TASResult.CriticalError;
            log.Debug("called doCheckAndGetLicenceInfo(project=" + project +
                ", entrykey=" + entrykey + ", request=" + dw.getWASRequestID() + ", regname=" + regname +
                ", instcode=" + instcode + ", usedCopyProtection= " +
                Convert.ToString(usedCopyProtection) + ")...");
            try
            {
                if (proj.CheckEntries)
                {
                    dw.onlyStoreRequest = false;
                    ret.Returncode = this.checkIncreaseAndSecureEntry(project, "", entrykey,
                        TLicTableKeyType.LTKT_Licence, proj.NoOfAllowedEntryOccur,
                        proj.EntryRequired, (int)TWASHistRequest.WASHIST_ActivateModule, dw,
                        ref isAbused, days, licenceinfo, maxversion, currentversion);
                    if (ret.Returncode == (int)TASResult.AsOkay)
                    {
                        // dw.act is the activation loaded or created by
                        // checkIncreaseAndSecureEntry, so this read depends on that call having
                        // succeeded.
                        ret.licData = dw.act.getFieldByName("LicenceInfo").AsString;
                    }
                    else
                    {
                        log.Warn("doCheckAndGetLicenceInfo failed with " + ret.Returncode + ".");
                    }
                    dw.setAckType((int)TWASAck.WACK_None);
                }
                else
                {
                    dw.onlyStoreRequest = true;
                    log.Warn("WASActivation check not activated.");
                }
            }
            catch (Exception ex)
            {
                log.Error("doCheckModule failed.", ex);
                ret.Returncode = (int)TASResult.CriticalError;
            }
            return ret;
        }

        /// <summary>
        /// Decides whether an entry may be used and updates history to match. A negative activation
        /// count means a read error and gives ASReadActDb. A zero count leads to the new-entry
        /// rules, and a positive count leads to checkKeyOk on the found activation. Afterwards,
        /// success sets the history result to success with active 1. Any other code sets it to
        /// invalid with active 2 and clears the acknowledge type. These final steps also run after
        /// an exception, which gives CriticalError.
        /// </summary>
        private int checkIncreaseAndSecureEntry(string project, string module, string entrykey,
            int keytype, int maxTries, bool entryRequired, int hist_succ_code, DataWorker dw,
            ref bool isAbused, int days, string licenceinfo,string maxversion, string currentversion)
        {
            log.Debug("checkIncreaseAndSecureEntry(" + project + ", " + module + ", " + entrykey + ", type=" + keytype +
                ", maxTries=" + maxTries + ", request=" + dw.getWASRequestID() + ")...");
            int ret = (int)TASResult.AsOkay;
            try
            {
                int existing = dw.getNumberOfActivations(project, module, entrykey, keytype);
                if (existing >= 0)
                {
                    // No activation exists yet. A new one is created only when the key passes the
                    // sent-key test and the project does not require the entry to exist already.
                    if (existing == 0)
                    {
                        dw.onlyStoreRequest = false;
                        // Rejects an activation key that this service has already handed out in an
                        // answer for the same project. Such a key cannot be registered as a new
                        // entry and is reported as ASMaxUsageReached.
                        if (keytype == TLicTableKeyType.LTKT_ActivationKey)//only check sent keys when module to activate is a key
                        {
                            if ( dbp.existsRecord("select * from tblAnswer w, tblWASRequest a where a.Projectname = N'" + sqlEscape(project) + "' " +
                                "and w.idxWASRequest = a.idWASRequest and w.SentKey = N'" + sqlEscape(entrykey) + "' "))
                            {                               
                                log.Warn("This key was sent by the web service and is not allowed to be inserted directly");
                                dw.onlyStoreRequest = true;
                                ret = (int)TASResult.ASMaxUsageReached;
                            }
                        }
                        if (ret == (int)TASResult.AsOkay)
                        {
                            // With entryRequired, a key missing from the database is refused with
                            // ASEntryNotFound. Otherwise a new activation is created with the
                            // given expiry days, licence info and maximum version.
                            if (entryRequired)
                            {
                                log.Warn("Key " + entrykey + " could not be found in database!");
                                dw.onlyStoreRequest = true;
                                ret = (int)TASResult.ASEntryNotFound;
                            }
                            else
                            {
                                log.Debug("This key is a new one.");
                                dw.onlyStoreRequest = false;
                                dw.createWASActivation(project, module, entrykey, keytype,
                                    days, licenceinfo, maxversion);
                            }
                        }
                    }
                    else
                    {
                        //WASActivation already exsists...
                        dw.onlyStoreRequest = false;
                        // The project is looked up again here. A project missing from the
                        // configuration gives CriticalError even though the activation exists.
                        dw.processFoundActivation();
                        Instcodes tIC = new Instcodes();
                        WebProject proj = ASConfiguration.Projects.findProject(project);
                        if (proj != null)
                        {
                            // checkKeyOk receives the allowed number of tries and the caller's
                            // version, returns a key status and can raise isAbused.
                            int checkKey = dw.act.checkKeyOk(maxTries, ref isAbused, currentversion);
                            switch (checkKey)
                            {
                                // With tries used up, access continues only as a reactivation.
                                // isThisAReActivation compares this request's installation codes
                                // with the stored ones using the project's type list, minimum
                                // number of identical codes and local-code setting. A match is
                                // logged through enterHistoryWithoutTry. Anything else gives
                                // ASMaxUsageReached.
                                case (int)TKeyStatus.LPKS_TriesExceeded:
                                    if (proj.AllowReactivation)
                                    {
                                        if (tIC.isThisAReActivation(dbp, dw.getWASActivationID(), dw.req,
                                            proj.CheckInstCodeTypes, proj.MinIdenticalInstcodes, proj.IgnoreLocalInstCodes))
                                        {
                                            dw.itIsAReactivation = true;
                                            log.Info("Reactivation of key");
                                            dw.enterHistoryWithoutTry(hist_succ_code,true);
                                        }
                                        else
                                        {
                                            log.Info("This key is already used and the call does not match an AllowReactivation condition");
                                            ret = (int)TASResult.ASMaxUsageReached;
                                        }
                                    }
                                    else
                                    {
                                        log.Info("This key is already used and AllowReactivation is turned off");
                                        ret = (int)TASResult.ASMaxUsageReached;
                                    }
                                    break;
                                case (int)TKeyStatus.LPKS_Locked:
                                    log.Info("This key is locked");
                                    ret = (int)TASResult.ASKeyLocked;
                                    break;
                                // An unknown key status is reported to the client as
                                // ASMaxUsageReached, not as an internal error.
                                case (int)TKeyStatus.LPKS_Unknown:
                                    log.Warn("Unknown error in CheckKeyOk");
                                    ret = (int)TASResult.ASMaxUsageReached;
                                    break;
                                case (int)TKeyStatus.LPKS_Expired:
                                    log.Info("This key has expired");
                                    ret = (int)TASResult.ASKeyExpired;
                                    break;
                                case (int)TKeyStatus.LPKS_Outdated:
                                    log.Info("The version is outdated");
                                    ret = (int)TASResult.ASKeyOutdated;
                                    break;
                                // Unlimited keys still pass through enterHistoryAndIncTries, so
                                // their use is written to history.
                                case (int)TKeyStatus.LPKS_UsageInfinit:
                                    log.Debug("Infinite usage of key");
                                    dw.enterHistoryAndIncTries(hist_succ_code, false);
                                    break;
                                // The reactivation test runs first, so a matching machine goes
                                // through enterHistoryWithoutTry and not enterHistoryAndIncTries.
                                // Because of the &&, the installation codes are only queried when
                                // the project allows reactivation.
                                case (int)TKeyStatus.LPKS_CanUse:
                                    if (proj.AllowReactivation &&
                                        tIC.isThisAReActivation(dbp, dw.getWASActivationID(), dw.req,
                                            proj.CheckInstCodeTypes, proj.MinIdenticalInstcodes, proj.IgnoreLocalInstCodes))
                                    {
                                        dw.itIsAReactivation = true;
                                        log.Debug("Key exists and is now reactivated");
                                        dw.enterHistoryWithoutTry(hist_succ_code,true);
                                    }
                                    else
                                    {
                                        log.Debug("Key exists but can be used another time");
                                        dw.enterHistoryAndIncTries(hist_succ_code, false);
                                    }
                                    break;
                                default:
                                    // Any status not handled above becomes CriticalError, so a new
                                    // TKeyStatus value needs its own case here.
                                    log.Debug("Unknown returncode of checkKeyok: " + checkKey);
                                    ret = (int)TASResult.CriticalError;
                                    break;
                            }
                        }
                        else
                        {
                            log.Error("Error in checkIncreaseAndSecureEntry: Project '" + project + "' is not configured!");
                            ret = (int)TASResult.CriticalError;
                        }
                    }
                }
                else
                {
                    log.Error("Error at reading from tblWASActivation");
                    ret = (int)TASResult.ASReadActDb;
                }
            }
            catch (Exception ex)
            {
                log.Error("checkIncreaseAndSecureEntry failed", ex);
                ret = (int)TASResult.CriticalError;
            }
            log.Debug("checkIncreaseAndSecureEntry returns " + ret);
            // The flag may already be true from the global setting, so this warning does not prove
            // that this call raised it.
            if (isAbused)
            {
                log.Warn("  Activation is marked as 'abused'!");
            }
            if (ret == (int)TASResult.AsOkay)
            {
                dw.setHistResult((int)TWASHistRequestResult.WASHR_Success);
                dw.setHistActive(1);
            }
            else
            {
                dw.setHistResult((int)TWASHistRequestResult.WASHR_Invalid);
                dw.setHistActive(2);
                dw.setAckType((int)TWASAck.WACK_None);
            }
            return ret;
        }

        /// <summary>
        /// Parses a transport string into licence objects, then stores them. The wasacts and
        /// storeNewActivation arguments are passed to the store step. idLVS is reset to 0 and set
        /// to the stored LVS id only when both steps succeed. The first failing step's code is
        /// returned, and exceptions give CriticalError.
        /// </summary>
        public int doUploadLic(string lvsname, string lic, int idWASActivation, int sourcetype,
            string code, WASActivations wasacts, bool storeNewActivation,
            bool bMultipleLVS, string lvsDefaultName, bool bLvsOverwriteServerChanges, ref int idLVS)
        {
            int ret = (int)TASResult.AsOkay;
            idLVS = 0;
            log.Debug("called doUploadLic(LVSName=" + lvsname + ")...");
            try
            {
                LicUploader luploader = new LicUploader();
                ret = luploader.buildObjectsFromTransportstring(dbp, lvsname, lic, idWASActivation,
                    sourcetype, code, bMultipleLVS, lvsDefaultName, bLvsOverwriteServerChanges);
                if (ret == (int)TASResult.AsOkay)
                {
                    ret = luploader.storeUploadedLic(dbp, true, idWASActivation, wasacts, storeNewActivation);
                    if (ret == (int)TASResult.AsOkay)
                    {
                        idLVS = luploader.getIDofLicValueSet();
                        log.Debug("Successfully stored uploaded licence data");
                    }
                    else
                    {
                        log.Error("Storing objects from transport string failed with error " + ret);
                    }
                }
                else
                {
                    log.Error("Building objects from transport string failed with error " + ret);
                }
            }
            catch (Exception ex)
            {
                log.Error("doUploadLic failed", ex);
                ret = (int)TASResult.CriticalError;
            }
            log.Debug("doUploadLic returns " + ret);
            return ret;
        }

        /// <summary>
        /// Builds a transport string for the named LVS of an activation. full selects a full
        /// download, and useUnicode is passed to downloadLic along with the other settings. On
        /// failure licData is emptied. idLVS is passed straight through to downloadLic.
        /// </summary>
        public LPAdvResult doDownloadLic(string lvsname, int idWASActivation, int sourcetype, bool full,
            bool useUnicode, string code, bool bMultipleLVS, ref int idLVS)
        {
            LPAdvResult ret = new LPAdvResult();
            ret.Returncode = (int)TASResult.AsOkay;
            log.Debug("called doDownloadLic(LVSName=" + lvsname + ", sourcetype=" + sourcetype + ", full=" + full + ")...");
            try
            {
                LicUploader luploader = new LicUploader();
                string transportString = "";
                ret.Returncode = luploader.downloadLic(dbp, lvsname, idWASActivation, sourcetype,
                    full, useUnicode, code, ref transportString, bMultipleLVS, ref idLVS);
                if (ret.Returncode == (int)TASResult.AsOkay)
                {
                    ret.licData = transportString;
                }
                else
                {
                    ret.licData = "";
                    log.Error("downloading Licence failed with error " + ret.Returncode);
                }
            }
            catch (Exception ex)
            {
                log.Error("doDownloadLic failed", ex);
                ret.Returncode = (int)TASResult.CriticalError;
            }
            log.Debug("doDownloadLic returns " + ret.Returncode);
            return ret;
        }

        /// <summary>
        /// Completes or reverses a pending acknowledgement. The acknowledgement row must exist and
        /// its request must have been recorded from the same IP string as this call, otherwise the
        /// result is ASWrongIPOrNotFound. A positive acknowledgement just deletes the row. A
        /// negative one first runs doAllRollbacks and deletes the row only if the rollback
        /// succeeded, so a failed rollback leaves it pending. The ticket and reqID parameters are
        /// not read.
        /// </summary>
        public int Acknowledge(string ip, string ticket, int ackID, bool ok, string reqID)
        {
            int ret = (int)TASResult.AsOkay;
            try
            {
                log.Info("Called Acknowledge from ip " + ip);
                if (dbp.existsRecord("select * from tblToAcknowledge t, tblWASRequest a where t.idToAcknowledge = " +
                    ackID + " and t.idxWASRequest = a.idWASRequest and a.IPAddress = N'" + sqlEscape(ip) + "'"))
                {
                    log.Info("IP " + ip + " of Acknowledge and WASRequest do match");
                    if (!ok)
                    {
                        log.Debug("negative Acknowledge, do rollback...");
                        ToAcknowledges toAcks = new ToAcknowledges();
                        if (toAcks.readCollFromDB(dbp, "select * from tblToAcknowledge where idToAcknowledge = " + ackID))
                        {
                            ret = toAcks.doAllRollbacks(dbp);
                        }
                        else
                        {
                            log.Error("Can not read ToAcknowledge record.");
                            ret = (int)TASResult.ASReadActDb;
                        }
                    }
                    if (ret == (int)TASResult.AsOkay)
                    {
                        if (dbp.execQuery("delete from tblToAcknowledge where idToAcknowledge = " + ackID))
                        {
                            log.Debug("ToAcknowledge entry removed.");
                        }
                        else
                        {
                            log.Error("Failed to remove ToAcknowledge entry.");
                            ret = (int)TASResult.AsDbInsert;
                        }
                    }
                }
                else
                {
                    log.Error("Acknowledge for non-existent record or from wrong ip.");
                    ret = (int)TASResult.ASWrongIPOrNotFound;
                }
            }
            catch (Exception ex)
            {
                log.Error("Acknowledge failed", ex);
                ret = (int)TASResult.AsDbSql;
            }
            return ret;
        }

        /// <summary>
        /// Always returns 0, because refresh catches and logs its own errors.
        /// </summary>
        public int Refresh(string reqID)
        {
            this.refresh();
            return 0;

        }

        /// <summary>
        /// FullName gives the assembly's display name with version, culture and public key token.
        /// The short form gives only the version number.
        /// </summary>
        public string Version(bool fullInfo, string reqID)
        {
            string ret;
            if (fullInfo)
            {
                ret = System.Reflection.Assembly.GetExecutingAssembly().GetName().FullName;
            }
            else
            {
                ret = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }
            log.Info("Called Version returns " + ret);
            return ret;
        }

        /// <summary>
        /// Builds a readable diagnostic report. Configuration is refreshed first, then it checks
        /// the log config file, the service config file or a non-empty pconfig folder beside it,
        /// database read and write, the schema version, and the project settings. When all of that
        /// passes and both a project and a module are given, it ends with a real AdvActivateModule
        /// call. Any check that fails clears allOk, which picks the closing sentence. Exceptions
        /// are added to the text, never thrown.
        /// </summary>
        public string TestConfiguration(string project, string moduleID, string reqID)
        {
            string ret = "";
            bool allOk = true;
            try
            {
                log.Info("Called TestConfiguration for project " + project + "/" + moduleID);
                this.refresh();
                //test log file config
                ret += "Checking log.config: \n";
                string cfg = SWUtil.getAppConfig("logconfig", "log.config", true);
                if ( System.IO.File.Exists(cfg))
                {
                    ret += "configured file '" + cfg + "' found.\n";
                }
                else
                {
                    ret += ">>> configured file '" + cfg + "' NOT found.\n";
                    allOk = false;
                }
                //test ws config file
                bool cfgOk = false;
                ret += "Checking licprotectorws.config: \n";
                string lpconfigfile = SWUtil.getAppConfig("licprotectorwsconfig", "licprotectorws.config", true);
                if (System.IO.File.Exists(lpconfigfile))
                {
                    ret += "configured file '" + lpconfigfile + "' found.\n";
                    cfgOk = true;
                }
                // The folder is derived from the config path even when that file is missing. The
                // configuration counts as found if either the file exists or the pconfig folder
                // contains at least one file.
                System.IO.FileInfo fi = new System.IO.FileInfo(lpconfigfile);
                string configfiledir = SWUtil.fitPath(fi.Directory.FullName) + "pconfig";
                System.IO.DirectoryInfo dre = new System.IO.DirectoryInfo(configfiledir);
                if (dre.Exists)
                {
                    System.IO.FileInfo[] pfi = dre.GetFiles();
                    if (pfi.Length > 0)
                    {
                        ret += "configfiles in '" + configfiledir + "' found.\n";
                        cfgOk = true;
                    }
                }
                if (!cfgOk)
                {
                    ret += ">>> no configs found. Provide pconfig directory with project configuration files.\n";
                    allOk = false;
                }


                //test DB connection
                ret += "Checking database: \n";
                try
                {
                    // The database is opened only if it is not open yet. Any exception in this
                    // block is reported as a connection failure and does not stop the project
                    // checks.
                    if (!dbp.Open)
                    {
                        dbp.open("", "", true);
                    }
                    WASRequests wrs = new WASRequests();
                    // The filter on id 0 makes this a test that the query runs, so success does
                    // not depend on any row existing.
                    if (wrs.readCollFromDB(dbp, "select * from tblWASRequest where idWASRequest = 0"))
                    {
                        ret += "  Reading...ok\n";
                    }
                    else
                    {
                        ret += "  Reading...failed\n";
                        allOk = false;
                    }
                    //test insert into tblWASRequest
                    if (allOk)
                    {
                        try
                        {
                            SJQuery q = dbp.SJQuery;
                            try
                            {
                                // A marker row is inserted and deleted at once. This test runs
                                // only when allOk is still true, which also depends on the file
                                // checks above, so a missing log config also skips the write test.
                                q.SQL = "insert into tblWASRequest(Projectname) values ('##only a test##')";
                                q.execSQL();
                                ret += "  Writing...ok\n";
                                q.SQL = "delete from tblWASRequest where Projectname = N'##only a test##'";
                                q.execSQL();
                            }
                            finally
                            {
                                q.setFree();
                            }
                        }
                        catch (Exception exi)
                        {
                            ret += "  >>> writing failed with '" + exi.Message + "'\n";
                            allOk = false;
                        }
                    }

                    //check DB version
                    int dbversion = dbp.getInt("select max(VersionNo) as maxvers from tblVersion", "maxvers", 0);
                    // getInt falls back to 0 when there is no version row, which is reported as
                    // too old. For example, a maximum VersionNo of 20499 fails and 20500 passes.
                    if (dbversion >= 20500)
                    {
                        ret += "  Version(" + dbversion + ")...ok\n";
                    }
                    else
                    {
                        ret += "  Version(" + dbversion + ") too old...failure\n";
                        allOk = false;
                    }
                }
                catch (Exception exdb)
                {
                    ret += "  >>> database connection failed with '" + exdb.Message + "'\n";
                    allOk = false;
                }

                //check project config            
                if (ASConfiguration.Projects.Count == 0)
                {
                    ret += "  >>> no projects configured in licprotectorws.config.\n";
                    allOk = false;
                }
                else
                {
                    if (project.Equals(""))
                    {
                        //test all projects
                        ret += "Checking all projects:\n";
                        // With no project named, every configured project appends its own test
                        // text. A single failure clears allOk.
                        for (int p = 0; p < ASConfiguration.Projects.Count; p++)
                        {
                            bool projTestOk = true;
                            bool noProjectAdmChange = false;
                            ret += ((WebProject)(ASConfiguration.Projects[p])).testConfiguration(
                                ref projTestOk,ref noProjectAdmChange);
                            // Equivalent to allOk && projTestOk, so one failing project keeps the
                            // overall result false.
                            allOk = allOk ? projTestOk : false;
                        }
                    }
                    else
                    {
                        //test given project
                        WebProject projectToTest = ASConfiguration.Projects.findProject(project);
                        if (projectToTest == null)
                        {
                            ret += "  >>> project '" + project + "' could not be found in config.\n";
                            allOk = false;
                        }
                        else
                        {
                            bool projTestOk = true;
                            bool noProjectAdmChange = false;
                            ret += projectToTest.testConfiguration(ref projTestOk, ref noProjectAdmChange);
                            allOk = allOk ? projTestOk : false;
                        }
                    }
                    // The live request only runs after every earlier check passed and both a
                    // project and a module id were supplied.
                    if (allOk && !project.Equals("") && !moduleID.Equals(""))
                    {
                        //testWebRequest
                        string ip = "127.0.0.1";
                        LPAdvRequest reqtest = new LPAdvRequest();
                        reqtest.Customername = "TestConfiguration";
                        reqtest.EMailAdr = "tester@test-mail.example";
                        // The timestamp makes the entry key differ per run, unless two runs format
                        // to the same time text. Because this is a full AdvActivateModule call,
                        // its request and any activation it creates are stored like real ones.
                        reqtest.EntryKey = "TestConfiguration-" + DateTime.Now.ToString();
                        // Thirteen semicolon-separated installation codes are supplied so that
                        // getValidInstcode can find a code of whichever type the project accepts.
                        reqtest.InstCodes = "11111111;22222222;33333333;44444444;55555555;" +
                            "66666666;77777777;88888888;99999999;10101010;11011011;12121212;13131313";
                        reqtest.LicFileDate = DateTime.Now;
                        reqtest.LicFileID = "1";
                        reqtest.LicFileVersion = 2300;
                        reqtest.LPVersion = "Test:3.1";
                        reqtest.Modulename = moduleID;
                        reqtest.OEMName = "TestConfiguration";
                        reqtest.Projectname = project;
                        reqtest.Requesttype = (int)TRequestType.LPRT_ActivateModule;
                        reqtest.RunNo = 1;
                        // The ticket is built from the incoming ticket key, so it passes the
                        // ticket check that the call below turns on with checkTicket set to true.
                        reqtest.Ticket = SWUtil.getTicket(sTicketKey1 + sTicketKey2 + sTicketKey3);
                        reqtest.LicData = "";
                        reqtest.LVSName = "";
                        reqtest.Code = "";
                        reqtest.Reseller = "License Protector Test";
                        reqtest.AppVersion = "0.0.0.0";
                        ret += "Test WebRegister for project " + project 
                            + " and module " + moduleID+":\n";
                        LPAdvResult resreq = this.AdvActivateModule(reqtest, ip, true, reqID);
                        if (resreq.Returncode == (int)TASResult.AsOkay)
                        {
                            // Keys comes as semicolon-separated pairs, and only the even positions
                            // are listed. For example, "A;x;B;y" reports 2 keys, A and B.
                            string[] akeys = resreq.Keys.Split(';');
                            ret += "  successful: Set WebActivation to " + Convert.ToString(resreq.NewWebActivationState)
                                + ". Created " + Convert.ToString(akeys.Length / 2) + " keys:\n";
                            for (int j = 0; j < akeys.Length; j += 2)
                            {
                                ret += "    Key " + Convert.ToString(j / 2 + 1) + ": " + akeys[j] + "\n";
                            }
                        }
                        else
                        {
                            ret += "  >>> failed with error " + Convert.ToString(resreq.Returncode) + "\n";
                            ret += "    " + resreq.Errormessage + "\n";
                            allOk = false;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                ret += "\n";
                ret += "Error at testing configuration: " + e.Message;
                allOk = false;
            }
            ret += "\n";
            ret += "\n";
            if (allOk)
            {
                ret += "No problem recognized at testing configuration. Continue with further setup tests.";
            }
            else
            {
                ret += ">>> Problem at testing configuration. Please correct and try again!";
            }
            return ret;
        }

        /// <summary>
        /// Stores customer details sent for a project and entry key. After checkCustomerinfo passes
        /// and sets the address type, every activation matching the key is handled. A primary
        /// address is saved and linked to each activation. Other address types create a
        /// primary-type record when none is linked yet, update the loaded one for AT_OtherUser, and
        /// otherwise leave it as it is. If no activation matches, the info is saved against the
        /// project and entry key alone. ret holds the outcome of the last activation handled.
        /// </summary>
        public int SendCustomerinfo(LPCustomerinfo cust, string reqID)
        {
            int ret = (int)TASResult.CriticalError;
             try
            {
                log.Info("Called SendCustomerinfo...");
                int addrType = TCustomerInfoType.AT_OtherUser;
                int retCheck = cust.checkCustomerinfo(ASConfiguration.Projects, ref addrType);
                if (retCheck != (int)TASResult.AsOkay)
                {
                    // A failed check gives ArgInvalid whatever the specific code from
                    // checkCustomerinfo was.
                    ret = (int)TASResult.ArgInvalid;
                }
                else
                {
                    WASActivations THEWAS = new WASActivations();
                    if (THEWAS.readCollFromDB(dbp, "select * from tblWASActivation where Projectname = N'" + sqlEscape(cust.Projectname) + "' and " +
                        " EntryKey = N'" + sqlEscape(cust.EntryKey) + "'"))
                    {
                        // The collections are used as ArrayLists, which gives them Count, indexing
                        // and Add.
                        if (((System.Collections.ArrayList)THEWAS).Count > 0)
                        {
                            //receive an updated customerinfo for EACH matching WASActivation
                            for (int i = 0; i < ((System.Collections.ArrayList)THEWAS).Count; i++)
                            {
                                // For a primary address, a new save and link row is made for each
                                // matching activation, without looking for an existing primary
                                // record first.
                                if (addrType == TCustomerInfoType.AT_PrimaryUser)
                                {
                                    CustomerInfos tCIs = new CustomerInfos();
                                    ret = cust.saveCustomerInfo(dbp, tCIs);
                                    if (ret == (int)TASResult.AsOkay)
                                    {
                                        if (((System.Collections.ArrayList)tCIs).Count > 0)
                                        {
                                            // The link uses the idCustomerInfo of tCIs[0] after
                                            // saveCustomerInfo, so the save must leave the stored
                                            // row at index 0. A failed link insert is only logged
                                            // and does not change ret.
                                            if (!dbp.execQuery("INSERT INTO [tblCustomerInfoWASActivation] " +
                                                "([idxCustomerInfo], [idxWASActivation]) " +
                                                "VALUES (" + ((CustomerInfo)((System.Collections.ArrayList)tCIs)[0]).getFieldByName("idCustomerInfo").AsInteger + ", " +
                                                ((WASActivation)((System.Collections.ArrayList)THEWAS)[i]).getFieldByName("idWASActivation").AsInteger + ")"))
                                            {
                                                log.Warn("CustomerInfoWASActivation entry could not be stored.");
                                            }
                                        }
                                        else
                                        {
                                            log.Warn("Internal Error: CustomerInfo struct is empty.");
                                        }
                                    }
                                }
                                else
                                {
                                    /// Each WASActivation should get an PrimaryUser. One WASActivation
                                    /// could have several other addresses e.g. billing addresses or other Users, but they
                                    /// could be changed for an active WASActivation.

                                    CustomerInfos tCIs = new CustomerInfos();
                                    //look if CustomerInfo is already useable for current WASActivation
                                    if (tCIs.readCollFromDB(dbp, "select * from tblCustomerInfo ci inner join tblCustomerInfoWASActivation cia " +
                                        " on ci.idCustomerInfo = cia.idxCustomerInfo where cia.idxWASActivation = " +
                                        ((WASActivation)((System.Collections.ArrayList)THEWAS)[i]).getFieldByName("idWASActivation").AsInteger +
                                        " and isnull(ci.AddressType, 1) = 1"))
                                    {
                                        // Records with AddressType null or 1 count as the primary
                                        // type here. When none is linked to this activation, the
                                        // incoming info is saved and linked in its place.
                                        if (((System.Collections.ArrayList)tCIs).Count == 0)
                                        {
                                            // there exists no primary address -> create it!
                                            ret = cust.saveCustomerInfo(dbp, tCIs);
                                            if (ret == (int)TASResult.AsOkay)
                                            {
                                                if (((System.Collections.ArrayList)tCIs).Count > 0)
                                                {
                                                    if (!dbp.execQuery("INSERT INTO [tblCustomerInfoWASActivation] " +
                                                        "([idxCustomerInfo], [idxWASActivation]) " +
                                                        "VALUES (" + ((CustomerInfo)((System.Collections.ArrayList)tCIs)[0]).getFieldByName("idCustomerInfo").AsInteger + ", " +
                                                        ((WASActivation)((System.Collections.ArrayList)THEWAS)[i]).getFieldByName("idWASActivation").AsInteger + ")"))
                                                    {
                                                        log.Warn("CustomerInfoWASActivation entry could not be stored.");
                                                    }
                                                }
                                                else
                                                {
                                                    log.Warn("Internal Error: CustomerInfo struct is empty.");
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // if found more than one  just change the data which were just loaded
                                            // else just do nothing when it shouldnt be overwritten (index 0)
                                            if (addrType == (int)TCustomerInfoType.AT_OtherUser)
                                            {
                                                // update of found entry                        
                                                log.Debug("Update of found CustomerInfo entry.");
                                                // saveCustomerInfo receives the collection loaded
                                                // above, so it works on those loaded rows. For other
                                                // non-primary types the loaded data is kept and ret
                                                // is set to AsOkay.
                                                ret = cust.saveCustomerInfo(dbp, tCIs);
                                            }
                                            else
                                            {
                                                // keep old entry                                
                                                log.Debug("Keeping FIRST CustomerInfo entry without updating.");
                                                ret = (int)TASResult.AsOkay;
                                            }
                                            //in this case the data of tCIs[0] has been changed and a update must 
                                            //be an implicit part of saveCustomerInfo
                                        }
                                    }
                                    else
                                    {
                                        ret = (int)TASResult.ASReadActDb;
                                        log.Error("Can not read CustomerInfo for '" + cust.Projectname +
                                            "', '" + cust.EntryKey + "'");
                                    }
                                }
                            }
                        }
                        else
                        {
                            // store CustomerInfo for Activationkey...
                            CustomerInfos tCIs = new CustomerInfos();
                            // Without an activation the info is keyed only by project and entry
                            // key, again limited to primary-type rows, so a later activation of
                            // this key does not pick up a link from this path.
                            if (tCIs.readCollFromDB(dbp,
                                "select * from tblCustomerInfo where Projectname = N'" + sqlEscape(cust.Projectname) + "' " +
                                "and EntryKey = N'" + sqlEscape(cust.EntryKey) + "' and isnull(AddressType, 1) = 1"))
                            {
                                ret = cust.saveCustomerInfo(dbp, tCIs);
                            }
                            else
                            {
                                ret = (int)TASResult.ASReadActDb;
                                log.Error("Can not read CustomerInfo for '" + cust.Projectname +
                                    "', '" + cust.EntryKey + "'");
                            }
                        }
                    }
                    else
                    {
                        ret = (int)TASResult.ASReadActDb;
                        log.Error("Can not read WASActivation for '" + cust.Projectname +
                            "', '" + cust.EntryKey + "'");
                    }
                }
            }
            catch (Exception e)
            {
                log.Error("Worker:SendCustomerinfo failed.", e);
                ret = (int)TASResult.AsDbSql;
            }
            return ret;
        }


        /// <summary>
        /// Uploads client licence data to an activation. A non-empty project name, a known project
        /// and a valid incoming ticket within the project's TicketValidMinutes are all required. An
        /// invalid ticket is reported as ASWrongIPOrNotFound. The request is recorded, the
        /// activation is looked up by project, module, key and key type, and the data goes to the
        /// first match. If nothing matches, a new activation is created only when DownloadMode asks
        /// for upload-and-create. storeAll always runs after the request is recorded, and its
        /// failure replaces only a successful code.
        /// </summary>
        public int UploadLic(LPAdvRequest req, string ip, string reqID)
        {
            int ret = (int)TASResult.AsOkay;
            bool multipleLVS = false;
            string lvsDefaultName = "default";
            bool bLvsOverwriteServerChanges = false;
            try
            {
                log.Info("Called UploadLic for project " +
                req.Projectname + ", module " + req.Modulename + ", id " + req.EntryKey + " / " +
                req.LVSName + " for type " + req.ActivationKeytype + " from ip " + ip);

                if (req.Projectname.Equals(""))
                {
                    log.Warn("Projectname in UploadLic is empty");
                    ret = (int)TASResult.ArgInvalid;
                }
                else
                {
                    WebProject proj = ASConfiguration.Projects.findProject(req.Projectname);
                    if (proj == null)
                    {
                        log.Warn("Projectname '" + req.Projectname + "' could not be found in config");
                        ret = (int)TASResult.ASProjectNotFound;
                    }
                    else
                    {
                        if (!SWUtil.isTicketValid(req.Ticket, WSWorker.sTicketKey1 + WSWorker.sTicketKey2
                            + WSWorker.sTicketKey3, proj.TicketValidMinutes))
                        {
                            log.Warn("Ticket in UploadLic is invalid");
                            ret = (int)TASResult.ASWrongIPOrNotFound;
                        }
                        // These project settings are copied even after a failed ticket check. That
                        // does not matter, because the non-okay ret skips the upload.
                        multipleLVS = proj.MultipleLVS;
                        lvsDefaultName = proj.LvsDefaultName;
                        bLvsOverwriteServerChanges = proj.LvsOverwriteServerChanges;
                    }
                }
                if (ret == (int)TASResult.AsOkay)
                {
                    DataWorker dataworker = new DataWorker(this.dbp, reqID);
                    dataworker.onlyStoreRequest = false;
                    if (dataworker.protocolAdvRequest(ip, req))
                    {
                        WASActivations wacts = new WASActivations();
                        string query = DataWorker.getSQLforActivation(req.Projectname,
                            req.Modulename, req.EntryKey, req.ActivationKeytype);
                        if (wacts.readCollFromDB(dbp, query))
                        {
                            if (((System.Collections.ArrayList)wacts).Count > 0)
                            {
                                int idLVS = 0;
                                // Only the first matching activation receives the data. wacts is
                                // not passed here, so the store step has no collection to extend.
                                ret = this.doUploadLic(req.LVSName, req.LicData, ((WASActivation)((System.Collections.ArrayList)wacts)[0]).getFieldByName("idWASActivation").AsInteger,
                                    (int)TLicValueSetSourceType.LVSST_Web, req.Code, null, false, multipleLVS, lvsDefaultName,
                                    bLvsOverwriteServerChanges, ref idLVS);
                                dataworker.uploadedLVS = idLVS;
                            }
                            else
                            {
                                // In this method DownloadMode works as the create-activation
                                // switch, compared with a TLicUploadCreateActivation value and not
                                // split into bits.
                                if (req.DownloadMode == TLicUploadCreateActivation.UCA_Upload_and_Create)
                                {
                                    log.Info("UploadLic created a new Activation...");
                                    WASActivation NEWWAS = new WASActivation();
                                    // The new activation is added to wacts before its fields are
                                    // set, and the collection is passed with storeNewActivation
                                    // true so the store step can save it along with the licence
                                    // data.
                                    NEWWAS.initObject(wacts);
                                    ((System.Collections.ArrayList)wacts).Add(NEWWAS);
                                    NEWWAS.getFieldByName("Projectname").AsString = req.Projectname;
                                    NEWWAS.getFieldByName("ModuleID").AsString = req.Modulename;
                                    NEWWAS.getFieldByName("Keytype").AsInteger = req.ActivationKeytype;
                                    NEWWAS.getFieldByName("Entrykey").AsString = req.EntryKey;
                                    int idLVS = 0;
                                    ret = this.doUploadLic(req.LVSName, req.LicData, ((WASActivation)((System.Collections.ArrayList)wacts)[0]).getFieldByName("idWASActivation").AsInteger,
                                        (int)TLicValueSetSourceType.LVSST_Web, req.Code, wacts, true,
                                        multipleLVS, lvsDefaultName, bLvsOverwriteServerChanges, ref idLVS);
                                    if (ret == (int)TASResult.AsOkay)
                                    {
                                        dataworker.uploadedLVS = idLVS;
                                    }
                                }
                                else
                                {
                                    log.Warn("Activation could not be located.");
                                    ret = (int)TASResult.ASEntryNotFound;
                                }
                            }
                        }
                        else
                        {
                            log.Warn("Activation could not be loaded.");
                            ret = (int)TASResult.ASReadActDb;
                        }
                        int AckNo = -1;
                        int back = dataworker.storeAll(ret, ref AckNo);
                        if (back != (int)TASResult.AsOkay)
                        {
                            log.Error("Storing failed!");
                        }
                        if (ret == (int)TASResult.AsOkay)
                        {
                            ret = back;
                        }
                    }
                    else
                    {
                        log.Error("Request could not be stored");
                        ret = (int)TASResult.AsDbInsert;
                    }
                }

            }
            catch (Exception e)
            {
                log.Error("Worker:UploadLic failed.", e);
                ret = (int)TASResult.AsDbSql;
            }
            return ret;
        }

        /// <summary>
        /// Returns stored licence data for an activation, with the same project and ticket checks
        /// as UploadLic. DownloadMode is split by bits: a low-two-bit value of 1 means a full
        /// download, and bit value 4 means Unicode. For example, 5 gives a full Unicode download
        /// and 2 gives a partial non-Unicode one. The result is replaced by doDownloadLic's result.
        /// storeAll always runs after the request is recorded, and a ticket is always issued with
        /// no abuse check.
        /// </summary>
        public LPAdvResult DownloadLic(LPAdvRequest req, string ip, string reqID)
        {
            LPAdvResult ret = new LPAdvResult();
            
            ret.Returncode = (int)TASResult.AsOkay;
            bool multipleLVS = false;
            try
            {
                log.Info("Called DownloadLic for project " +
                req.Projectname + ", module " + req.Modulename + ", id " + req.EntryKey + " / " +
                req.LVSName + " for type " + req.ActivationKeytype + " from ip " + ip);

                if (req.Projectname.Equals(""))
                {
                    log.Warn("Projectname in DownloadLic is empty");
                    ret.Returncode = (int)TASResult.ArgInvalid;
                }
                else
                {
                    WebProject proj = ASConfiguration.Projects.findProject(req.Projectname);
                    if (proj == null)
                    {
                        log.Warn("Projectname '" + req.Projectname + "' could not be found in config");
                        ret.Returncode = (int)TASResult.ASProjectNotFound;
                    }
                    else
                    {
                        if (!SWUtil.isTicketValid(req.Ticket, WSWorker.sTicketKey1 + WSWorker.sTicketKey2
                            + WSWorker.sTicketKey3, proj.TicketValidMinutes))
                        {
                            log.Warn("Ticket in UploadLic is invalid");
                            ret.Returncode = (int)TASResult.ASWrongIPOrNotFound;
                        }
                        multipleLVS = proj.MultipleLVS;
                    }
                }
                if (ret.Returncode == (int)TASResult.AsOkay)
                {
                    DataWorker dataworker = new DataWorker(this.dbp, reqID);
                    dataworker.onlyStoreRequest = true; //no activation required
                    if (dataworker.protocolAdvRequest(ip, req))
                    {
                        WASActivations wacts = new WASActivations();
                        string query = DataWorker.getSQLforActivation(req.Projectname,
                            req.Modulename, req.EntryKey, req.ActivationKeytype);
                        if (wacts.readCollFromDB(dbp, query))
                        {
                            if (((System.Collections.ArrayList)wacts).Count > 0)
                            {
                                int idLVS = 0;
                                ret = this.doDownloadLic(req.LVSName, ((WASActivation)((System.Collections.ArrayList)wacts)[0]).getFieldByName("idWASActivation").AsInteger,
                                    (int)TLicValueSetSourceType.LVSST_Web,
                                    ((req.DownloadMode & 3) == 1), (req.DownloadMode & 4) == 4, req.Code, multipleLVS, ref idLVS);
                                // Set after any download attempt, whether or not it succeeded.
                                dataworker.onlyStoreRequest = false; //include activation required for storing "download history entry"                            
                                dataworker.downloadedLVS = idLVS;
                            }
                            else
                            {
                                log.Warn("Activation could not be located.");
                                ret.Returncode = (int)TASResult.ASEntryNotFound;
                            }
                        }
                        else
                        {
                            log.Warn("Activation could not be loaded.");
                            ret.Returncode = (int)TASResult.ASReadActDb;
                        }
                        int AckNo = -1;
                        int back = dataworker.storeAll(ret.Returncode, ref AckNo);
                        if (back != (int)TASResult.AsOkay)
                        {
                            log.Error("Storing failed!");
                        }
                        if (ret.Returncode == (int)TASResult.AsOkay)
                        {
                            ret.Returncode = back;
                        }
                    }
                    else
                    {
                        log.Error("Request could not be stored");
                        ret.Returncode = (int)TASResult.AsDbInsert;
                    }
                }

            }
            catch (Exception e)
            {
                log.Error("Worker:DownloadLic failed.", e);
                ret.Returncode = (int)TASResult.AsDbSql;
            }
            ret.Ticket = SWUtil.getTicket(sCallTicketKey1 + sCallTicketKey2 + sCallTicketKey3);
            return ret;
        }

        /// <summary>
        /// Runs the project's key generator directly from order and config texts, but only for IP
        /// strings that checkALGCallIP accepts for the project. Only whether those texts are empty
        /// is logged. A null order or config throws on Trim and gives AsDbSql. Key and LicFile are
        /// filled only when doALGCall returns AsOkay.
        /// </summary>
        public ALGCallResult ALGCall(string ip, string projectname, string order, string config, string reqID)
        {
            ALGCallResult ret = new ALGCallResult();
            ret.Returncode = (int)TASResult.AsOkay;
            try
            {
                string orderText = "";
                if (order.Trim().Equals(""))
                {
                    orderText = "no order xml";
                }
                else
                {
                    orderText = "order xml is set";
                }

                string configText = "";
                if (config.Trim().Equals(""))
                {
                    configText = "no config xml";
                }
                else
                {
                    configText = "config xml is set";
                }


                log.Info("Called ALGCall for project " +
                    projectname + ", " + orderText + ", " + configText + " from ip " + ip);

                if (projectname.Equals(""))
                {
                    log.Warn("Projectname in ALGCall is empty");
                    ret.Returncode = (int)TASResult.ArgInvalid;
                }
                else
                {
                    WebProject proj = ASConfiguration.Projects.findProject(projectname);
                    if (proj == null)
                    {
                        log.Warn("Projectname '" + projectname + "' could not be found in config");
                        ret.Returncode = (int)TASResult.ASProjectNotFound;
                    }
                    else
                    {
                        if (proj.checkALGCallIP(ip))
                        {
                            ALGWorker algw = new ALGWorker();
                            ret.Returncode = algw.doALGCall(proj, order, config);
                            if (ret.Returncode == (int)TASResult.AsOkay)
                            {
                                ret.Key = algw.ALGCallKey;
                                ret.LicFile = algw.ALGCallLicFileString;
                            }
                        }
                        else
                        {
                            log.Warn("ALGCall from IP " + ip + " is not allowed. Change project configuration.");
                            ret.Returncode = (int)TASResult.ALGCallNotAllowed;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                log.Error("Worker:ALGCall failed.", e);
                ret.Returncode = (int)TASResult.AsDbSql;
            }
            return ret;
        }

        /// <summary>
        /// Decides whether the server licence allows a request channel. CTYPECLASSIC always returns
        /// false without logging, CTYPEMAC depends on isMacAllowed, and every other value depends
        /// on isWinAllowed.
        /// </summary>
        public bool checkLicenceForCType(int ctype)
        {
            bool isOk = false;
            switch (ctype)
            {
                case CTYPECLASSIC:
                    break;
                case CTYPEMAC:
                    isOk = ASConfiguration.isMacAllowed();
                    if (!isOk)
                    {
                        log.Error("Activation Server Licence does not allow calls for MAC mode.");
                    }
                    break;
                default:
                    isOk = ASConfiguration.isWinAllowed();
                    if (!isOk)
                    {
                        log.Error("Activation Server Licence does not allow calls for Win mode.");
                    }
                    break;
            }
            return isOk;
        }

        /// <summary>
        /// Plain-string licence check. It builds a CheckAndGetLicenceInfo request from the given
        /// fields, records it, and sends it through processActivationTypes. Success returns "0:"
        /// followed by the activation's licence info, and a handled failure returns the numeric
        /// code as text. When result is still empty, wsRC is returned as text, for example after a
        /// missing project or a failed insert. An abusive call gives ASWrongIPOrNotFound unless
        /// ignoreAbusiveForReturncode accepts wsRC.
        /// </summary>
        public string ChkLic(string projectname, int ctype, string entrykey, string sysid,
            string customer, string email, string version, string ip, string hostname, string reqID)
        {
            string result = "";
            int wsRC = (int)TASResult.AsDbSql;
            bool isAbused = ASConfiguration.AbuseProtectionAlwaysOn;
            try
            {
                log.Info(LPUtils.outputID(reqID) +
                "Called ChkLic for project " + projectname + "/" + ctype + " entry " + entrykey +                    
                    " from ip " + ip);

                WebProject proj = ASConfiguration.Projects.findProject(projectname);
                if (proj == null)
                {
                    wsRC = (int)TASResult.ASProjectNotFound;
                    throw new Exception("Can not find project " + projectname);
                }
                DataWorker dataworker = new DataWorker(this.dbp, reqID);
                LPAdvRequest tmpreq = new LPAdvRequest();

                tmpreq.Projectname = projectname;
                tmpreq.AppVersion = version;
                tmpreq.EntryKey = entrykey;
                tmpreq.Customername = customer;
                tmpreq.EMailAdr = email;
                tmpreq.SystemID = sysid;
                tmpreq.Requesttype = TRequestType.LPRT_CheckAndGetLicenceInfo;
                tmpreq.Hostname = hostname;

                // The installation code is the string hash of the system id in eight uppercase hex
                // digits. A hash of -1, for example, gives FFFFFFFF, and 255 gives 000000FF.
                int isc = sysid.GetHashCode();
                string instcode = isc.ToString("X8");
                tmpreq.InstCodes = instcode;
                //other parameters are not used but required for validRequest
                int instCodeType = (int)TInstCodeType.IC_MD5;

                // DownloadMode, Actionmode, Code and LicData are never set on tmpreq, so their
                // defaults reach processActivationTypes. The module and LVS name are passed as
                // empty strings.
                if (dataworker.protocolAdvRequest(ip, tmpreq))
                {
                    LPAdvResult ret = processActivationTypes(projectname,
                        "",
                        tmpreq.EntryKey,
                        tmpreq.Requesttype,
                        instcode,
                        instCodeType,
                        tmpreq.Customername,
                        "",
                        tmpreq.Code,
                        tmpreq.LicData,
                        tmpreq.DownloadMode & 3,
                        (tmpreq.DownloadMode & 4) == 4, tmpreq.Actionmode,
                        proj,
                        dataworker,
                        ctype,
                        "",
                        ref isAbused,
                        proj.ExpiresAfterDay,
                        proj.DefaultLicenceInfo,
                        proj.DefaultMaxVersion,
                        tmpreq.AppVersion
                        );
                    if (ret.Returncode == (int)TASResult.AsOkay)
                    {
                        // The licence info follows the "0:" prefix unchanged, so a caller can take
                        // everything after the first colon.
                        result = "0:" + ret.licData;
                    }
                    else
                    {
                        result = ret.Returncode.ToString();
                    }
                }
                else
                {
                    log.Error("Request could not be stored");
                    wsRC = (int)TASResult.AsDbInsert;
                }

            }
            catch (Exception e)
            {
                log.Error("Worker:ChkLic failed.", e);
                wsRC = (int)TASResult.AsDbSql;
            }
            // An abusive result replaces any text built above, including a successful "0:" answer,
            // with the numeric ASWrongIPOrNotFound code.
            if (isAbused && !DraleLiaConstants.ignoreAbusiveForReturncode(wsRC))
            {
                result = "";
                wsRC = (int)TASResult.ASWrongIPOrNotFound;
            }
            if (string.IsNullOrEmpty(result))
            {
                result = wsRC.ToString();
            }
            return result;
        }


    }

}
