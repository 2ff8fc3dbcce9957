/*
 * Holds rows of tblInstcode and decides whether a new request reactivates an existing activation
 * by comparing the request's instcodes with those stored for the activation's active history
 * requests. isThisAReActivation loads all those rows, splits them into one Instcodes group per
 * earlier request, and lets checkSameInstcodes judge each group against the request. That check
 * uses either a fixed list of code types or a count of matching codes. isThisAReActivation2
 * reaches a decision through SQL counts instead of loading rows. WriteInfoBoxXMLFile renders the
 * loaded rows into an XML info box file, highlighting the code type the request used, which
 * getUsedInstCodeType reads over its own connection.
 */
using System;
using System.IO;
using System.Collections;
using log4net;
using PelteLin.NET;
using MKLanguageCollection;
using MelriRa;


namespace DraleLia {
    /// <summary>
    /// Summary for the collection of objects for class name 'Instcodes'.
    /// </summary>
    public class Instcodes : PelteLinObjects {

        /// <summary>
        /// Builds the field definitions mapping each Instcode to tblInstcode, with idInstcode typed
        /// as the database id; the element type passed to the base is taken from a throwaway
        /// Instcode instance.
        /// </summary>
        public Instcodes() : base(new Instcode().GetType()) {
            InitBlock();
			if (log.IsDebugEnabled) {
                log.Debug("Instcodes is instantiated");
			}
            FieldDefs.Tablename = "tblInstcode";
            FieldDefs.add("idInstcode", PelteLinField.FieldType.typeDatenbankid, 4, false);
            FieldDefs.add("idxWASRequest", PelteLinField.FieldType.typeInteger, 1, true);
            FieldDefs.add("Code", PelteLinField.FieldType.typeInteger, 1, true);
            FieldDefs.add("Instcode", PelteLinField.FieldType.typeString, 1, true, 50);
            FieldDefs.add("Created", PelteLinField.FieldType.typeDateTime, 1, true);
            FieldDefs.add("CreatedBy", PelteLinField.FieldType.typeString, 1, true, 40);
            FieldDefs.add("Modified", PelteLinField.FieldType.typeDateTime, 1, true);
            FieldDefs.add("ModifiedBy", PelteLinField.FieldType.typeString, 1, true, 40);
        }

        void InitBlock() {

        }

        /// <summary>
        /// Checks if request is an re-activation.
        /// </summary>
        /// <returns>Result</returns>
        public bool isThisAReActivation(SJDBProperty dbp, int idxWASActivation, WASRequest req, ArrayList alCheckInstCodeTypes, int iMinIdenticalInstcodes, bool ignoreLocalInstCodes) {

            // Defaults to false, so a failed read, an exception or no matching earlier request all
            // report no reactivation.
            bool bIsReactivation = false;
            
            try {

                log.Debug("Checking if this is a re-activation for WASActivation " + idxWASActivation + "....");

                // Loads every instcode row of the requests linked to this activation by an active
                // history entry; ordering by idxWASRequest keeps each request's rows together,
                // which the grouping loop below depends on, and Code orders the rows within a
                // request.
                if (this.readCollFromDB(dbp, "select i.*" +
                        " from tblInstcode i, tblHistory h" +
                        " where h.idxWASActivation = " + idxWASActivation +
                        " and h.idxWASRequest = i.idxWASRequest" +
                        " and h.Active = " + 1 +
                        " order by i.idxWASRequest, i.Code ")) {

                    // iLastRequestID tracks the request whose rows are being gathered and
                    // instlastReq collects them; -1 and null mean no group has started yet.
                    int iLastRequestID = -1;
                    Instcodes instlastReq = null;

                    log.Debug(" checking " + this.Count + " InstCodes...");

                    for (int x = 0; x < this.Count; x++) {

                        // if new WASRequest
                        if (iLastRequestID != ((Instcode)this[x]).getFieldByName("idxWASRequest").AsInteger) {

                            // if not first WASRequest, check
                            if (instlastReq != null) {
                                // A change of idxWASRequest means the previous group is complete,
                                // so it is compared now, and the first matching group ends the
                                // scan.
                                if (instlastReq.checkSameInstcodes(req, alCheckInstCodeTypes, iMinIdenticalInstcodes, ignoreLocalInstCodes)) {
                                    log.Debug(" identified as Re-Activation");
                                    bIsReactivation = true;
                                    break;
                                }
                            } else {
                                // Reached only on the first row, because no group exists yet; it
                                // is logged and nothing is compared.
                                log.Warn(" InstCodes to compare against are null!");
                            }

                            // Starts a fresh group for the new request, and rows from here on are
                            // added to it.
                            iLastRequestID = ((Instcode)this[x]).getFieldByName("idxWASRequest").AsInteger;
                            instlastReq = new Instcodes();

                            log.Debug("  now checking WASRequest " + iLastRequestID + "...");
                        }

                        // Each row is copied into a new Instcode that is initialised against the
                        // current group, filled by assign and then added to the group.
                        Instcode instCode = new Instcode();
						instCode.initObject(instlastReq);
						instCode.assign(((Instcode)this[x]));
                        instlastReq.Add(instCode);
                    }
                    // The loop compares a group only when the next request begins, so the final
                    // group is checked here. For example, rows for requests 4, 4, 9 compare group
                    // 4 inside the loop and group 9 here.
                    if (!bIsReactivation) {
                        if (instlastReq != null) {
                            if (instlastReq.checkSameInstcodes(req, alCheckInstCodeTypes, iMinIdenticalInstcodes, ignoreLocalInstCodes)) {
                                log.Debug(" identified as Re-Activation (b)");
                                bIsReactivation = true;
                            }
                        } else {
                            // Reached when the query returned no rows, so no group was ever built.
                            log.Warn(" InstCodes to compare against are null (b)!");
                        }
                    }
                } else {
                    log.Error("Error at reading Instcodes for WASActivation " + idxWASActivation + ".");
                }

            } catch (Exception e) {
                // Any exception, including one raised during the comparison, is logged and
                // reported as no reactivation.
                log.Error("Check for ReActivation failed.", e);
                bIsReactivation = false;
            }

            return bIsReactivation;
        }

