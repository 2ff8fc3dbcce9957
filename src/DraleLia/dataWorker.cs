/*
 * Gathers, for one licence-server request, a request row, a history row, an acknowledgement row,
 * answer keys and activation rows in memory, fills them while the request is handled, and writes
 * them to the database in one transaction. A caller protocols the request first so that req
 * exists. It then calls createObjects to build the history and acknowledgement rows tied to that
 * request. Next comes one processing path (createWASActivation, processFoundActivation after
 * getNumberOfActivations, processCheckLicence or processDeactivate), which loads or creates the
 * activation and sets the history result and acknowledgement type. storeAll runs last. The methods
 * share req, act, hist and ack, so calling them out of this order reaches null fields.
 */
using System;
using System.Data.SqlClient;
using System.Web;

using AjaxPro;

using PelteLin.NET;


using log4net;
using System.Reflection;

namespace DraleLia
{
    public class DataWorker
    {

        /// <summary>
        /// Its own opened database object from the constructor; every read, every stored collection
        /// and the transaction in storeAll use it.
        /// </summary>
        private SJDBProperty dbp;

        /// <summary>
        /// Collection that the protocolRequest methods put req into; storeAll stores it last, so
        /// the request row is written even after the other rows are rolled back.
        /// </summary>
        private WASRequests reqs;
        public WASRequest req;
        /// <summary>
        /// Filled either by readCollFromDB in the lookup methods or by Add in the create paths; act
        /// is then taken from or added to it, and storeAll stores it first so that the activation
        /// id exists before it is copied into ack and hist.
        /// </summary>
        private WASActivations acts;
        public WASActivation act;
        /// <summary>
        /// Holds exactly the one History created in createObjects.
        /// </summary>
        private Histories hists;
        private History hist;
        /// <summary>
        /// Holds exactly the one ToAcknowledge created in createObjects; storeAll writes it only
        /// when its AckType is not atNothing.
        /// </summary>
        private ToAcknowledges acks;
        public ToAcknowledge ack;
        /// <summary>
        /// Answer rows added by addUnacknowledgedAnswerKey; storeAll writes them only when its
        /// errCode is 0.
        /// </summary>
        private Answers answs;

        public String requestID = "";
 
        /// <summary>
        /// Created in createObjects; storeAll calls storeUploadedLic on it only when useLicUploader
        /// is true.
        /// </summary>
        public LicUploader licuploader;

        public bool useLicUploader = false;

        /// <summary>
        /// Id of a LicValueSet sent to the client, usually taken from getLicData's idLVS; when
        /// above 0, storeAll sets the request's Downloaded flag and stamps LastDownloaded on that
        /// row.
        /// </summary>
        public int downloadedLVS = 0;

        /// <summary>
        /// Set by storeAll from the uploader after a successful upload (0 after a failed one); when
        /// above 0 the request gets Uploaded and the row gets LastUploaded.
        /// </summary>
        public int uploadedLVS = 0;

        public bool itIsAReactivation = false;

        /// <summary>
        /// When true, storeAll skips every table except the request; processDeactivate sets it when
        /// it has nothing to deactivate.
        /// </summary>
        public bool onlyStoreRequest = false;

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
     
        /// <summary>
        /// Builds a new SJDBProperty from the caller's connection string and opens it, so this
        /// instance works on its own database object rather than on the one passed in.
        /// </summary>
        public DataWorker(SJDBProperty dbp, String reqID)
        {
            this.dbp = new SJDBProperty("", dbp.ConnectionString); 
            this.dbp.open("", "");
            requestID = reqID;   
            // Created here so that protocolRequest can add the request to it before createObjects
            // runs.
            reqs = new WASRequests();
        }

        /// <summary>
        /// The finalizer runs only when the garbage collector collects the instance, so the
        /// connection stays open until then.
        /// </summary>
        ~DataWorker()
        {
            if (dbp != null)
                if (dbp.Open)
                    dbp.close();
        }

        /// <summary>
        /// Protocoll new request.
        /// </summary>
        public bool protocolRequest(string ip,  LPRequest webreq)
        {
            // The web request builds the request row, adds it to reqs and returns it; null means
            // it could not be built, and createObjects and every later method then have no request
            // to work on.
            req = webreq.protocolRequest(dbp, ip, reqs);
            return (req != null);
        }

        /// <summary>
        /// Protocoll new advaned request.
        /// </summary>
        public bool protocolAdvRequest(string ip,  LPAdvRequest webreq)
        {
            // Same as protocolRequest, for the advanced request type.
            req = webreq.protocolRequest(dbp, ip, reqs);
            return (req != null);
        }
        

        /// <summary>
        /// Requires req from a protocolRequest call. Builds one History and one ToAcknowledge, both
        /// linked to the request id, and empty collections for answers and activations. It returns
        /// false and builds nothing when req is null.
        /// </summary>
        public bool createObjects()
        {
            if (req != null)
            {
                hists = new Histories();
                hist = new History();
                hist.initObject(hists);
                hists.Add (hist);

                // Links the history to the request through the request's id field.
                hist.getFieldByName("idxWASRequest").AsInteger = req.getFieldByName("idWASRequest").AsInteger;


                acks = new ToAcknowledges();
                ack = new ToAcknowledge();
                ack.initObject(acks);
                acks.Add (ack );
                // atNothing keeps storeAll from writing the acknowledgement unless a processing
                // method later sets a real type.
                ack.getFieldByName("AckType").AsInteger = (int)BasicValues.ACKNOWLEDGETYPES.atNothing;
                ack.getFieldByName("idxWASRequest").AsInteger = req.getFieldByName("idWASRequest").AsInteger;

                answs = new Answers();

                acts = new WASActivations();

                licuploader = new LicUploader();

				return true;
            }
			// With nothing built, hist, ack and acts stay null, and the processing methods would
			// throw on them.
			log.Error ("No request-object availlable in DataWorker!");
			return false;
        }

        /// <summary>
        /// Doubles single quotes so the value can sit inside an N'...' literal: O'Neil becomes
        /// O''Neil. Null is returned unchanged.
        /// </summary>
        private static String escapeSql(string value)
        {
            return value == null ? value : value.Replace("'", "''");
        }

		/// <summary>
		/// Builds the lookup for one activation. An empty module matches ModuleID null, empty or
		/// 'Licence'; an empty entrykey matches Entrykey null or empty. Example: project P, module
		/// "", entrykey K1, keytype 2 gives Projectname = N'P', the three-way ModuleID test,
		/// Entrykey = N'K1' and Keytype = 2.
		/// </summary>
		public static String getSQLforActivation(string project, string module, string entrykey, int keytype)
        {
            String sq =
                "select * from tblWASActivation " +
                " where Projectname = N'" + escapeSql(project) + "' ";
            // module and entrykey are tested with Equals, so a null argument throws
            // NullReferenceException instead of being treated as empty.
            if (module.Equals(""))
                sq += 
                    " and ((ModuleID is null) or (ModuleID = N'') or (ModuleID = N'Licence')) ";
            else
                sq +=
                    " and ModuleID = N'" + escapeSql(module) + "' ";

            if (entrykey.Equals(""))
                sq +=
                    " and ((Entrykey is null) or (Entrykey = N'')) ";
            else
                sq +=
                    " and Entrykey = N'" + escapeSql(entrykey) + "' ";

            sq +=
                " and Keytype = " + keytype;

            return sq;
        }  

