/*
 * Two session-backed admin web pages for the activation service. The first lets a user with
 * "admin" rights pick a project, an install code, a day count, a tamper-detection mode and two
 * flags. It then asks the project's algorithm interface for a key and shows the returned text
 * split into a title and the key itself. The second, for users with "vam" rights, shows one
 * activation named by a query parameter: it keeps that id in a hidden field, builds grids of
 * pending deactivations, requests and license files from SQL filtered by that id, and fills in the
 * activation's Modified columns when they are empty. Both pages read per-user state from the
 * frontend object kept in session and send refused users to Start.aspx.
 */
[assembly:System.Runtime.CompilerServices.CompilationRelaxationsAttribute(8)]
[assembly:System.Runtime.CompilerServices.RuntimeCompatibilityAttribute(WrapNonExceptionThrows=true)]

namespace ASP {
    #line 1 "LPWebserviceActivation\TamperDetection.aspx"
    using System;
    
    #line default
    #line hidden
    
    #line 1 "LPWebserviceActivation\TamperDetection.aspx"
    
    #line default
    #line hidden
    
    #line 1 "LPWebserviceActivation\TamperDetection.aspx"
    using System.Configuration;
    
    #line default
    #line hidden
    
    #line 1 "LPWebserviceActivation\TamperDetection.aspx"
    using System.Data;
    
    #line default
    #line hidden
    
    #line 1 "LPWebserviceActivation\TamperDetection.aspx"
    using System.Linq;
    
    #line default
    #line hidden
    
    #line 1 "LPWebserviceActivation\TamperDetection.aspx"
    using System.Web;
    
    #line default
    #line hidden
    
    #line 1 "LPWebserviceActivation\TamperDetection.aspx"
    using System.Web.Security;
    
    #line default
    #line hidden
    
    #line 1 "LPWebserviceActivation\TamperDetection.aspx"
    using System.Web.UI;
    
    #line default
    #line hidden
    
    #line 1 "LPWebserviceActivation\TamperDetection.aspx"
    using System.Web.UI.HtmlControls;
    
    #line default
    #line hidden
    
    #line 1 "LPWebserviceActivation\TamperDetection.aspx"
    using System.Web.UI.WebControls;
    
    #line default
    #line hidden
    
    #line 1 "LPWebserviceActivation\TamperDetection.aspx"
    using System.Web.UI.WebControls.WebParts;
    
    #line default
    #line hidden
    
    #line 1 "LPWebserviceActivation\TamperDetection.aspx"
    using System.Xml.Linq;
    
    #line default
    #line hidden
    using log4net;
    using PelteLin.NET;
    using AjaxControlToolkit;
    
    
    /// <summary>
    /// Key-generation page. Every request enters through Page_Load, which loads the session
    /// frontend object and checks rights. On the first GET it fills the controls; on a postback it
    /// routes the master page's button action to the send or cancel handler.
    /// </summary>
    public class TamperDetection : ActivationServerPage, System.Web.SessionState.IRequiresSessionState {
        /// <summary>
        /// One logger per declaring type, shared by every instance of this page.
        /// </summary>
        private static log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        
        protected global::System.Web.UI.WebControls.Image imgHeader;
        
        protected global::System.Web.UI.WebControls.Label lblHeader;
        
        protected global::System.Web.UI.WebControls.Label lblInformation;
        
        protected global::System.Web.UI.WebControls.Label lblError;
        
        protected global::System.Web.UI.WebControls.Label lblTitle;
        
        protected global::System.Web.UI.WebControls.DropDownList ddlProjects;
        
        protected global::System.Web.UI.WebControls.Label lblProjectname;
        
        protected global::System.Web.UI.WebControls.TextBox tbInstCode;
        
        protected global::AjaxControlToolkit.FilteredTextBoxExtender fteInstCode;
        
        protected global::System.Web.UI.WebControls.Label lblInstCode;
        
        protected global::System.Web.UI.WebControls.CheckBox chkUnlimitedInstallations;
        
        protected global::System.Web.UI.WebControls.DropDownList ddlTamperDetection;
        
        protected global::System.Web.UI.WebControls.Label lblTamperDetection;
        
        protected global::System.Web.UI.WebControls.TextBox tbDays;
        
        protected global::AjaxControlToolkit.FilteredTextBoxExtender fteDays;
        
        protected global::System.Web.UI.WebControls.Label lblDays;
        
        protected global::System.Web.UI.WebControls.CheckBox chkOnlineValidationRequired;
        
        protected global::System.Web.UI.WebControls.Label lblKeyTitle;
        
        protected global::System.Web.UI.WebControls.Label lblKeys;
        
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divCreatedKey;
        
        protected global::System.Web.UI.WebControls.Label lblSend;
        
        protected global::System.Web.UI.WebControls.Label lblCancel;
        
        /// <summary>
        /// Taken from session at the start of Page_Load. Every label, combo and key call reads the
        /// user's language from it, so it has to be set before FillPage or GenerateKey runs.
        /// </summary>
        private MelriRa.DraleLiaFrontend lpwebfrontend;
        