        /// <summary>
        /// Checks the instcodes.
        /// </summary>
        public bool checkSameInstcodes(WASRequest req, ArrayList alCheckInstCodeTypes, int iMinIdenticalInstcodes, bool ignoreLocalInstCodes) {

            bool bSuccess = false;

            // With a non-empty type list, every listed type must match; otherwise the result is
            // judged by counting matching codes in this group.
            if (alCheckInstCodeTypes.Count > 0) {
            
                log.Debug("  checking " + Convert.ToString(alCheckInstCodeTypes.Count) + " InstCodeTypes...");

                for (int y = 0; y < alCheckInstCodeTypes.Count; y++) {
                    // Set to true on each pass, so a list whose types are all skipped as local
                    // still counts as a match.
                    bSuccess = true;

                    // Local types are skipped only when ignoreLocalInstCodes is set; otherwise
                    // every listed type is compared.
                    bool localCode = LPUtils.isInstcodeTypeLocal((int)alCheckInstCodeTypes[y]);

                    if (!ignoreLocalInstCodes || !localCode) {
                        string prevInstcode = this.getCode((int)alCheckInstCodeTypes[y]);

                        // Compares the stored code with the request's code of the same type,
                        // ignoring case. An empty stored code fails the match even when the
                        // request's code is empty too, and so does a type absent from this group,
                        // for which getCode returns an empty string.
                        if (prevInstcode.ToLower().Equals(req.getInstcode((int)alCheckInstCodeTypes[y]).ToLower()) && !String.IsNullOrEmpty(prevInstcode)) {
                           continue;
                        } else {
                            log.Debug("Required Instcode type " + (int)alCheckInstCodeTypes[y] + " does not match with request!");
                            bSuccess = false;
                            // The first mismatch decides the result, so later types are not
                            // checked.
                            break;
                        }
                    } else {
                        log.Debug("   Instcode " + (int)alCheckInstCodeTypes[y] + " is local and local Instcodes will be ignored.");
                    }
                }

            } else {

                log.Debug("  checking number of matches...");

                // numberOfInstcodes counts the rows that are compared, and matches counts those
                // whose non-empty code equals the request's code of the same type, ignoring case.
                int matches = 0;
                int numberOfInstcodes = 0;
                // check how many instcodes are same - perform reactivation if > tolerated count
                for (int y = 0; y < this.Count; y++) {

                    bool localCode = ((Instcode)this[y]).isLocal();

                    if (!ignoreLocalInstCodes || !localCode) {
                        numberOfInstcodes++;

                        if (((Instcode)(this[y])).getFieldByName("Instcode").AsString.ToLower().Equals(req.getInstcode(((Instcode)(this[y])).getFieldByName("Code").AsInteger).ToLower())) {
                            // Do not count empty instcodes
                            if (!(((Instcode)(this[y])).getFieldByName("Instcode").AsString).Equals("")) {
                                matches = matches + 1;
                            } else {
                                log.Debug("Ignoring empty Instcode " + (y + 1) + ".");
                            }
                        }
                    } else {
                        log.Debug("   Instcode is local and local Instcodes will be ignored.");
                    }
                }

                // A positive iMinIdenticalInstcodes sets a minimum number of matches, while zero
                // or less requires every compared row to match. For example, 3 compared rows with
                // 2 matches succeed for a minimum of 2 but fail for 0. An empty stored code is
                // counted as compared but never as matched, so it makes the all-rows case fail.
                if (iMinIdenticalInstcodes >= 1) {
                    if ((iMinIdenticalInstcodes) <= matches) {
                        bSuccess = true;
                    } else {
                        log.Debug("Necessary amount of identical instcodes (" + iMinIdenticalInstcodes + ") not reached. Only " + matches + " are identical.");
                        bSuccess = false;
                    }
                } else {
                    if (numberOfInstcodes > 0) {
                        if (numberOfInstcodes <= matches) {
                            bSuccess = true;
                        } else {
                            log.Debug("Not all instcodes are identical. Only " + matches + " of " + numberOfInstcodes + " are matching.");
                            bSuccess = false;
                        }
                    } else {
                        // A group whose rows were all skipped as local, or that has no rows, never
                        // counts as a match.
                        log.Debug("No instcodes to compare.");
                        bSuccess = false;
                    }
                }            
            }

            return bSuccess;
        }