        /// <summary>
        /// Returns the Number of Activations 
        /// </summary>
        public int getNumberOfActivations(string project, string module, string entrykey, int keytype)
        {
            // -1 is only a start value; every path overwrites it with the row count or -2.
            int toreturn = -1;

            String sq = getSQLforActivation(project, module, entrykey, keytype);
            // As well as counting, this leaves the rows in acts, which is what
            // processFoundActivation reads acts[0] from afterwards.
            if (acts.readCollFromDB(dbp, sq))
            {
                toreturn = acts.Count;
            }
            else
            {
                log.Error("Error at reading from tblWASActivation");
                toreturn = -2;
            }// else

            return toreturn;
        }


        /// <summary>
        /// Save all modified or new Tables 
        /// </summary>
        public int storeAll(int errCode, ref int ackId)
        {
            // Returns 0 or ERROR_LP_STD_SERVERERROR; ackId stays -1 unless an acknowledgement row
            // is written. The order matters: activations first so their id can be copied into ack
            // and hist, then histories so their id goes into ack, then answers and ack. A non-zero
            // errCode skips everything after histories, and the request row is always attempted
            // last.
            int toreturn = 0;
            ackId = -1;

            log.Debug ("Now storing data...");

            try
            {
 
                log.Debug ("START TRANSACTION");
                // Every write below, including the request, happens inside this transaction or
                // inside the replacement opened after a rollback.
                dbp.startTransaction();


                // A deactivation that found nothing to act on writes only the request row.
                if (!onlyStoreRequest)
                {
                    log.Debug ("Store all data.");

                    // store acts to keep them updated
                    if (toreturn == 0)
                    {
                        // acts is null only when createObjects was not called.
                        if (acts != null)
                        {
                            log.Debug (acts.Count + " records of WASActivations...");
                            if (!acts.storeCollInDB(dbp))
                            {
                                log.Error ("Storing of WASActivation failed.");
                                toreturn = errorDictionary.ERROR_LP_STD_SERVERERROR;
                            } // if
                            else
                            {
                                // Once stored, the activation id is known and is copied into the
                                // acknowledgement. This needs act to be set; a null act throws,
                                // and the catch block rolls back.
                                ack.getFieldByName("idxWASActivation").AsInteger = act.getFieldByName("idWASActivation").AsInteger;
                                // The create paths leave -1 here, which is replaced by the new
                                // activation id; a positive id already set from a found activation
                                // is kept.
                                if (hist.getFieldByName("idxWASActivation").AsInteger <= 0)
                                    hist.getFieldByName("idxWASActivation").AsInteger = act.getFieldByName("idWASActivation").AsInteger;
                            } // else
                        } // if
                        else
                        {
                            log.Debug ("No records of WASActivations to store...");
                        }
                    } // if

                    // store histories
                    if (toreturn == 0)
                    {
                        if (hists != null)
                        {
                            log.Debug (hists.Count + " records of Histories...");
                            if (!hists.storeCollInDB(dbp))
                            {
				                log.Error ("Storing of Histories failed.");
                                toreturn = errorDictionary.ERROR_LP_STD_SERVERERROR;
                            } // if   
                            else
                            {
                                // The history id exists only after the history insert, so it is
                                // copied into the acknowledgement here, before the acknowledgement
                                // is written.
                                ack.getFieldByName("idxHistory").AsInteger = hist.getFieldByName("idHistory").AsInteger;
                            } // else
                        } // if
                        else
                        {
                            log.Debug ("No records of Histories to store...");
                        } // else
                    } // if

                    // With a non-zero errCode only activations and histories are written, besides
                    // the request; answers, acknowledgement and the LicValueSet updates are
                    // skipped.
                    if (errCode == 0)
                    {
                        // store answers
                        if (toreturn == 0)
                        {
                            if (answs != null)
                            {
                                log.Debug (answs.Count + " records of Answers...");
                                if (!answs.storeCollInDB(dbp))
                                {
				                    log.Error ("Storing of Answers failed.");
                                    toreturn = errorDictionary.ERROR_LP_STD_SERVERERROR;
                                } // if   
                            } // if
                            else
                            {
                                log.Debug ("No records of Answers to store...");
                            } // else
                        } // if

                        // store acknowledge
                        if (toreturn == 0)
                        {
                            if (ack != null)
                            {
                                // A processing method must have changed the type from atNothing
                                // for the acknowledgement to be written; its new id is passed back
                                // through ackId.
                                if (ack.getFieldByName("AckType").AsInteger != (int)BasicValues.ACKNOWLEDGETYPES.atNothing)
                                {
                                    log.Debug (acks.Count + " records of ToAcknowledges...");
                                    if (!acks.storeCollInDB(dbp))
                                    {
					                    log.Error ("Storing of ToAcknowledges failed.");
                                        toreturn = errorDictionary.ERROR_LP_STD_SERVERERROR;
                                    } // if   
                                    else
                                    {
                                        ackId = ack.getFieldByName("idToAcknowledge").AsInteger;
                                    } // else
                                } // if
                                else
                                {
                                    log.Debug ("No Acknowledge has to be made");
                                } // else
                            } // if
                            else
                            {
                                log.Debug ("No records of ToAcknowledges to store...");
                            } // else
                        } // if

                        if (toreturn == 0)
                        {
                            if (useLicUploader)
                            {
                                // Links the uploaded licence data to the current activation id;
                                // any result other than 0 counts as failure and rolls back.
                                int uploadResult = licuploader.storeUploadedLic(dbp, false, act.getFieldByName("idWASActivation").AsInteger, null, false);
                                if (uploadResult != 0)
                                {				                    		
                                    uploadedLVS = 0;
                                    log.Warn ("Storing uploaded lic data failed with error " + uploadResult);
                                    toreturn = errorDictionary.ERROR_LP_STD_SERVERERROR;
                                }// if
                                else
                                {
                                    // The id of the value set the uploader stored, used just below
                                    // to stamp LastUploaded.
                                    uploadedLVS = licuploader.getIDofLicValueSet(); 
                                } // else
                            } // if
                        } // if

                        if (toreturn == 0)
                        {
                            if (downloadedLVS > 0)
                            {
                                // The flag is set on the in-memory request, which is written with
                                // reqs at the end of this method.
                                req.getFieldByName("Downloaded").AsBoolean = true;
                                // GetDate() stamps the database server's current time, not the web
                                // server's.
                                String sqll =
                                    "UPDATE tblLicValueSet SET LastDownloaded = GetDate() WHERE idLicValueSet = " + downloadedLVS;
                                if (!dbp.execQuery(sqll))
                                {
				                    log.Warn ("Storing LastDownloaded of lic data failed with error.");
                                    toreturn = errorDictionary.ERROR_LP_STD_SERVERERROR;
                                }// if
                            } // if
						
                            if (uploadedLVS > 0)
                            {
                                req.getFieldByName("Uploaded").AsBoolean = true;
                                String sqll =
                                    "UPDATE tblLicValueSet SET LastUploaded = GetDate() WHERE idLicValueSet = " + uploadedLVS;
                                if (!dbp.execQuery(sqll))
                                {
				                    log.Warn ("Storing LastUploaded of lic data failed with error.");
                                    toreturn = errorDictionary.ERROR_LP_STD_SERVERERROR;
                                }// if
                            } // if
                        } // if


                    } // if (errCode == 0)...

                } // if if (!onlyStoreRequest)
                else
                {
                    log.Debug ("Storing only the WASRequest...");
                }

                // Only this code ever marks a failure here. The rollback discards activations,
                // histories, answers and uploads, and a fresh transaction is opened so the request
                // can still be recorded with the server-error result.
                if (toreturn == errorDictionary.ERROR_LP_STD_SERVERERROR)
                {
                    log.Debug ("ROLLBACK");
                    dbp.rollback();
                    req.getFieldByName("result").AsInteger = errorDictionary.ERROR_LP_STD_SERVERERROR;
                    log.Debug ("START TRANSACTION");
                    dbp.startTransaction();
                }
                else
                {
                    // On success the request keeps the caller's errCode as its result.
                    req.getFieldByName("result").AsInteger = errCode;

                    //Store the reseller only if it is not already set by the value in the activation
                    if (string.IsNullOrEmpty (req.getFieldByName ("Reseller").AsString)) { 
				        if (act != null) {
					        req.getFieldByName ("Reseller").AsString = act.getFieldByName ("Reseller").AsString;
				        } else {
					        log.Warn ("No Activation object to check for reseller");
				        }
			        } else {
				        log.Debug ("Reseller in Request already set.");
			        } 

                } // else

                // A failed request insert rolls back the whole transaction and returns server
                // error even when everything else was written.
                if (!reqs.storeCollInDB(dbp))
                {
                    log.Error ("WASRequest could not be stored.");

                    toreturn = errorDictionary.ERROR_LP_STD_SERVERERROR; 
                    log.Debug ("ROLLBACK");
                    dbp.rollback();
                }
                else
                {
                    log.Debug ("COMMIT");
                    dbp.commit();
                } // else
                
            } // try
            catch (System.Exception ex)
            {
                log.Error ("store to Database failed.", ex);

                toreturn = errorDictionary.ERROR_LP_STD_SERVERERROR; 
                // Rolls back only when a transaction is still open; the exception may have been
                // thrown after commit or rollback had already ended it.
                if (dbp.inTransactionMode)
                {
                    log.Debug ("ROLLBACK");
                    dbp.rollback();
                }
            } // catch

            return toreturn;

        }