        protected new System.Web.Profile.DefaultProfile Profile {
            get {
                return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        protected ASP.global_asax ApplicationInstance {
            get {
                return ((ASP.global_asax)(this.Context.ApplicationInstance));
            }
        }
        
        /// <summary>
        /// Casts the master page to ASMaster so Theme and BtnAction can be used; placing this page
        /// on a master of another type makes the explicit cast throw InvalidCastException.
        /// </summary>
        public new ASMaster Master {
            get {
                return ((ASMaster)(base.Master));
            }
        }
        
        /// <summary>
        /// Runs only on the first, non-postback load. On postbacks the label texts and list items
        /// set here come back from view state rather than being set again.
        /// </summary>
        private void FillPage() {
            this.FillLabels();
            this.FillCombos();
        }
        
        /// <summary>
        /// Each text is looked up by numeric id in the user's language. lblHeader, lblTitle and
        /// lblTamperDetection share one id, and lblTitle's text is reused by GenerateKey as the key
        /// heading when the result has a single part.
        /// </summary>
        private void FillLabels() {
            this.lblHeader.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 586);
            this.lblTitle.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 586);
            this.lblInformation.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 588);
            this.lblSend.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 256);
            this.lblCancel.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 34);
            this.lblProjectname.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 85);
            this.lblTamperDetection.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 586);
            this.chkUnlimitedInstallations.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 423);
            this.chkOnlineValidationRequired.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 326);
            this.lblInstCode.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 139);
            this.lblDays.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 591);
        }
        
        /// <summary>
        /// Clearing the items first keeps a repeated call from listing the four modes twice. The
        /// values "on", "off", "reset local" and "reset global" are what GenerateKey passes on as
        /// SelectedValue, while the visible texts are localized.
        /// </summary>
        private void FillCombos() {
            // Fills the project list; GenerateKey later looks up the chosen entry with
            // getProjectByIdOrDesc, so the item values must be ids or descriptions that lookup
            // accepts.
            lpwebfrontend.FillProjectCombo(this.ddlProjects, false, false, true, false);
            this.ddlTamperDetection.Items.Clear();
            this.ddlTamperDetection.Items.Add(new ListItem(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 583), "on"));
            this.ddlTamperDetection.Items.Add(new ListItem(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 584), "off"));
            this.ddlTamperDetection.Items.Add(new ListItem(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 585), "reset local"));
            this.ddlTamperDetection.Items.Add(new ListItem(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 590), "reset global"));
        }
        
        /// <summary>
        /// Sets and shows the error label. Page_Load hides it again at the start of every request,
        /// so a message lasts for one response only.
        /// </summary>
        private void ErrorMessage(string msg) {
            this.lblError.Text = msg;
            this.lblError.Visible = true;
        }
        
        /// <summary>
        /// Builds the algorithm interface for the selected project, the session's UserDirectory and
        /// the user's language, then asks it for a key. A return of zero means success and leaves
        /// the key text in actKeys; any other return leaves a message in idLicKeys. The method
        /// returns false only when an exception is caught, so a nonzero result from the interface
        /// still returns true.
        /// </summary>
        private bool GenerateKey() {
            bool result = true;
            string actKeys;
            
            string idLicKeys;
            
            string[] keys;
            
            int i;
            
            try {
                // Session["UserDirectory"] must be set: the session indexer gives null for a
                // missing entry, ToString then throws, and the catch below turns that into the
                // general error message.
                MelriRa.LPWASALGInterface algIface = new MelriRa.LPWASALGInterface(MelriRa.ASConfiguration.Projects.getProjectByIdOrDesc(this.ddlProjects.SelectedValue), this.Session["UserDirectory"].ToString(), this.lpwebfrontend.Language);
                actKeys = "";
                idLicKeys = "";
                // Passes the mode value, the client host name, -1, the raw text of the
                // install-code and days boxes, and both check boxes. The two ref strings start
                // empty, so they hold defined values even if the call leaves them untouched.
                if ((algIface.GenerateTamperDetectionKey(ddlTamperDetection.SelectedValue, Request.UserHostName, -1, tbInstCode.Text, tbDays.Text, chkOnlineValidationRequired.Checked, chkUnlimitedInstallations.Checked, ref actKeys, ref idLicKeys) == 0)) {
                    // remove <br>s at end
                    while (actKeys.EndsWith("<br/>")) {
                        // Strips trailing break tags one at a time; for example
                        // "T<br/>K<br/><br/>" becomes "T<br/>K". Without this the split below
                        // would still drop the empty tail, but the trimmed text is also what the
                        // single-part branch shows.
                        actKeys = actKeys.Remove((actKeys.Length - "<br/>".Length));
                    }
                    // When breaks remain, every part before the last forms the heading, joined by
                    // spaces, and the last part is the key. For example, "Title<br/>Sub<br/>KEY"
                    // gives heading "Title Sub" and key "KEY"; RemoveEmptyEntries drops the empty
                    // pieces left by doubled breaks in the middle.
                    if ((actKeys.IndexOf("<br/>") != -1)) {
                        keys = actKeys.Split(new string[] {
                                    "<br/>"}, System.StringSplitOptions.RemoveEmptyEntries);
                        this.lblKeyTitle.Text = string.Empty;
                        // Stops before the final element, which is the key. The space goes in only
                        // once the heading is non-empty, so the heading never starts with a space.
                        for (i = 0; (i < (keys.Length - 1)); i++) {
                            if ((string.IsNullOrEmpty(this.lblKeyTitle.Text) == false)) {
                                this.lblKeyTitle.Text = (this.lblKeyTitle.Text + " ");
                            }
                            this.lblKeyTitle.Text = (this.lblKeyTitle.Text + keys[i]);
                        }
                        this.lblKeys.Text = keys[(keys.Length - 1)];
                    }
                    else {
                        // Single-part result: the whole text is the key, and the page title serves
                        // as its heading.
                        this.lblKeyTitle.Text = this.lblTitle.Text;
                        this.lblKeys.Text = actKeys;
                    }
                }
                else {
                    // On a nonzero return idLicKeys holds the message text. The key is cleared so
                    // that the key block below stays hidden.
                    this.lblError.Text = idLicKeys;
                    this.lblError.Visible = true;
                    this.lblKeys.Text = "";
                }
                // The key block appears only when a non-empty key was set, so an empty success
                // text shows nothing.
                this.divCreatedKey.Visible = (string.IsNullOrEmpty(this.lblKeys.Text) == false);
            }
            catch (System.Exception exc) {
                // An exception is logged and a general error message is shown on the page.
                log.Error("TamperDetection.GenerateKey causes an exception:", exc);
                ErrorMessage(MelriRa.LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "unexpected.error"));
                result = false;
            }
            return result;
        }
        
        /// <summary>
        /// Runs for every request. The error and key blocks are hidden first so that only the
        /// current action can show them. The frontend object is loaded and the user is checked
        /// before anything else touches the controls.
        /// </summary>
        protected void Page_Load(object sender, System.EventArgs e) {
            lblError.Visible = false;
            divCreatedKey.Visible = false;
            bool access_granted = true;
            lpwebfrontend = ((MelriRa.DraleLiaFrontend)(this.Session["DraleLiaFrontend"]));
            access_granted = IsUserValid(lpwebfrontend, "admin");
            log.Info("ProjectConfig.aspx");
            if (access_granted) {
                this.Master.Theme = 2;
                this.Session["ShowLPWASSidebar"] = "true";
                if (IsPostBack == false) {
                    FillPage();
                }
                else {
                    // On postbacks the master page reports which button was pressed. Only "create"
                    // and "cancel" are handled; any other value does nothing.
                    switch (Master.BtnAction) {
                        case "create":
                            lbSend_Click(sender, e);
                            break;
                        case "cancel":
                            lbCancel_Click(sender, e);
                            break;
                    }
                    // Cleared after dispatch so that a later postback that sets no action does not
                    // repeat the last one.
                    Master.BtnAction = string.Empty;
                }
            }
            else {
                log.Debug("Access Denied!");
                // Response.Redirect with a single argument ends the current response, so nothing
                // after it runs for a refused user.
                Response.Redirect("Start.aspx?access=denied");
            }
        }

        
        /// <summary>
        /// The boolean from GenerateKey is not needed here, because GenerateKey writes any failure
        /// to lblError itself.
        /// </summary>
        protected void lbSend_Click(object sender, System.EventArgs e) {
            log.Debug("ProjectConfig.Send called");
            GenerateKey();
        }
        
        protected void lbCancel_Click(object sender, System.EventArgs e) {
            log.Debug("ProjectConfig.Cancel called");
            // Leaves the page without generating a key, discarding the input.
            Response.Redirect("Start.aspx");
        }
    }
}