        /// <summary>
        /// Checks if request is an re-activation.
        /// </summary>
        /// <returns>Result</returns>
        public bool isThisAReActivation2(SJDBProperty dbp, int idxWASActivation, WASRequest req, ArrayList alCheckInstCodeTypes, int iMinIdenticalInstcodes, bool ignoreLocalInstCodes) {

            bool bIsReactivation = false;

            try {

                log.Debug("Checking if this is a re-activation for WASActivation " + idxWASActivation + "....");

                // With a type list, a single SQL count decides the result: there must be an
                // earlier active request of this activation that has every listed, non-skipped
                // type with exactly the request's code.
                if (alCheckInstCodeTypes.Count > 0) {

                    // instCodeIds only builds the comma-separated list used in the log line.
                    string instCodeIds = "";
                    foreach (object typ in alCheckInstCodeTypes) {
                        if (!String.IsNullOrEmpty(instCodeIds)) {
                            instCodeIds += ", ";
                        }
                        instCodeIds += typ;
                    }
                    log.Debug("  checking the " + Convert.ToString(alCheckInstCodeTypes.Count) + " InstCodeTypes " + instCodeIds + "...");

                    // query accumulates the FROM part with its joins and queryParam the WHERE
                    // part; the two are concatenated only when the count runs.
                    string query = "SELECT count(*) as anz FROM tblWASRequest r" +
                        " INNER JOIN tblHistory h ON h.idxWASRequest = r.idWASRequest ";

                    string queryParam = " where h.idxWASActivation = " + idxWASActivation +
                        " AND h.Active = " + 1 + " ";

                    bool localsIgnored = true;
                    for (int y = 0; y < alCheckInstCodeTypes.Count; y++) {

                        bool localCode = LPUtils.isInstcodeTypeLocal((int)alCheckInstCodeTypes[y]);

                        if (!ignoreLocalInstCodes || !localCode) {
                            string instCode = req.getInstcode((int)alCheckInstCodeTypes[y]);

                            if (!String.IsNullOrEmpty(instCode)) {
                                // Each type adds its own tblInstcode join, aliased i plus the loop
                                // index, so all conditions must hold on the same request. For
                                // example, types 3 and 5 with request codes A and B add i0 and i1
                                // with i0.Code = 3 and i0.Instcode = 'A' and i1.Code = 5 and
                                // i1.Instcode = 'B'. Single quotes in a code are doubled to keep
                                // the SQL literal intact.
                                query += "inner join tblInstcode i" + y + " on i" + y + ".idxWASRequest = r.idWASRequest ";
                                queryParam += "and i" + y + ".Code = " + (int)alCheckInstCodeTypes[y] + " and i" + y + ".Instcode " +
                                    " = '" + instCode.Replace("'", "''") + "' ";
                            } else {
                                // An empty request code for a required type ends the check:
                                // localsIgnored is cleared, so no query runs and the result stays
                                // false.
                                log.Debug("Required Instcode type " + (int)alCheckInstCodeTypes[y] + " does not match with request!");
                                bIsReactivation = false;
                                localsIgnored = false;
                                break;
                            }
                        } else {
                            log.Debug("   Instcode " + (int)alCheckInstCodeTypes[y] + " is local and local Instcodes will be ignored.");
                        }
                    }

                    // If every listed type was skipped as local, the query has no instcode joins
                    // and counts any active request of the activation.
                    if (localsIgnored) {
                        bIsReactivation = dbp.getInt(query + queryParam, "anz", 0) > 0;
                    }

                } else {
                    string query = "";
                    int nonEmptyInstcodes = 0;
                    for (int y = 0; y < alCheckInstCodeTypes.Count; y++) {

                        bool localCode = LPUtils.isInstcodeTypeLocal((int)alCheckInstCodeTypes[y]);

                        if (!ignoreLocalInstCodes || !localCode) {
                            string instCode = req.getInstcode((int)alCheckInstCodeTypes[y]);

                            if (String.IsNullOrEmpty(instCode)) {
                                nonEmptyInstcodes++;
                                if (!String.IsNullOrEmpty(query)) {
                                    query += "UNION ALL ";
                                }
                                // Each part yields one row per matching request with ic = 1, and
                                // UNION ALL keeps duplicate rows so that SUM(ic) counts the
                                // matching parts per request.
                                query += "SELECT r.idWASRequest, 1 as ic FROM tblWASRequest r" +
                                    " INNER JOIN tblHistory h ON h.idxWASRequest = r.idWASRequest" +
                                    " INNER JOIN tblInstcode i ON i.idxWASRequest = r.idWASRequest" +
                                    " WHERE i.Code = " + (int)alCheckInstCodeTypes[y] + " and i.Instcode " +
                                    " = '" + (instCode ?? "").Replace("'", "''") + "' AND h.idxWASActivation = " + idxWASActivation +
                                    " AND h.Active = " + 1 + " ";
                            } else {
                                log.Debug("Ignoring empty Instcode of type " + (int)alCheckInstCodeTypes[y] + ".");
                            }
                        } else {
                            log.Debug("   Instcode " + (int)alCheckInstCodeTypes[y] + " is local and local Instcodes will be ignored.");
                        }
                    }
                    
                    if (!String.IsNullOrEmpty(query)) {
                        // minConform is the required number of matches: iMinIdenticalInstcodes
                        // when it is positive, otherwise nonEmptyInstcodes, so that every part
                        // must match.
                        int minConform = iMinIdenticalInstcodes;
                        if (iMinIdenticalInstcodes > 0) {
                            log.Debug("  checking number of matches. Required are at least " + iMinIdenticalInstcodes + " matches...");
                        } else {
                            log.Debug("  checking number of matches. Required are all " + nonEmptyInstcodes + " matches...");
                            minConform = nonEmptyInstcodes;
                        }

                        // This compares against iMinIdenticalInstcodes, not minConform, so the
                        // test always passes when that value is zero or negative.
                        if (nonEmptyInstcodes >= iMinIdenticalInstcodes) {

                            // Groups the parts by request and keeps only requests reaching
                            // minConform; existsRecord turns any such request into a reactivation.
                            // For example, parts for types 2 and 4 with minConform 2 match only a
                            // request that has both codes.
                            string sumQuery = "SELECT idWASRequest, SUM(ic) as anz FROM (" + query + ") x GROUP BY idWASRequest HAVING SUM(ic) >= " + minConform + " ";

                            bIsReactivation = dbp.existsRecord(sumQuery);
                        } else {
                            log.Debug("Too few non-empty instcodes in request (" + nonEmptyInstcodes + ") to fullfill the requirement of " + iMinIdenticalInstcodes + " matches. Therefore no reactivation!");
                            bIsReactivation = false;
                        }
                    } else {
                        log.Debug("Nothing to compare: All instcodes empty or ignored locals. Can not be determined as reactivation.");
                        bIsReactivation = false;
                    }
                }

            } catch (Exception e) {
                // Any failure while building or running a query is logged and reported as no
                // reactivation.
                log.Error("Check for Reactivation failed.", e);
                bIsReactivation = false;
            }

            if (bIsReactivation) {
                log.Debug("Checked as a reactivation for WASActivation " + idxWASActivation + ".");
            } else {
                log.Debug("Checked as NO reactivation for WASActivation " + idxWASActivation + ".");
            }

            return bIsReactivation;
        }  

