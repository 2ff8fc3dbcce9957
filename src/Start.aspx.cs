/*
 * Runs the start page's quick search: when the search box has text, it queries five result sets
 * (activations, customers, resellers, requests, license files) and binds each to its own grid, and
 * when it is empty it hides every result section and shows the quick links instead. Page_Load
 * checks access through IsUserValid, caches an SJDBProperty in session, fills the labels and grids
 * on first load, and reruns FillGrid on a postback whose master-page action is "search". Each
 * grid's paging and sorting handler calls FillGrid with all ten page-index and sort-expression
 * arguments, so every grid is rebuilt on each event. The DraleLiaFrontend object taken from
 * session supplies the language, the user's grid row count, the SQL builders and the remembered
 * sort state per grid key.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Data;
using log4net;
using PelteLin.NET;
using BrimeVik;
using AjaxControlToolkit;
using MKLanguageCollection;
using MelriRa;

/// <summary>
/// Page class for the search start page; it relies on ActivationServerPage for IsUserValid and on
/// the ASMaster master page for the theme and the button action.
/// </summary>
public class Start : ActivationServerPage
{
    /// <summary>
    /// One logger per declaring type, resolved through reflection so this line reads the same in
    /// every class that uses it.
    /// </summary>
    private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    
    /// <summary>
    /// Taken from Session["DraleLiaFrontend"] at the start of each Page_Load; every other method
    /// assumes it has been set there.
    /// </summary>
    private DraleLiaFrontend lpwebfrontend;
    private SJDBProperty dbp;
    /// <summary>
    /// Wrappers around the five grids, created anew on each FillGrid call and used only within that
    /// call.
    /// </summary>
    private GridViewFrame gvfActivations, gvfCustomers, gvfReseller, gvfLicenseFiles, gvfRequests;

    protected Image imgHeader;
    protected Label lblHeader;
    protected Label lblInformation;
    protected HtmlGenericControl divActCustHead;
    protected Label lblInfo;
    protected Label lblError;
    protected TextBox tbSearchValue;
    protected Label lblSearch;
    protected Label lblSearchOptions;
    protected CheckBox chkContains;
    protected Label lblNoResult;
    protected HtmlGenericControl divActCust;
    protected Label lblQuickLinksHead;
    protected HtmlGenericControl divQuickLinksHead;
    protected HyperLink hlCreateSN;
    protected HyperLink hlAddActivationRequest;
    protected HyperLink hlManageAddresses;
    protected HyperLink hlActivationRequests;
    protected HyperLink hlKeyList;
    protected Label lblBasicHosting;
    protected HtmlGenericControl divQuickLinks;
    protected Label lblCustomerHeader;
    protected HtmlGenericControl divCustomersHead;
    protected GridView gvCustomers;
    protected HtmlGenericControl divCustomers;
    protected Label lblResellerHeader;
    protected HtmlGenericControl divResellerHead;
    protected GridView gvReseller;
    protected HtmlGenericControl divReseller;
    protected Label lblActivationHeader;
    protected HtmlGenericControl divActivationsHead;
    protected GridView gvActivations;
    protected HtmlGenericControl divActivations;
    protected Label lblLicenseFilesHeader;
    protected HtmlGenericControl divLicenseFilesHead;
    protected GridView gvLicenseFiles;
    protected HtmlGenericControl divLicenseFiles;
    protected Label lblRequestHeader;
    protected HtmlGenericControl divRequestsHead;
    protected GridView gvRequests;
    protected HtmlGenericControl divRequests;

    #region private Methods
    /// <summary>
    /// Puts language-dependent texts on the static labels and links by looking up numeric text ids
    /// for the current user's language; it needs lpwebfrontend to be set and runs only on the first
    /// load, after which view state keeps the texts.
    /// </summary>
    private void FillLabels()
    {
        log.Debug("Start.FillLabels called");

        lblHeader.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 611);
        lblInformation.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 612);
        lblSearch.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 50);
        lblQuickLinksHead.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 619);
        hlCreateSN.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 320);
        hlAddActivationRequest.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 257);
        hlManageAddresses.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 404);
        hlActivationRequests.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 116);
        hlKeyList.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 76);
        lblNoResult.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 93);
        chkContains.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 646);
        lblSearchOptions.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 658);

        lblBasicHosting.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 665);
        // The basic-hosting note is shown only when the configuration reports a basic license.
        lblBasicHosting.Visible = ASConfiguration.BasicLicense;
    }

    /// <summary>
    /// Parameters come in pairs of page index and sort expression, one pair per grid: A
    /// activations, C customers, Res resellers, R requests, L license files. Each grid is built the
    /// same way: paging and sorting on, page size from the user, default sort stored under a
    /// per-grid key, SQL run into a DataTable, then bound and its section shown only when it has
    /// rows.
    /// </summary>
    private void FillGrid(int piA, string seA, int piC, string seC, int piRes, string seRes, int piR, string seR, int piL, string seL)
    {
        log.Debug("Start.FillGrid called");
        
        string sSQL = string.Empty;
        
        // The trimmed search text decides everything below: an empty or all-blank box skips every
        // query.
        string searchValue = tbSearchValue.Text.Trim();

        // Each SqlDataAdapter is handed the connection while it is closed, so Fill opens and
        // closes it around each query.
        SqlDataAdapter dad = new SqlDataAdapter();
        DataTable dt;
        int i = 0;

        SqlConnection cn = null;
        try
        {
            if (!String.IsNullOrEmpty(searchValue))
            {
                cn = new SqlConnection(ASConfiguration.ConnectionString);

                // Turns the raw text into LIKE patterns; for example "foo bar" with the contains
                // box checked becomes "%foo% %bar%", and unchecked becomes "foo% bar%".
                searchValue = prepareSearchValue(searchValue, this.chkContains.Checked);
                //--- Activation
                gvfActivations = new GridViewFrame(gvActivations);
                gvfActivations.Grid.AllowSorting = true;
                gvfActivations.Grid.AllowPaging = true;
                // A GridRowCount of zero or less in the user's record falls back to 25 rows per
                // page; the same rule is repeated for each grid.
                if (lpwebfrontend.userloggedin.getFieldByName("GridRowCount").AsInteger > 0)
                    gvfActivations.Grid.PageSize = lpwebfrontend.userloggedin.getFieldByName("GridRowCount").AsInteger;
                else
                    gvfActivations.Grid.PageSize = 25;
                gvfActivations.Grid.EditRowStyle.CssClass = "Basic_EditItem";
                gvfActivations.Grid.RowStyle.CssClass = "Basic_Item";
                gvfActivations.Grid.AlternatingRowStyle.CssClass = "Basic_AlternateItem";
                gvfActivations.Grid.HeaderStyle.CssClass = "Basic_Header";
                gvfActivations.Grid.FooterStyle.CssClass = "Basic_Footer";
                gvfActivations.Grid.PagerStyle.CssClass = "Basic_Pager";

                gvfActivations.DataFields = lpwebfrontend.ActivationFields;
                // The default sort of newest first by Created is stored only when no sort has been
                // remembered yet for the key "start_a", so a sort chosen earlier in the session
                // survives.
                if (String.IsNullOrEmpty(lpwebfrontend.getLastSortExpression("start_a")))
                {
                    lpwebfrontend.setLastSortExpression("start_a", "Created");
                    lpwebfrontend.setLastSortDirection("start_a", SortDirection.Descending);
                }

                // The final flag is true when the requested page differs from the grid's current
                // page, so a sorting or paging event on this grid passes true, while events on
                // other grids pass its own PageIndex back and yield false; "vA" is handed on as
                // the alias for the integrated search and sort.
                sSQL = lpwebfrontend.IntegrateSearchNSortInSQL(lpwebfrontend.ActivationsSQL4StartPage(searchValue), "", seA, !(piA == gvActivations.PageIndex), "start_a", "vA");
                dad = new SqlDataAdapter(sSQL, cn);
                dt = new DataTable("tblWASActivation");
                dad.Fill(dt);
                // The table is adjusted after Fill and before binding, and AddImageColumn receives
                // the page index and page size so it can work on the rows of the page being shown.
                lpwebfrontend.UpdateMaxTries(dt);
                lpwebfrontend.AddImageColumn(dt, piA, gvfActivations.Grid.PageSize);

                i = dt.Rows.Count;
                // A single row whose first column is empty is counted as no result, so its header
                // shows "(0)" and its section stays hidden; the same check is repeated for every
                // grid.
                if (i == 1 && String.IsNullOrEmpty(dt.Rows[0].ItemArray[0].ToString()))
                {
                    i = 0;
                }
                gvfActivations.Grid.DataSource = dt;
                gvfActivations.GenerateColumns();
                // The page index is set before DataBind so the grid renders the requested page of
                // the freshly filled table.
                gvfActivations.Grid.PageIndex = piA;
                gvfActivations.Grid.DataBind();

                lblActivationHeader.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 76) + " (" + i + ")";
                // Header and body of a section are shown or hidden together; the quick-links rule
                // further down reads only the header divs.
                divActivationsHead.Visible = i > 0;
                divActivations.Visible = i > 0;

                //--- Customers
                gvfCustomers = new GridViewFrame(gvCustomers);
                gvfCustomers.Grid.AllowSorting = true;
                gvfCustomers.Grid.AllowPaging = true;
                if (lpwebfrontend.userloggedin.getFieldByName("GridRowCount").AsInteger > 0)
                    gvfCustomers.Grid.PageSize = lpwebfrontend.userloggedin.getFieldByName("GridRowCount").AsInteger;
                else
                    gvfCustomers.Grid.PageSize = 25;
                // Customer columns are chosen with "1" and the query below keeps address type 1,
                // with a null address type also counted as 1; the reseller grid uses "2" for both.
                gvfCustomers.DataFields = lpwebfrontend.CustomerFields("1");

                sSQL = "select distinct CI.idCustomerInfo, CI.FirstName, CI.LastName, CI.CompanyName, CI.JobTitle, CI.StreetAddress1, CI.ZIP, CI.City, CI.State, CI.Country, CI.eMail, CI.Language from tblCustomerInfo CI left join tblCustomerInfoWASActivation CIA on CIA.idxCustomerInfo = CI.idCustomerInfo left join tblWASActivation A on CIA.idxWASActivation = A.idWASActivation where isnull(CI.AddressType, 1) = 1";
                // Single quotes are doubled and the prepared value is split on spaces, so each
                // space-separated pattern becomes one keyword; two spaces in a row leave a lone
                // "%" keyword, which matches any value.
                string[] aryKeywords = searchValue.Replace("'", "''").Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);
                // The base query contains no "and", so the first keyword opens the group with "
                // and (" and later keywords join it with " or "; each keyword is tested against
                // company, first name, last name, e-mail and the activation's EntryKey.
                foreach (string keyword in aryKeywords)
                    sSQL += (sSQL.IndexOf("and") == -1 ? " and (" : " or ") + "CI.CompanyName like N'" + keyword + "' or CI.FirstName like N'" + keyword + "' or CI.LastName like N'" + keyword + "' or CI.eMail like N'" + keyword + "' or A.EntryKey like N'" + keyword + "'";
                // Closes the bracket opened by the first keyword; there is always at least one
                // keyword because the prepared value ends with "%".
                sSQL += ") order by CI.CompanyName";

                if (String.IsNullOrEmpty(lpwebfrontend.getLastSortExpression("start_c")))
                    lpwebfrontend.setLastSortExpression("start_c", "CompanyName");
                // Customers are sorted by CompanyName under the key "start_c" unless another sort
                // is remembered, and no table alias is passed here.
                dad = new SqlDataAdapter(lpwebfrontend.IntegrateSearchNSortInSQL(sSQL, "", seC, !(piC == gvCustomers.PageIndex), "start_c", ""), cn);
                dt = new DataTable("tblCustomerInfo");
                dad.Fill(dt);

                gvfCustomers.Grid.DataSource = dt;
                gvfCustomers.GenerateColumns();
                gvfCustomers.Grid.PageIndex = piC;
                // This grid is bound before its rows are counted and before its row styles are
                // set; styles set before rendering still apply.
                gvfCustomers.Grid.DataBind();

                i = dt.Rows.Count;
                if (i == 1 && String.IsNullOrEmpty(dt.Rows[0].ItemArray[0].ToString()))
                {
                    i = 0;
                }
                gvfCustomers.Grid.EditRowStyle.CssClass = "Basic_EditItem";
                gvfCustomers.Grid.RowStyle.CssClass = "Basic_Item";
                gvfCustomers.Grid.AlternatingRowStyle.CssClass = "Basic_AlternateItem";
                gvfCustomers.Grid.HeaderStyle.CssClass = "Basic_Header";
                gvfCustomers.Grid.FooterStyle.CssClass = "Basic_Footer";
                gvfCustomers.Grid.PagerStyle.CssClass = "Basic_Pager";

                lblCustomerHeader.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 613) + " (" + i + ")";
                divCustomersHead.Visible = i > 0;
                divCustomers.Visible = i > 0;

                //--- Reseller
                gvfReseller = new GridViewFrame(gvReseller);
                gvfReseller.Grid.AllowSorting = true;
                gvfReseller.Grid.AllowPaging = true;
                if (lpwebfrontend.userloggedin.getFieldByName("GridRowCount").AsInteger > 0)
                    gvfReseller.Grid.PageSize = lpwebfrontend.userloggedin.getFieldByName("GridRowCount").AsInteger;
                else
                    gvfReseller.Grid.PageSize = 25;
                gvfReseller.DataFields = lpwebfrontend.CustomerFields("2");

                // Same query as for customers except that only address type 2 is kept.
                sSQL = "select distinct CI.idCustomerInfo, CI.FirstName, CI.LastName, CI.CompanyName, CI.JobTitle, CI.StreetAddress1, CI.ZIP, CI.City, CI.State, CI.Country, CI.eMail, CI.Language from tblCustomerInfo CI left join tblCustomerInfoWASActivation CIA on CIA.idxCustomerInfo = CI.idCustomerInfo left join tblWASActivation A on CIA.idxWASActivation = A.idWASActivation where isnull(CI.AddressType, 1) = 2";
                aryKeywords = searchValue.Replace("'", "''").Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string keyword in aryKeywords)
                    sSQL += (sSQL.IndexOf("and") == -1 ? " and (" : " or ") + "CI.CompanyName like N'" + keyword + "' or CI.FirstName like N'" + keyword + "' or CI.LastName like N'" + keyword + "' or CI.eMail like N'" + keyword + "' or A.EntryKey like N'" + keyword + "'";
                // The bracket and the CompanyName order are added exactly as for the customer
                // query.
                sSQL += ") order by CI.CompanyName";

                if (String.IsNullOrEmpty(lpwebfrontend.getLastSortExpression("start_res")))
                    lpwebfrontend.setLastSortExpression("start_res", "CompanyName");
                // Reseller sort state is kept under its own key "start_res", so it is independent
                // of the customer grid's sort.
                dad = new SqlDataAdapter(lpwebfrontend.IntegrateSearchNSortInSQL(sSQL, "", seRes, !(piRes == gvReseller.PageIndex), "start_res", ""), cn);
                dt = new DataTable("tblCustomerInfo");
                dad.Fill(dt);

                gvfReseller.Grid.DataSource = dt;
                gvfReseller.GenerateColumns();
                gvfReseller.Grid.PageIndex = piRes;
                gvfReseller.Grid.DataBind();

                i = dt.Rows.Count;
                if (i == 1 && String.IsNullOrEmpty(dt.Rows[0].ItemArray[0].ToString()))
                {
                    i = 0;
                }
                gvfReseller.Grid.EditRowStyle.CssClass = "Basic_EditItem";
                gvfReseller.Grid.RowStyle.CssClass = "Basic_Item";
                gvfReseller.Grid.AlternatingRowStyle.CssClass = "Basic_AlternateItem";
                gvfReseller.Grid.HeaderStyle.CssClass = "Basic_Header";
                gvfReseller.Grid.FooterStyle.CssClass = "Basic_Footer";
                gvfReseller.Grid.PagerStyle.CssClass = "Basic_Pager";

                lblResellerHeader.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 614) + " (" + i + ")";
                divResellerHead.Visible = i > 0;
                divReseller.Visible = i > 0;

                //--- Requests
                gvfRequests = new GridViewFrame(gvRequests);
                gvfRequests.Grid.AllowSorting = true;
                gvfRequests.Grid.AllowPaging = true;
                if (lpwebfrontend.userloggedin.getFieldByName("GridRowCount").AsInteger > 0)
                    gvfRequests.Grid.PageSize = lpwebfrontend.userloggedin.getFieldByName("GridRowCount").AsInteger;
                else
                    gvfRequests.Grid.PageSize = 25;

                gvfRequests.Grid.EditRowStyle.CssClass = "Basic_EditItem";
                gvfRequests.Grid.RowStyle.CssClass = "Basic_Item";
                gvfRequests.Grid.AlternatingRowStyle.CssClass = "Basic_AlternateItem";
                gvfRequests.Grid.HeaderStyle.CssClass = "Basic_Header";
                gvfRequests.Grid.FooterStyle.CssClass = "Basic_Footer";
                gvfRequests.Grid.PagerStyle.CssClass = "Basic_Pager";
                // Requests default to newest RequestTime first, stored under "start_r", and their
                // SQL comes from RequestsSQL4Start with alias "R".
                gvfRequests.DataFields = lpwebfrontend.RequestFields;
                if (String.IsNullOrEmpty(lpwebfrontend.getLastSortExpression("start_r")))
                {
                    lpwebfrontend.setLastSortExpression("start_r", "RequestTime");
                    lpwebfrontend.setLastSortDirection("start_r", SortDirection.Descending);
                }
                sSQL = lpwebfrontend.IntegrateSearchNSortInSQL(lpwebfrontend.RequestsSQL4Start(searchValue), "", seR, !(piR == gvRequests.PageIndex), "start_r", "R");
                dad = new SqlDataAdapter(sSQL, cn);
                dt = new DataTable("tblWASRequests");
                dad.Fill(dt);
                // Requests get the image column but no max-tries update, unlike activations and
                // license files.
                lpwebfrontend.AddImageColumn(dt, piR, gvfRequests.Grid.PageSize);

                i = dt.Rows.Count;
                if (i == 1 && String.IsNullOrEmpty(dt.Rows[0].ItemArray[0].ToString()))
                {
                    i = 0;
                }
                gvfRequests.Grid.DataSource = dt;
                gvfRequests.GenerateColumns();
                gvfRequests.Grid.PageIndex = piR;
                gvfRequests.Grid.DataBind();

                lblRequestHeader.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 116) + " (" + i + ")";
                divRequestsHead.Visible = i > 0;
                divRequests.Visible = i > 0;
                
                //--- LicenseFiles
                gvfLicenseFiles = new GridViewFrame(gvLicenseFiles);
                gvfLicenseFiles.Grid.AllowSorting = true;
                gvfLicenseFiles.Grid.AllowPaging = true;
                if (lpwebfrontend.userloggedin.getFieldByName("GridRowCount").AsInteger > 0)
                    gvfLicenseFiles.Grid.PageSize = lpwebfrontend.userloggedin.getFieldByName("GridRowCount").AsInteger;
                else
                    gvfLicenseFiles.Grid.PageSize = 25;
                gvfLicenseFiles.Grid.EditRowStyle.CssClass = "Basic_EditItem";
                gvfLicenseFiles.Grid.RowStyle.CssClass = "Basic_Item";
                gvfLicenseFiles.Grid.AlternatingRowStyle.CssClass = "Basic_AlternateItem";
                gvfLicenseFiles.Grid.HeaderStyle.CssClass = "Basic_Header";
                gvfLicenseFiles.Grid.FooterStyle.CssClass = "Basic_Footer";
                gvfLicenseFiles.Grid.PagerStyle.CssClass = "Basic_Pager";

                gvfLicenseFiles.DataFields = lpwebfrontend.LicenseFileFields;
                if (String.IsNullOrEmpty(lpwebfrontend.getLastSortExpression("start_l")))
                {
                    lpwebfrontend.setLastSortExpression("start_l", "Created");
                    lpwebfrontend.setLastSortDirection("start_l", SortDirection.Descending);
                }

                // License files follow the activation path: key "start_l", default newest Created
                // first, alias "vA", then UpdateMaxTries and AddImageColumn.
                sSQL = lpwebfrontend.IntegrateSearchNSortInSQL(lpwebfrontend.LicenseFileSQL4StartPage(searchValue), "", seL, !(piL == gvLicenseFiles.PageIndex), "start_l", "vA");
                dad = new SqlDataAdapter(sSQL, cn);
                // The license-file rows are loaded into a table with the same name as the
                // activation table.
                dt = new DataTable("tblWASActivation");
                dad.Fill(dt);
                lpwebfrontend.UpdateMaxTries(dt);
                lpwebfrontend.AddImageColumn(dt, piL, gvfLicenseFiles.Grid.PageSize);

                i = dt.Rows.Count;
                if (i == 1 && String.IsNullOrEmpty(dt.Rows[0].ItemArray[0].ToString()))
                {
                    i = 0;
                }
                gvfLicenseFiles.Grid.DataSource = dt;
                gvfLicenseFiles.GenerateColumns();
                gvfLicenseFiles.Grid.PageIndex = piL;
                gvfLicenseFiles.Grid.DataBind();

                lblLicenseFilesHeader.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 399) + " (" + i + ")";
                divLicenseFilesHead.Visible = i > 0;
                divLicenseFiles.Visible = i > 0;
            }
            else 
            {
                // An empty search hides every result section, which makes the quick links below
                // visible.
                divCustomersHead.Visible = false;
                divCustomers.Visible = false;
                divResellerHead.Visible = false;
                divReseller.Visible = false;
                divActivationsHead.Visible = false;
                divActivations.Visible = false;
                divLicenseFilesHead.Visible = false;
                divLicenseFiles.Visible = false;
                divRequestsHead.Visible = false;
                divRequests.Visible = false; 
            }

            // Quick links appear only when no result section header is visible, either because
            // nothing was searched or because every query counted zero rows.
            divQuickLinksHead.Visible = !divCustomersHead.Visible && !divResellerHead.Visible && !divActivationsHead.Visible  && !divLicenseFilesHead.Visible && !divRequestsHead.Visible;
            divQuickLinks.Visible = divQuickLinksHead.Visible;
        }
        catch (Exception ex)
        {
            // Any failure in a query or a bind is logged and swallowed, leaving the grids, labels
            // and sections as far as they were set before the error.
            log.Error("Start.Fillgrid caused an exception: ", ex);
            if (cn != null)
                cn.Close();
        }
    }

    // prepare search value with wildcards for the sql like search
    public string prepareSearchValue(string searchValue, bool frontMask)
    {
        // Every space is turned into "% " plus "%" when frontMask is set, so each word keeps its
        // own wildcards once the caller splits on spaces.
        if (searchValue.Contains(" "))
        {
            searchValue = searchValue.Replace(" ", "% " + (frontMask ? "%" : ""));
        }

        // A trailing "%" is always added and a leading one only with frontMask: "abc" becomes
        // "abc%" for a prefix match or "%abc%" for a contains match.
        return (frontMask ? "%" : "") + searchValue + "%";
    }
    #endregion

    #region Eventhandler
    /// <summary>
    /// Runs on every request; lpwebfrontend must come from session first because the access check,
    /// texts and grids all use it.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        bool bAccess = true;
        lpwebfrontend = (DraleLiaFrontend)Session["DraleLiaFrontend"];

        lblError.Visible = false;
        // The result of IsUserValid with "no" decides below whether the page is built or the
        // request is redirected.
        bAccess = IsUserValid(lpwebfrontend, "no");

        lblNoResult.Visible = false;

        log.Info("Start.aspx");

        // A query parameter access=denied shows the error text; otherwise backup=nofile shows an
        // info text. These messages are set before and apart from the access check's outcome.
        if (Request.Params["access"] == "denied")
        {
            lblError.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 228);
            lblError.Visible = true;
        }
        else if (Request.Params["backup"] == "nofile")
        {
            lblInfo.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 639);
            lblInfo.Visible = true;
        }

        if (bAccess)
        {
            // Theme 1 is set on the master page only for users who pass the check.
            Master.Theme = 1;

            // The SJDBProperty is created with the configured connection string only when the
            // session has none yet, and is reused after that.
            dbp = Session["dbp"] as SJDBProperty;
            if (dbp == null)
            {
                dbp = new SJDBProperty("", ASConfiguration.ConnectionString);
                Session["dbp"] = dbp;
            }

            // On first load the search box is empty, so FillGrid hides all result sections and the
            // quick links are shown.
            if (!IsPostBack)
            {
                FillLabels();
                FillGrid(0, "", 0, "", 0, "", 0, "", 0, "");
            }
            else
            {
                // Postbacks from the master page's search button are told apart by BtnAction;
                // other postbacks, such as grid paging and sorting, are handled by the grid events
                // instead.
                switch (Master.BtnAction)
                {
                    case "search":
                        FillGrid(0, "", 0, "", 0, "", 0, "", 0, "");
                        // After a search the quick links stay visible only when every result set
                        // is empty, so that same flag switches on the no-result text.
                        lblNoResult.Visible = divQuickLinksHead.Visible;
                        break;
                }
                // The action is cleared after handling so a later postback does not repeat the
                // search.
                Master.BtnAction = string.Empty;
            }
        }
        else
        {
            log.Debug("Access Denied!");
            // Users who fail the check are sent back to this page with access=denied, which shows
            // the error text on the next load.
            Response.Redirect("Start.aspx?access=denied");
        }
    }

    /// <summary>
    /// Paging keeps the other four grids at their current page and sort, and passes the new page
    /// with an empty sort expression for this grid; the other paging handlers follow the same
    /// pattern for their own grid.
    /// </summary>
    protected void gvActivations_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        FillGrid(e.NewPageIndex, "", gvCustomers.PageIndex, gvCustomers.SortExpression, gvReseller.PageIndex, gvReseller.SortExpression, gvRequests.PageIndex, gvRequests.SortExpression, gvLicenseFiles.PageIndex, gvLicenseFiles.SortExpression);
    }

    protected void gvActivations_Sorting(object sender, GridViewSortEventArgs e)
    {
        // Sorting returns the grid to page 0 and passes the chosen sort expression; because 0 may
        // differ from the current page index, FillGrid then passes true for this grid.
        FillGrid(0, e.SortExpression, gvCustomers.PageIndex, gvCustomers.SortExpression, gvReseller.PageIndex, gvReseller.SortExpression, gvRequests.PageIndex, gvRequests.SortExpression, gvLicenseFiles.PageIndex, gvLicenseFiles.SortExpression);
    }

    protected void gvCustomers_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        // The customer grid gets the new page, while activations, resellers, requests and license
        // files keep their state.
        FillGrid(gvActivations.PageIndex, gvActivations.SortExpression, e.NewPageIndex, "", gvReseller.PageIndex, gvReseller.SortExpression, gvRequests.PageIndex, gvRequests.SortExpression, gvLicenseFiles.PageIndex, gvLicenseFiles.SortExpression);
    }

    protected void gvCustomers_Sorting(object sender, GridViewSortEventArgs e)
    {
        // Sorting customers returns their grid to page 0 with the new sort expression.
        FillGrid(gvActivations.PageIndex, gvActivations.SortExpression, 0, e.SortExpression, gvReseller.PageIndex, gvReseller.SortExpression, gvRequests.PageIndex, gvRequests.SortExpression, gvLicenseFiles.PageIndex, gvLicenseFiles.SortExpression);
    }

    protected void gvRequests_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        // The request grid gets the new page with an empty sort expression.
        FillGrid(gvActivations.PageIndex, gvActivations.SortExpression, gvCustomers.PageIndex, gvCustomers.SortExpression, gvReseller.PageIndex, gvReseller.SortExpression, e.NewPageIndex, "", gvLicenseFiles.PageIndex, gvLicenseFiles.SortExpression);
    }

    protected void gvRequests_Sorting(object sender, GridViewSortEventArgs e)
    {
        // Sorting requests returns their grid to page 0 with the new sort expression.
        FillGrid(gvActivations.PageIndex, gvActivations.SortExpression, gvCustomers.PageIndex, gvCustomers.SortExpression, gvReseller.PageIndex, gvReseller.SortExpression, 0, e.SortExpression, gvLicenseFiles.PageIndex, gvLicenseFiles.SortExpression);
    }

    protected void gvReseller_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        // The reseller grid gets the new page with an empty sort expression.
        FillGrid(gvActivations.PageIndex, gvActivations.SortExpression, gvCustomers.PageIndex, gvCustomers.SortExpression, e.NewPageIndex, "", gvRequests.PageIndex, gvRequests.SortExpression, gvLicenseFiles.PageIndex, gvLicenseFiles.SortExpression);
    }

    protected void gvReseller_Sorting(object sender, GridViewSortEventArgs e)
    {
        // Sorting resellers returns their grid to page 0 with the new sort expression.
        FillGrid(gvActivations.PageIndex, gvActivations.SortExpression, gvCustomers.PageIndex, gvCustomers.SortExpression, 0, e.SortExpression, gvRequests.PageIndex, gvRequests.SortExpression, gvLicenseFiles.PageIndex, gvLicenseFiles.SortExpression);
    }
    protected void gvLicenseFiles_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        // The license-file grid gets the new page with an empty sort expression.
        FillGrid(gvActivations.PageIndex, gvActivations.SortExpression, gvCustomers.PageIndex, gvCustomers.SortExpression, gvReseller.PageIndex, gvReseller.SortExpression, gvRequests.PageIndex, gvRequests.SortExpression, e.NewPageIndex, "");
    }

    protected void gvLicenseFiles_Sorting(object sender, GridViewSortEventArgs e)
    {
        // Sorting license files returns their grid to page 0 with the new sort expression.
        FillGrid(gvActivations.PageIndex, gvActivations.SortExpression, gvCustomers.PageIndex, gvCustomers.SortExpression, gvReseller.PageIndex, gvReseller.SortExpression, gvRequests.PageIndex, gvRequests.SortExpression, 0, e.SortExpression);
    }
    #endregion

    #region WebForm_Properties
    /// <summary>
    /// Strongly typed accessor for the unmerged Profile object for this page
    /// </summary>
    protected new System.Web.Profile.DefaultProfile Profile
    {
        get
        {
            // Casts the context's profile to the default profile type; a profile of another type
            // would make this cast throw.
            return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
        }
    }

    /// <summary>
    /// Strongly typed accessor for the Global.asax object for this application
    /// </summary>
    protected new ASP.global_asax ApplicationInstance
    {
        get
        {
            // Casts the running application instance to the type generated from Global.asax.
            return ((ASP.global_asax)(this.Context.ApplicationInstance));
        }
    }

    /// <summary>
    /// Gets a typed wrapper around the Master property.
    /// </summary>
    public new ASMaster Master
    {
        get
        {
            // Casts the base master page to ASMaster so Theme and BtnAction can be used; a page
            // run under a different master would make this cast throw.
            return (ASMaster)base.Master;
        }
    }
    #endregion
}
