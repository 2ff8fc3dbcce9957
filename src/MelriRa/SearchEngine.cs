/*
 * Builds the text of SQL filter conditions for a search form and serves that form's AJAX
 * callbacks. The AjaxPro methods read a DraleLiaFrontend object from session. They use it to
 * decide which kind of input control a field needs and to fill drop-down options. They also keep
 * each field's search value in session under a key of the form searchType_field_sv, which
 * getSearchValue reads back. The static DoSearch combines date range, chosen field, condition and
 * value, project, key, customer, reseller and unused-key filters into one condition string
 * returned through its ref query parameter. prepareSearchCondition places WHERE or AND before each
 * fragment, and a false result means the search was rejected.
 */
using System;
using System.Collections;
using System.Security.Principal;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using log4net;
using System.Web.Configuration;
namespace MelriRa {
    /// <summary>
    /// Page whose public instance methods are callable from the browser through AjaxPro attributes,
    /// plus static helpers that DoSearch uses to assemble the SQL filter text.
    /// </summary>
    public class SearchEngine : System.Web.UI.Page {
        /// <summary>
        /// Set from session at the start of SearchfieldChanged and InitDDL4Search, so it holds only
        /// the object read by the most recent of those calls on this page instance.
        /// </summary>
        DraleLiaFrontend lpwebfrontend;
        /// <summary>
        /// Returns a short code naming the input control for a field: "chk", "ddl", "cal", "lup" or
        /// "txt", or an empty string when the field or search type is not recognised. The field's
        /// DataField is looked up in one of the frontend's field collections, and the collection is
        /// chosen by the search type's prefix.
        /// </summary>
        [AjaxPro.AjaxMethod(AjaxPro.HttpSessionStateRequirement.Read)]
        public string SearchfieldChanged(string field, string searchType)
        {
            // Stays empty when no DataField is found, so the caller gets "" for unknown search
            // types.
            string controlType = "";
            BrimeVik.DataField df = null;
            string searchTypePrefix = string.Empty;
            // Drops the last underscore segment when the type has three or more parts, so
            // sub-types share their parent's field list. For example, "r_a_s" splits into 3 parts
            // and becomes "r_a", while "ma_a" and "r_al" have 2 parts and stay as they are.
            if (searchType.Split('_').Length > 2)
            {
                searchTypePrefix = searchType.Substring(0, searchType.LastIndexOf("_"));
            }
            else
            {
                searchTypePrefix = searchType;
            }

            // Requires a DraleLiaFrontend already stored under the session key "DraleLiaFrontend";
            // the cast and the field lookups below depend on it.
            lpwebfrontend = (DraleLiaFrontend)HttpContext.Current.Session["DraleLiaFrontend"];
            // Several prefixes share a collection, such as "ma_a" and "r_a" both using
            // ActivationFields. Any prefix not listed leaves df null, and the method returns "".
            switch (searchTypePrefix)
            {
                case "ma_a":
                    df = lpwebfrontend.ActivationFields[field];
                    break;
                case "ma_l":
                    df = lpwebfrontend.LicenseFileFields[field];
                    break;
                case "ma_r":
                    df = lpwebfrontend.RequestFields[field];
                    break;
                case "r_al":
                    df = lpwebfrontend.AddressListFields[field];
                    break;
                case "r_r":
                    df = lpwebfrontend.RequestFields[field];
                    break;
                case "r_a":
                    df = lpwebfrontend.ActivationFields[field];
                    break;
                case "r_l":
                    df = lpwebfrontend.LicenseFileFields[field];
                    break;
            }

            // Only a found DataField produces a control code; the Boolean check comes first, so a
            // Boolean field gets "chk" whatever its ControlType is.
            if (df != null)
            {
                // test if the given field is of type boolean then a checkbox should be displayed
                if (df.DataType == TypeCode.Boolean)
                {
                    controlType = "chk";
                }
                else
                {
                    // Maps the numeric ControlType to a code: 2 gives "ddl", 3 gives "cal", 4
                    // gives "lup" and 9 gives "chk". Code 1 and every other value fall through to
                    // "txt".
                    switch (df.ControlType)
                    {
                        case 2:
                            controlType = "ddl";
                            break;
                        case 3:
                            controlType = "cal";
                            break;
                        case 4:
                            controlType = "lup";
                            break;
                        case 9:
                            controlType = "chk";
                            break;
                        case 1:
                        default:
                            controlType = "txt";
                            break;
                    }
                }
            }

            return controlType;
        }

        //Generic Function for a field value changed
        [AjaxPro.AjaxMethod(AjaxPro.HttpSessionStateRequirement.ReadWrite)]
        public void SearchvalueChanged(string field, string searchValue, string searchType)
        {
            string sessionString;
            object sessionSearchValue;

            // Builds the same key that getSearchValue reads. For example, searchType "ma_r" and
            // field "Result" give "ma_r_Result_sv".
            sessionString = searchType + "_" + field + "_sv";
            sessionSearchValue = HttpContext.Current.Session[sessionString];

            // Add is used when the key is absent and the indexer when a value already exists;
            // either way the new searchValue replaces what the session held for this field.
            if (sessionSearchValue == null)
            {
                HttpContext.Current.Session.Add(sessionString, searchValue);
            }
            else
            {
                HttpContext.Current.Session[sessionString] = searchValue;
            }
        }//SearchvalueChanged
        // init for DropDown filling. e.g. for ProjectName

        [AjaxPro.AjaxMethod(AjaxPro.HttpSessionStateRequirement.Read)]
        public string InitDDL4Search(string field, string searchType)
        {
            // Option list in the form "label-|-value;label-|-value", as produced by the
            // Prepare4DDL calls below. It stays empty for fields the switch does not handle.
            string ddlOptions = "";
            //store actual value for the first value of DDL List
            string theValue;
            
            // Uses the page's Session property and needs the same "DraleLiaFrontend" session entry
            // as SearchfieldChanged.
            lpwebfrontend = (DraleLiaFrontend)Session["DraleLiaFrontend"];

            // The field name is matched case-insensitively, so "KeyType" and "keytype" both fill
            // the key type list; any other field returns no options.
            switch (field.ToLower())
            {
                case "keytype":
                    ddlOptions = lpwebfrontend.DataManipulation.KeyType.Prepare4DDL();
                    break;
                case "requesttype":
                    ddlOptions = lpwebfrontend.DataManipulation.RequestType.Prepare4DDL();
                    break;
                case "result":
                    ddlOptions = lpwebfrontend.DataManipulation.RequestResult.Prepare4DDL();
                    break;
                case "callertype":
                    ddlOptions = lpwebfrontend.DataManipulation.CallerType.Prepare4DDL();
                    break;
                case "projectname":
                    ddlOptions = lpwebfrontend.DataManipulation.Projectname.Prepare4DDL();
                    break;
            }

            // Preselects the first option. With ddlOptions "A-|-0;B-|-1", the first entry is
            // "A-|-0", and splitting on "-|-" gives index 1 = "0", which is stored as the field's
            // search value.
            if (!string.IsNullOrEmpty(ddlOptions))
            {
                //set the SearchValue to first value in DDL
                theValue = ddlOptions.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries)[0];
                // Goes through SearchvalueChanged, so the value lands under the same
                // searchType_field_sv key that getSearchValue reads right after.
                SearchvalueChanged(field, theValue.Split(new string[] { "-|-" }, StringSplitOptions.RemoveEmptyEntries)[1], searchType);
            }