namespace ASP {


    #line 1 "LPWebserviceActivation\v_EditKeys.aspx"
    using System;

    #line default
    #line hidden

    #line 1 "LPWebserviceActivation\v_EditKeys.aspx"

    #line default
    #line hidden

    #line 1 "LPWebserviceActivation\v_EditKeys.aspx"
    using System.Configuration;

    #line default
    #line hidden

    #line 1 "LPWebserviceActivation\v_EditKeys.aspx"
    using System.Data;

    #line default
    #line hidden
    
    #line 1 "LPWebserviceActivation\v_EditKeys.aspx"
    using System.Linq;
    
    #line default
    #line hidden

    #line 1 "LPWebserviceActivation\v_EditKeys.aspx"
    using System.Web;

    #line default
    #line hidden

    #line 1 "LPWebserviceActivation\v_EditKeys.aspx"
    using System.Web.Security;

    #line default
    #line hidden

    #line 1 "LPWebserviceActivation\v_EditKeys.aspx"
    using System.Web.UI;

    #line default
    #line hidden

    #line 1 "LPWebserviceActivation\v_EditKeys.aspx"
    using System.Web.UI.HtmlControls;

    #line default
    #line hidden

    #line 1 "LPWebserviceActivation\v_EditKeys.aspx"
    using System.Web.UI.WebControls;

    #line default
    #line hidden

    #line 1 "LPWebserviceActivation\v_EditKeys.aspx"
    using System.Web.UI.WebControls.WebParts;

    #line default
    #line hidden

    #line 1 "LPWebserviceActivation\v_EditKeys.aspx"
    using System.Xml.Linq;

    #line default
    #line hidden
    using log4net;
    using PelteLin.NET;
    using System.Data.SqlClient;
    
    
    /// <summary>
    /// Activation detail page. The activation id lives in a hidden field for the life of the page,
    /// and every query takes it through ActivationIdForSql. InitAttributes has to run before
    /// FillGrids on each request, because the query strings are plain fields on a page instance
    /// that exists for one request only.
    /// </summary>
    public class EditKey : ActivationServerPage, System.Web.SessionState.IRequiresSessionState {
        private static log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        
        /// <summary>
        /// Query behind the check-deactivate grid, rebuilt by InitAttributes on every request.
        /// </summary>
        private string sCheckDeactSQL;
        
        /// <summary>
        /// History rows of this activation joined to their requests, oldest request first; built by
        /// InitAttributes.
        /// </summary>
        private string sHistorySQL;
        
        private MelriRa.DraleLiaFrontend lpwebfrontend;
        
        /// <summary>
        /// One connection per page instance. The data adapters open and close it themselves during
        /// Fill when it starts out closed, so FillGrids never opens it directly.
        /// </summary>
        private System.Data.SqlClient.SqlConnection sqlConn = new System.Data.SqlClient.SqlConnection(MelriRa.ASConfiguration.ConnectionString);
        
