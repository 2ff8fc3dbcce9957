/*
 * Handles a first, non-postback request that carries customer details as request parameters. It
 * validates them, limits how many are accepted per time window, passes them to a web service, and
 * writes a one-line text result before ending the response. Page_Load copies the recognised
 * parameters into ciObj and sPassword, then calls Send. Send runs CheckRequired, ReadSetting and
 * CheckRequest in that order and stops at the first non-empty message. ReadSetting must run before
 * CheckRequest because it fills dps, whose interval type, length and request cap drive the limit.
 * The counter and window start live in Application state, so every request to the application
 * shares them.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using MelriRa;
using log4net;
using System.Reflection;
using PelteLin.NET;
using MKLanguageCollection;

public partial class SendCustomerInfo : System.Web.UI.Page {
    private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    /// <summary>
    /// Customer record filled from request parameters in Page_Load and sent by Send; Clear swaps in
    /// a fresh empty instance.
    /// </summary>
    private DraleLia.LPCustomerinfo ciObj = new DraleLia.LPCustomerinfo();
    private DraleLiaFrontend lpwebfrontend = new DraleLiaFrontend();
    /// <summary>
    /// Security configuration loaded by ReadConfiguration in Page_Load; it supplies the allowed
    /// address list and the optional password used by CheckRequest and CheckPassword.
    /// </summary>
    private SecuritySettings ssObj = new SecuritySettings();
    /// <summary>
    /// Throttle settings filled by ReadSetting; CheckRequest reads IntervalType, Interval and
    /// MaxRequests from it.
    /// </summary>
    private DataPageSettings dps = new DataPageSettings();

    /// <summary>
    /// Stays empty when no password parameter arrives, which passes CheckPassword only if no
    /// password is configured.
    /// </summary>
    private String sPassword = "";

    /// <summary>
    /// Each check returns an empty string on success or a message to show; a non-empty result skips
    /// the remaining checks and becomes the whole response.
    /// </summary>
    private void Send() {
        string strResult = CheckRequired();
        if (String.IsNullOrEmpty(strResult)) {
            strResult = ReadSetting();
        }
        if (String.IsNullOrEmpty(strResult)) {
            strResult = CheckRequest();
        }
        if (String.IsNullOrEmpty(strResult)) {
            try {
                DraleLia.WSWorker ws = new DraleLia.WSWorker();
                // The ticket is set on the record just before the call so it travels with the
                // customer data.
                this.ciObj.Ticket = SWUtil.getTicket(ManualActivation.sKey1 + "TICKET_KEY_PART" + ManualActivation.sKey3);
                int ires = ws.SendCustomerinfo(this.ciObj, "");
                // Clearing first drops any buffered page markup, so the reply is only the result
                // line.
                Response.Clear();
                LPWASDataManipulation dataManipulation = this.lpwebfrontend.DataManipulation; 
                // The integer result is passed as a string to DB2DisplayValue, which maps it to
                // display text with an empty fallback argument.
                Response.Write("SendCustomerInfo ends with: " + dataManipulation.RequestResult.DB2DisplayValue(ires.ToString(), ""));
                Response.Flush();
                Response.End();
            }
            catch (System.Threading.ThreadAbortException) {
                // the Response.End after the result: the request ends with it
                throw;
            }
            catch (Exception ex) {
                // Any other failure, including one from the web service, is reported with its
                // message in the same text format as a result.
                Response.Clear();
                Response.Write("SendCustomerInfo ends with: " + ex.Message);
                Response.Flush();
                Response.End();
            }
        }
        else {
            Response.Clear();
            Response.Write(strResult);
            Response.Flush();
            Response.End();
        }
        Clear();
    }

    private void Clear() {
        this.ciObj = new DraleLia.LPCustomerinfo();
    }
     
    private string ReadSetting() {
        // The settings file is resolved relative to the application under pagecontent and read for
        // english; the returned string is empty on success or an error message that Send writes
        // out.
        string filePath = Server.MapPath("pagecontent/SendCustomerInfo.xml");
        string ret = dps.ReadSettings(filePath, "english");

        return ret;
    }

    private string CheckRequest() {
        log.Debug("SendCustInfo.CheckRequest called....");
        // When an address list is configured, spaces are removed and commas become semicolons, so
        // "a, b" yields entries a and b; the caller's address must equal one entry exactly or the
        // request gets ERROR.
        if (String.IsNullOrEmpty(ssObj.WebsiteActivation.RestrictedIPAddresses) == false 
            && Array.IndexOf(ssObj.WebsiteActivation.RestrictedIPAddresses.Replace(" ", "").Replace(",", ";").Split(';'), Request.UserHostAddress) == -1) {
            return "ERROR";
        }
        // Counter and window start are created on first use, so the first window begins at the
        // first request the application sees.
        if (Application["SendCustInfoRequests"] == null) {
            Application.Add("SendCustInfoRequests", 0);
        }
        if (Application["SendCustInfoRequestTime"] == null) {
            Application.Add("SendCustInfoRequestTime", DateTime.Now);
        }

        // When the window has elapsed, the counter goes back to zero and a new window starts now.
        // Example: hours, Interval 2, start 10:00; a request at 12:00 or later resets, one at
        // 11:59 does not. Any other interval type never resets.
        switch (dps.IntervalType) {
            case DataPageSettings.INTERVAL_TYPE_DAYS:
                DateTime dtDays = Convert.ToDateTime(Application.Get("SendCustInfoRequestTime"));
                if (dtDays.AddDays(dps.Interval) <= DateTime.Now) {
                    Application.Set("SendCustInfoRequests", 0);
                    Application.Set("SendCustInfoRequestTime", DateTime.Now);
                }
                break;
            case DataPageSettings.INTERVAL_TYPE_HOURS:
                DateTime dtHours = Convert.ToDateTime(Application.Get("SendCustInfoRequestTime"));
                if (dtHours.AddHours(dps.Interval) <= DateTime.Now) {
                    Application.Set("SendCustInfoRequests", 0);
                    Application.Set("SendCustInfoRequestTime", DateTime.Now);
                }
                break;
            case DataPageSettings.INTERVAL_TYPE_MINUTES:
                DateTime dtMinutes = Convert.ToDateTime(Application.Get("SendCustInfoRequestTime"));
                if (dtMinutes.AddMinutes(dps.Interval) <= DateTime.Now) {
                    Application.Set("SendCustInfoRequests", 0);
                    Application.Set("SendCustInfoRequestTime", DateTime.Now);
                }
                break;
        }

        string strResult;
        // Requests below MaxRequests are counted and allowed; with MaxRequests 5, the sixth
        // request in a window takes the else branch, and MaxRequests 0 or less refuses every
        // request.
        if (Convert.ToInt32(Application.Get("SendCustInfoRequests")) < dps.MaxRequests) {
            Application.Set("SendCustInfoRequests", Convert.ToInt32(Application["SendCustInfoRequests"]) + 1);
            strResult = "";
            
        }
        else {
            log.Debug("SendCustInfo.CheckRequest: number of requests exhausted");
            string sText = "";
            DateTime dtResult = new DateTime();
            // Builds the window end and a unit phrase for the message: Interval 1 gives "hour",
            // Interval 3 gives "3 hours". For an unknown interval type dtResult stays the default
            // DateTime and sText stays empty.
            switch (dps.IntervalType) {
                case DataPageSettings.INTERVAL_TYPE_DAYS:
                    DateTime dtDays = Convert.ToDateTime(Application.Get("SendCustInfoRequestTime"));
                    dtResult = dtDays.AddDays(dps.Interval);
                    if (dps.Interval == 1) {
                        sText = "day";
                    }
                    else {
                        sText = dps.Interval + " days";
                    }
                    break;
                case DataPageSettings.INTERVAL_TYPE_HOURS:
                    DateTime dtHours = Convert.ToDateTime(Application.Get("SendCustInfoRequestTime"));
                    dtResult = dtHours.AddHours(dps.Interval);
                    if (dps.Interval == 1) {
                        sText = "hour";
                    }
                    else {
                        sText = dps.Interval + " hours";
                    }
                    break;
                case DataPageSettings.INTERVAL_TYPE_MINUTES:
                    DateTime dtMinutes = Convert.ToDateTime(Application.Get("SendCustInfoRequestTime"));
                    dtResult = dtMinutes.AddMinutes(dps.Interval);
                    if (dps.Interval == 1) {
                        sText = "minute";
                    }
                    else {
                        sText = dps.Interval + " minutes";
                    }
                    break;
            }
            lpwebfrontend = new DraleLiaFrontend();
            // The error text receives the unit phrase and the window end date formatted as
            // DD/MM/YYYY.
            strResult = LPWASLanguageCollection.getErrorText("english", "requests.exhausted", sText
                , lpwebfrontend.GetFormatedDateString(dtResult, "DD/MM/YYYY"));
        }
        return strResult;
    }

    /// <summary>
    /// Fields are checked in a fixed order and only the first failure's message is returned; empty
    /// means every check passed.
    /// </summary>
    private string CheckRequired() {
        log.Debug("SendCustInfo.CheckRequired called");
        string strResult = CheckCompanyName();
        if (strResult == "") {
            strResult = CheckFirstName();
        }
        if (strResult == "") {
            strResult = CheckLastName();
        }
        if (strResult == "") {
            strResult = CheckProjectName();
        }
        if (strResult == "") {
            strResult = CheckPassword();
        }
        return strResult;
    }

    private string CheckCompanyName() {
        log.Debug("SendCustInfo.CheckCompanyName called");
        // The comparison is against "" only, so a value of spaces counts as supplied; the same
        // holds for the other name checks.
        if (ciObj.CompanyName == "") {
            return LPWASLanguageCollection.getErrorText("English", "specify.field", "Companyname");
        }

        return "";
    }

    private string CheckFirstName() {
        log.Debug("SendCustInfo.CheckFirstName called");
        if (ciObj.FirstName == "") {
            return LPWASLanguageCollection.getErrorText("English", "specify.field", "Firstname");
        }

        return "";
    }

    private string CheckLastName() {
        log.Debug("SendCustInfo.CheckLastName called");
        if (ciObj.LastName == "") {
            return LPWASLanguageCollection.getErrorText("English", "specify.field", "Lastname");
        }

        return "";
    }

    private string CheckProjectName() {
        log.Debug("SendCustInfo.CheckProjectName called");
        if (ciObj.Projectname == "") {
            return LPWASLanguageCollection.getErrorText("English", "specify.field", "Projectname");
        }

        // An empty project list is reported as a failed read of product files, separately from an
        // unknown project name.
        if (ASConfiguration.Projects.Count == 0) {
            return "Reading product files failed!";
        }

        // The name must match an entry in ASConfiguration.Projects, so the configuration has to be
        // loaded before this check.
        if (ASConfiguration.Projects.existsProject(ciObj.Projectname) == false) {
            return "The project you specified doesn't exist!";
        }

        return "";
    }

    private string CheckPassword() {
        log.Debug("KeyGen.CheckPassword called");
        // The password is enforced only when one is configured, and then the request value must
        // match it exactly, case included.
        if (String.IsNullOrEmpty(ssObj.WebsiteActivation.Password) == false && sPassword != ssObj.WebsiteActivation.Password) {
            return LanguageCollection.getTextForID("english", 429);
        }

        return "";
    }

    protected void Page_Load(object sender, EventArgs e) {
        // Only the first request does any work; a postback falls through and renders the page
        // normally.
        if (!IsPostBack) {
            // Configuration must load before anything else because CheckRequest and CheckPassword
            // read ssObj; if loading fails, a fixed language text is written and the request ends.
            if (ssObj.ReadConfiguration()) {          
                for (int i = 0; i < Request.Params.Count; i++) {
                    // Keys are lower-cased, so matching ignores case. Request.Params also covers
                    // cookies and server variables besides query string and form. Unrecognised
                    // keys are ignored, and absent ones leave the record's defaults.
                    switch (Request.Params.GetKey(i).ToLower()) {
                        case "companyname":
                            ciObj.CompanyName = Request.Params[i];
                            break;
                        case "firstname":
                            ciObj.FirstName = Request.Params[i];
                            break;
                        case "lastname":
                            ciObj.LastName = Request.Params[i];
                            break;
                        case "salutation":
                            ciObj.Salutation = Request.Params[i];
                            break;
                        case "academictitle":
                            ciObj.AcademicTitle = Request.Params[i];
                            break;
                        case "jobtitle":
                            ciObj.JobTitle = Request.Params[i];
                            break;
                        case "streetaddress1":
                            ciObj.StreetAddress1 = Request.Params[i];
                            break;
                        case "streetaddress2":
                            ciObj.StreetAddress2 = Request.Params[i];
                            break;
                        case "zip":
                            ciObj.ZIP = Request.Params[i];
                            break;
                        case "city":
                            ciObj.City = Request.Params[i];
                            break;
                        case "state":
                            ciObj.State = Request.Params[i];
                            break;
                        case "country":
                            ciObj.Country = Request.Params[i];
                            break;
                        case "phone1":
                            ciObj.Phone1 = Request.Params[i];
                            break;
                        case "phone2":
                            ciObj.Phone2 = Request.Params[i];
                            break;
                        case "email":
                            ciObj.EMail = Request.Params[i];
                            break;
                        case "language":
                            ciObj.Language = Request.Params[i];
                            break;
                        case "webaddress":
                            ciObj.WebAddress = Request.Params[i];
                            break;
                        case "newsletter1":
                            // Newsletter flags are turned into booleans by SWUtil.isStrYes rather
                            // than stored as text.
                            ciObj.Newsletter1 = SWUtil.isStrYes(Request.Params[i]);
                            break;
                        case "newsletter2":
                            ciObj.Newsletter2 = SWUtil.isStrYes(Request.Params[i]);
                            break;
                        case "newsletter3":
                            ciObj.Newsletter3 = SWUtil.isStrYes(Request.Params[i]);
                            break;
                        case "newsletter4":
                            ciObj.Newsletter4 = SWUtil.isStrYes(Request.Params[i]);
                            break;
                        case "customer1":
                            ciObj.Customer1 = Request.Params[i];
                            break;
                        case "customer2":
                            ciObj.Customer2 = Request.Params[i];
                            break;
                        case "entrykey":
                            ciObj.EntryKey = Request.Params[i];
                            break;
                        case "projectname":
                            ciObj.Projectname = Request.Params[i];
                            break;
                        case "password":
                            // The password is kept apart from the customer record and is used only
                            // by CheckPassword, so it is not sent with the data.
                            sPassword = Request.Params[i];
                            break;
                    }
                }
                // Send writes the outcome and ends the response whatever the result.
                Send();
            }
            else {
                Response.Clear();
                Response.Write(LanguageCollection.getTextForID("english", 426));
                Response.Flush();
                Response.End();
            }
        }
    }
}