            //check if we have a session value and give it back to the front end
            string sessionValue = getSearchValue(field, searchType);
            // Appends the stored value after the marker "#_#", e.g. "A-|-0;B-|-1#_#0". The front
            // end receives the options and the current selection in one string; with no stored
            // value the marker is left out.
            if (!string.IsNullOrEmpty(sessionValue))
            {
                ddlOptions = ddlOptions + "#_#" + sessionValue;
            }

            return ddlOptions;
        } //InitDDL4Search

        // function to prepare a lookup field for Search
        [AjaxPro.AjaxMethod(AjaxPro.HttpSessionStateRequirement.ReadWrite)]
        public void PrepareLookup(string field)
        {
            // Passes the field to clLookup.PrepareLookup together with the page's session and
            // fixed arguments "", "" and 1; any state the lookup keeps lives in that session.
            clLookup.PrepareLookup(field, "", "", Session, 1);
        }//PrepareLookup

        // function to get the LoookupResult
        [AjaxPro.AjaxMethod(AjaxPro.HttpSessionStateRequirement.Read)]
        public string GetLookupResult(string field)
        {
            // Expects a clLookup object in session under "LookupSettings"; the as-cast gives null
            // if the entry is missing or of another type, and reading DisplayResult then throws.
            return (Session["LookupSettings"] as clLookup).DisplayResult;
        }//GetLookupResult


        // convert DropDownList to DDL String
        private string DropDownList2DDLString(DropDownList ddl)
        {
            // Converts the list's items into the "text-|-value;..." format, merging items that
            // share a label. Items (A,1), (B,2), (A,3) give "A-|-1;B-|-2" after two steps, and
            // then "A-|-3-,-1;B-|-2", because the third item's value is put in front of the
            // earlier value for A.
            string ddlOptions = "";

            /* first look for double entries because we use the label as key
            * and we can not use the same key twice in one dropdown list
            */
            ArrayList ddlTestArray = new ArrayList();
            for (int i = 0; i < ddl.Items.Count; i++)
            {
                ddlTestArray.Add(ddl.Items[i].Text + "-|-" + ddl.Items[i].Value);
            }//for i

            for (int i = 0; i < ddl.Items.Count; i++)
            {
                // A label already present is not added again; its value is merged into the
                // existing entry instead.
                if (ddlOptions.IndexOf(ddl.Items[i].Text) != -1)
                {
                    // Skips a value that already appears after some "-|-", so a repeated (text,
                    // value) pair adds nothing.
                    if (ddlOptions.IndexOf("-|-" + ddl.Items[i].Value) == -1)
                    {
                        // Inserts the new value right after "text-|-", joined to the earlier
                        // values with "-,-", which is the same separator DoSearch splits
                        // multi-value searches on.
                        ddlOptions = ddlOptions.Replace(ddl.Items[i].Text + "-|-", ddl.Items[i].Text + "-|-" + ddl.Items[i].Value + "-,-");
                    }
                }
                else
                {
                    // A ";" separates entries, and none is placed before the first one.
                    if (ddlOptions.Length > 0)
                    {
                        ddlOptions += ";";
                    }
                    ddlOptions += ddl.Items[i].Text + "-|-" + ddl.Items[i].Value;
                }
            }//for i

            return ddlOptions;
        }// DropDownList2DDLString

        /// <summary>
        /// Logger named after the declaring type, SearchEngine; shared by all static and instance
        /// methods here.
        /// </summary>
        private static log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Builds the condition text into query and returns true, or returns false when an input is
        /// rejected or an exception occurs. Most rejections also set error to a localized message.
        /// Each fragment is preceded by a prepareSearchCondition call, so the first fragment starts
        /// with " WHERE " or " AND " and later ones are joined by " AND ". Column names and aliases
        /// depend on searchType: "ma_r" and "r_r_..." types use vR, most others vA.
        /// </summary>
        public static bool DoSearch(string searchType, string projectname, string customername, string reseller, string key,
            string dateFrom, string dateTo, string searchField, string searchCondition, string searchValue,
            ref string query, ref string error, DraleLiaFrontend lpwebfrontend, bool unusedKeys)
        {
            // customername, key and searchValue go through ValidateString after trimming; the date
            // and field strings are only trimmed. Note that Trim on a null argument throws before
            // the try block starts.
            customername = DraleLiaFrontend.ValidateString(customername.Trim());
            key = DraleLiaFrontend.ValidateString(key.Trim());
            searchValue = DraleLiaFrontend.ValidateString(searchValue.Trim());
            dateFrom = dateFrom.Trim();
            dateTo = dateTo.Trim();
            searchField = searchField.Trim();
            // Clears any incoming text, so the result holds only the conditions built in this
            // call.
            query = "";
            searchValue = searchValue.Trim();
            try
            {
                //check the date values
                DateTime myDateFrom = DateTime.MinValue;
                DateTime myDateTo = DateTime.MinValue;

                // A date that IsValidDate rejects stops the search with a "wrong.type" message
                // naming the date input; the parsed value stays DateTime.MinValue otherwise.
                if (lpwebfrontend.IsValidDate(dateFrom))
                {
                    myDateFrom = lpwebfrontend.GetDateFromFormated(dateFrom);
                }
                else
                {
                    log.Error("Error converting " + dateFrom + " to date.");
                    error = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "wrong.type", MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 51), MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 59));