        public int getWASRequestID()
        {
            // Reads the id from req; addUnacknowledgedAnswerKey uses it to link answers.
            return req.getFieldByName("idWASRequest").AsInteger;
        }

           /// <summary>
        /// Create a new WASActivation-Object from Licence entry
        /// </summary>
        public bool createWASActivation(string project, string module, string entrykey, int keytype, int days, string licenceinfo, string maxversion)
        {
            // Appends a new activation to acts (createObjects must have run). Tries starts at 1
            // because this request is the first use, and ack becomes atNewEntryKey so storeAll
            // writes it.
            act = new WASActivation();
            act.initObject(acts);

            acts.Add (act);

            act.getFieldByName("Projectname").AsString = project;
            act.getFieldByName("ModuleID").AsString = module;
            act.getFieldByName("Keytype").AsInteger = keytype;
            act.getFieldByName("Entrykey").AsString = entrykey;
            act.getFieldByName("IsLocked").AsBoolean = false;
            act.getFieldByName("Tries").AsInteger = 1;
            // MaxTries and CheckLicenceDays are left null, so processCheckLicence and
            // getNextValidation fall back to project settings when these fields read 0.
            act.getFieldByName("MaxTries").AsInteger = 0;
            act.getFieldByName("MaxTries").Null = true;
            act.getFieldByName("CheckLicenceDays").AsInteger = 0;
            act.getFieldByName("CheckLicenceDays").Null = true;
            // -1 tells storeAll to fill in the activation id once the new row is inserted.
            hist.getFieldByName("idxWASActivation").AsInteger = -1;
            hist.getFieldByName("Try").AsInteger = 1;

            ack.getFieldByName("AckType").AsInteger = (int)BasicValues.ACKNOWLEDGETYPES.atNewEntryKey;
            
            // days of 0 or less leave the activation without expiry; days 30 sets ExpiresAt to now
            // plus 30 days.
            if (days > 0) {
                act.getFieldByName("ExpiresAfterDays").AsInteger = days;
                act.getFieldByName("ExpiresAt").AsDate = DateTime.Now.AddDays (days);
            }         

            act.getFieldByName("LicenceInfo").AsString = licenceinfo;

            act.getFieldByName("MaxVersion").AsString = maxversion;
	
			return true;
        } // createWASActivation

        public int processFoundActivation()
        {
            int toreturn = errorDictionary.ERROR_LP_STD_SUCCESS;

			// Assumes acts already holds rows from getNumberOfActivations, with Count above 0; the
			// first row is taken. Always returns success.
			act = (WASActivation)acts[0];
			hist.getFieldByName("idxWASActivation").AsInteger = act.getFieldByName("idWASActivation").AsInteger;
			ack.getFieldByName("AckType").AsInteger = (int)BasicValues.ACKNOWLEDGETYPES.atOldEntryKey;

            return toreturn;
        }

        public int getWASActivationID()
        {
            // After storeAll, for a new activation, this holds the id produced by the insert.
            return act.getFieldByName("idWASActivation").AsInteger;
        }

        /// <summary>
        /// Set next Checklicence for return
        /// </summary>
        public void setHistNextCheckLicence(DateTime next)
        {
            // Written to the history row so the next required check is stored with this request.
            hist.getFieldByName("NextCheckLicence").AsDate = next;
        }