        /// <summary>
        /// Reused by each grid in turn inside FillGrids; after a call it holds the adapter of the
        /// last query run.
        /// </summary>
        private System.Data.SqlClient.SqlDataAdapter sqlData;
        
        private BrimeVik.GridViewFrame gvfRequests;
        
        private System.Data.DataTable dtRequests;
        
        private BrimeVik.GridViewFrame gvfCheckDeact;
        
        private System.Data.DataTable dtCheckDeact;
        
        private BrimeVik.GridViewFrame gvfHistory;
        
        private System.Data.DataTable dtHistory;
        
        private BrimeVik.GridViewFrame gvfLicense;
        
        private System.Data.DataTable dtLicense;
        
        /// <summary>
        /// Database helper kept in session under "dbp". Page_Load assigns it before FillGrids uses
        /// it for the Modified update, so FillGrids must not run before Page_Load.
        /// </summary>
        private PelteLin.NET.SJDBProperty dbp;
        
        protected global::System.Web.UI.WebControls.Image imgHeader;
        
        protected global::System.Web.UI.WebControls.Label lblHeader;
        
        protected global::System.Web.UI.WebControls.Label lblInformation;
        
        protected global::System.Web.UI.WebControls.Label lblError;
        
        protected global::MelriRa.LPWASEditKey ekcObject;
        
        protected global::System.Web.UI.WebControls.Label LabelStatusRequests;

        protected global::System.Web.UI.WebControls.GridView gvRequests;
        
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divRequests;
        
        protected global::System.Web.UI.WebControls.Label lblStatusLicences;

        protected global::System.Web.UI.WebControls.GridView gvLicenses;
        
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divLicenses;

        protected global::System.Web.UI.WebControls.Label LabelStatusCD;

        protected global::System.Web.UI.WebControls.GridView gvCheckDeactivate;
        
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divCheckDeactivate;
        
        /// <summary>
        /// Page index passed in through the "PI" query parameter and handed to ekcObject as
        /// PageCount.
        /// </summary>
        protected global::System.Web.UI.WebControls.HiddenField hfPageCount;
        
        /// <summary>
        /// Activation id read from the query string on the first load and kept across postbacks by
        /// this hidden field.
        /// </summary>
        protected global::System.Web.UI.WebControls.HiddenField hfIdWASActivation;
        