                    return false;
                }

                if (lpwebfrontend.IsValidDate(dateTo))
                {
                    myDateTo = lpwebfrontend.GetDateFromFormated(dateTo);
                    // The from-after-to check runs only when both dates parsed to something other
                    // than MinValue; the message is composed from three localized texts.
                    if (myDateFrom != DateTime.MinValue && myDateTo != DateTime.MinValue && myDateFrom > myDateTo)
                    {
                        error = "'" + MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 51) +
                                "' " + MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 53) +
                                " '" + MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 52) + "'";

                        return false;
                    }
                }
                else
                {
                    log.Error("Error converting " + dateTo + " to date.");
                    error = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "wrong.type", MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 52), MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 59));

                    return false;
                }

                // Builds the status line from sOrgStatus plus the from and/or to dates that were
                // given. When only the end date is present, it starts again from sOrgStatus
                // instead of appending.
                if (!string.IsNullOrEmpty(dateFrom))
                {
                    lpwebfrontend.sStatus = lpwebfrontend.sOrgStatus + " " + MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 51) + " " + dateFrom;
                }
                if (!string.IsNullOrEmpty(dateTo))
                {
                    if (dateFrom != "")
                    {
                        lpwebfrontend.sStatus += " " + MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 52) + " " + dateTo;
                    }
                    else
                    {
                        lpwebfrontend.sStatus = lpwebfrontend.sOrgStatus + " " + MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 52) + " " + dateTo;
                    }
                }

                // Request searches ("ma_r" and "r_r_...") filter on vR.RequestTime, and all other
                // types on vA.Created. Each bound gets its own prepareSearchCondition call, so
                // both bounds are joined by AND.
                if (!string.IsNullOrEmpty(dateFrom))
                {
                    prepareSearchCondition(searchType, ref query);
                    if (searchType == "ma_r" || searchType.StartsWith("r_r_"))
                    {
                        query = query + "vR.RequestTime >= " + lpwebfrontend.GetSQLDate(myDateFrom) + "";
                    }
                    else
                    {
                        query = query + "vA.Created >= " + lpwebfrontend.GetSQLDate(myDateFrom) + "";
                    }
                }
                if (!string.IsNullOrEmpty(dateTo))
                {
                    prepareSearchCondition(searchType, ref query);
                    if (searchType == "ma_r" || searchType.StartsWith("r_r_"))
                    {
                        // One day is added to the end date so that the whole end day is included:
                        // for an end date D, rows up to D+1 at 00:00 match, and that instant
                        // itself is included because of <=.
                        query = query + "vR.RequestTime <= " + lpwebfrontend.GetSQLDate(myDateTo.AddDays(1)) + "";
                    }
                    else
                    {
                        query = query + "vA.Created <= " + lpwebfrontend.GetSQLDate(myDateTo.AddDays(1)) + "";
                    }
                }

                log.Debug("SearchEngine.DoSearch for Field " + searchField);

                string searchFieldTxt = "";

                // The field-specific filter is built only when a search field was chosen; an empty
                // searchField skips straight to the project, key, customer and reseller filters.
                if (searchField != "")
                {
                    // Accepts only names made of letters, digits, '_' and '.', and only a fixed
                    // set of operators. A rejected pair returns false after logging and leaves
                    // error unchanged.
                    if (!IsSearchFieldName(searchField) || !IsSearchCondition(searchCondition))
                    {
                        log.Error("SearchEngine.DoSearch: unsupported search field or condition for field " + searchField);
                        return false;
                    }

                    // Chooses the column prefix by search type. "ma_a", "r_a_..." and "r_l_..."
                    // use "vA.", while "ma_r" and "r_r_..." use "vR.". Other types, including
                    // "r_l" and "r_al", use the bare field name.
                    if (searchType == "ma_a" || searchType.StartsWith("r_a_") || searchType.StartsWith("r_l_"))
                    {
                        searchFieldTxt = "vA." + searchField;
                    }
                    else if (searchType == "ma_r" || searchType.StartsWith("r_r_"))
                    {
                        searchFieldTxt = "vR." + searchField;
                        // When a Result search contains that exact run of values, the column text
                        // becomes "tblHistory_Result". Later the multi-value branch checks for
                        // this name and wraps its conditions with "vR.Result = 0 AND".
                        if (searchField.ToLower() == "result" && searchValue.IndexOf("105-,-104-,-103-,-102-,-101") > -1)
                        {
                            searchFieldTxt = "tblHistory_Result";
                        }
                    }
                    else
                    {
                        searchFieldTxt = searchField;
                    }

                // IsLocked is matched case-sensitively; only the exact spelling reaches this
                // branch.
                if (searchField == "IsLocked")
                {
                    // An empty value searches for empty-or-null. For "<>" or "not like" it builds
                    // "(f!='' OR f is not null)", and for any other operator it builds "(f <op> ''
                    // OR f is null)".
                    if (searchValue == "")
                    {
                        if (searchCondition == "<>" || searchCondition == "not like")
                        {
                            prepareSearchCondition(searchType, ref query);
                            query = query + "(" + searchFieldTxt + "!='' OR " + searchFieldTxt + " is not null)";
                        }
                        else
                        {
                            prepareSearchCondition(searchType, ref query);
                            query = query + "(" + searchFieldTxt + " " + searchCondition + " '' OR " + searchFieldTxt + " is null)";
                        }
                    }
                    else
                    {
                        // Text that SWUtil.isStrYes accepts becomes 1 and text isStrNo accepts
                        // becomes 0; anything else is rejected with a "wrong.type" message.
                        if (PelteLin.NET.SWUtil.isStrYes(searchValue))
                        {
                            searchValue = "1";
                        }
                        else if (PelteLin.NET.SWUtil.isStrNo(searchValue))
                        {
                            searchValue = "0";
                        }
                        else
                        {
                            error = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "wrong.type", MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 35), MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 60));

                            return false;
                        }

                        // "=" and "like" both become "=", "<>" and "not like" both become "!=",
                        // and any other accepted operator such as ">=" is placed between column
                        // and value as given.
                        if (searchCondition == "=" || searchCondition == "like")
                        {
                            prepareSearchCondition(searchType, ref query);
                            query = query + searchFieldTxt + "=" + searchValue;
                        }
                        else if (searchCondition == "<>" || searchCondition == "not like")
                        {
                            prepareSearchCondition(searchType, ref query);
                            query = query + searchFieldTxt + "!=" + searchValue;
                        }
                        else
                        {
                            prepareSearchCondition(searchType, ref query);
                            query = query + searchFieldTxt + searchCondition + searchValue;
                        }
                    }
                }
                else if (searchField == "Keytype" || searchField == "Requesttype" || searchField == "Result")
                {
                    try
                    {
                        // For Result the field name gains the "vR." prefix and every "-" is
                        // removed from the value. A multi-value string like "1-,-2" therefore
                        // becomes "1,2" and is split on ',' below.
                        if (searchField == "Result")
                        {
                            searchField = "vR." + searchField;
                            searchValue = searchValue.Replace("-", "");
                        }

                        // Same empty-or-null pattern as for IsLocked, using the prefixed column
                        // text.
                        if (searchValue == "")
                        {
                            if (searchCondition == "<>" || searchCondition == "not like")
                            {
                                prepareSearchCondition(searchType, ref query);
                                query = query + "(" + searchFieldTxt + "!='' OR " + searchFieldTxt + " is not null)";
                            }
                            else
                            {
                                prepareSearchCondition(searchType, ref query);
                                query = query + "(" + searchFieldTxt + " " + searchCondition + " '' OR " + searchFieldTxt + " is null)";
                            }
                        }
                        else
                        {
                            //check for updated field description (e.g. REACT instead of REACTIVATION)
                            //useful when we search historic data!
                            searchValue = lpwebfrontend.GetSearchValueForUpdatedField(searchField, searchValue);


                            // Two separate lists are built: result4Search for plain values and
                            // result4Search_tblHistory for "name=value" entries. They are combined
                            // after the loop.
                            string result4Search = "";
                            string result4Search_tblHistory = "";
                            // More than one value is present only when the text contains a comma;
                            // a single value goes to the else branch further down.
                            string[] resultArray = searchValue.Split(',');
                            if (searchValue.IndexOf(',') != -1)
                            {
                                //it's a search for more than one search criteria
                                for (int loop1 = 0; loop1 < resultArray.Length; loop1++)
                                {
                                    string mySearchFieldTxt = "";
                                    int myValue;
                                    // An entry containing "=" is read as "column=value". The
                                    // column gets a table prefix from GetFieldPrefix, based on the
                                    // SQL text of the current search type and a default alias.
                                    if (resultArray[loop1].IndexOf("=") != -1)
                                    {
                                        // Each search type selects its own SQL text and default
                                        // alias (vA, vR, L or C). A type not listed here leaves
                                        // the prefix empty, and the bare column name is used.
                                        switch (searchType)
                                        {
                                            case "ma_a":
                                                mySearchFieldTxt = lpwebfrontend.GetFieldPrefix(lpwebfrontend.ActivationsSQL("", "", "", ""), resultArray[loop1].Split('=')[0].Trim(), "vA");
                                                break;
                                            case "ma_r":
                                                mySearchFieldTxt = lpwebfrontend.GetFieldPrefix(lpwebfrontend.RequestsSQL4VnM, resultArray[loop1].Split('=')[0].Trim(), "vR");
                                                break;
                                            case "ma_l":
                                                mySearchFieldTxt = lpwebfrontend.GetFieldPrefix(lpwebfrontend.LicenseFileSQL("", "", "", ""), resultArray[loop1].Split('=')[0].Trim(), "L");
                                                break;
                                            case "r_al":
                                                mySearchFieldTxt = lpwebfrontend.GetFieldPrefix(lpwebfrontend.Report_AddressListSQL, resultArray[loop1].Split('=')[0].Trim(), "C");
                                                break;
                                            case "r_a_a":
                                                mySearchFieldTxt = lpwebfrontend.GetFieldPrefix(lpwebfrontend.Report_ActivationsSQL, resultArray[loop1].Split('=')[0].Trim(), "vA");
                                                break;
                                            case "r_a_s":
                                                mySearchFieldTxt = lpwebfrontend.GetFieldPrefix(lpwebfrontend.Report_SuccessfulActivationsSQL, resultArray[loop1].Split('=')[0].Trim(), "vA");
                                                break;
                                            case "r_a_e":
                                                mySearchFieldTxt = lpwebfrontend.GetFieldPrefix(lpwebfrontend.Report_ErroneousActivationsSQL, resultArray[loop1].Split('=')[0].Trim(), "vA");
                                                break;
                                            case "r_r_r":
                                                mySearchFieldTxt = lpwebfrontend.GetFieldPrefix(lpwebfrontend.Report_RequestsSQL, resultArray[loop1].Split('=')[0].Trim(), "vR");
                                                break;
                                            case "r_r_e":
                                                mySearchFieldTxt = lpwebfrontend.GetFieldPrefix(lpwebfrontend.Report_ErroneousRequestsSQL, resultArray[loop1].Split('=')[0].Trim(), "vR");
                                                break;
                                            case "r_r_l":
                                                mySearchFieldTxt = lpwebfrontend.GetFieldPrefix(lpwebfrontend.Report_LockedLicencesSQL, resultArray[loop1].Split('=')[0].Trim(), "vR");
                                                break;
                                            case "r_r_v":
                                                mySearchFieldTxt = lpwebfrontend.GetFieldPrefix(lpwebfrontend.Report_LicenceVerificationChecksSQL, resultArray[loop1].Split('=')[0].Trim(), "vR");
                                                break;
                                            case "r_r_m":
                                                mySearchFieldTxt = lpwebfrontend.GetFieldPrefix(lpwebfrontend.Report_MovedLicencesSQL, resultArray[loop1].Split('=')[0].Trim(), "vR");
                                                break;
                                            case "r_r_s":
                                                mySearchFieldTxt = lpwebfrontend.GetFieldPrefix(lpwebfrontend.Report_SuccessfulRequestsSQL, resultArray[loop1].Split('=')[0].Trim(), "vR");
                                                break;
                                            case "r_r_ra":
                                                mySearchFieldTxt = lpwebfrontend.GetFieldPrefix(lpwebfrontend.Report_ReactivationsSQL, resultArray[loop1].Split('=')[0].Trim(), "vR");
                                                break;
                                            case "r_r_ru":
                                                mySearchFieldTxt = lpwebfrontend.GetFieldPrefix(lpwebfrontend.Report_ReusedKeysSQL, resultArray[loop1].Split('=')[0].Trim(), "vR");
                                                break;
                                            case "r_l":
                                                mySearchFieldTxt = lpwebfrontend.GetFieldPrefix(lpwebfrontend.LicenseFileSQL("", "", "", ""), resultArray[loop1].Split('=')[0].Trim(), "L");
                                                break;
                                        }

                                        // The prefix returned by GetFieldPrefix is followed by the
                                        // trimmed column name taken from before the "=".
                                        mySearchFieldTxt = mySearchFieldTxt + resultArray[loop1].Split('=')[0].Trim();

                                        // When the search field reads "Result" and
                                        // ValueFromDepending maps the entry's value, the mapped
                                        // number is used. A condition on the depending field's
                                        // DataField is also added; otherwise the text after "="
                                        // must parse as an int, or Convert.ToInt32 throws into the
                                        // catch below.
                                        if (searchField == "Result" && !string.IsNullOrEmpty(lpwebfrontend.DataManipulation.RequestResult.ValueFromDepending(resultArray[loop1].Split('=')[1].Trim())))
                                        {
                                            myValue = Convert.ToInt32(lpwebfrontend.DataManipulation.RequestResult.ValueFromDepending(resultArray[loop1].Split('=')[1].Trim()));
                                            ZaldeTro.ManipulationField manipulationField = lpwebfrontend.DataManipulation.RequestResult.DependingFieldForValue(resultArray[loop1].Split('=')[1].Trim());
                                            prepareSearchCondition(searchType, ref result4Search);
                                            result4Search_tblHistory = result4Search_tblHistory + " " + manipulationField.DataField + " = " + resultArray[loop1].Split('=')[1].Trim() + "";
                                        }
                                        else
                                        {
                                            myValue = Convert.ToInt32(resultArray[loop1].Split('=')[1].Trim());
                                        }

                                        // Before each further term a connector is added: " AND "
                                        // for negative operators, so a row must differ from every
                                        // value, and " OR " otherwise.
                                        if (result4Search_tblHistory != "")
                                        {//if we have data from tblHistory
                                            if (searchCondition == "<>" || searchCondition == "not like")
                                            {
                                                result4Search_tblHistory = result4Search_tblHistory + " AND ";
                                            }
                                            else
                                            {
                                                result4Search_tblHistory = result4Search_tblHistory + " OR ";
                                            }
                                        }
                                        // Operator mapping is the same as elsewhere: "=" and
                                        // "like" become "=", "<>" and "not like" become "!=", and
                                        // other operators are used as given.
                                        if (searchCondition == "=" || searchCondition == "like")
                                        {
                                            result4Search_tblHistory = result4Search_tblHistory + mySearchFieldTxt + "=" + myValue + "";
                                        }
                                        else if (searchCondition == "<>" || searchCondition == "not like")
                                        {
                                            result4Search_tblHistory = result4Search_tblHistory + mySearchFieldTxt + "!=" + myValue + "";
                                        }
                                        else
                                        {
                                            result4Search_tblHistory = result4Search_tblHistory + mySearchFieldTxt + searchCondition + myValue + "";
                                        }
                                    } // if resultarray contains = mean we have a DDL dependency
                                    else
                                    {

                                        // Entries without "=" use the column text chosen before
                                        // the loop and are collected in result4Search.
                                        mySearchFieldTxt = searchFieldTxt;
                                        if (searchField == "Result" && !string.IsNullOrEmpty(lpwebfrontend.DataManipulation.RequestResult.ValueFromDepending(resultArray[loop1])))
                                        {
                                            myValue = Convert.ToInt32(lpwebfrontend.DataManipulation.RequestResult.ValueFromDepending(resultArray[loop1]));
                                            ZaldeTro.ManipulationField manipulationField = lpwebfrontend.DataManipulation.RequestResult.DependingFieldForValue(resultArray[loop1]);
                                            prepareSearchCondition(searchType, ref result4Search);
                                            result4Search = result4Search + " " + manipulationField.DataField + " = " + resultArray[loop1] + "";
                                        }
                                        else
                                        {
                                            myValue = Convert.ToInt32(resultArray[loop1]);
                                        }
                                        // Only the second and later terms get a connector, because
                                        // the list is still empty before the first term.
                                        if (result4Search != "")
                                        {
                                            if (searchCondition == "<>" || searchCondition == "not like")
                                            {
                                                result4Search = result4Search + " AND ";
                                            }
                                            else
                                            {
                                                result4Search = result4Search + " OR ";
                                            }
                                        }
                                        if (searchCondition == "=" || searchCondition == "like")
                                        {
                                            result4Search = result4Search + mySearchFieldTxt + "=" + myValue + "";
                                        }
                                        else if (searchCondition == "<>" || searchCondition == "not like")
                                        {
                                            result4Search = result4Search + mySearchFieldTxt + "!=" + myValue + "";
                                        }
                                        else
                                        {
                                            result4Search = result4Search + mySearchFieldTxt + searchCondition + myValue + "";
                                        }
                                    }//else (result includes '=')        
                                }//for
                                // When both lists have terms they are combined as "(plain) OR
                                // (pairs)". When only one has terms, that one is used alone only
                                // if it is result4Search.
                                if (result4Search != "" && result4Search_tblHistory != "")
                                {
                                    result4Search = "(" + result4Search + ") OR (" + result4Search_tblHistory + ")";
                                }
                                // Restricts the combined alternatives to rows where vR.Result is 0
                                // when the column text was switched to tblHistory_Result earlier.
                                if (searchFieldTxt.ToLower() == "tblhistory_result")
                                {
                                    result4Search = "vR.Result = 0 AND (" + result4Search + ")";
                                }
                                // The whole set of alternatives is added as one parenthesised
                                // fragment, so the other filters are ANDed with the group as a
                                // whole.
                                prepareSearchCondition(searchType, ref query);
                                query = query + "(" + result4Search + ")";
                            }
                            else
                            {
                                //we have either DDL without dependency or DDL with only 1 value
                                int myValue;
                                // Compares with "vr.result" because the Result field name was
                                // prefixed with "vR." above. A mapped value adds a condition on
                                // the depending field, and an unmapped one must parse as an int.
                                if (searchField.ToLower() == "vr.result" && !string.IsNullOrEmpty(lpwebfrontend.DataManipulation.RequestResult.ValueFromDepending(searchValue)))
                                {
                                    myValue = Convert.ToInt32(lpwebfrontend.DataManipulation.RequestResult.ValueFromDepending(searchValue));
                                    ZaldeTro.ManipulationField manipulationField = lpwebfrontend.DataManipulation.RequestResult.DependingFieldForValue(searchValue);
                                    prepareSearchCondition(searchType, ref query);
                                    query = query + " " + manipulationField.DataField + " = " + searchValue + "";
                                }
                                else
                                {
                                    // A value that is not an integer throws here, and the catch
                                    // turns this into a "wrong.type.extended" error.
                                    myValue = Convert.ToInt32(searchValue);
                                }

                                // A request type of -1 is translated into a test on
                                // vR.IsReactivation. isnull maps NULL to 0, so NULL rows count as
                                // "not 1".
                                if (searchField.ToLower() == "requesttype" && myValue == -1)
                                {
                                    //also find the invalid IsReactivation values -1 - using isnull lets us search for NULL
                                    if (searchCondition == "=" || searchCondition == "like")
                                    {
                                        prepareSearchCondition(searchType, ref query);
                                        query = query + " isnull(vR.IsReactivation, 0) = 1";
                                    }
                                    else if (searchCondition == "<>" || searchCondition == "not like")
                                    {
                                        prepareSearchCondition(searchType, ref query);
                                        query = query + " isnull(vR.IsReactivation, 0) != 1";
                                    }
                                    else
                                    {
                                        prepareSearchCondition(searchType, ref query);
                                        query = query + " isnull(vR.IsReactivation, 0) " + searchCondition + " 1";
                                    }
                                }
                                else
                                {
                                    // All other single values give one comparison of the column
                                    // text with the integer, using the usual operator mapping.
                                    if (searchCondition == "=" || searchCondition == "like")
                                    {
                                        prepareSearchCondition(searchType, ref query);
                                        query = query + searchFieldTxt + "=" + myValue + "";
                                    }
                                    else if (searchCondition == "<>" || searchCondition == "not like")
                                    {
                                        prepareSearchCondition(searchType, ref query);
                                        query = query + searchFieldTxt + "!=" + myValue + "";
                                    }
                                    else
                                    {
                                        prepareSearchCondition(searchType, ref query);
                                        query = query + searchFieldTxt + searchCondition + myValue + "";
                                    }
                                }// else (requesttype = -1)
                            }// else(searchvalue.indexof = -1)
                        }//else (otherwise searchValue="" )
                    }//try
                    catch (Exception e)
                    {
                        // Any exception in this branch, such as a failed int conversion, is logged
                        // and reported with a "wrong.type.extended" message naming the field.
                        log.Error("Error while searching for field " + searchField + ": ", e);
                        error = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "wrong.type.extended", searchField, MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 61));

                        return false;
                    }//catch 

                }//else if keytype ... 
                else if (searchField == "Tries" || searchField == "MaxTries" || searchField == "Try" || searchField == "RunNo"
                        || searchField == "FileVersion" || searchField == "CheckLicenceDays" || searchField == "Active")
                {
                    // Integer-valued fields: the value must parse as an int, or the catch reports
                    // a type error.
                    try
                    {
                        if (searchValue == "")
                        {
                            if (searchCondition == "<>" || searchCondition == "not like")
                            {
                                prepareSearchCondition(searchType, ref query);
                                query = query + "(" + searchFieldTxt + "!='' OR " + searchFieldTxt + " is not null)";
                            }
                            else
                            {
                                prepareSearchCondition(searchType, ref query);
                                query = query + "(" + searchFieldTxt + " " + searchCondition + " '' OR " + searchFieldTxt + " is null)";
                            }
                        }
                        else
                        {
                            // Converting first means only a valid integer is written into the
                            // condition; for example, " 5" has already been trimmed and gives 5.
                            int myValue = Convert.ToInt32(searchValue);
                            if (searchCondition == "=" || searchCondition == "like")
                            {
                                prepareSearchCondition(searchType, ref query);
                                query = query + searchFieldTxt + "=" + myValue + "";
                            }
                            else if (searchCondition == "<>" || searchCondition == "not like")
                            {
                                prepareSearchCondition(searchType, ref query);
                                query = query + searchFieldTxt + "!=" + myValue + "";
                            }
                            else
                            {
                                prepareSearchCondition(searchType, ref query);
                                query = query + searchFieldTxt + searchCondition + myValue + "";
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // A non-integer value lands here; the error message names the field, and
                        // the search returns false.
                        log.Error("Error while searching for field " + searchField + ": ", e);
                        if (searchField == "Keytype" || searchField == "Requesttype" || searchField == "Result")
                        {
                            error = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "wrong.type.extended", searchField, MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 61));

                            return false;
                        }
                        else
                        {
                            error = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "wrong.type", searchField, MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 61));
                            return false;
                        }
                    }
                }
                else if (searchField == "ModuleID" || searchField == "Entrykey" || searchField == "LicenceID" || searchField == "TheKey"
                     || searchField == "ExternalGroup" || searchField == "ExternalID" || searchField == "LPVersion"
                     || searchField == "OEMname" || searchField == "Ticket" || searchField == "Hostname" || searchField == "IPAddress"
                     || searchField == "AppVersion" || searchField == "CallerType")
                {
                    // A LicenceID typed in decimal is turned into upper-case hexadecimal, e.g.
                    // "255" becomes "FF". If parsing fails, the error is only logged and the text
                    // is searched as typed.
                    if (searchField == "LicenceID")
                    {
                        try
                        {
                            int myValue = Convert.ToInt32(searchValue, 10);
                            searchValue = Convert.ToString(myValue, 16).ToUpper();
                        }
                        catch (Exception e)
                        {
                            log.Error("Error while searching for field " + searchField + ": ", e);
                        }
                    }

                    // A ModuleID search text is replaced by the module IDs that match it by ID or
                    // name, so the condition compares against real IDs.
                    if (searchField == "ModuleID")
                    {
                        string foundModuleIDOrComponentName = string.Empty;
                        // With no project, or the wildcard "%", every configured project is
                        // searched, and the IDs found are joined with ", ".
                        if (string.IsNullOrEmpty(projectname) || projectname == "%")
                        {
                            foreach (DraleLia.WebProject project in ASConfiguration.Projects)
                            {
                                string moduleID = project.getModuleIDsByPartOfIdOrName(searchValue);
                                if (!string.IsNullOrEmpty(moduleID))
                                {
                                    log.Debug("Found module " + moduleID + "(" + searchValue + ") in project " + project.ProjectDescription);
                                    foundModuleIDOrComponentName += (string.IsNullOrEmpty(foundModuleIDOrComponentName) ? moduleID : ", " + moduleID);
                                }
                            }
                        }
                        else
                        {
                            // With a project chosen, only that project is searched; if it cannot
                            // be found the result stays empty, and the empty-value branch below
                            // applies.
                            DraleLia.WebProject project = (DraleLia.WebProject)ASConfiguration.Projects.getProjectByIdOrDesc(projectname);
                            if (project != null)
                            {
                                log.Debug("Found selected project " + projectname + ", now looking for module " + searchValue);
                                foundModuleIDOrComponentName = project.getModuleIDsByPartOfIdOrName(searchValue);
                            }
                            else
                            {
                                log.Warn("Selected project " + projectname + " not found!");
                            }
                        }

                        // The ", " separators become "-,-", so the IDs split into separate
                        // alternatives below.
                        searchValue = foundModuleIDOrComponentName.Replace(", ", "-,-");
                    }

                    // An empty value, including a ModuleID search that found nothing, matches
                    // empty-or-null using a Unicode N'' literal.
                    if (searchValue == "")
                    {
                        if (searchCondition == "not like" || searchCondition == "<>")
                        {
                            prepareSearchCondition(searchType, ref query);
                            query = query + "(" + searchFieldTxt + " != N'' OR " + searchFieldTxt + " is not null)";
                        }
                        else
                        {
                            prepareSearchCondition(searchType, ref query);
                            query = query + "(" + searchFieldTxt + " " + searchCondition + " N'' OR " + searchFieldTxt + " is null)";
                        }
                    }
                    else
                    {
                        // Values separated by "-,-" become separate alternatives, and empty pieces
                        // are dropped.
                        string[] searchResultArray = searchValue.Split(new string[] { "-,-" }, StringSplitOptions.RemoveEmptyEntries);
                        // the alternatives stand in parentheses, so the other filters apply to each of them
                        prepareSearchCondition(searchType, ref query);
                        // Records where the alternatives begin, after the leading WHERE/AND, so
                        // the opening parenthesis can be inserted there once the loop ends.
                        int alternativesStart = query.Length;
                        for (int loop1 = 0; loop1 < searchResultArray.Length; loop1++)
                        {
                            string searchString = searchResultArray[loop1];
                            if (loop1 > 0)
                            {
                                // a row differs from all of the values, or equals one of them
                                query = query + (searchCondition == "<>" || searchCondition == "not like" ? " and " : " or ");
                            }

                            // Exact operators give one quoted Unicode comparison per alternative,
                            // with "<>" written as "!=".
                            if (searchCondition == "=" || searchCondition == "<>")
                            {
                                if (searchCondition == "<>")
                                {
                                    // This call adds nothing here, because query already ends with
                                    // "and ", "or " or "where " at this point.
                                    prepareSearchCondition(searchType, ref query);
                                    query = query + searchFieldTxt + " != N'" + searchString + "'";
                                }
                                else
                                {
                                    prepareSearchCondition(searchType, ref query);
                                    query = query + searchFieldTxt + " = N'" + searchString + "'";
                                }
                            }
                            else if (searchCondition == "like" || searchCondition == "not like")
                            {
                                // For "like" and "not like", "*" becomes the SQL wildcard "%", and
                                // the pattern is made to start and end with "%". For example,
                                // "ab*cd" becomes "%ab%cd%" and "abc" becomes "%abc%".
                                searchString = searchString.Replace("*", "%");
                                if (!searchString.EndsWith("%"))
                                {
                                    searchString = searchString + "%";
                                }
                                if (!searchString.StartsWith("%"))
                                {
                                    searchString = "%" + searchString;
                                }
                                prepareSearchCondition(searchType, ref query);
                                query = query + searchFieldTxt + " " + searchCondition + "(N'" + searchString + "')";
                            }
                            else
                            {
                                // Other accepted operators such as ">=" compare directly against
                                // the quoted value with no space around the operator.
                                prepareSearchCondition(searchType, ref query);
                                query = query + searchFieldTxt + searchCondition + "N'" + searchString + "'";
                            }
                        }
                        // Wraps all alternatives in one pair of parentheses. For example, the
                        // result is " WHERE (vA.Hostname = N'x' or vA.Hostname = N'y')".
                        query = query.Insert(alternativesStart, "(") + ")";
                    }
                } //searchfield.equals ...
                else if (searchField == "FileDate" || searchField == "RequestTime" || searchField == "Created"
                     || searchField == "NextCheckLicence")
                {
                    // Date fields: "=" matches the whole day, and any parse error is reported as a
                    // "wrong.type" message.
                    try
                    {
                        if (searchValue == "")
                        {
                            if (searchCondition == "<>" || searchCondition == "not like")
                            {
                                prepareSearchCondition(searchType, ref query);
                                query = query + "(" + searchFieldTxt + "!='' OR " + searchFieldTxt + " is not null)";
                            }
                            else
                            {
                                prepareSearchCondition(searchType, ref query);
                                query = query + "(" + searchFieldTxt + "='' OR " + searchFieldTxt + " is null)";
                            }
                        }
                        else
                        {
                            // The day's range is [from, from+1 day), so "=" on day D matches any
                            // time on D.
                            DateTime from = lpwebfrontend.GetDateFromFormated(searchValue);
                            DateTime to = from.AddDays(1);
                            // "=" and "like" require the column to fall inside the day, and "<>"
                            // and "not like" require it to fall outside.
                            if (searchCondition == "=" || searchCondition == "like")
                            {
                                prepareSearchCondition(searchType, ref query);
                                query = query + searchFieldTxt + " >= " + lpwebfrontend.GetSQLDate(from) + " AND " + searchFieldTxt + " < " + lpwebfrontend.GetSQLDate(to);
                            }
                            else if (searchCondition == "<>" || searchCondition == "not like")
                            {
                                prepareSearchCondition(searchType, ref query);
                                query = query + "(" + searchFieldTxt + " < " + lpwebfrontend.GetSQLDate(from) + " OR " + searchFieldTxt + " >= " + lpwebfrontend.GetSQLDate(to) + ")";
                            }
                            else
                            {
                                // Other operators compare against the start of the given day; for
                                // example, ">" matches any time after D at 00:00.
                                prepareSearchCondition(searchType, ref query);
                                query = query + searchFieldTxt + searchCondition + lpwebfrontend.GetSQLDate(from);
                            }
                        }
                    }
                    catch
                    {
                        // Reached when GetDateFromFormated or GetSQLDate throws for the given
                        // text.
                        error = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "wrong.type", searchField, MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 59));
                        return false;
                    }
                }//else if FileDate ...
                else if (searchField == "Projectname")
                {
                    // Projectname searches are resolved to project IDs through findProjects, and
                    // an empty value matches empty-or-null.
                    if (searchValue == "")
                    {
                        if (searchCondition == "not like" || searchCondition == "<>")
                        {
                            prepareSearchCondition(searchType, ref query);
                            query = query + "(" + searchFieldTxt + "!=N'' OR " + searchFieldTxt + " is not null)";
                        }
                        else
                        {
                            prepareSearchCondition(searchType, ref query);
                            query = query + "(" + searchFieldTxt + " " + searchCondition + " N'' OR " + searchFieldTxt + " is null)";
                        }
                    }
                    else
                    {
                        ArrayList projects = null;
                        // An exception from findProjects is only logged here and leaves projects
                        // as null.
                        try { projects = lpwebfrontend.findProjects(searchValue, searchCondition); }
                        catch (Exception e) { log.Error("Error while searching for field " + searchField + ": ", e); }
                        // Each project found becomes an equality test on its ProjectID, and the
                        // tests are joined by OR inside parentheses.
                        if (projects.Count > 0)
                        {
                            prepareSearchCondition(searchType, ref query);
                            query = query + "(";
                            for (int loop1 = 0; loop1 < projects.Count; loop1++)
                            {
                                if (loop1 > 0)
                                {
                                    query = query + " OR ";
                                }
                                query = query + searchFieldTxt + " = N'" + ((DraleLia.WebProject)projects[loop1]).ProjectID + "'";
                            }
                            query = query + ")";
                        }
                        else
                        {
                            // When no project matches, the raw search value is compared with the
                            // column using the chosen operator.
                            prepareSearchCondition(searchType, ref query);
                            query = query + searchFieldTxt + " " + searchCondition + " '" + searchValue + "'";
                        }
                    }
                }//else if Projectname ...
                else if (searchField.ToLower() == "thereseller" || searchField.ToLower() == "companynamereseller" || searchField.ToLower() == "reseller")
                {
                    // Reseller field names are matched case-insensitively. "like" and "not like"
                    // wrap the value as %value%, and an empty value compares against N''.
                    prepareSearchCondition(searchType, ref query);
                    if (searchType.StartsWith("ma_r") || searchType.StartsWith("r_r_"))
                    {
                        // Request searches filter only vR.Reseller.
                        query = query + "vR.Reseller " + searchCondition +
                            (string.IsNullOrEmpty(searchValue) ? " N''" : " N'" + (searchCondition.ToLower() == "like" || searchCondition.ToLower() == "not like" ? "%" + searchValue + "%" : searchValue) + "'");
                    }
                    else
                    {
                        // Other search types test both vR.Reseller and vR.CompanyNameReseller,
                        // joined by OR inside parentheses.
                        query = query + "(vR.Reseller " + searchCondition +
                            (string.IsNullOrEmpty(searchValue) ? " N''" : " N'" + (searchCondition.ToLower() == "like" || searchCondition.ToLower() == "not like" ? "%" + searchValue + "%" : searchValue) + "'") +
                            "OR vR.CompanyNameReseller " + searchCondition +
                            (string.IsNullOrEmpty(searchValue) ? " N''" : " N'" + (searchCondition.ToLower() == "like" || searchCondition.ToLower() == "not like" ? "%" + searchValue + "%" : searchValue) + "'") + ")";
                    }
                }//else if Reseller ...
                else if (searchField.ToLower() == "customername" || searchField.ToLower() == "companyname")
                {
                    // Customer name and company name filters are chosen by search type. Request
                    // types use vR.Customername, "r_al" uses C.CompanyName, and the rest test both
                    // vR columns.
                    prepareSearchCondition(searchType, ref query);
                    if (searchType.StartsWith("ma_r") || searchType.StartsWith("r_r_"))
                    {
                        query = query + "vR.Customername " + searchCondition +
                            (string.IsNullOrEmpty(searchValue) ? " N''" : " N'" + (searchCondition.ToLower() == "like" || searchCondition.ToLower() == "not like" ? "%" + searchValue + "%" : searchValue) + "'");
                    }
                    else if (searchType == "r_al")
                    {
                        query = query + "C.CompanyName " + searchCondition +
                            (string.IsNullOrEmpty(searchValue) ? " N''" : " N'" + (searchCondition.ToLower() == "like" || searchCondition.ToLower() == "not like" ? "%" + searchValue + "%" : searchValue) + "'");
                    }
                    else
                    {
                        query = query + "(vR.Customername " + searchCondition +
                            (string.IsNullOrEmpty(searchValue) ? " N''" : " N'" + (searchCondition.ToLower() == "like" || searchCondition.ToLower() == "not like" ? "%" + searchValue + "%" : searchValue) + "'") +
                            "OR vR.CompanyName " + searchCondition +
                            (string.IsNullOrEmpty(searchValue) ? " N''" : " N'" + (searchCondition.ToLower() == "like" || searchCondition.ToLower() == "not like" ? "%" + searchValue + "%" : searchValue) + "'") + ")";
                    }
                }//else if CustomerName/CompanyName ...
                else if (searchField.ToLower() == "email")
                {
                    // Email filters: request types test vR.eMail, "r_al" tests C.eMail, and other
                    // types test any of three vR email columns.
                    prepareSearchCondition(searchType, ref query);
                    if (searchType.StartsWith("ma_r") || searchType.StartsWith("r_r_"))
                    {
                        query = query + "vR.eMail " + searchCondition +
                            (string.IsNullOrEmpty(searchValue) ? " N''" : " N'" + (searchCondition.ToLower() == "like" || searchCondition.ToLower() == "not like" ? "%" + searchValue + "%" : searchValue) + "'");
                    }
                    else if (searchType == "r_al")
                    {
                        query = query + "C.eMail " + searchCondition +
                            (string.IsNullOrEmpty(searchValue) ? " N''" : " N'" + (searchCondition.ToLower() == "like" || searchCondition.ToLower() == "not like" ? "%" + searchValue + "%" : searchValue) + "'");
                    }
                    else
                    {
                        query = query + "(vR.eMail " + searchCondition +
                            (string.IsNullOrEmpty(searchValue) ? " N''" : " N'" + (searchCondition.ToLower() == "like" || searchCondition.ToLower() == "not like" ? "%" + searchValue + "%" : searchValue) + "'") +
                            "OR vR.eMailCustomer " + searchCondition +
                            (string.IsNullOrEmpty(searchValue) ? " N''" : " N'" + (searchCondition.ToLower() == "like" || searchCondition.ToLower() == "not like" ? "%" + searchValue + "%" : searchValue) + "'") +
                            "OR vR.eMailReseller " + searchCondition +
                            (string.IsNullOrEmpty(searchValue) ? " N''" : " N'" + (searchCondition.ToLower() == "like" || searchCondition.ToLower() == "not like" ? "%" + searchValue + "%" : searchValue) + "'") + ")";
                    }
                }//else if email ...
                else
                {
                    // Any other validated field is used by its bare name, without the prefix
                    // computed in searchFieldTxt, and the value is compared as a Unicode string.
                    prepareSearchCondition(searchType, ref query);
                    query = query + searchField + " " + searchCondition +
                        (string.IsNullOrEmpty(searchValue) ? " N''" : " N'" + (searchCondition.ToLower() == "like" || searchCondition.ToLower() == "not like" ? "%" + searchValue + "%" : searchValue) + "'");
                }
                }//searchfield != ""

            // A specific project is added as an extra condition, while an empty name or "%" means
            // all projects. Activation, licence and address-list types use vA.Projectname, and the
            // rest use vR.Projectname.
            if (projectname != "" && projectname != "%")
            {
                log.Debug("SearchEngine.DoSearch for Project");
                if (searchType == "ma_a" || searchType == "ma_l" || searchType == "r_a_a" || searchType == "r_a_e" || searchType == "r_a_s" || searchType == "r_l" || searchType == "r_al")
                {
                    prepareSearchCondition(searchType, ref query);
                    query = query + "vA.Projectname = N'" + EscapeSqlString(projectname) + "'";
                }
                else
                {
                    prepareSearchCondition(searchType, ref query);
                    query = query + "vR.Projectname = N'" + EscapeSqlString(projectname) + "'";
                }
            }

            // The key filter is a substring match, %key%, on vA.Entrykey or vR.TheKey, using the
            // same set of search types as the project filter.
            if (key != "")
            {
                log.Debug("SearchEngine.DoSearch for Entrykey");
                if (searchType == "ma_a" || searchType == "ma_l" || searchType == "r_a_a" || searchType == "r_a_e" || searchType == "r_a_s" || searchType == "r_l" || searchType == "r_al")
                {
                    prepareSearchCondition(searchType, ref query);
                    query = query + "vA.Entrykey like N'%" + key + "%'";
                }
                else
                {
                    prepareSearchCondition(searchType, ref query);
                    query = query + "vR.TheKey like N'%" + key + "%'";
                }
            }

            // The reseller text is escaped here, before being placed into the like patterns below.
            reseller = EscapeSqlString(reseller);

            // The customer and reseller inputs from the form are substring matches over two
            // columns each, chosen by search type.
            if (searchType == "ma_r" || searchType.StartsWith("r_r_"))
            {
                if (customername != "")
                {
                    log.Debug("SearchEngine.DoSearch for CustomerName");
                    prepareSearchCondition(searchType, ref query);
                    query = query + "(vR.Customername like N'%" + customername + "%' or vR.CompanyName like N'%" + customername + "%')";
                }
                if (reseller != "")
                {
                    log.Debug("SearchEngine.DoSearch for Reseller");
                    prepareSearchCondition(searchType, ref query);
                    query = query + "(vR.Reseller like N'%" + reseller + "%' or vR.CompanyNameReseller like N'%" + reseller + "%')";
                }
            }
            else if (searchType == "ma_l")
            {
                if (customername != "")
                {
                    log.Debug("SearchEngine.DoSearch for CustomerName");
                    prepareSearchCondition(searchType, ref query);
                    // The "ma_l" type matches on CI.CompanyName and CIR.CompanyName with
                    // non-Unicode literals.
                    query = query + "(CI.CompanyName like '%" + customername + "%')";
                }
                if (reseller != "")
                {
                    log.Debug("SearchEngine.DoSearch for Reseller");
                    prepareSearchCondition(searchType, ref query);
                    query = query + "(CIR.CompanyName like '%" + reseller + "%')";
                }

            }
            else
            {
                // All remaining types search the vA customer and reseller columns.
                if (customername != "")
                {
                    log.Debug("SearchEngine.DoSearch for CustomerName");
                    prepareSearchCondition(searchType, ref query);
                    query = query + "(vA.Customername like N'%" + customername + "%' or vA.CompanyName like N'%" + customername + "%')";
                }
                if (reseller != "")
                {
                    log.Debug("SearchEngine.DoSearch for Reseller");
                    prepareSearchCondition(searchType, ref query);
                    query = query + "(vA.Reseller like N'%" + reseller + "%' or vA.CompanyNameReseller like N'%" + reseller + "%')";
                }
            }

            //add constraints to find unused keys only
            if (unusedKeys)
            {
                // The unused-key filter keeps rows whose Tries is 0 or null, or whose MaxTries (1
                // when null) is greater than Tries. For example, Tries 2 and MaxTries 3 is kept,
                // Tries 3 and MaxTries 3 is dropped, and both null is kept.
                prepareSearchCondition(searchType, ref query);
                if (searchType == "ma_r" || searchType.StartsWith("r_r_"))
                {
                    query = query + "(isnull(vR.Tries, 0) = 0 or isnull(vR.MaxTries, 1) > isnull(vR.Tries, 0))";
                }
                else
                {
                    query = query + "(isnull(vA.Tries, 0) = 0 or isnull(vA.MaxTries, 1) > isnull(vA.Tries, 0))";
                }
            }
            }//try
            catch (Exception ex)
            {
                // Any exception not caught by a field branch is logged and ends the search with
                // false, without setting error.
                log.Error("SearchEngine.DoSearch causes an exception: ", ex);
                return false;
            }

            // Reaching here means query holds every condition built, or is empty when no filter
            // applied.
            return true;

        }//DoSearch

        /// <summary>
        /// Doubles each single quote so the text stays inside the N'...' literal it is placed in;
        /// for example, a'b becomes a''b. A null value is returned as null.
        /// </summary>
        private static string EscapeSqlString(string value)
        {
            return value == null ? value : value.Replace("'", "''");
        }

        /// <summary>
        /// Allows only letters, digits, '_' and '.', so "vR.Result" passes while an empty name or
        /// one with spaces or quotes fails.
        /// </summary>
        private static bool IsSearchFieldName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return false;
            }
            // char.IsLetterOrDigit also accepts non-ASCII letters and digits.
            foreach (char c in name)
            {
                if (!char.IsLetterOrDigit(c) && c != '_' && c != '.')
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns true only for the listed comparison operators and like/not like; null fails.
        /// </summary>
        private static bool IsSearchCondition(string condition)
        {
            if (condition == null)
            {
                return false;
            }
            // The check uses the trimmed, lower-cased text, while DoSearch's branches compare
            // searchCondition exactly as passed.
            switch (condition.Trim().ToLower())
            {
                case "=":
                case "<>":
                case "!=":
                case "<":
                case ">":
                case "<=":
                case ">=":
                case "like":
                case "not like":
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Puts the right connector before the next fragment. An empty query gets " AND " for
        /// "ma_a" and "ma_l" and " WHERE " for every other type, and a query not already ending in
        /// a connector gets " AND ".
        /// </summary>
        private static void prepareSearchCondition(string searchType, ref string query)
        {
            log.Debug("SearchEngine.DoSearch for prepareSearchCondition");
            switch (query)
            {
                // For example, a first date filter for "ma_r" yields " WHERE vR.RequestTime >=
                // ...", while for "ma_a" it yields " AND vA.Created >= ...".
                case "":
                    switch (searchType)
                    {
                        case "ma_a":
                        case "ma_l":
                            query = query + " AND ";
                            break;
                        case "ma_r":
                            query = query + " WHERE ";
                            break;
                        default:
                            query = query + " WHERE ";
                            break;
                    }
                    break;
                default:
                    // The case-insensitive check of the query's end stops a second connector from
                    // being added after "and ", "or " or "where ". This lets callers call the
                    // method again inside OR lists without adding anything.
                    if (query.Substring(query.Length - 4, 4).ToLower() != "and " && query.Substring(query.Length - 3, 3).ToLower() != "or " && query.Substring(query.Length - 6, 6).ToLower() != "where ")
                    {
                        query = query + " AND ";
                    }
                    break;
            }
            return;
        }

        /// <summary>
        /// checks the stored Searchoptions
        /// </summary>
        public string getSearchValue( string field, string searchType)
        {
            // Reads the value stored by SearchvalueChanged under searchType_field_sv, and returns
            // "" when it is missing or empty.
            string searchValue = "";
            object sessionSearchValue = Session[searchType + "_" + field + "_sv"];
            if (sessionSearchValue != null && !string.IsNullOrEmpty(sessionSearchValue.ToString()))
            {
                searchValue = sessionSearchValue.ToString();
            }

            return searchValue;
        }//getSearchValue


    }//class
}//namespace