        /// <summary>
        /// Set the history result to the given value
        /// </summary>
        public bool enterHistoryAndIncTries(int res, bool isReactivation)
        {
            // Counts this request as a try. Example: Tries 2 becomes 3 and the history's Try
            // becomes 3.
            act.getFieldByName("Tries").AsInteger = act.getFieldByName("Tries").AsInteger + 1;
            
            // An activation with ExpiresAfterDays but no ExpiresAt gets its expiry counted from
            // now, so the expiry period starts at the first use that reaches here.
            if ((act.getFieldByName("ExpiresAfterDays").AsInteger > 0)
                && act.getFieldByName("ExpiresAt").Null) {
                     act.getFieldByName("ExpiresAt").AsDate = DateTime.Now.AddDays (act.getFieldByName("ExpiresAfterDays").AsInteger);
                     log.Debug ("Setting expiry date to " + act.getFieldByName("ExpiresAt").AsDate.ToShortDateString());
            }

            // Reset to -1 so storeAll takes the id from act after storing the activations.
            hist.getFieldByName("idxWASActivation").AsInteger = -1;
            hist.getFieldByName("Try").AsInteger = act.getFieldByName("Tries").AsInteger;
            hist.getFieldByName("Result").AsInteger = res;
            hist.getFieldByName("Active").AsInteger = 1;
            req.getFieldByName("IsReactivation").AsBoolean = isReactivation;
            return true;
        }

        /// <summary>
        /// Set the history result 
        /// </summary>
        public bool enterHistoryWithoutTry(int res, bool isReactivation)
        {
            // Same expiry rule as enterHistoryAndIncTries, but Tries is not raised; the history
            // records the current count.
            if ((act.getFieldByName("ExpiresAfterDays").AsInteger > 0)
                && act.getFieldByName("ExpiresAt").Null) {
                     act.getFieldByName("ExpiresAt").AsDate = DateTime.Now.AddDays (act.getFieldByName("ExpiresAfterDays").AsInteger);
                     log.Debug ("Setting expiry date to " + act.getFieldByName("ExpiresAt").AsDate.ToShortDateString());
            }
            hist.getFieldByName("Try").AsInteger = act.getFieldByName("Tries").AsInteger;
            hist.getFieldByName("Result").AsInteger = res;
            hist.getFieldByName("Active").AsInteger = 1;

            // Both the old and the new entry key types become atOldEntryKeyNoLicenceRequest; any
            // other type is logged and left as it is.
            if (ack.getFieldByName("AckType").AsInteger == (int)BasicValues.ACKNOWLEDGETYPES.atOldEntryKey)
            {
				ack.getFieldByName("AckType").AsInteger = (int)BasicValues.ACKNOWLEDGETYPES.atOldEntryKeyNoLicenceRequest;
            }
			else if (ack.getFieldByName("AckType").AsInteger == (int)BasicValues.ACKNOWLEDGETYPES.atNewEntryKey)
			{
				ack.getFieldByName("AckType").AsInteger = (int)BasicValues.ACKNOWLEDGETYPES.atOldEntryKeyNoLicenceRequest;
			}
			else
			{
				log.Error ("Unexpected AckType in enterHistoryWithoutTry");
			}

            req.getFieldByName("IsReactivation").AsBoolean = isReactivation;
            return true;
        }

        /// <summary>
        /// Set the history result to the given value
        /// </summary>
        public void setHistResult(int resultval)
        {
            // Overrides the result written by the processing methods; storeAll later writes it
            // with the history.
            hist.getFieldByName("Result").AsInteger = resultval;
        }

        /// <summary>
        /// Set the history active to the given value
        /// </summary>
        public void setHistActive(int active)
        {
            // Sets the history's Active value; the code uses ACTIVENESS values such as acOK,
            // acHistClosed and acErronous here.
            hist.getFieldByName("Active").AsInteger = active;
        }

        /// <summary>
        /// Set the acknowledge type to the given value
        /// </summary>
        public void setAckType(int acktype)
        {
            // Replaces the type that decides whether storeAll writes the acknowledgement;
            // atNothing suppresses it.
            ack.getFieldByName("AckType").AsInteger = acktype;
        }