        protected new System.Web.Profile.DefaultProfile Profile {
            get {
                return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        protected ASP.global_asax ApplicationInstance {
            get {
                return ((ASP.global_asax)(this.Context.ApplicationInstance));
            }
        }
        
        public new ASMaster Master {
            get {
                return ((ASMaster)(base.Master));
            }
        }
        
        /// <summary>
        /// Parses the hidden value as an integer and formats it with the invariant culture, so the
        /// SQL text receives plain digits. For example, "42" gives "42", while an empty or
        /// non-numeric value such as "abc" gives "0".
        /// </summary>
        private string ActivationIdForSql() {
            int id;
            if (int.TryParse(hfIdWASActivation.Value, out id)) {
                return id.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            return "0";
        }
        
        /// <summary>
        /// Re-reads the active deactivation requests (types 4 and 5) of this activation in
        /// request-time order and takes the row at the zero-based Index. It then lowers the
        /// activation's Tries by one and marks that history row inactive in one transaction. An
        /// Index past the last row throws, and the outer catch only logs it, so the user sees
        /// nothing.
        /// </summary>
        private void Deactivate(int Index) {
            try {
                string connStr = MelriRa.ASConfiguration.ConnectionString;
                SqlConnection dbConnection = new SqlConnection(connStr);
                // Same join, filter and order as the query InitAttributes builds for the
                // check-deactivate grid, with idHistory, idWASActivation and Tries as its first
                // three columns.
                string selectStr = "SELECT H.idHistory, A.idWASActivation, A.Tries, R.Projectname, R.Customername, R.Hostname, R.LicenceID, R.TheKey, R.Requesttype, R.RequestTime, H.Active FROM tblWASRequest R INNER JOIN tblHistory H ON R.idWASRequest=H.idxWASRequest INNER JOIN tblWASActivation A ON H.idxWASActivation=A.idWASActivation AND A.Keytype=3 AND H.Active=1 AND (R.Requesttype=4 OR R.Requesttype=5) AND A.idWASActivation=" + ActivationIdForSql() + " ORDER BY R.RequestTime ASC";

                SqlDataAdapter sqlData = new SqlDataAdapter(selectStr, dbConnection);
                DataSet dataSet = new DataSet();
                sqlData.Fill(dataSet);

                int idWASActivation = 0;
                int idHistory = 0;
                int tries = 0;

                // Columns are matched by caption, lower-cased first, so the lookup does not depend
                // on column order. With the select list above, the loop reads idHistory, then
                // idWASActivation, then Tries, and stops after the third column when all three are
                // positive.
                for (int i = 0; i < dataSet.Tables[0].Columns.Count; i++) {
                    switch (dataSet.Tables[0].Columns[i].Caption.ToLower()) {
                        case "idwasactivation":
                            idWASActivation = Convert.ToInt32(dataSet.Tables[0].Rows[Index].ItemArray.GetValue(i).ToString());
                            break;

                        case "idhistory":
                            idHistory = Convert.ToInt32(dataSet.Tables[0].Rows[Index].ItemArray.GetValue(i).ToString());
                            break;

                        case "tries":
                            tries = Convert.ToInt32(dataSet.Tables[0].Rows[Index].ItemArray.GetValue(i).ToString());
                            break;
                    }

                    if (idWASActivation>0 && idHistory>0 && tries>0) {
                        break;
                    }
                }

                // The new value is computed from the row just read; for example, Tries 3 is
                // written back as 2.
                String UpdateSQL1 = "UPDATE tblWASActivation set Tries=" + (tries - 1) + " WHERE idWASActivation=" + idWASActivation;
                String UpdateSQL2 = "UPDATE tblHistory set Active=0 WHERE idHistory=" + idHistory;

                dbConnection.Open();
                // Both updates share one transaction, so the activation counter and the history
                // flag change together or not at all.
                SqlTransaction trans = dbConnection.BeginTransaction();
                SqlCommand cmd = dbConnection.CreateCommand();
                cmd.Transaction = trans;

                try {
                    cmd.CommandText = UpdateSQL1;
                    cmd.ExecuteNonQuery();

                    cmd.CommandText = UpdateSQL2;
                    cmd.ExecuteNonQuery();

                    trans.Commit();

                }
                catch (Exception exc) {
                    // If either statement fails, the rollback also undoes the first update, and
                    // the error is logged rather than shown.
                    log.Error("Error while deactivating: ", exc );
                    trans.Rollback();
                    dbConnection.Close();
                }
               
            }
            catch (System.Exception exc) {
                log.Error("Error in Deactivate: ", exc );
            }

        }
        
        /// <summary>
        /// Builds both query strings around the current hidden id. Page_Load calls it on the first
        /// load and on every postback, before any grid is filled.
        /// </summary>
        private void InitAttributes() {
            log.Debug("EditActs.InitAttributes called");
            string fields = "R.idWASRequest, R.Projectname, R.Customername, R.Hostname, R.LicenceID, R.TheKey, R.Requesttype, R.RequestTime, H.idHistory, H.Active, A.idWASActivation, A.Tries";
            // Its filter matches the query in Deactivate, so both list the same rows in the same
            // order.
            sCheckDeactSQL = "SELECT " + fields + " FROM tblWASRequest R INNER JOIN tblHistory H ON R.idWASRequest=H.idxWASRequest INNER JOIN tblWASActivation A ON H.idxWASActivation=A.idWASActivation AND A.Keytype=3 AND H.Active=1 AND (R.Requesttype=4 OR R.Requesttype=5) AND A.idWASActivation = " + ActivationIdForSql() + " ORDER BY R.RequestTime ASC";

            // H.* brings every history column, followed by the type, time and IP address of the
            // request.
            fields = "H.*, R.RequestType, R.RequestTime, R.IPAddress";
            sHistorySQL = "SELECT " + fields + " FROM tblHistory H INNER JOIN tblWASRequest R ON R.idWASRequest = H.idxWASRequest AND H.idxWASActivation = " + ActivationIdForSql() + " ORDER BY R.RequestTime ASC";
        }
        
        /// <summary>
        /// Rebuilds the check-deactivate, request and license grids in that order, each from a
        /// fresh query, using the page index and sort expression given for it. An exception
        /// anywhere stops the remaining grids and sets the general error text, while grids bound
        /// earlier keep their data.
        /// </summary>
        private void FillGrids(int pageIndexReq, int pageIndexCD, int pageIndexH, int pageIndexL, string sortExpressionReq, string sortExpressionCD, string sortExpressionH, string sortExpressionL) {
            log.Debug("EditActs.FillGrids called");
            
            try {
                gvfCheckDeact = new BrimeVik.GridViewFrame(gvCheckDeactivate);
                gvfCheckDeact.Grid.AllowSorting = true;
                gvfCheckDeact.Grid.AllowPaging = true;
                // Page size follows the user's GridRowCount when it is positive; for example, 0 or
                // any negative value gives 25.
                if ((lpwebfrontend.userloggedin.getFieldByName("GridRowCount").AsInteger > 0)) {
                    gvfCheckDeact.Grid.PageSize = lpwebfrontend.userloggedin.getFieldByName("GridRowCount").AsInteger;
                }
                else {
                    gvfCheckDeact.Grid.PageSize = 25;
                }
                gvfCheckDeact.Grid.EditRowStyle.CssClass = "Basic_EditItem";
                gvfCheckDeact.Grid.RowStyle.CssClass = "Basic_Item";
                gvfCheckDeact.Grid.AlternatingRowStyle.CssClass = "Basic_AlternateItem";
                gvfCheckDeact.Grid.HeaderStyle.CssClass = "Basic_Header";
                gvfCheckDeact.Grid.FooterStyle.CssClass = "Basic_Footer";
                gvfCheckDeact.Grid.PagerStyle.CssClass = "Basic_Pager";
                
                BrimeVik.DataField dfField;
                // First column is built with different trailing flags from the visible columns
                // below; what those flags do is decided by DataField.
                dfField = new BrimeVik.DataField("idWASRequest", "idWASRequest", BrimeVik.ParameterType.Textual, System.TypeCode.Int32, false, false, true);
                gvfCheckDeact.DataFields.Add(dfField);
                
                dfField = new BrimeVik.DataField(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 85), "Projectname", BrimeVik.ParameterType.Textual, System.TypeCode.String, true);
                gvfCheckDeact.DataFields.Add(dfField);
                
                dfField = new BrimeVik.DataField(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 38), "Customername", BrimeVik.ParameterType.Textual, System.TypeCode.String, true);
                gvfCheckDeact.DataFields.Add(dfField);
                
                dfField = new BrimeVik.DataField(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 65), "Hostname", BrimeVik.ParameterType.Textual, System.TypeCode.String, true);
                gvfCheckDeact.DataFields.Add(dfField);
                
                dfField = new BrimeVik.DataField(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 44), "LicenceID", BrimeVik.ParameterType.Textual, System.TypeCode.String, true);
                gvfCheckDeact.DataFields.Add(dfField);
                
                dfField = new BrimeVik.DataField(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 39), "TheKey", BrimeVik.ParameterType.Textual, System.TypeCode.String, true);
                gvfCheckDeact.DataFields.Add(dfField);
                
