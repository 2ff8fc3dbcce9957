/*
 * Shows one of several license and activation reports in a paged, sortable grid, chosen on first
 * load by the "openreport" query parameter. A first request builds a report record with a random
 * ID and registers it in the session frontend's ReportCollection. It then sets the report type,
 * runs a search and fills labels and combos. Postbacks restore the record through hfReportId and
 * the type through tbReportType, then dispatch on the master page's BtnAction. Every search goes
 * DoSearch → SearchEngine.DoSearch (builds sSearchCondition) → FillGrid (merges it into the report
 * SQL, fills a DataTable, binds the grid). Search inputs are kept in the session under "si_" plus
 * the search type key.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml.XPath;
using System.Collections.Generic;
using System.Web.Security;
using MKLanguageCollection;
using MelriRa;
using PelteLin.NET;
using BrimeVik;
using log4net;
using AjaxPro;
using AjaxControlToolkit;

/// <summary>
/// Page fields are rebuilt on each request; what must survive a postback lives in the hidden fields
/// hfReportId, tbReportType and tbSearchType, and in session objects.
/// </summary>
public class Report : ActivationServerPage
{
    #region Constants
    //Constants for different report types
    const int REPORT_NO = 0;
    const int REPORT_ACTIVATIONS = 1;
    const int REPORT_ADRESS_LIST = 2;
    const int REPORT_ERRONEOUS_ACTIVATIONS = 3;
    const int REPORT_LOCKED_LICENCES = 4;
    const int REPORT_LICENCE_VERIFICATION_CHECKS = 5;
    const int REPORT_MOVED_LICENCES = 6;
    const int REPORT_SUCCESSFUL_ACTIVATIONS = 7;
    const int REPORT_REQUESTS = 8;
    const int REPORT_ERRONEOUS_REQUESTS = 9;
    const int REPORT_SUCCESSFUL_REQUESTS = 10;
    const int REPORT_REACTIVATIONS = 11;
    const int REPORT_REUSED_ACTIVATIONS = 12;
    const int REPORT_LICENSE_FILES = 13;
    #endregion

    #region Variables
    /// <summary>
    /// SQL condition text filled by SearchEngine.DoSearch through a ref argument; it is reset to ""
    /// on first load, and for license files its "WHERE" is turned into "AND" before merging.
    /// </summary>
    private String sSearchCondition;
    private String sStatus;
    /// <summary>
    /// Session-held frontend object read from Session["DraleLiaFrontend"]; it supplies report SQL,
    /// field definitions, remembered sort settings, language and the report collection.
    /// </summary>
    private DraleLiaFrontend lpwebfrontend;
    /// <summary>
    /// Adapter built in FillGrid for the current report's SQL over sqlConn.
    /// </summary>
    private SqlDataAdapter sqlData;
    /// <summary>
    /// Grid wrapper created only by FillGrid; FillCombos and the export and report handlers read
    /// its DataFields, so a search must have filled the grid earlier in the same request.
    /// </summary>
    private GridViewFrame gvReport;
    private DataTable dtReport;
    /// <summary>
    /// 0 until FillGrid has built the grid in this request, then 1, so a second DoSearch in the
    /// same request rebuilds sSearchCondition but leaves the grid as first built.
    /// </summary>
    private int iReqCount;
    /// <summary>
    /// Row count of the whole result, because the full query is loaded and the GridView pages it;
    /// shown in the grid header as "(n)".
    /// </summary>
    private int iRecordCount;
    /// <summary>
    /// Report record registered in lpwebfrontend.ReportCollection by its ID; holds the report name,
    /// the SQL last run and the filter values used for generated reports.
    /// </summary>
    private LPWASReportData reportData;
    /// <summary>
    /// Database property object cached in Session["dbp"] and handed to the report generator.
    /// </summary>
    private SJDBProperty dbp;
    /// <summary>
    /// Backing field of ReportType; Page_Load on postback writes here directly so the setter's
    /// hidden-field and style changes are not repeated.
    /// </summary>
    private int iReportType;
    /// <summary>
    /// A new connection per page instance; SqlDataAdapter.Fill opens a closed connection itself and
    /// closes it again afterwards.
    /// </summary>
    private SqlConnection sqlConn = new SqlConnection(ASConfiguration.ConnectionString);
    #endregion

    #region Controls
    protected System.Web.UI.WebControls.Image imgHeader;
    protected Label lblHeader;
    protected Label lblSearchCreteriaHead;
    protected Label lblError;
    protected DropDownList ddlProjects;
    protected Label lblProjectname;
    protected TextBox tbCustomername;
    protected Label lblCustomername;
    protected TextBox tbStartDate;
    protected CalendarExtender calStartDate;
    protected Label lblStartDate;
    protected TextBox tbEntrykey;
    protected Label lblEntrykey;
    protected TextBox tbReseller;
    protected Label lblReseller;
    protected TextBox tbEndDate;
    protected CalendarExtender calEndDate;
    protected Label lblEndDate;
    protected RadioButtonList rblKeys;
    protected DropDownList ddlSearchField;
    protected Label lblSearchField;
    protected DropDownList ddlSearchCondition;
    protected Label lblSearchCreteria;
    protected TextBox tbSearchvalue;
    protected DropDownList ddlSearchvalue;
    protected TextBox tbCalendarvalue;
    protected CalendarExtender defaultCalendarExtender;
    protected CheckBox chkSearchvalue;
    protected HiddenField tbSearchType;
    protected Label lblSearchValue;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divSearchFields;
    protected Label lblSearch;
    protected Label lblGenExport;
    protected Label lblGenerateReport;
    protected Label lblGridHeader;
    protected GridView gvReports;
    protected HiddenField hfReportId;
    protected HiddenField tbReportType;
    #endregion

    #region Logging

    /// <summary>
    /// One logger for the page type, shared by all instances.
    /// </summary>
    private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

    #endregion

    #region Properties

    /// <summary>
    /// Typed access to the master page, which supplies Theme and the BtnAction used for postback
    /// dispatch.
    /// </summary>
    public new ASMaster Master
    {
        get { return (ASMaster)base.Master; }
    }

    /// <summary>
    /// Write-only switch for the customer and reseller inputs; it uses the CSS display style
    /// instead of Visible, so the controls are still rendered and post their values while hidden.
    /// </summary>
    private bool CustomerResellerVisible
    {
        set
        {
            if (value)
            {
                // Removing the display entry lets the element fall back to its normal display.
                lblCustomername.Style.Remove(HtmlTextWriterStyle.Display);
                tbCustomername.Style.Remove(HtmlTextWriterStyle.Display);

                lblReseller.Style.Remove(HtmlTextWriterStyle.Display);
                tbReseller.Style.Remove(HtmlTextWriterStyle.Display);
            }
            else
            {
                lblCustomername.Style.Add(HtmlTextWriterStyle.Display, "none");
                tbCustomername.Style.Add(HtmlTextWriterStyle.Display, "none");

                lblReseller.Style.Add(HtmlTextWriterStyle.Display, "none");
                tbReseller.Style.Add(HtmlTextWriterStyle.Display, "none");
            }
        }
    }

    /// <summary>
    /// Setting the type also stores it in tbReportType and picks the tbSearchType key, which names
    /// the session entry ("si_" + key) and, through its prefix, the field list used by SearchValue;
    /// REPORT_NO has no case, so the key keeps whatever it held.
    /// </summary>
    private int ReportType
    {
        get { return iReportType; }
        set 
        {
            iReportType = value;
            tbReportType.Value = iReportType.ToString();
            // Keys with three parts map by prefix: "r_a_e" becomes "r_a" (activation fields) and
            // "r_r_v" becomes "r_r" (request fields), while "r_al" and "r_l" are used as they
            // stand.
            switch (iReportType)
            {
                case REPORT_ADRESS_LIST:
                    CustomerResellerVisible = false;
                    tbSearchType.Value = "r_al";
                    break;
                case REPORT_ACTIVATIONS:
                    CustomerResellerVisible = true;
                    tbSearchType.Value = "r_a_a";
                    break;
                case REPORT_ERRONEOUS_ACTIVATIONS:
                    CustomerResellerVisible = true; 
                    tbSearchType.Value = "r_a_e";
                    break;
                case REPORT_SUCCESSFUL_ACTIVATIONS:
                    CustomerResellerVisible = true; 
                    tbSearchType.Value = "r_a_s";
                    break;
                case REPORT_REQUESTS:
                    CustomerResellerVisible = false;
                    tbSearchType.Value = "r_r_r";
                    break;
                case REPORT_ERRONEOUS_REQUESTS:
                    CustomerResellerVisible = false;
                    tbSearchType.Value = "r_r_e";
                    break;
                case REPORT_LOCKED_LICENCES:
                    CustomerResellerVisible = false;
                    tbSearchType.Value = "r_r_l";
                    break;
                case REPORT_LICENCE_VERIFICATION_CHECKS:
                    CustomerResellerVisible = false;
                    tbSearchType.Value = "r_r_v";
                    break;
                case REPORT_MOVED_LICENCES:
                    CustomerResellerVisible = false;
                    tbSearchType.Value = "r_r_m";
                    break;
                case REPORT_SUCCESSFUL_REQUESTS:
                    CustomerResellerVisible = false;
                    tbSearchType.Value = "r_r_s";
                    break;
                case REPORT_REACTIVATIONS:
                    CustomerResellerVisible = false;
                    tbSearchType.Value = "r_r_ra";
                    break;
                case REPORT_REUSED_ACTIVATIONS:
                    CustomerResellerVisible = false;
                    tbSearchType.Value = "r_r_ru";
                    break;
                // License files show the customer and reseller inputs like the activation reports.
                case REPORT_LICENSE_FILES:
                    tbSearchType.Value = "r_l";
                    CustomerResellerVisible = true;
                    break;
            }
        }
    }
    #endregion

    /// <summary>
    /// Makes a new report id
    /// </summary>
    private String NewReportID()
    {
        // Builds a four-character uppercase ID from four random positions; each call seeds a new
        // Random.
        String returnValue = "";
        int pos;
        Random random = new Random();
    
        for (int i = 0; i < 4; i++)
        {
            // Random.Next(25) yields 0 to 24, so each position is in that range.
            pos = random.Next(25);
            returnValue += DraleLiaFrontend.GetLetterByPosition(pos).ToUpper();
        }
        return returnValue;
    }

    /// <summary>
    /// Initialization of Ajax calendar control
    /// </summary>
    private void InitAjaxCalendar()
    {
        // Turns the user's stored date pattern into a .NET format, where lowercase "m" means
        // minutes and "M" months; for example "DD.mm.YYYY" becomes "dd.MM.yyyy".
        calStartDate.Format = ((PelteLinObject)lpwebfrontend.userloggedin).getFieldByName("DateFormat").AsString.Replace('D', 'd').Replace('Y', 'y').Replace('m', 'M');
        // All three calendar extenders share one format so start, end and search dates are entered
        // alike.
        calEndDate.Format = calStartDate.Format;
        defaultCalendarExtender.Format = calStartDate.Format;
    }

    /// <summary>
    /// Fill the given combobox with the search virables
    /// </summary>
    private void FillSearchFields()
    {
        // Pushes the stored search entry for the current search type back into the inputs; it
        // leaves the inputs untouched when the key is empty or nothing was stored yet.
        SearchInformation si = null;

        if (String.IsNullOrEmpty(tbSearchType.Value))
        {
            // Search not initialized yet
            return;
        }

        object oSsearchInformation = this.Session["si_" + tbSearchType.Value]; ;

        if (oSsearchInformation == null)
        {
            // Search not initialized yet
            return;
        }

        si = (oSsearchInformation as SearchInformation);

        // Project and search field are only selected when stored non-empty; setting SelectedValue
        // to a value missing from a DropDownList raises an exception.
        if (!string.IsNullOrEmpty(si.Projectname))
        {
            ddlProjects.SelectedValue = si.Projectname;
        }

        tbCustomername.Text = si.Customername;
        tbEntrykey.Text = si.Key;
        tbStartDate.Text = si.DateFrom;
        tbEndDate.Text = si.DateTo;

        if (!string.IsNullOrEmpty(si.SearchField))
        {
            ddlSearchField.SelectedValue = si.SearchField;
        }

        // The condition is assigned as stored, even when empty.
        ddlSearchCondition.SelectedValue = si.SearchCondition;
        // Must run after the search field is selected, since the setter picks the target control
        // from the selected field.
        SearchValue = si.SearchValue;
    }

    /// <summary>
    /// Saves the search entries from the GUI
    /// </summary>
    private void SaveSearchEntries()
    {
        // Copies the current inputs into the session entry for the current search type, creating
        // and registering the entry on first use; nothing is saved while the key is empty.
        SearchInformation si = null;

	    if (String.IsNullOrEmpty(tbSearchType.Value))
        {
            // Search not initialized yet
            return;
        }

        object oSsearchInformation = this.Session["si_" + tbSearchType.Value];

        if (oSsearchInformation == null)
        {
            si = new SearchInformation();
            this.Session.Add("si_" + tbSearchType.Value, si);
        }
        else
        {
            si = (oSsearchInformation as SearchInformation);
        }

        // Text inputs are trimmed before storing; the search value comes from whichever control
        // the selected field uses (see SearchValue).
        si.Projectname = ddlProjects.SelectedValue;
        si.Customername = tbCustomername.Text.Trim();
        si.Key = tbEntrykey.Text.Trim();
        si.DateFrom = tbStartDate.Text.Trim();
        si.DateTo = tbEndDate.Text.Trim();
        si.SearchField = ddlSearchField.SelectedValue;
        si.SearchCondition = ddlSearchCondition.SelectedValue;
        si.SearchValue = SearchValue;
    }

    /// <summary>
    /// Clears the search fields and sets default values
    /// </summary>
    private void ClearSearchFields()
    {
        // Resets the stored entry to defaults and then shows it through FillSearchFields; with an
        // empty search type key only the (then empty-handed) FillSearchFields call runs.
        SearchInformation si = null;

        if (!String.IsNullOrEmpty(tbSearchType.Value))
        {
            object oSsearchInformation = this.Session["si_" + tbSearchType.Value];
            if (oSsearchInformation == null)
            {
                si = new SearchInformation();
                this.Session.Add("si_" + tbSearchType.Value, si);
            }
            else
            {
                si = (oSsearchInformation as SearchInformation);
            }
            
            // es wird standardmäßig unter Projekt "Alle Projekte" angezeigt
            

            si.Projectname = "%";
            // "%" stands for all projects; a user default project replaces it when one is set.
            if (((PelteLinObject)lpwebfrontend.userloggedin).getFieldByName("DefaultProject").AsString != "")
            {
                try
                {
                    // If the default project can't be resolved, the exception is swallowed and "%"
                    // stays.
                    si.Projectname = ASConfiguration.Projects.getProjectByIdOrDesc(((PelteLinObject)lpwebfrontend.userloggedin).getFieldByName("DefaultProject").AsString).ProjectID;
                }
                catch (Exception)
                {
                    //Project has been deleted from all projects list
                }
            }

            // All other criteria are cleared to empty strings.
            si.Customername = "";
            si.Key = "";
            si.DateFrom = "";
            si.DateTo = "";
            si.SearchField = "";
            si.SearchCondition = "";
            si.SearchValue = "";
        }
        // Fill textfields and dropdowns with search information
        FillSearchFields();
    }

    /// <summary>
    /// Registered for AjaxPro in Page_Load; ReadWrite session access is needed because the method
    /// clears a value on the session frontend.
    /// </summary>
    [AjaxMethod(HttpSessionStateRequirement.ReadWrite)]
    public string GetCalendarDate()
    {
        try
        {
            // The frontend is read from session here because Page_Load's field assignments are not
            // available to this call.
            lpwebfrontend = (DraleLiaFrontend)Session["DraleLiaFrontend"];

            // Return component path without date and ".ascx" extension
            String returnValue = lpwebfrontend.sAjaxDate.Substring(0, (lpwebfrontend.sAjaxDate.Length - 9));
            
            // Clear date to be deleted
            lpwebfrontend.sAjaxDate = "";
            // The stored value is cleared before returning, so the next call sees an empty string.
            return returnValue;
        }
        catch (Exception exc)
        {
            log.Error("Error in GetCalendarDate (Ajax): ", exc);
            // An empty or shorter than nine character sAjaxDate, as after a previous call cleared
            // it, makes Substring throw; the error is logged and "" is returned.
            return "";
        }
    }

    #region PrivateFunctions
    /// <summary>
    /// Fills the report grid
    /// </summary>
    /// <param name="pageIndex">Index of the page</param>
    /// <param name="expression">Sort expression. If the same column as the previous report is clicked, the meaning is that
    /// change the sort direction. Format is column name with _asc or _desc for additional info of the sort direction.
    /// If new column header is clicked, column name with sort direction is also handled as a new search, in which 
    /// case the page index is set to 0. When sort direction is changed instead, the current page index is used.</param>
    private void FillGrid(int pageIndex, string expression)
    {
        // Builds the grid once per request: chooses field definitions and base SQL by report type,
        // lets the frontend merge search condition and sort, fills a DataTable, binds it, then
        // stores the SQL in reportData and copies the filter inputs through SetReportFilter.
        String sql = "";

        // Skips all work once the grid was built in this request.
        if (iReqCount == 0)
        {
            // Columns are cleared because GenerateColumns adds them afresh from the data fields.
            gvReports.Columns.Clear();
            // Defining an object of type Grid_mk to generate page layout and columns
            // later in column definitions are added for the rows
            
            // gvReport is the object of type grid_mk
            gvReport = new GridViewFrame(gvReports);

            // set permission to generate sorting header html links and logic in the grid object
            gvReport.Grid.AllowSorting = true;
            gvReport.Grid.AllowPaging = true;
            // A user row count above zero sets the page size; zero or a negative value falls back
            // to 25.
            if (((PelteLinObject)lpwebfrontend.userloggedin).getFieldByName("GridRowCount").AsInteger > 0)
            {
                gvReport.Grid.PageSize = ((PelteLinObject)lpwebfrontend.userloggedin).getFieldByName("GridRowCount").AsInteger;
            }
            else
            {
                gvReport.Grid.PageSize = 25;
            }
           
            #region Set datafields for report columns depending on report type 
            // Each branch picks field definitions, base SQL, a remembered-sort key (rep_c, rep_a,
            // rep_l, rep_r) and a table alias passed to the merge (C, vA, vR).
            switch (ReportType)
            {
                case REPORT_ADRESS_LIST:
                    {
                        log.Debug("Report.FillGrid REPORT_ADRESS_LIST");
                        gvReport.DataFields = lpwebfrontend.AddressListFields;
                        // A default sort is seeded only when none is remembered for this key, so a
                        // user's earlier sort is kept.
                        if (String.IsNullOrEmpty(lpwebfrontend.getLastSortExpression("rep_c")))
                        {
                            lpwebfrontend.setLastSortExpression("rep_c", "CompanyName");
                        }
                        // The fourth argument is true when the requested page differs from the
                        // grid's current page; for example paging from 0 to 2 passes true, while
                        // sorting on page 0 passes false.
                        sql = lpwebfrontend.IntegrateSearchNSortInSQL(lpwebfrontend.Report_AddressListSQL, sSearchCondition, expression, !(pageIndex == gvReports.PageIndex), "rep_c", "C");
                        sqlData = new SqlDataAdapter(sql, sqlConn);
                        break;
                    }
                case REPORT_ACTIVATIONS:
                case REPORT_ERRONEOUS_ACTIVATIONS:
                case REPORT_SUCCESSFUL_ACTIVATIONS:
                    {
                        log.Debug("Report.FillGrid REPORT_ACTIVATIONS");
                        // All three activation reports start from the same field set; the two
                        // filtered ones get extra result columns below.
                        gvReport.DataFields = lpwebfrontend.ActivationFields4Report.Clone;
                        
                        if (ReportType == Report.REPORT_ACTIVATIONS)
                        {
                            sql = lpwebfrontend.Report_ActivationsSQL;
                        }
                        else
                        {
                            // Text ID 69 gives the caption of the visible Result column, rendered
                            // through the request-result manipulation data.
                            DataField df = new DataField(LanguageCollection.getTextForID(lpwebfrontend.Language, 69), "Result", 5, TypeCode.String, false);
                            df.ManipulationData = lpwebfrontend.DataManipulation.RequestResult;
                            // Inserted three positions before the end: with 10 fields it goes to
                            // index 7, leaving the last three fields after it.
                            gvReport.DataFields.Insert((gvReport.DataFields.Count - 3), df);
                            // A second field named "tblHistory_Result" is appended, built with the
                            // longer constructor and its three extra flags set to false.
                            df = new DataField("tblHistory_Result", "tblHistory_Result", 5, TypeCode.String, false, false, false);
                            df.ManipulationData = lpwebfrontend.DataManipulation.HistoryResult;
                            gvReport.DataFields.Add(df);
                            if (ReportType == Report.REPORT_ERRONEOUS_ACTIVATIONS)
                            {
                                sql = lpwebfrontend.Report_ErroneousActivationsSQL;
                            }
                            else
                            {
                                sql = lpwebfrontend.Report_SuccessfulActivationsSQL;
                            }
                        }
                        // Activations default to newest first by creation time.
                        if (String.IsNullOrEmpty(lpwebfrontend.getLastSortExpression("rep_a")))
                        {
                            lpwebfrontend.setLastSortExpression("rep_a", "Created");
                            lpwebfrontend.setLastSortDirection("rep_a", SortDirection.Descending);
                        }
                        sql = lpwebfrontend.IntegrateSearchNSortInSQL(sql, sSearchCondition, expression, !(pageIndex == gvReports.PageIndex), "rep_a", "vA");
                        sqlData = new SqlDataAdapter(sql, sqlConn);
                        break;
                    }
                case REPORT_LICENSE_FILES:
                    {
                        log.Debug("Report.FillGrid REPORT_LICENSE_FILES");
                        // License files reuse the activation alias "vA" and the base SQL from
                        // LicenseFileSQL with four empty arguments.
                        gvReport.DataFields = lpwebfrontend.LicenseFileFields.Clone;
                        if (ReportType == Report.REPORT_LICENSE_FILES)
                        {
                            sql = lpwebfrontend.LicenseFileSQL("", "", "", "");
                        }
                        if (String.IsNullOrEmpty(lpwebfrontend.getLastSortExpression("rep_l")))
                        {
                            lpwebfrontend.setLastSortExpression("rep_l", "Created");
                            lpwebfrontend.setLastSortDirection("rep_l", SortDirection.Descending);
                        }
                        // The condition's "WHERE" is replaced by "AND" so it is joined onto the
                        // base query's own conditions; the export repeats this.
                        sql = lpwebfrontend.IntegrateSearchNSortInSQL(sql, sSearchCondition.Replace("WHERE", "AND"), expression, !(pageIndex == gvReports.PageIndex), "rep_l", "vA");
                        sqlData = new SqlDataAdapter(sql, sqlConn);
                        break;
                    }
                case REPORT_REQUESTS:
                case REPORT_ERRONEOUS_REQUESTS:
                case REPORT_LOCKED_LICENCES:
                case REPORT_LICENCE_VERIFICATION_CHECKS:
                case REPORT_MOVED_LICENCES:
                case REPORT_SUCCESSFUL_REQUESTS:
                case REPORT_REACTIVATIONS:
                case REPORT_REUSED_ACTIVATIONS:
                    { 
                        log.Debug("Report.FillGrid REPORT_REQUESTS");
                        gvReport.DataFields = lpwebfrontend.RequestFields.Clone;
                        // All request-type reports share RequestFields, the "rep_r" sort key and
                        // the "vR" alias; only the base SQL differs.
                        switch (ReportType)
                        {
                            case REPORT_REQUESTS:
                                sql = lpwebfrontend.Report_RequestsSQL;
                                break;
                            case REPORT_ERRONEOUS_REQUESTS:
                                sql = lpwebfrontend.Report_ErroneousRequestsSQL;
                                break;
                            case REPORT_LOCKED_LICENCES:
                                sql = lpwebfrontend.Report_LockedLicencesSQL;
                                break;
                            case REPORT_LICENCE_VERIFICATION_CHECKS:
                                sql = lpwebfrontend.Report_LicenceVerificationChecksSQL;
                                break;
                            case REPORT_MOVED_LICENCES:
                                sql = lpwebfrontend.Report_MovedLicencesSQL;
                                break;
                            case REPORT_SUCCESSFUL_REQUESTS:
                                sql = lpwebfrontend.Report_SuccessfulRequestsSQL;
                                break;
                            case REPORT_REACTIVATIONS:
                                sql = lpwebfrontend.Report_ReactivationsSQL;
                                break;
                            case REPORT_REUSED_ACTIVATIONS:
                                sql = lpwebfrontend.Report_ReusedKeysSQL;
                                break;
                        }
                        // Request reports default to newest first by request time.
                        if (String.IsNullOrEmpty(lpwebfrontend.getLastSortExpression("rep_r")))
                        {
                            lpwebfrontend.setLastSortExpression("rep_r", "RequestTime");
                            lpwebfrontend.setLastSortDirection("rep_r", SortDirection.Descending);
                        }
                        sql = lpwebfrontend.IntegrateSearchNSortInSQL(sql, sSearchCondition, expression, !(pageIndex == gvReports.PageIndex), "rep_r", "vR");
                        sqlData = new SqlDataAdapter(sql, sqlConn);
                        break;
                    }
            }
            #endregion

            //hide columns with empty results (more than one project or maximum one project)
            if (ddlProjects.SelectedValue != String.Empty && ddlProjects.SelectedValue != "%")
            {
                // With one specific project chosen (neither "" nor "%") every row has the same
                // project, so the column is hidden; the indexer needs a "Projectname" field in
                // every field set.
                gvReport.DataFields["Projectname"].VisibleInGrid = false;
            }
            else
            {
                // With all projects selected the project column is shown.
                gvReport.DataFields["Projectname"].VisibleInGrid = true;
            }

            // execute if there is any datafield definition which is specifying a table column for the sql query
            if (gvReport.DataFields.Count > 1)
            {
                // Defining a DataTable object and executing the current Data Adapter (variable sqlData)
                // with the previously generated sql statement in object dtReport
                dtReport = new DataTable("Report Activation");
                // Loads the whole result set; the GridView pages it in memory using PageIndex and
                // PageSize.
                sqlData.Fill(dtReport);

                // Only activation results get their maximum-tries values updated before binding.
                if(ReportType == REPORT_ACTIVATIONS || ReportType == REPORT_ERRONEOUS_ACTIVATIONS || ReportType == REPORT_SUCCESSFUL_ACTIVATIONS)
                {
                    //Update maximum tries in DataTable
                    lpwebfrontend.UpdateMaxTries(dtReport);
                }

                //add Image Column which displays an image in the Details View
                switch (ReportType)
                {
                    case REPORT_ADRESS_LIST:
                        break;
                    case REPORT_ACTIVATIONS:
                    case REPORT_ERRONEOUS_ACTIVATIONS:
                    case REPORT_SUCCESSFUL_ACTIVATIONS:
                    case REPORT_REQUESTS:
                    case REPORT_ERRONEOUS_REQUESTS:
                    case REPORT_LOCKED_LICENCES:
                    case REPORT_LICENCE_VERIFICATION_CHECKS:
                    case REPORT_MOVED_LICENCES:
                    case REPORT_SUCCESSFUL_REQUESTS:
                    case REPORT_REACTIVATIONS:
                    case REPORT_REUSED_ACTIVATIONS:
                        {
                            // The image column is built for the rows of the requested page, using
                            // the page index and page size; the address list gets none.
                            lpwebfrontend.AddImageColumn(dtReport, pageIndex, gvReport.Grid.PageSize);
                            break;
                        }
                    // License files get the same image column as the activation and request
                    // reports.
                    case REPORT_LICENSE_FILES:
                        {
                            lpwebfrontend.AddImageColumn(dtReport, pageIndex, gvReport.Grid.PageSize);
                            break;
                        }
                }

                // Total rows count; is required to check, if there is another page
                iRecordCount = dtReport.Rows.Count;

                // data bind $table with grid object
                gvReport.Grid.DataSource = dtReport;

                // Generating grid columns grid_mk.cs
                gvReport.GenerateColumns();


                // Passing the calculated window position (pageIndex) to the grid object (is required for paging)
                gvReport.Grid.PageIndex = pageIndex;

                // preparation grid binding with given data source
                gvReport.Grid.DataBind();
            }

            // Define the grid style depending on style.css
            gvReport.Grid.EditRowStyle.CssClass = "Basic_EditItem";
            // Row, header, footer and pager styles are set even when no data was bound.
            gvReport.Grid.RowStyle.CssClass = "Basic_Item";
            gvReport.Grid.AlternatingRowStyle.CssClass = "Basic_AlternateItem";
            gvReport.Grid.HeaderStyle.CssClass = "Basic_Header";
            gvReport.Grid.FooterStyle.CssClass = "Basic_Footer";
            gvReport.Grid.PagerStyle.CssClass = "Basic_Pager";

            //  stores actual report sql to be able to print the report or export results at any time
            reportData.SQL4Report = sql;

            // Adds search filter settings for generation of pdf reports
            SetReportFilter();

            // requests count is set to 1 to ensure, that the grid is not created again afterwards
            iReqCount = 1;
        }
    }

    //Fills all the labels according to the set language
    private void FillLabels()
    {
        // Sets captions from the language collection by text ID; runs only on first load, after
        // the initial search, so the header already holds the row count.
        log.Debug("Report.FillLabels called");
        lblStartDate.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 51) + ":";
        lblEndDate.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 52) + ":";
        lblSearchField.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 113) + ":";
        lblSearchCreteria.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 48) + ":";
        lblSearchValue.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 115) + ":";
        lblProjectname.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 40) + ":";
        lblCustomername.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 38) + ":";
        lblReseller.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 492);
        lblEntrykey.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 39) + ":";
        lblHeader.Text = reportData.ReportName;
        lblSearchCreteriaHead.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 114);
        lblSearch.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 50);
        lblGenExport.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 56);
        lblGenerateReport.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 397);
        // Without a report the grid header stays as Page_Load left it (empty).
        if (ReportType != REPORT_NO)
        {
            lblGridHeader.Text = reportData.ReportName + " (" + iRecordCount + ")";
        }
        // Second radio item, when selected, is passed as the last argument of
        // SearchEngine.DoSearch; the initial search in Page_Load reads it before this line selects
        // the first item.
        rblKeys.Items[0].Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 601);
        rblKeys.Items[1].Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 602);
        // Every call of FillLabels resets the selection to the first item.
        rblKeys.Items[0].Selected = true;
    }

    //Fills the combobox according to the set language
    private void FillCombos()
    {
        // Fills the condition, project and search field lists; runs after the initial search, so
        // during that search the field list is still empty and SearchValue returns "".
        log.Debug("Report.FillCombos called");

        // Cleared first so the list holds exactly these six operators.
        ddlSearchCondition.Items.Clear();

        ddlSearchCondition.Items.Add("like");
        ddlSearchCondition.Items.Add("not like");
        ddlSearchCondition.Items.Add("=");
        ddlSearchCondition.Items.Add("<>");
        ddlSearchCondition.Items.Add("<");
        ddlSearchCondition.Items.Add(">");

        //fill table "projectname" with the corresponding value of each projectname
        lpwebfrontend.FillProjectCombo(ddlProjects, false, true, false, false);
        // preselect the previously used project item
        try
        {
            // Preselects the last used project; if it is no longer in the list the exception is
            // ignored and the default selection stays.
            ddlProjects.SelectedValue = lpwebfrontend.sProject;
        }
        catch (Exception)
        {
            //Project has been deleted from database
        }

        // Fill dropdown list of searchfields from DataFields
        // Here specify not to fill all, but select datafields listed in the datafield.xml configuration file
        gvReport.DataFields.FillDropDownList(ddlSearchField, true, true, true);
        // Walks backwards so RemoveAt doesn't shift items not yet checked; for [a, projectname,
        // entrykey] it removes index 2, then index 1.
        for (int i = ddlSearchField.Items.Count - 1; i >= 0; i-- )
        {
            // Hide Value
            if (ddlSearchField.Items[i].Value.ToLower() == "projectname" || ddlSearchField.Items[i].Value.ToLower() == "entrykey")
            {
                // Project and entry key have their own inputs, so they are removed as free search
                // fields.
                ddlSearchField.Items.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Property to get/set the search value depending on the selected searchfield and searchcondition
    /// </summary>
    private string SearchValue
    {
        // Reads the search value from the control matching the selected field: its data type and
        // control type come from the field list named by the search type's prefix; with no field
        // selected or on any exception the result is "".
        get
        {
            String returnValue = "";

            int iControlType = -1;
            TypeCode typecode = TypeCode.String;
            SearchEngine se = new SearchEngine();
            try
            {
                if (!string.IsNullOrEmpty(ddlSearchField.SelectedValue))
                {

                    string tableName = string.Empty;
                    // Three-part keys lose their last part: "r_r_ra" gives "r_r"; two-part keys
                    // such as "r_al" stay whole.
                    if (tbSearchType.Value.Split(new string[] { "_" }, StringSplitOptions.None).Length > 2)
                    {
                        tableName = tbSearchType.Value.Substring(0, tbSearchType.Value.LastIndexOf("_"));
                    }
                    else
                    {
                        tableName = tbSearchType.Value;
                    }

                    // An unmatched prefix leaves control type -1 and type String, so the plain
                    // text box is read.
                    switch (tableName)
                    {
                        case "r_al":
                            iControlType = lpwebfrontend.AddressListFields[ddlSearchField.SelectedValue].ControlType;
                            typecode = lpwebfrontend.AddressListFields[ddlSearchField.SelectedValue].DataType;
                            break;
                        case "r_a":
                            iControlType = lpwebfrontend.ActivationFields[ddlSearchField.SelectedValue].ControlType;
                            typecode = lpwebfrontend.ActivationFields[ddlSearchField.SelectedValue].DataType;
                            break;
                        case "r_l":
                            iControlType = lpwebfrontend.LicenseFileFields[ddlSearchField.SelectedValue].ControlType;
                            typecode = lpwebfrontend.LicenseFileFields[ddlSearchField.SelectedValue].DataType;
                            break;                            
                        case "r_r":
                            iControlType = lpwebfrontend.RequestFields[ddlSearchField.SelectedValue].ControlType;
                            typecode = lpwebfrontend.RequestFields[ddlSearchField.SelectedValue].DataType;
                            break;
                    }

                    // Boolean fields always read the checkbox, whatever their control type.
                    if (typecode == TypeCode.Boolean)
                    {
                        returnValue = chkSearchvalue.Checked.ToString();
                    }
                    else
                    {
                        // Control type 2 asks a SearchEngine instance for the value, 3 reads the
                        // calendar text box, 9 the checkbox, anything else the plain text box.
                        switch (iControlType)
                        {
                            case 2:
                                returnValue = se.getSearchValue(ddlSearchField.SelectedValue, tbSearchType.Value);
                                break;
                            case 3:
                                returnValue = tbCalendarvalue.Text;
                                break;
                            case 9:
                                returnValue = chkSearchvalue.Checked.ToString();
                                break;
                            default:
                                returnValue = tbSearchvalue.Text;
                                break;
                        }
                    }
                }

            }
            catch (Exception exc)
            {
                // Errors are logged and the value built so far ("" unless assigned) is returned.
                log.Error("Report.SearchValue(get) causes an exception:", exc);
            }
            return returnValue;
        }
        // Writes a stored value into the control matching the selected field's control type, found
        // as in the getter; nothing happens without a selected field.
        set
        {
            try
            {
                if (!String.IsNullOrEmpty(ddlSearchField.SelectedValue))
                {
                    int iControlType = -1;

                    if (!string.IsNullOrEmpty(ddlSearchField.SelectedValue))
                    {
                        string tableName = string.Empty;
                        if (tbSearchType.Value.Split(new string[] { "_" }, StringSplitOptions.None).Length > 2)
                        {
                            tableName = tbSearchType.Value.Substring(0, tbSearchType.Value.LastIndexOf("_"));
                        }
                        else
                        {
                            tableName = tbSearchType.Value;
                        }

                        switch (tableName)
                        {
                            case "r_al":
                                iControlType = lpwebfrontend.AddressListFields[ddlSearchField.SelectedValue].ControlType;
                                break;
                            case "r_a":
                                iControlType = lpwebfrontend.ActivationFields[ddlSearchField.SelectedValue].ControlType;
                                break;
                            case "r_l":
                                iControlType = lpwebfrontend.LicenseFileFields[ddlSearchField.SelectedValue].ControlType;
                                break;                            
                            case "r_r":
                                iControlType = lpwebfrontend.RequestFields[ddlSearchField.SelectedValue].ControlType;
                                break;
                        }
                    }

                    // There is no checkbox branch: for control type 9 or Boolean fields the value
                    // goes to the plain text box.
                    switch (iControlType)
                    {
                        case 2:
                            try
                            {
                                // A value missing from the drop-down throws; it is logged and the
                                // selection stays.
                                ddlSearchvalue.SelectedValue = value;
                            }
                            catch (Exception exc)
                            {
                                log.Error("ManageActivation.SearchValue(set) causes an exception:", exc);
                            }
                            break;
                        case 3:
                            tbCalendarvalue.Text = value;
                            break;
                        default:
                            tbSearchvalue.Text = value;
                            break;
                    }

                }
            }
            catch (Exception exc)
            {
                log.Error("Report.SearchValue(get) causes an exception:", exc);
            }
        }
    }

    /// <summary>
    /// Runs one search: optionally saves inputs, restores inputs from the session entry, builds
    /// sSearchCondition and errors, then fills the grid at page iPI with sort expression sortExp.
    /// </summary>
    private void DoSearch(int iPI, string sortExp, bool store)
    {
        // When a session entry exists, the following FillSearchFields overwrites the inputs with
        // it, so store=true is what keeps newly typed values.
        if (store)
        {
            // Save the search entries on page
            SaveSearchEntries();
        }
        // Receives validation messages from SearchEngine.DoSearch through its ref argument.
        String errors = "";

        // Fill search fields on GUI
        FillSearchFields();

        // Call static method to create the sql-statement from search fields on GUI
        SearchEngine.DoSearch(tbSearchType.Value, ddlProjects.SelectedValue,
            tbCustomername.Text, tbReseller.Text, tbEntrykey.Text, tbStartDate.Text, tbEndDate.Text, 
            ddlSearchField.SelectedValue, ddlSearchCondition.SelectedValue, SearchValue, 
            ref sSearchCondition, ref errors, lpwebfrontend, rblKeys.Items[1].Selected); 

        // Errors are shown, but the grid is still filled with whatever condition was produced.
        if (!String.IsNullOrEmpty(errors))
        {
            lblError.Text = errors;
            lblError.Visible = true;
        }

        // Instantiating grid with this sql-statment
        FillGrid(iPI, sortExp);

        if (ReportType != REPORT_NO)
        {
            lblGridHeader.Text = reportData.ReportName + " (" + iRecordCount + ")";
        }
    }
    #endregion

    /// <summary>
    /// Entry point for every request: registers Ajax types, checks the "rep" permission, restores
    /// the database property object, then either sets up a new report or handles a postback.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        // Registers this page and SearchEngine so their Ajax methods can be called from the
        // client.
        AjaxPro.Utility.RegisterTypeForAjax(typeof(Report));
        AjaxPro.Utility.RegisterTypeForAjax(typeof(SearchEngine));

        // The initial value is overwritten by IsUserValid.
        bool bSecPage = true;
        lpwebfrontend = (DraleLiaFrontend)Session["DraleLiaFrontend"];

        // Do not consider this page secure if there are no user permissions
        bSecPage = IsUserValid(lpwebfrontend, "rep");
        log.Info("Report.aspx");
        // Users without permission are redirected to the start page below.
        if (bSecPage == true)
        {
            // restore or create a new database connection instance, if database has changed the user will be logged off
            dbp = Session["dbp"] as SJDBProperty;
            // Created only once per session and then reused from Session["dbp"].
            if (dbp == null)
            {
                dbp = new SJDBProperty("", ASConfiguration.ConnectionString);
                Session["dbp"] = dbp;
            }

            Master.Theme = 0;

            // Calendar formats depend on the logged-in user, so they are set on every request,
            // before any date is read.
            InitAjaxCalendar();
            lblError.Visible = false;
            lblError.Text = "";

            // First load sets up a new report; postbacks reuse the registered one.
            if (!IsPostBack)
            {
                // iReqCount is still 0 here because FillGrid hasn't run in this request, so a new
                // report record is created on every first load.
                if (iReqCount == 0)
                {                                        
                    reportData = new LPWASReportData(NewReportID()); 
                }
                // The ID travels in a hidden field so postbacks can find this record in the
                // collection.
                hfReportId.Value = reportData.ID;
                lpwebfrontend.ReportCollection.add(reportData);

                lblGridHeader.Text = "";
                
                sSearchCondition = "";

                // Each known "openreport" value sets the report name from a text ID and the report
                // type, then searches page 0 without a sort expression and without saving inputs.
                switch (Request.Params["openreport"])
                {
                    case "activation":
                        reportData.ReportName = LanguageCollection.getTextForID(lpwebfrontend.Language, 76);
                        ReportType = REPORT_ACTIVATIONS;
                        DoSearch(0, "", false);
                        break;
                    case "requests":
                        reportData.ReportName = LanguageCollection.getTextForID(lpwebfrontend.Language, 116);
                        ReportType = REPORT_REQUESTS;
                        DoSearch(0, "", false);
                        break;
                    case "addresslist":
                        // Besides the CSS hiding done by ReportType, the address list turns the
                        // date and customer controls off server-side, so they are not rendered.
                        reportData.ReportName = LanguageCollection.getTextForID(lpwebfrontend.Language, 214);
                        ReportType = REPORT_ADRESS_LIST;
                        // A Address list was generated
                        // Hide date input, as its not used within the report criteria
                        tbStartDate.Visible = false;
                        tbEndDate.Visible = false;
                        lblStartDate.Visible = false;
                        lblEndDate.Visible = false;
                        lblCustomername.Visible = false;
                        tbCustomername.Visible = false;

                        DoSearch(0, "", false);
                        break;
                    case "erractivations":
                        reportData.ReportName = LanguageCollection.getTextForID(lpwebfrontend.Language, 180);
                        ReportType = REPORT_ERRONEOUS_ACTIVATIONS;
                        DoSearch(0, "", false);
                        break;
                    case "errrequests":
                        reportData.ReportName = LanguageCollection.getTextForID(lpwebfrontend.Language, 292);
                        ReportType = REPORT_ERRONEOUS_REQUESTS;
                        DoSearch(0, "", false);
                        break;
                    case "lockedlicences":
                        reportData.ReportName = LanguageCollection.getTextForID(lpwebfrontend.Language, 128);
                        ReportType = REPORT_LOCKED_LICENCES;
                        DoSearch(0, "", false);
                        break;
                    case "licverchecks":
                        reportData.ReportName = LanguageCollection.getTextForID(lpwebfrontend.Language, 217);
                        ReportType = REPORT_LICENCE_VERIFICATION_CHECKS;
                        DoSearch(0, "", false);
                        break;
                    case "movedlics":
                        reportData.ReportName = LanguageCollection.getTextForID(lpwebfrontend.Language, 86);
                        ReportType = REPORT_MOVED_LICENCES;
                        DoSearch(0, "", false);
                        break;
                    case "succactivations":
                        reportData.ReportName = LanguageCollection.getTextForID(lpwebfrontend.Language, 179);
                        ReportType = REPORT_SUCCESSFUL_ACTIVATIONS;
                        DoSearch(0, "", false);
                        break;
                    case "succrequests":
                        reportData.ReportName = LanguageCollection.getTextForID(lpwebfrontend.Language, 137);
                        ReportType = REPORT_SUCCESSFUL_REQUESTS;
                        DoSearch(0, "", false);
                        break;
                    case "reactivations":
                        reportData.ReportName = LanguageCollection.getTextForID(lpwebfrontend.Language, 286);
                        ReportType = REPORT_REACTIVATIONS;
                        DoSearch(0, "", false);
                        break;
                    case "reusedactivations":
                        reportData.ReportName = LanguageCollection.getTextForID(lpwebfrontend.Language, 288);
                        ReportType = REPORT_REUSED_ACTIVATIONS;
                        DoSearch(0, "", false);
                        break;
                    case "licensefiles":
                        reportData.ReportName = LanguageCollection.getTextForID(lpwebfrontend.Language, 399);
                        ReportType = REPORT_LICENSE_FILES;
                        DoSearch(0, "", false);
                        break;
                    // Unknown or missing values show no report and skip the search.
                    default:
                        reportData.ReportName = LanguageCollection.getTextForID(lpwebfrontend.Language, 33);
                        ReportType = REPORT_NO;
                        break;
                }

                // Labels and combos are filled only here, after the search, so the header count
                // and the search field list follow the chosen report.
                FillLabels();
                FillCombos();
            }
            else
            {
                // Looks the report record up by the ID posted back in hfReportId.
                reportData = lpwebfrontend.ReportCollection[hfReportId.Value];
                // Restored straight into the backing field so the ReportType setter's side effects
                // don't run again.
                iReportType = Convert.ToInt32(tbReportType.Value);
                // The master page's button action decides which handler runs; other values do
                // nothing here.
                switch (Master.BtnAction)
                {
                    case "search":
                        lbSearch_Click(sender, e);
                        break;
                    case "export":
                        lbGenerateExport_Click(sender, e);
                        break;
                    case "report":
                        lbGenerateReport_Click(sender, e);
                        break;
                }

                // Reset to empty after dispatch.
                Master.BtnAction = string.Empty;
            }

        }
        else
        {
            // Page access NOT granted
            // Redirect to Startpage (assuming that all permitted user access the menu)
            log.Debug("Access Denied!");
            // The default Redirect overload ends the request here.
            Response.Redirect("Start.aspx?access=denied");
        }

    }

    /// <summary>
    /// Paging searches again at the new page without saving inputs; if the grid was already built
    /// in this request, it is not rebuilt.
    /// </summary>
    protected void gvReports_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        // An empty sort expression keeps the remembered sort.
        DoSearch(e.NewPageIndex, "", false);
    }

    /// <summary>
    /// Executes the search from search fields on GUI
    /// </summary>
    protected void lbSearch_Click(object sender, EventArgs e)
    {
        // Normalises the three free-text inputs with ValidateString, writes them back, then
        // searches from page 0.
        log.Debug("Report.Search called");
        try
        { 
            tbCustomername.Text = DraleLiaFrontend.ValidateString(tbCustomername.Text);
            tbEntrykey.Text = DraleLiaFrontend.ValidateString(tbEntrykey.Text);
            tbSearchvalue.Text = DraleLiaFrontend.ValidateString(tbSearchvalue.Text);

            DoSearch(0, "", false);
        }
        catch (Exception exc)
        {
            // Any failure is logged and shown as the generic unexpected-error text.
            log.Error("Report.lbSearch_Click caused an exception:", exc);
            lblError.Text = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "unexpected.error");
            lblError.Visible = true;
        }
    }

    /// <summary>
    /// Generates the list result export of current report grid
    /// </summary>
    protected void lbGenerateExport_Click(object sender, EventArgs e)
    {
        // Rebuilds the current report's query without a sort expression, stores it with the field
        // definitions in Session["ExportInformation"] and redirects to the export page.
        ExportInformation exportInformation = new ExportInformation();

        string strRepSQL = string.Empty;
        // The base SQL and the sort key and alias match FillGrid's choices for each report type.
        switch (ReportType)
        {
            case REPORT_ACTIVATIONS:
            case REPORT_ERRONEOUS_ACTIVATIONS:
            case REPORT_SUCCESSFUL_ACTIVATIONS:
                if (ReportType == REPORT_ACTIVATIONS)
                {
                    strRepSQL = lpwebfrontend.Report_ActivationsSQL;
                }
                else if (ReportType == REPORT_ERRONEOUS_ACTIVATIONS)
                {
                    strRepSQL = lpwebfrontend.Report_ErroneousActivationsSQL;
                }
                else 
                {
                    strRepSQL = lpwebfrontend.Report_SuccessfulActivationsSQL;
                }
                // The search runs first so sSearchCondition and gvReport reflect the current
                // inputs; it keeps the grid's current page.
                DoSearch(gvReports.PageIndex, "", false);
                // false is passed as the page-change flag, and the sort comes from the frontend's
                // remembered settings for "rep_a".
                exportInformation.Query = lpwebfrontend.IntegrateSearchNSortInSQL(strRepSQL, sSearchCondition, "", false, "rep_a", "vA");
                break;
            case REPORT_REQUESTS:
            case REPORT_ERRONEOUS_REQUESTS:
            case REPORT_LOCKED_LICENCES:
            case REPORT_LICENCE_VERIFICATION_CHECKS:
            case REPORT_MOVED_LICENCES:
            case REPORT_SUCCESSFUL_REQUESTS:
            case REPORT_REACTIVATIONS:
            case REPORT_REUSED_ACTIVATIONS:
                if (ReportType == REPORT_REQUESTS)
                {
                    strRepSQL = lpwebfrontend.Report_RequestsSQL;
                }
                else if (ReportType == REPORT_ERRONEOUS_REQUESTS)
                {
                    strRepSQL = lpwebfrontend.Report_ErroneousRequestsSQL;
                }
                else if (ReportType == REPORT_LOCKED_LICENCES)
                {
                    strRepSQL = lpwebfrontend.Report_LockedLicencesSQL;
                }
                else if (ReportType == REPORT_LICENCE_VERIFICATION_CHECKS)
                {
                    strRepSQL = lpwebfrontend.Report_LicenceVerificationChecksSQL;
                }
                else if (ReportType == REPORT_MOVED_LICENCES)
                {
                    strRepSQL = lpwebfrontend.Report_MovedLicencesSQL;
                }
                else if (ReportType == REPORT_SUCCESSFUL_REQUESTS)
                {
                    strRepSQL = lpwebfrontend.Report_SuccessfulRequestsSQL;
                }
                else if (ReportType == REPORT_REACTIVATIONS)
                {
                    strRepSQL = lpwebfrontend.Report_ReactivationsSQL;
                }
                else
                {
                    strRepSQL = lpwebfrontend.Report_ReusedKeysSQL;
                }
                DoSearch(gvReports.PageIndex, "", false);
                exportInformation.Query = lpwebfrontend.IntegrateSearchNSortInSQL(strRepSQL, sSearchCondition, "", false, "rep_r", "vR");
                break;
            case REPORT_LICENSE_FILES:
                DoSearch(gvReports.PageIndex, "", false);
                // Same "WHERE" to "AND" replacement as in FillGrid for license files.
                exportInformation.Query = lpwebfrontend.IntegrateSearchNSortInSQL(lpwebfrontend.LicenseFileSQL("", "", "", ""), sSearchCondition.Replace("WHERE", "AND"), "", false, "rep_l", "vA");
                break;
            case REPORT_ADRESS_LIST:
                DoSearch(gvReports.PageIndex, "", false);
                exportInformation.Query = lpwebfrontend.IntegrateSearchNSortInSQL(lpwebfrontend.Report_AddressListSQL, sSearchCondition, "", false, "rep_c", "C");
                break;
        }

        // Field definitions are taken from the grid built by the DoSearch above.
        exportInformation.DataFields = gvReport.DataFields;
        Session.Add("ExportInformation", exportInformation);
        // The export page picks the data up from the session entry just added.
        Response.Redirect("GenerateExport.aspx?type=report");
    }

    /// <summary>
    /// Generates the current report from the report grid
    /// </summary>
    protected void lbGenerateReport_Click(object sender, EventArgs e)
    {
        // refresh before printing the report (if it is called after manipulating the table)
        DoSearch(0, "", false);

        // Searches from page 0 so the generator gets the grid for the current inputs, then builds
        // an .xlsx file.
        ASReportGenerator asrg = new ASReportGenerator();
        // The file name is the header text with spaces removed; a header of "Locked Licences"
        // gives "LockedLicences.xlsx" in the session's user directory.
        string virPath = Session["UserDirectory"].ToString() + lblHeader.Text.Replace(" ", "") + ".xlsx";
        // The generator receives the header, grid, frontend, database properties and the raw
        // filter inputs; its boolean result decides between redirect and error.
        if (asrg.GenerateReport(virPath, lblHeader.Text, gvReport, lpwebfrontend, dbp, ddlProjects.SelectedItem.Text, tbEntrykey.Text, tbStartDate.Text, tbEndDate.Text,
            ddlSearchField.SelectedValue, ddlSearchCondition.SelectedValue, tbSearchvalue.Text, tbCustomername.Text)) 
        {
            // Redirects to the file under a per-session folder named by the session ID.
            Response.Redirect("pagecontent/UserDirectories/" + Session.SessionID + "/" + lblHeader.Text.Replace(" ", "") + ".xlsx");
        }
        else
        {
            // Text ID 398 is shown when generation fails.
            lblError.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 398);
            lblError.Visible = true;
        }
    }

    /// <summary>
    /// Sorting restarts at page 0 and passes the clicked column's expression to the SQL merge.
    /// </summary>
    protected void gvReports_Sorting(object sender, GridViewSortEventArgs e)
    {
        DoSearch(0, e.SortExpression, false);
    }

    /// <summary>
    /// Sets the report filter variables for pdf generation
    /// </summary>
    private void SetReportFilter()
    {
        // Copies the current filter inputs into reportData for generated reports; called by
        // FillGrid after the SQL is stored, so the filters match the query.
        log.Debug("Report.SetReportFilter called");
        // SelectedItem is null when the project list has no items, and the project filter then
        // becomes empty.
        if(ddlProjects.SelectedItem != null)
        {
            reportData.RepFilterProject = ddlProjects.SelectedItem.Text;
        }
        else
        {
            reportData.RepFilterProject = string.Empty;
        }
        // Text inputs are copied as shown, untrimmed; the search value is read from the plain text
        // box only.
        reportData.RepFilterEntryKey = tbEntrykey.Text;
        reportData.RepFilterFrom = tbStartDate.Text;
        reportData.RepFilterTo = tbEndDate.Text;
        reportData.RepFilterField = ddlSearchField.SelectedValue;
        reportData.RepFilterCondition = ddlSearchCondition.SelectedValue;
        reportData.RepFilterValue = tbSearchvalue.Text;
        reportData.RepFilterCustomername = tbCustomername.Text;
    }
}