        /// <summary>
        /// Handles a licence check. It finds or creates the licence activation, rejects locked,
        /// expired or outdated ones, and accepts a machine already registered to it. Otherwise
        /// checkKeyOk decides whether a further try is allowed. On success keys receives the next
        /// check date (or the day count) and, when a product is given, ";" plus generated keys.
        /// Returns an error code, and errormessage is set only on a generator failure.
        /// </summary>
        public int processCheckLicence(string project,  string entrykey, string product, string regname, int usedCopyProtection,
                                          string instcode, WebProject proj, ref string keys, ref string errormessage, ref bool isAbused, int days, string licenceinfo, string maxversion, string currentversion)
        {
            int toreturn = errorDictionary.ERROR_LP_STD_SUCCESS;
            
            try
            {              
				/* Suppose that all is allright */
				hist.getFieldByName("Result").AsInteger = (int)BasicValues.REASONS_FOR_REQUEST.rrCheckKey;
				// The start values stand for a closed check; the branches below overwrite them
				// when the key is frozen or accepted.
				hist.getFieldByName("Active").AsInteger = (int)BasicValues.ACTIVENESS.acHistClosed;


                //-----------------------------------------------------
                // Get Licence to Keykey

                if (!acts.readCollFromDB(dbp, getSQLforLicenceEntry(project, entrykey)))
                {
                    log.Error ("Error at reading from tblWASActivation");
                    // The code is set before throwing so the catch block keeps 3009 instead of
                    // replacing it with 3998.
                    toreturn = 3009; 
                    throw new System.Exception("Error at reading from tblWASActivation"); 
                }// if


                //-----------------------------------------------------
                // look if entry exist
                if (acts.Count > 0)
                {
					/* Entrykey exists: get the activation object */
					act = (WASActivation)acts[0];
					// An existing entry key gets atNewLicenceCheck and the history is linked to it
					// directly.
					ack.getFieldByName("AckType").AsInteger = (int)BasicValues.ACKNOWLEDGETYPES.atNewLicenceCheck;
					hist.getFieldByName("idxWASActivation").AsInteger = act.getFieldByName("idWASActivation").AsInteger;
                }
                else
                {
					/* Entrykey doesn't exists: need to create a new activation object */
					log.Debug ("New Licence-WASActivation to insert...");
					// A new licence activation starts with Tries 0, unlike createWASActivation's
					// 1; the try is counted later in the checkKeyOk case 0 branch.
					ack.getFieldByName("AckType").AsInteger = (int)BasicValues.ACKNOWLEDGETYPES.atNewLicenceEntryKey;
					act = new WASActivation();
					act.initObject(acts);
					acts.Add (act);
					act.getFieldByName("Projectname").AsString = project;
					act.getFieldByName("ModuleID").AsString = "Licence";
					act.getFieldByName("Keytype").AsInteger = (int)BasicValues.KEYTYPES.ktLicence;
					act.getFieldByName("Entrykey").AsString = entrykey;
					act.getFieldByName("IsLocked").AsBoolean = false;
					act.getFieldByName("Tries").AsInteger = 0;
					act.getFieldByName("MaxTries").AsInteger = 0;
					act.getFieldByName("MaxTries").Null = true;
					act.getFieldByName("CheckLicenceDays").AsInteger = 0;
					act.getFieldByName("CheckLicenceDays").Null = true;

					if (days > 0) {
						act.getFieldByName("ExpiresAfterDays").AsInteger = days;
						act.getFieldByName("ExpiresAt").AsDate = DateTime.Now.AddDays (days);
					}							

                    act.getFieldByName("LicenceInfo").AsString = licenceinfo;

                    act.getFieldByName("MaxVersion").AsString = maxversion;

				} // else

                //-----------------------------------------------------
                // read histories for request.
                if (act.getFieldByName("IsLocked").AsBoolean)
				{
					/* This activation is locked !!! */
					log.Debug ("WASActivation is locked. Freeze licence...");
					// A locked activation is frozen without looking at histories or tries, and no
					// keys are produced.
					toreturn = (int)BasicValues.ERRORS.ERROR_DRALELIA_ISLOCKED;
					hist.getFieldByName("Result").AsInteger = (int)BasicValues.REASONS_FOR_REQUEST.rrCheckKeyFrozen;
					hist.getFieldByName("Active").AsInteger = (int)BasicValues.ACTIVENESS.acErronous;
					ack.getFieldByName("AckType").AsInteger = (int)BasicValues.ACKNOWLEDGETYPES.atFrozenLicence;

				}
                else if (!act.getFieldByName("ExpiresAt").Null && act.getFieldByName("ExpiresAt").AsDate.Date < DateTime.Now.Date)
                {
                    /* This activation has expired !!! */
                    log.Debug ("WASActivation has expired. Freeze licence...");
                    toreturn = (int)BasicValues.ERRORS.ERROR_DRALELIA_HASEXPIRED;
                    hist.getFieldByName("Result").AsInteger = (int)BasicValues.REASONS_FOR_REQUEST.rrCheckKeyFrozen;
                    hist.getFieldByName("Active").AsInteger = (int)BasicValues.ACTIVENESS.acErronous;
                    ack.getFieldByName("AckType").AsInteger = (int)BasicValues.ACKNOWLEDGETYPES.atFrozenLicence;
                }
                else if (LPUtils.IsVersionOutdated (act.getFieldByName("MaxVersion").AsString, currentversion)) 
                {
                    /* This activation has a maximum version lower than currently checking version version !!! */
                    log.Debug ("WASActivation Version is outdated. Freeze licence...");
                    toreturn = (int)BasicValues.ERRORS.ERROR_DRALELIA_VERSIONOUTDATED;
                    hist.getFieldByName("Result").AsInteger = (int)BasicValues.REASONS_FOR_REQUEST.rrCheckKeyFrozen;
                    hist.getFieldByName("Active").AsInteger = (int)BasicValues.ACTIVENESS.acErronous;
                    ack.getFieldByName("AckType").AsInteger = (int)BasicValues.ACKNOWLEDGETYPES.atFrozenLicence;
                }
                else 
                {
                    /* This activation can be used, now lets see if this machine has already
                            * activated this item.
                            */
                    WASRequests wasreqs = new WASRequests();
                    // Loads the requests whose history on this activation is still acOK, meaning
                    // the machines currently holding it, oldest request first.
                    if (wasreqs.readCollFromDB (dbp, 
                                              "select a.*  from tblWASRequest a, tblHistory h " +
                                              " where h.idxWASActivation = " + act.getFieldByName("idWASActivation").AsInteger +
                                              " and h.idxWASRequest = a.idWASRequest " +
                                              " and h.Active = " + (int)BasicValues.ACTIVENESS.acOK +
                                              " order by a.idWASRequest"))
                    {							
						/* Get all WASRequest from database that uses these
                                    * activation object. Now fill the WASInstCode objects
                                    * in each.
                                    */
                        if (wasreqs.readAllData(dbp))
                        {
	                        /* Now look if this machine has already used this
                                * Activation... First walk through all Requests.
                                * Each Request has one Instcode-Object belonging to
                                * that request. So see if incoming request/instcode
                                * is contained in the walked request.
                                */
							wasreqs.filterForThisWASRequest (req, proj.CheckInstCodeTypes, proj.MinIdenticalInstcodes, true, proj.IgnoreLocalInstCodes);

                            if (wasreqs.Count > 0)
                            {
                                /* This wasRequest-request and instcode is already 
                                    * registred to this activation.
                                    */
                                toreturn = errorDictionary.ERROR_LP_STD_SUCCESS;
                                // A known machine is accepted without using up a try.
                                hist.getFieldByName("Try").AsInteger = act.getFieldByName("Tries").AsInteger;
                                hist.getFieldByName("Result").AsInteger = (int)BasicValues.REASONS_FOR_REQUEST.rrCheckKeyButNoIncTry;
                                hist.getFieldByName("Active").AsInteger = (int)BasicValues.ACTIVENESS.acOK;

						
                            } // if
                            else
                            {
                                /* This wasRequest-request and instcode is not registred to this
                                        * activation. So look about possibilities.
                                    */
                                int maxtries;
                                // A non-zero MaxTries on the activation overrides the project's
                                // NoOfAllowedEntryOccur.
                                if (act.getFieldByName("MaxTries").AsInteger != 0)
                                {
                                    maxtries = act.getFieldByName("MaxTries").AsInteger;
                                }//if
                                else
                                {
                                    maxtries = proj.NoOfAllowedEntryOccur;
                                } // else
                                // Maps checkKeyOk's codes: negative values become error codes, 1
                                // means unlimited use, and 0 means a try is still free; checkKeyOk
                                // may also set isAbused.
                                int checkkey = act.checkKeyOk (maxtries, ref isAbused, currentversion);
	                            switch (checkkey) {
		                            case -1:
			                            log.Info ("No more tries for that key allowed");
			                            toreturn = errorDictionary.ERROR_DRALELIA_NOMORETRIES; 
			                            break;
		                            case -2:
			                            log.Info ("This key is locked");
			                            toreturn = errorDictionary.ERROR_DRALELIA_ISLOCKED; 
			                            break;
		                            case -3:
			                            log.Warn ("Unknown error in CheckKeyOk");
			                            // -3 is reported to the client as no more tries, the same
			                            // as -1.
			                            toreturn = errorDictionary.ERROR_DRALELIA_NOMORETRIES; 
			                            break;
		                            case -4:
			                            log.Info ("This key has expired");
			                            toreturn = errorDictionary.ERROR_DRALELIA_HASEXPIRED; 
			                            break;
                                    case -5:
                                        log.Info ("The Version is outdated");
                                        toreturn = errorDictionary.ERROR_DRALELIA_VERSIONOUTDATED; 
                                        break;
		                            // Unlimited use: the history records the current Tries without
		                            // increasing it.
		                            case 1:
			                            log.Debug ("Infinite usage of key");
			                            hist.getFieldByName("Try").AsInteger = act.getFieldByName("Tries").AsInteger;
			                            hist.getFieldByName("Result").AsInteger = (int)BasicValues.REASONS_FOR_REQUEST.rrCheckKeyButNoIncTry;
			                            hist.getFieldByName("Active").AsInteger = (int)BasicValues.ACTIVENESS.acOK;
			                            break;
		                            case 0:
			                            log.Debug ("Key can be used (another time)");
			                            // Uses up a try. Example: Tries 2 with maxtries 3 becomes
			                            // 3, and the history records Try 3.
			                            act.getFieldByName("Tries").AsInteger = act.getFieldByName("Tries").AsInteger + 1;
			                            hist.getFieldByName("Try").AsInteger = act.getFieldByName("Tries").AsInteger;
			                            hist.getFieldByName("Result").AsInteger = (int)BasicValues.REASONS_FOR_REQUEST.rrCheckKeyButNoIncTry;
			                            hist.getFieldByName("Active").AsInteger = (int)BasicValues.ACTIVENESS.acOK;
			                            break;
		                            default:
			                            log.Debug ("Unknown returncode of checkKeyok: " + checkkey);
			                            // 3998 is the code used for an otherwise unknown error, as
			                            // in the catch block.
			                            toreturn = 3998; // Other error
			                            break;
	                            }// switch
                            } // else

                            if (toreturn == errorDictionary.ERROR_LP_STD_SUCCESS)
                            {
								/* The Licence can be send to client.
									* First determine the next validation.
									* Then determine the generated keys.
									*/
								int validate;
								// A non-zero CheckLicenceDays on the activation wins over the
								// project's value. Example: 7 sets the next check to now plus 7
								// days and keys to its ISO string; 0 gives keys "0".
								if (act.getFieldByName("CheckLicenceDays").AsInteger != 0) 
								{// this has priority
									validate = act.getFieldByName("CheckLicenceDays").AsInteger;
								}
								else 
								{
									validate = proj.CheckLicenceDays;
								} // else
								
								if (validate > 0) 
								{
									TimeSpan validty = new TimeSpan(validate, 0, 0, 0);
									DateTime next;
									next = DateTime.Now.Add(validty);
									setHistNextCheckLicence(next);
									keys = SWUtil.getDateTimeToISOStr(next);
									
								}//if
								else
								{
									keys = validate.ToString();
								}//else

                                // An empty product skips key generation, and keys holds only the
                                // validation value.
                                if (!product.Equals(""))
                                {
							        /* Now do the ALG and and protocoll the generatedkeys */
							        log.Debug ("Now do ALG for product " + product + "...");
							        ALGWorker algw = new ALGWorker();
							        ALGkeys algk = new ALGkeys();
							        String algerrmes = "";

							        // Runs the project's configured generator for this product,
							        // registration name and install code; results come back in
							        // algk and algerrmes.
							        int algval = algw.execALG (proj.GeneratorPath, proj.GeneratorApp, proj.GeneratorConfig,
                                              product, regname, instcode, usedCopyProtection, ref algk, ref algerrmes);

							        if (algval == errorDictionary.ERROR_LP_STD_SUCCESS)
                                    {
								        /* Now protocoll and send keys to client */
                                        String sendAnsKeys = "";
                                        // Its return value replaces toreturn, so a failure here
                                        // still leaves keys extended. The result has the form
                                        // validation;generated keys, for example "0;" followed by
                                        // the keys when validate is 0.
                                        toreturn = algk.returnAndProtocollAnswerKeys(dbp, this, usedCopyProtection, ref sendAnsKeys);
								        keys = keys + ";" + sendAnsKeys;

								        log.Error ("returnAndProtocollAnswerKeys returns " + Convert.ToString(toreturn));
							        }//if
							        else
                                    {//else
								        log.Error ("execALG for product " + product + " failed");
								        toreturn = algval;
								        // Only the generator failure path fills errormessage for
								        // the caller.
								        errormessage = algerrmes;
                                    }//else
                                }//if !product.Equals("") ...
							} // if (result == ERROR_LP_STD_SUCCESS)...
                        } // if (wasreqs.readAllData(dbp))...
                        else
                        {
                            log.Error ("Error at reading InstCode date for Activations");
                            // A failed install-code read leaves the history at its start values
                            // and returns 3009.
                            toreturn = 3009;
                        } // else
                    }// if (reqs.readCollFromDB(dbp, ...)
                    else
                    {
                        log.Error ("Error at reading from tblWASRequest");
                        toreturn = 3009;
                    } // else
                }// else (not locked)...

            } // try
            catch (System.Exception ex)
            {
                log.Error ("processCheckLicence failed.", ex);
                // An error code set before the exception, such as 3009, is kept; only an unset
                // code becomes 3998.
                if (toreturn == errorDictionary.ERROR_LP_STD_SUCCESS) 
                {
                     toreturn = 3998;
                }
            } // catch

            // Success and the frozen outcomes keep their acknowledgement type so storeAll writes
            // it; every other code resets it to atNothing, and no acknowledgement row is written.
            switch (toreturn)
            {
                case errorDictionary.ERROR_LP_STD_SUCCESS: break;
                case errorDictionary.ERROR_DRALELIA_ISLOCKED: break;
                case errorDictionary.ERROR_DRALELIA_HASEXPIRED: break;
                case (int)BasicValues.ERRORS.ERROR_DRALELIA_VERSIONOUTDATED: break;
                default:
                    ack.getFieldByName("AckType").AsInteger = (int)BasicValues.ACKNOWLEDGETYPES.atNothing;
                    break;
            }
            
            return toreturn;
        }
        