        /// <summary>
        /// Returns the instcode stored for the given code type.
        /// </summary>
        public string getCode(int code) {

            // Returns an empty string when no row in this collection has the given Code; the code
            // is passed to findObjectByVal as text.
            string sCode = "";
            Instcode inCode = (Instcode)findObjectByVal("Code", Convert.ToString(code));
            if (inCode != null) {
                sCode = inCode.getFieldByName("Instcode").AsString;
            }
            return sCode;
        }

        /// <summary>
        /// Schreibt falls notwendig das Info-XML für die Infobox.
        /// </summary>
        public string WriteInfoBoxXMLFile(string id, string language, string path) {

            // Stays empty when the collection has no rows, in which case no file is written and
            // the caller gets an empty name.
            string fileName = "";            

            if (Count > 0) { //only if infobox will be displayed
                // The file is named R plus id plus .xml in the given directory, and the returned
                // name is the part of that path from pagecontent onward, with forward slashes. For
                // example, C:\web\pagecontent\tmp\ with id 5 gives pagecontent/tmp/R5.xml. A path
                // without pagecontent makes IndexOf return -1, and Substring then throws.
                path = path + "R" + id + ".xml";
                fileName = path.Substring(path.IndexOf("pagecontent")).Replace('\\', '/');

                // The false argument overwrites any existing file of the same name.
                System.IO.StreamWriter sw = new System.IO.StreamWriter(path, false);

                sw.WriteLine("<?xml version='1.0' encoding='utf-8' ?>");
                sw.WriteLine("<InfoBoxes>");
                sw.WriteLine("<InfoBox>");
                sw.WriteLine("<table class='InfoBoxTable'>");
                sw.WriteLine("<thead class='InfoBoxHeader'>");
                // The header text is the language collection entry 306 for the given language.
                sw.WriteLine("<tr><td colspan='2'>" + LanguageCollection.getTextForID(language, 306) + "</td></tr>");
                sw.WriteLine("</thead>");
                sw.WriteLine("<tbody class='InfoBoxDetail'>");

                int instCodeType = -1;

                for (int i = 0; i < Count; i++) {
                    Instcode temp = this[i] as Instcode;

                    if (i == 0) {
                        // The highlighted type is looked up once, from the first row's request,
                        // and then applied to all rows.
                        instCodeType = getUsedInstCodeType(temp.getFieldByName("idxWASRequest").AsInteger);
                    }

                    // Rows of that type get a red background; when the lookup returned -1, no row
                    // is highlighted unless a Code is -1.
                    if (instCodeType == temp.getFieldByName("Code").AsInteger) {
                        sw.WriteLine("<tr style=\"background-color: #fa5858;\">");
                    } else {
                        sw.WriteLine("<tr>");
                    }
                    sw.WriteLine("<td>InstCode " + temp.getFieldByName("Code").AsString + ":</td>");
                    // The code value is HTML-encoded before it is written into the markup.
                    sw.WriteLine("<td>" + System.Net.WebUtility.HtmlEncode(temp.getFieldByName("Instcode").AsString) + "</td>");
                    sw.WriteLine("</tr>");
                    sw.WriteLine("<tr class='InfoBoxLine'><td colspan='2'></td></tr>");
                }
                sw.WriteLine("</tbody>");
                sw.WriteLine("</table>");
                sw.WriteLine("</InfoBox>");
                sw.WriteLine("</InfoBoxes>");
                sw.Close();
            }
            return fileName;
        }

        /// <summary>
        /// Determines the used instcode type.
        /// </summary>
        private int getUsedInstCodeType(int requestId) {
            SJDBProperty dbp = null;
            try {
                // Opens its own connection from ASConfiguration.ConnectionString rather than using
                // a caller's, and the finally block closes it on every path.
                dbp = new SJDBProperty("", ASConfiguration.ConnectionString);
                dbp.open("", "");

                // isnull maps a NULL UsedInstcodeType to -1, the same value returned after an
                // exception.
                string query = "select isnull(UsedInstcodeType, -1) as UsedInstcodeType from tblWASRequest where idWASRequest = " + requestId;
                return dbp.getInt(query, "UsedInstcodeType");
            } catch (Exception e) {
                log.Error("Unable to determine the used inst code type for request " + requestId, e);
            } finally {
                if (dbp != null) {
                    dbp.close();
                }
            }

            return -1;
        }

    	/// <summary>
    	/// Logger named after the declaring type and shared by all instances.
    	/// </summary>
    	private static log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