                dfField = new BrimeVik.DataField(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 68), "Requesttype", BrimeVik.ParameterType.Textual, System.TypeCode.String, true);
                gvfCheckDeact.DataFields.Add(dfField);
                
                dfField = new BrimeVik.DataField(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 100), "RequestTime", BrimeVik.ParameterType.Textual, System.TypeCode.String, true);
                gvfCheckDeact.DataFields.Add(dfField);
                
                dfField = new BrimeVik.DataField(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 105), "Active", BrimeVik.ParameterType.Textual, System.TypeCode.String, true);
                gvfCheckDeact.DataFields.Add(dfField);
                
                // A default sort on Projectname is stored only when none is saved under "ea_cd".
                // Saved sorts live on the session frontend object, so they carry over between
                // requests.
                if (string.IsNullOrEmpty(lpwebfrontend.getLastSortExpression("ea_cd"))) {
                    lpwebfrontend.setLastSortExpression("ea_cd", "Projectname");
                }

                // The fourth argument is true when the requested page differs from the grid's
                // current page; "ea_cd" selects which saved sort state the query uses.
                sqlData = new System.Data.SqlClient.SqlDataAdapter(lpwebfrontend.IntegrateSearchNSortInSQL(sCheckDeactSQL, "", sortExpressionCD, (pageIndexCD != this.gvCheckDeactivate.PageIndex), "ea_cd", ""), sqlConn);
                dtCheckDeact = new System.Data.DataTable();
                sqlData.Fill(dtCheckDeact);
                gvfCheckDeact.Grid.DataSource = dtCheckDeact;
                gvfCheckDeact.GenerateColumns();
                // PageIndex is set after the columns are generated and before DataBind, so the
                // bind shows the requested page.
                gvfCheckDeact.Grid.PageIndex = pageIndexCD;
                if ((dtCheckDeact.Rows.Count > 0)) {
                    // The count covers every row in the table, not only the rows on the current
                    // page.
                    this.LabelStatusCD.Text = dtCheckDeact.Rows.Count + " " + MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 186);
                    this.divCheckDeactivate.Visible = true;
                }
                else {
                    this.divCheckDeactivate.Visible = false;
                }
                gvfCheckDeact.Grid.DataBind();

                gvfRequests = new BrimeVik.GridViewFrame(this.gvRequests);
                gvfRequests.Grid.AllowSorting = true;
                gvfRequests.Grid.AllowPaging = true;
                if ((lpwebfrontend.userloggedin.getFieldByName("GridRowCount").AsInteger > 0)) {
                    gvfRequests.Grid.PageSize = lpwebfrontend.userloggedin.getFieldByName("GridRowCount").AsInteger;
                }
                else {
                    gvfRequests.Grid.PageSize = 25;
                }
                gvfRequests.Grid.EditRowStyle.CssClass = "Basic_EditItem";
                gvfRequests.Grid.RowStyle.CssClass = "Basic_Item";
                gvfRequests.Grid.AlternatingRowStyle.CssClass = "Basic_AlternateItem";
                gvfRequests.Grid.HeaderStyle.CssClass = "Basic_Header";
                gvfRequests.Grid.FooterStyle.CssClass = "Basic_Footer";
                gvfRequests.Grid.PagerStyle.CssClass = "Basic_Pager";
                // Request columns come from the frontend's shared field list instead of being
                // built here.
                gvfRequests.DataFields = lpwebfrontend.RequestFieldsDetail;
                // On the first load the request grid is forced to Requesttime descending,
                // replacing any saved sort. On postbacks the saved sort under "ea_r" is kept.
                if (IsPostBack == false) {
                    lpwebfrontend.setLastSortExpression("ea_r", "Requesttime");
                    lpwebfrontend.setLastSortDirection("ea_r", System.Web.UI.WebControls.SortDirection.Descending);
                }

                // Restricts the shared request query to this activation through its view alias vR.
                string requestSQL = lpwebfrontend.IntegrateSearchNSortInSQL(lpwebfrontend.RequestsSQL4EditAct, " where vR.idWASActivation = " + ActivationIdForSql(), sortExpressionReq, (pageIndexReq != this.gvRequests.PageIndex), "ea_r", "vR");
                sqlData = new System.Data.SqlClient.SqlDataAdapter(requestSQL, sqlConn);
                dtRequests = new System.Data.DataTable();
                sqlData.Fill(dtRequests);
                // Adds to the table before binding, using the page index and page size of the
                // request grid.
                lpwebfrontend.AddImageColumn(dtRequests,pageIndexReq, gvfRequests.Grid.PageSize);
                gvfRequests.Grid.DataSource = dtRequests;
                gvfRequests.GenerateColumns();
                gvfRequests.Grid.PageIndex = pageIndexReq;
                if ((dtRequests.Rows.Count > 0)) {

                    this.LabelStatusRequests.Text = dtRequests.Rows.Count + " " + MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 73);
                    this.divRequests.Visible = true;
                }
                else {
                    this.divRequests.Visible = false;
                }
                gvfRequests.Grid.DataBind();

                // set Modified
                if ((dtRequests.Rows.Count > 0)) {
                    requestSQL = "update tblWASActivation set Modified = ( select max(R.Created) from tblWASRequest R inner join tblHistory H on R.idWASRequest = H.idxWASRequest inner join tblWASActivation A on H.idxWASActivation = A.idWASActivation where A.idWASActivation = " + ActivationIdForSql() + "), ModifiedBy = ( select R.CreatedBy from tblWASRequest R inner join tblHistory H on R.idWASRequest = H.idxWASRequest inner join tblWASActivation A on H.idxWASActivation = A.idWASActivation where A.idWASActivation = " + ActivationIdForSql() + " and R.Created = ( select max(R.Created) from tblWASRequest R inner join tblHistory H on R.idWASRequest = H.idxWASRequest inner join tblWASActivation A on H.idxWASActivation = A.idWASActivation where A.idWASActivation = " + ActivationIdForSql() + ")) where Modified is null and idWASActivation = " + ActivationIdForSql();
                    try {
                        dbp.open("", "");
                        if (dbp.execQuery(requestSQL) == false) {
                            log.Error("Error while updating Modified in tblWASActivation!");
                        }
                    }
                    catch (Exception exc) {
                        log.Error("Setting modified causes an exception:", exc);
                    }
                    finally {
                        // Runs in finally, so the helper kept in session is closed whether the
                        // update succeeded or threw; the Open check skips close when open itself
                        // failed.
                        if (dbp.Open) {
                            dbp.close();
                        }
                    }
                }

                gvfLicense = new BrimeVik.GridViewFrame(this.gvLicenses);
                gvfLicense.Grid.AllowSorting = true;
                gvfLicense.Grid.AllowPaging = true;
                if ((lpwebfrontend.userloggedin.getFieldByName("GridRowCount").AsInteger > 0)) {
                    gvfLicense.Grid.PageSize = lpwebfrontend.userloggedin.getFieldByName("GridRowCount").AsInteger;
                }
                else {
                    gvfLicense.Grid.PageSize = 25;
                }
                gvfLicense.Grid.EditRowStyle.CssClass = "Basic_EditItem";
                gvfLicense.Grid.RowStyle.CssClass = "Basic_Item";
                gvfLicense.Grid.AlternatingRowStyle.CssClass = "Basic_AlternateItem";
                gvfLicense.Grid.HeaderStyle.CssClass = "Basic_Header";
                gvfLicense.Grid.FooterStyle.CssClass = "Basic_Footer";
                gvfLicense.Grid.PagerStyle.CssClass = "Basic_Pager";
                gvfLicense.DataFields = lpwebfrontend.LicenseFileFields;
                // Default license sort on LVSName, applied only when nothing is saved under
                // "ea_l".
                if (string.IsNullOrEmpty(lpwebfrontend.getLastSortExpression("ea_l"))) {
                    lpwebfrontend.setLastSortExpression("ea_l", "LVSName");
                }
                // The activation filter is appended with "and" to the base license query built
                // with all-empty arguments.
                sqlData = new System.Data.SqlClient.SqlDataAdapter(lpwebfrontend.IntegrateSearchNSortInSQL(lpwebfrontend.LicenseFileSQL("", "", "", ""), " and LVSA.idxWASActivation = " + ActivationIdForSql(), sortExpressionL, (pageIndexL != this.gvLicenses.PageIndex), "ea_l", ""), sqlConn);
                dtLicense = new System.Data.DataTable();
                sqlData.Fill(dtLicense);
                // Both calls change the table before it is bound; AddImageColumn gets the license
                // grid's page index and size.
                lpwebfrontend.UpdateMaxTries(dtLicense);
                lpwebfrontend.AddImageColumn(dtLicense, pageIndexL, gvfLicense.Grid.PageSize);
                gvfLicense.Grid.DataSource = dtLicense;
                gvfLicense.GenerateColumns();
                gvfLicense.Grid.PageIndex = pageIndexL;
                if ((dtLicense.Rows.Count > 0)) {
                    this.lblStatusLicences.Text = dtLicense.Rows.Count + " " + MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 369);
                    divLicenses.Visible = true;
                }
                else {
                    divLicenses.Visible = false;
                }
                gvfLicense.Grid.DataBind();
            }
            catch (System.Exception exc) {
                log.Error("EditKey.FillGrids causes an exception:", exc);
                // Only the text is set here; Page_Load clears it on each request, so the message
                // shows for this response only.
                lblError.Text = MelriRa.LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "unexpected.error");
            }
        }
        
        /// <summary>
        /// Header and information texts are set only on the first load; postbacks keep them through
        /// view state.
        /// </summary>
        private void FillLabels() {
            log.Debug("EditActs.FillLabels called");
            this.lblHeader.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 123);
            this.lblInformation.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 74);
        }
        
        /// <summary>
        /// Runs for every request. On the first load it sets page sizes, stores the activation id
        /// and page index, builds the queries, labels and grids. On postbacks it only rebuilds the
        /// query strings, leaving grid events to call FillGrids. ekcObject receives the id, page
        /// count and mode on every request.
        /// </summary>
        protected void Page_Load(object sender, System.EventArgs e) {
            lpwebfrontend = ((MelriRa.DraleLiaFrontend)(this.Session["DraleLiaFrontend"]));
            this.lblError.Text = string.Empty;
            bool access_granted = true;
            access_granted = IsUserValid(lpwebfrontend, "vam");

            log.Info("EditKey.aspx");
            if (access_granted) {
                this.Master.Theme = 1;

                // Reuses the helper saved in session and creates one with the configured
                // connection string on first use, so later requests of the session share it.
                dbp = this.Session["dbp"] as PelteLin.NET.SJDBProperty;
                if (dbp == null) {
                    dbp = new PelteLin.NET.SJDBProperty("", MelriRa.ASConfiguration.ConnectionString);
                    this.Session["dbp"] = dbp;
                }

                if (IsPostBack == false) {
                    gvRequests.AllowPaging = true;
                    // Same page-size rule as in FillGrids; the check-deactivate grid copies the
                    // request grid's size below.
                    if (lpwebfrontend.userloggedin.getFieldByName("GridRowCount").AsInteger > 0) {
                        gvRequests.PageSize = lpwebfrontend.userloggedin.getFieldByName("GridRowCount").AsInteger;
                    }
                    else {
                        gvRequests.PageSize = 25;
                    }
                    gvCheckDeactivate.AllowPaging = true;
                    gvCheckDeactivate.PageSize = this.gvRequests.PageSize;

                    // The parameter must be present on the first load: Request.Params returns null
                    // for a missing name, and ToString on it would throw before any grid is built.
                    this.hfIdWASActivation.Value = Request.Params["BrimeVikRF_idWASActivation"].ToString();
                    // "PI" is optional; without it hfPageCount keeps its current value.
                    if (Request.Params["PI"] != null) {
                        this.hfPageCount.Value = Request.Params["PI"].ToString();
                    }
                    InitAttributes();
                    FillLabels();
                    FillGrids(0, 0, 0, 0, "", "", "", "");
                }
                else {
                    InitAttributes();
                }
                this.ekcObject.idWASActivation = hfIdWASActivation.Value;
                this.ekcObject.PageCount = hfPageCount.Value;
                this.ekcObject.Mode = MelriRa.LPWASEditKey.Key_Mode;
            }
            else {
                log.Debug("Access Denied!");
                Response.Redirect("Start.aspx?access=denied");
            }
        }

        /// <summary>
        /// Moves the request grid to the new page and keeps the current pages of the
        /// check-deactivate and license grids. The history slot is always 0, and all sort arguments
        /// are empty.
        /// </summary>
        protected void gvRequests_PageIndexChanging(object sender, System.Web.UI.WebControls.GridViewPageEventArgs e) {
            FillGrids(e.NewPageIndex, this.gvCheckDeactivate.PageIndex, 0, this.gvLicenses.PageIndex, "", "", "", "");
        }
        
        /// <summary>
        /// Moves the check-deactivate grid and keeps the other two grids on their current pages.
        /// </summary>
        protected void gvCheckDeactivate_PageIndexChanging(object sender, System.Web.UI.WebControls.GridViewPageEventArgs e) {
            FillGrids(this.gvRequests.PageIndex, e.NewPageIndex, 0, this.gvLicenses.PageIndex, "", "", "", "");
        }
        
        /// <summary>
        /// Only this handler fills the history slot with the new index; the other slots hold the
        /// current grid pages.
        /// </summary>
        protected void gvHistory_PageIndexChanging(object sender, System.Web.UI.WebControls.GridViewPageEventArgs e) {
            FillGrids(this.gvRequests.PageIndex, this.gvCheckDeactivate.PageIndex, e.NewPageIndex, this.gvLicenses.PageIndex, "", "", "", "");
        }
        
        protected void gvLicenses_PageIndexChanging(object sender, System.Web.UI.WebControls.GridViewPageEventArgs e) {
            FillGrids(this.gvRequests.PageIndex, this.gvCheckDeactivate.PageIndex, 0, e.NewPageIndex, "", "", "", "");
        }
        
        /// <summary>
        /// Sorting sends the request grid back to page 0 with the new sort expression, while the
        /// other grids stay on their pages.
        /// </summary>
        protected void gvRequests_Sorting(object sender, System.Web.UI.WebControls.GridViewSortEventArgs e) {
            FillGrids(0, this.gvCheckDeactivate.PageIndex, 0, this.gvLicenses.PageIndex, e.SortExpression, "", "", "");
        }
        
        /// <summary>
        /// Sorts the check-deactivate grid from its first page; the request and license grids keep
        /// their pages.
        /// </summary>
        protected void gvCheckDeactivate_Sorting(object sender, System.Web.UI.WebControls.GridViewSortEventArgs e) {
            FillGrids(this.gvRequests.PageIndex, 0, 0, this.gvLicenses.PageIndex, "", e.SortExpression, "", "");
        }
        
        /// <summary>
        /// Passes the sort in the history slot, leaving the three built grids on their current
        /// pages.
        /// </summary>
        protected void gvHistory_Sorting(object sender, System.Web.UI.WebControls.GridViewSortEventArgs e) {
            FillGrids(this.gvRequests.PageIndex, this.gvCheckDeactivate.PageIndex, 0, this.gvLicenses.PageIndex, "", "", e.SortExpression, "");
        }
        
        /// <summary>
        /// Sorts the license grid from its first page; the other grids keep their current pages.
        /// </summary>
        protected void gvLicenses_Sorting(object sender, System.Web.UI.WebControls.GridViewSortEventArgs e) {
            FillGrids(this.gvRequests.PageIndex, this.gvCheckDeactivate.PageIndex, 0, 0, "", "", "", e.SortExpression);
        }
        
        /// <summary>
        /// Opens the license view for this activation, passing the hidden-field value exactly as
        /// stored.
        /// </summary>
        protected void lbLicenseInfo_Click(object sender, System.EventArgs e) {
            Response.Redirect("LicenseView.aspx?id=" + hfIdWASActivation.Value);
        }
    }
}