        /// <summary>
        /// Releases an activation from the requesting machine. It finds the activation, checks that
        /// this machine holds an acOK history on it, lowers Tries, deactivates those histories and
        /// stores the activations. When no activation is found or the read fails, onlyStoreRequest
        /// makes storeAll write only the request.
        /// </summary>
        public int processDeactivate(string project, string module, string entrykey, int keytype, WebProject proj)
        {
            int result = errorDictionary.ERROR_LP_STD_SUCCESS;

            /* Suppose that all is allright */
			setHistResult ((int)BasicValues.REASONS_FOR_REQUEST.rrDeactivate);
			// Start values for a deactivation; set to rrDeactivated below only after the
			// activations have been stored.
			setHistActive ((int)BasicValues.ACTIVENESS.acHistClosed);

            //-----------------------------------------------------
            // look for correct activation

            if (acts.readCollFromDB(dbp, getSQLforActivation(project, module, entrykey, keytype)))
            {
                if (acts.Count > 0)
                {
					/* Entrykey exists: get the activation object */
					act = (WASActivation)acts[0];
					// The acknowledgement and history are linked to the activation id here,
					// because an existing activation already has its id before storeAll runs.
					ack.getFieldByName("AckType").AsInteger = (int)BasicValues.ACKNOWLEDGETYPES.atDeactivate;
					ack.getFieldByName("idxWASActivation").AsInteger = act.getFieldByName("idWASActivation").AsInteger;
					hist.getFieldByName("idxWASActivation").AsInteger = act.getFieldByName("idWASActivation").AsInteger;
                    onlyStoreRequest = false;
                }
                else
                {
                    log.Debug ("Licence entrykey to deactivate not found.");
                    result = errorDictionary.ERROR_LP_WASReq_UNKNOWN_ENTRYKEY; 
                    // Nothing to deactivate, so storeAll will write only the request row carrying
                    // this result.
                    onlyStoreRequest = true;
				} // else
            }
            else
            {
                log.Error ("Error at reading from tblWASActivation");
                result = 3009; 
                onlyStoreRequest = true;
            }// else

            /*-----------------------------------------------------
			Now look if activation is deactivatable for from 
			this machine = get the Histories of this machine.*/
            if (result == errorDictionary.ERROR_LP_STD_SUCCESS)
            {
				WASRequests wasreqs = new WASRequests();
				// Same holder lookup as in processCheckLicence, with each row's history id also
				// selected.
				if (wasreqs.readCollFromDB (dbp, 
                                           "select a.*, h.idHistory " +
                                               " from tblWASRequest a, tblHistory h " +
                                               " where h.idxWASActivation = " + act.getFieldByName("idWASActivation").AsInteger +
                                               " and h.idxWASRequest = a.idWASRequest " +
					                           " and h.active = " + (int)BasicValues.ACTIVENESS.acOK +
                                               " order by a.idWASRequest") )
				{

					/* Get all WASRequest from database that uses these
					 * activation object. Now fill the WASInstCode objects
					 * in each.
					 */
					if (wasreqs.readAllData(dbp))
					{
						/* Now look if this machine has already used this
						 * Activation... First walk through all Requests.
						 * Each Request has one Instcode-Object belonging to
						 * that request. So see if incoming request/instcode
						 * is contained in the walked request.
						 */
						wasreqs.filterForThisWASRequest (req, proj.CheckInstCodeTypes, proj.MinIdenticalInstcodes, true, proj.IgnoreLocalInstCodes);

						if (wasreqs.Count > 0)
						{
							/* This wasRequest-request and instcode is already contained
							 * in a history. Inactivate this history.
							 * This machine can be used to reactivate...
                             * Don't forget to reduce number of tries...
							 */

                            if (act.getFieldByName("Tries").AsInteger > 0)
							    act.getFieldByName("Tries").AsInteger = act.getFieldByName("Tries").AsInteger - 1;

							// Any result other than success skips the store and the rrDeactivated
							// result.
							result = wasreqs.deactivateHistories(dbp, ack);
                            if (result == errorDictionary.ERROR_LP_STD_SUCCESS)
                            {
								// The activations are written here right away, on dbp, before
								// storeAll opens its transaction.
								if (!acts.storeCollInDB(dbp))
                                {
                                    result = 3009;
                                }
                                else
                                {
									hist.getFieldByName("Result").AsInteger = (int)BasicValues.REASONS_FOR_REQUEST.rrDeactivated;
                                }
                            }
						} // if
						else
						{
							/* This wasRequest-request and instcode is not registred to this
							 * activation. Don't allow to deactivate from this machine...
							 */
								log.Warn ("A Deactivation from that machine is not possible anymore");
								// A machine with no active history on the activation cannot
								// release it, and the history keeps rrDeactivate with
								// acHistClosed.
								result = errorDictionary.ERROR_LP_WASReq_CANT_DEAKTIVATE; 
						} // else
					} // if (wasreqs.readAllData(dbp))...
				}// if (reqs.readCollFromDB(dbp, ...)
				else
				{
					log.Error ("Error at reading from tblInstcode/tblHistory");
					result = 3009;
				} // else

            } // if (result == ERROR_LP_STD_SUCCESS)...

            return result;
        }
        
				/// <summary>
		/// Get SQL-code to find an activation for a licence-entrykey in 
		/// the database.
		/// </summary>
		private String getSQLforLicenceEntry(string project, string entrykey)
		{
			// Like getSQLforActivation with the module fixed to 'Licence', empty or null and the
			// key type fixed to ktLicence; an empty entrykey matches null or empty keys.
			String sq = 
				"select * from tblWASActivation " +
				" where Projectname = N'" + escapeSql(project) + "' " +
				" and ((ModuleID = N'Licence') " +
				" or (ModuleID = N'') " +
				" or (ModuleID is null)) ";

			
			if (entrykey.Equals(""))
				sq +=
					" and ((Entrykey is null) or (Entrykey = N'')) ";
			else
				sq +=
					" and Entrykey = N'" + escapeSql(entrykey) + "' ";
			
			sq +=
				" and Keytype = " + (int)BasicValues.KEYTYPES.ktLicence;
			
			return sq;
		}


		/// <summary>
		/// Get SQL-code to find an activation for a module-entrykey in 
		/// the database.
		/// </summary>
		private String getSQLforModuleEntry(string project, string module, string entrykey)
		{
			// Matches on the column Module, not ModuleID, and the key type is fixed to ktModul; an
			// empty entrykey matches null or empty keys.
			String sq = 
				"select * from tblWASActivation " +
				" where Projectname = N'" + escapeSql(project) + "' " +
				" and Module = N'" + escapeSql(module) + "' ";

		
			if (entrykey.Equals(""))
				sq +=
					" and ((Entrykey is null) or (Entrykey = N'')) ";
			else
				sq +=
					" and Entrykey = N'" + escapeSql(entrykey) + "' ";
			
			sq +=
				" and Keytype = " + (int)BasicValues.KEYTYPES.ktModul;
			
			return sq;
		}

        /// <summary>
        /// Undoes the try counted for a failed request. When Tries is above 0 it is lowered by 1
        /// unless the request was a reactivation, and the activation is marked modified so storeAll
        /// writes it. Example: Tries 3, no reactivation, becomes 2 and the history's Try becomes 2.
        /// Always returns true.
        /// </summary>
        public bool invalidateTry (int cmd, bool itWasAReactivation)
        {
            if (act.getFieldByName("Tries").AsInteger > 0)
            {
                if (!itWasAReactivation)
                {
                    act.getFieldByName ("Tries").AsInteger = act.getFieldByName ("Tries").AsInteger - 1;
                } // if
                // Marks the activation as modified; the history is a new row and keeps its
                // insert state.
                if (act.State == DBSaveState.stUnchanged)
                {
                    // Only an unchanged activation is switched; new or already modified rows keep
                    // the state that makes storeAll insert or update them.
                    act.State = DBSaveState.stModified;
                } // if
            } // if (act.getFieldByName("Tries").AsInteger > 0)

            if (hist != null)
            {
                hist.getFieldByName("Try").AsInteger = act.getFieldByName ("Tries").AsInteger;
                // LP_UPDATE and LP_CHECK both record rrCheck; unknown commands are logged, and the
                // history keeps its earlier result.
                switch (cmd)
                { 
                    case (int)BasicValues.LPSERVERTYPES.LP_UPDATE:
					    /* Now store the Result to the corresponding History */
					    hist.getFieldByName("Result").AsInteger = (int)BasicValues.REASONS_FOR_REQUEST.rrCheck;
					    break;
				    case (int)BasicValues.LPSERVERTYPES.LP_CHECK:
					    /* Now store the Result to the corresponding History */
					    hist.getFieldByName("Result").AsInteger = (int)BasicValues.REASONS_FOR_REQUEST.rrCheck;
					    break;
                    case (int)BasicValues.LPSERVERTYPES.LP_CHECK_LICENCE:
                        /* Now store the Result to the corresponding History */
                        hist.getFieldByName("Result").AsInteger = (int)BasicValues.REASONS_FOR_REQUEST.rrCheckKey;
                        break;
				    case (int)BasicValues.LPSERVERTYPES.LP_DEACTIVATE:
					    /* Now store the Result to the corresponding History */
                        hist.getFieldByName("Result").AsInteger = (int)BasicValues.REASONS_FOR_REQUEST.rrDeactivate;
					    break;
                    case (int)BasicValues.LPSERVERTYPES.LP_READ_KEYS:
                        /* Now store the Result to the corresponding History */
                        hist.getFieldByName("Result").AsInteger = (int)BasicValues.REASONS_FOR_REQUEST.rrReadKey;
                        break;
                    default:
                        log.Error("Unknown commandtype " + cmd);
                        break;
                } // switch
                
			    // The history is marked erroneous whatever the command, so it is not counted among
			    // the acOK holders of the activation.
			    hist.getFieldByName("Active").AsInteger = (int)BasicValues.ACTIVENESS.acErronous;
            } // if hist != null		

            return true;
        }

        public void addUnacknowledgedAnswerKey (String theKey, int theKeyType)
        {
            // Needs createObjects (for answs) and req. Adds one answer row per sent key, linked to
            // the request and marked unacknowledged; storeAll writes these only when errCode is 0.
            Answer answ = new Answer();
            answ.initObject (answs);
            answs.Add (answ);
            answ.getFieldByName("idxWASRequest").AsInteger = getWASRequestID();
            answ.getFieldByName("Sentkey").AsString = theKey;
            answ.getFieldByName("Keytype").AsInteger = theKeyType;
            answ.getFieldByName("IsAcknowledged").AsBoolean = false;
        }

        public String getNextValidation (WebProject proj, string module)
        {
            String toreturn = "";
            int validate = 0;
            // The activation's CheckLicenceDays wins; otherwise the project's check days for this
            // module apply. Example: 14 stores now plus 14 days in the history and returns its ISO
            // string; 0 or less returns that number as text.
            if (act.getFieldByName ("CheckLicenceDays").AsInteger != 0)
            {// this has priority
                validate = act.getFieldByName ("CheckLicenceDays").AsInteger;
            } // if
            else {
                validate = proj.getCheckModuleDays (module);
            } // else

            if (validate > 0)
            {
                TimeSpan validty = new TimeSpan (validate, 0, 0, 0);
                DateTime next;
                next = DateTime.Now.Add (validty);
				setHistNextCheckLicence (next);
                toreturn = SWUtil.getDateTimeToISOStr (next);

            }//if
            else
            {
                toreturn = validate.ToString ();
            }//else

            return toreturn;
        }

        public String getEndValidation (WebProject proj, string module)
        {
            String toreturn = "";

            return toreturn;
        }

        /// <summary>
        /// Returns the activation's licence value set as an encoded and encrypted string, or ""
        /// when mode is LDNone, nothing is found, the code does not match or a read fails. idLVS is
        /// 0 unless data is returned; callers can pass it on to downloadedLVS.
        /// </summary>
        public String getLicData (int mode, bool useUnicode, string lvsname, string code, ref int idLVS)
        {
            String toreturn = "";
            idLVS = 0;
            if (mode == (int)LPConstants.LICDOWNLOADEDPARTS.LDNone) 
            {
                log.Debug ("Downlod no data");
            }//if
            else 
            {
                string sql;
                // With no name, the newest set linked to the activation comes first by created,
                // and that one is used.
                if (lvsname.Equals("")) {
                    sql = 
                        "select v.* from tblLVSActivation a " + 
                        "inner join tblLicValueSet v on a.idxLicValueSet = v.idLicValueSet " +
                        "where a.idxWASActivation = " + act.getFieldByName ("idWASActivation").AsInteger + " order by v.created DESC";
                } else {
                    // With a name, the sets linked to the activation with that LVSName are read
                    // and the first row returned is used.
                    sql = 
                        "select v.* from tblLVSActivation a " + 
                        "inner join tblLicValueSet v on a.idxLicValueSet = v.idLicValueSet " +
                        "where a.idxWASActivation = " + act.getFieldByName ("idWASActivation").AsInteger + 
                        " and v.LVSName = N'" + escapeSql(lvsname) + "'";
                } // else

                LicValueSets licvaluesets = new LicValueSets();

                if (licvaluesets.readCollFromDB(dbp, sql))
                {
                    if (licvaluesets.Count > 0)
                    {
                        LicUploader lu = new LicUploader();
                        // The caller's code must pass checkForDownload against the code stored on
                        // the value set, or nothing is returned.
                        if (lu.checkForDownload (code, ((LicValueSet)licvaluesets[0]).getFieldByName("code").AsString))
                        {
                            if (((LicValueSet)licvaluesets[0]).readAllData(dbp))
                            {
                                toreturn = ((LicValueSet)licvaluesets[0]).getTransportData(mode, useUnicode);

                                // The transport text has unicode characters removed, is base64
                                // encoded, then encrypted with the constant key passed to
                                // encryptBase64.
                                toreturn = SWUtil.removeUnicodeChars (toreturn);
                                toreturn = PelteLin64.encode64 (toreturn);
                                toreturn = PelteLin64.encryptBase64 (toreturn, "LVS_ENCRYPTION_KEY_PLACEHOLDER");

                                idLVS = ((LicValueSet)licvaluesets[0]).getFieldByName ("idLicValueSet").AsInteger;
                            } else {
                                log.Error ("Error reading data for LicValueSet");
                            }
                        } else {
                            log.Error ("Security code for the LVS does not match");
                        }
                    }
                    else
                    {
                        log.Debug ("No LicValueSets for this Activation found");
                    }// else
                }
                else
                {
                    log.Error("Error reading LicValueSets for download");
                }

                  
            } // else
            return toreturn;
        }
    }

}
