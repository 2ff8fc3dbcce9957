/*
 * Server-side code of a search page that lists activations, requests or license files in one of
 * two grid views, lets the user filter, sort and page them, and passes the current result to an
 * export page or an xlsx report. On the first load, Page_Load picks the view from the showgrid
 * query parameter and keeps it in hidden fields. It then fills labels and dropdowns, restores the
 * last filters from a session-held SearchData and runs DoSearch. DoSearch asks SearchEngine for a
 * search condition string, and FillGrid turns that condition and the stored sort into SQL, reads a
 * DataTable and binds the grid. On postbacks the master page's BtnAction selects the search,
 * export or report handler, each of which ends in DoSearch, while grid paging and sorting events
 * call DoSearch directly. The per-user frontend object, the search data and a database property
 * object all live in session state and are read again on each request.
 */
using System;
using System.Web;
using System.IO;
using System.Data;
using System.Collections;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

using AjaxPro;
using PelteLin.NET;
using PelteLin;
using BrimeVik;
using MelriRa;
using log4net;
using System.Reflection;

public partial class ManageActivations : ActivationServerPage, System.Web.SessionState.IRequiresSessionState
{
    /// <summary>
    /// Logger shared by all instances of the page, named after this class.
    /// </summary>
    private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    /// <summary>
    /// View codes kept in hfViewAndModify through ViewAndModify. FillGrid, FillCombos,
    /// StoreSearchData and LoadSearchData switch on them, and the -1 returned for an empty field
    /// matches none of them.
    /// </summary>
    const int VIEW_REQUESTS = 0;
    const int VIEW_ACTIVATIONS = 1;
    const int VIEW_LICENSEFILES = 2;

    /// <summary>
    /// Search condition written by SearchEngine.DoSearch and read by FillGrid and the export
    /// handler. It is a plain instance field, so each request rebuilds it through DoSearch before
    /// any query uses it.
    /// </summary>
    String sSearchCondition;

    /// <summary>
    /// Connection given to the grid data adapters. SqlDataAdapter.Fill opens a closed connection
    /// itself and closes it afterwards, so FillGrid never opens it.
    /// </summary>
    private SqlConnection sqlConn = new SqlConnection(ASConfiguration.ConnectionString);

    // ManageActivations.
    private MelriRa.DraleLiaFrontend lpwebfrontend;
    /// <summary>
    /// Search filters per view. Page_Load casts them from, or places them into,
    /// Session[SESSION_SEARCHDATA], so filters survive leaving the page and coming back.
    /// </summary>
    private MelriRa.SearchData _searchData;

    // GridView-Management-Frames:
    private BrimeVik.GridViewFrame gvfActivations = null;
    /// <summary>
    /// Frames that wrap the two grids. They are assigned only inside FillGrid, so the export and
    /// report handlers call DoSearch before they read them.
    /// </summary>
    private BrimeVik.GridViewFrame gvfRequests = null;

    // From SearchPage:
    private SqlDataAdapter sqlData = null;
    /// <summary>
    /// Result tables of the last grid fill. The license file view reuses dtActivations, the
    /// activations grid and its frame.
    /// </summary>
    private DataTable dtActivations = null;
    private DataTable dtRequests = null;

    /// <summary>
    /// Counts completed data loads in this request. FillGrid does its work only while this is 0, so
    /// a second DoSearch in the same request leaves the grid as the first one bound it.
    /// </summary>
    private int iReqCount = 0;
    /// <summary>
    /// Row count of the last loaded table, shown in lblGridHeader.
    /// </summary>
    private int iRecordCount = 0;

    /// <summary>
    /// Database property object cached in Session["dbp"] and passed to the report generator.
    /// </summary>
    SJDBProperty dbp = null;

    /// <summary>
    /// Session key of the SearchData object. The string itself is the key, so other code that reads
    /// the search data must use this constant.
    /// </summary>
    public const string SESSION_SEARCHDATA = "SearchData_ManageAtivations";

    #region Properties

    /// <summary>
    /// shows/hide tbCustomer and tbReseller
    /// </summary>
    private bool CustomerResellerVisible
    {
        // Hides through the CSS display style rather than Visible, so the customer and reseller
        // label, text box and lookup image are still rendered and keep their values. Removing the
        // style restores their default display.
        set
        {
            if (value)
            {
                lblCustomername.Style.Remove(HtmlTextWriterStyle.Display);
                tbCustomername.Style.Remove(HtmlTextWriterStyle.Display);
                imgSearchCustomer.Style.Remove(HtmlTextWriterStyle.Display);

                lblReseller.Style.Remove(HtmlTextWriterStyle.Display);
                tbReseller.Style.Remove(HtmlTextWriterStyle.Display);
                imgSearchReseller.Style.Remove(HtmlTextWriterStyle.Display);
            }
            else
            {
                lblCustomername.Style.Add(HtmlTextWriterStyle.Display, "none");
                tbCustomername.Style.Add(HtmlTextWriterStyle.Display, "none");
                imgSearchCustomer.Style.Add(HtmlTextWriterStyle.Display, "none");

                lblReseller.Style.Add(HtmlTextWriterStyle.Display, "none");
                tbReseller.Style.Add(HtmlTextWriterStyle.Display, "none");
                imgSearchReseller.Style.Add(HtmlTextWriterStyle.Display, "none");
            }
        }
    }

    /// <summary>
    /// show/hide rblKeys
    /// </summary>
    private bool UnusedKeysVisible
    {
        // The same display-style switch for the all/unused keys radio list, which FillGrid shows
        // only in the activations view.
        set
        {
            if (value)
            {
                rblKeys.Style.Remove(HtmlTextWriterStyle.Display);
            }
            else
            {
                rblKeys.Style.Add(HtmlTextWriterStyle.Display, "none");
            }
        }
    }

    /// <summary>
    /// Gets/sets the view that is currently displayed in the gridview
    /// </summary>
    private String ShowGrid
    {
        // Kept in a hidden field, so the value set on the first load comes back on every postback.
        get { return hfShowGrid.Value; }
        set { hfShowGrid.Value = value; }
    }

    /// <summary>
    /// Gets/sets the name of the currently viewed or modified information (licensekey, request, licensefile)
    /// </summary>
    private String CurrentViewAndModifyName
    {
        // Holds the localized view title set in Page_Load; ViewAndModifyName capitalizes it for
        // the grid header.
        get { return hfCurrentViewAndModifyName.Value; }
        set { hfCurrentViewAndModifyName.Value = value; }
    }

    /// <summary>
    /// Gets/set the currently selected information (VIEW_REQUESTS, VIEW_ACTIVATIONS, VIEW_LICENSEFILES)
    /// </summary>
    private int ViewAndModify
    {
        // Returns -1 while the hidden field is empty, which no view code matches. A non-numeric
        // value makes Convert.ToInt32 throw a FormatException.
        get
        {
            int result = -1;

            if (!string.IsNullOrEmpty(hfViewAndModify.Value))
            {
                result = Convert.ToInt32(hfViewAndModify.Value, 10);
            }

            return result;
        }
        set
        {
            // Written once on the first load; every later postback reads the view back from this
            // field.
            hfViewAndModify.Value = value.ToString();
        }
    }

    /// <summary>
    /// Gets the name of the currently selected information (licensekey, request, licensefile)
    /// </summary>
    private String ViewAndModifyName
    {
        // Capitalizes the first letter of each space-separated word and leaves the rest unchanged.
        // For example, 'license files' becomes 'License Files', 'requests' becomes 'Requests', and
        // an empty name gives an empty string.
        get
        {
            String ret = "";

            if (CurrentViewAndModifyName.Length > 0)
            {
                // A name without spaces is handled directly. Otherwise the words are split at
                // spaces and joined again with one space each, and each word needs at least one
                // character for Substring(0, 1).
                if (CurrentViewAndModifyName.IndexOf(" ") == -1)
                {
                    ret = CurrentViewAndModifyName.Substring(0, 1).ToUpper() + CurrentViewAndModifyName.Substring(1);
                }
                else
                {
                    ArrayList arNames = DraleLiaFrontend.String2ArrayList(CurrentViewAndModifyName, " ");

                    for (int i = 0; i < arNames.Count; i++)
                    {
                        if (ret != "")
                        {
                            ret += " ";
                        }

                        ret += arNames[i].ToString().Substring(0, 1).ToUpper() + arNames[i].ToString().Substring(1);
                    }
                }
            }

            return ret;
        }
    }
    #endregion
    #region Methods: FillGrid, FillLabels, FillCombos

    /// <summary>
    /// Test, if current user is allowed to modify information
    /// </summary>
    /// <returns>true if current user can modify information, else false</returns>
    private bool CanViewAndModify()
    {
        // Reads the ViewAndModify column of the logged-in user's row in tblUser and returns true
        // when SWUtil.isStrYes accepts its value. Session["Username"] must be set, and only the
        // first returned row is tested.
        bool canViewAndModify = false;

        // Uses its own local connection and adapter, which hide the page's fields of the same
        // names.
        SqlConnection sqlConn = new SqlConnection(ASConfiguration.ConnectionString);
        SqlDataAdapter sqlData = new SqlDataAdapter("SELECT ViewAndModify FROM tblUser WHERE Username = @Username", sqlConn);
        sqlData.SelectCommand.Parameters.AddWithValue("@Username", Session["Username"].ToString());
        DataSet ds = new DataSet();

        sqlConn.Open();
        sqlData.Fill(ds);

        // Scans the columns by caption; with the single selected column this finds index 0, and
        // the break stops at the first yes.
        for (int iIndex = 0; iIndex < ds.Tables[0].Columns.Count; iIndex++)
        {
            if (ds.Tables[0].Columns[iIndex].Caption == "ViewAndModify")
            {
                if (PelteLin.NET.SWUtil.isStrYes(ds.Tables[0].Rows[0].ItemArray.GetValue(iIndex).ToString()))
                {
                    canViewAndModify = true;
                    break;
                }
            }
        }

        sqlConn.Close();

        return canViewAndModify;
    }

    // Does nothing (only to keep ASP-Eventmodel)
    private void SetSelectedItemID(int iIndex)
    {
    }

    private void InitAjaxCalendar()
    {
        // Converts the user's DateFormat into .NET custom format letters: 'D' to 'd', 'Y' to 'y'
        // and 'm' to 'M', so 'DD.mm.YYYY' becomes 'dd.MM.yyyy'. In .NET formats a lowercase 'm'
        // means minutes, so the month letter has to be uppercase. This needs lpwebfrontend, so
        // Page_Load calls it only after reading the session.
        calStartDate.Format = lpwebfrontend.userloggedin.getFieldByName("DateFormat").AsString.Replace('D', 'd').Replace('Y', 'y').Replace('m', 'M');
        // Both range calendars and the search-value calendar share the one format.
        calEndDate.Format = calStartDate.Format;
        defaultCalendarExtender.Format = calStartDate.Format;
    }

    /// <summary>
    /// AjaxPro method that returns the date part of the frontend's sAjaxDate and then clears it, so
    /// each stored value is handed out once.
    /// </summary>
    [AjaxPro.AjaxMethod(AjaxPro.HttpSessionStateRequirement.ReadWrite)]
    public string GetCalendarDate()
    {
        try
        {
            lpwebfrontend = (DraleLiaFrontend)Session["DraleLiaFrontend"];
            // Drops the last 9 characters, a space plus 'hh:mm:ss'. A shorter value throws, the
            // catch returns an empty string, and sAjaxDate is then left uncleared.
            string date = lpwebfrontend.sAjaxDate.Substring(0, lpwebfrontend.sAjaxDate.Length - 9); // removes 00:00:00 (i.e.: hh:mm:ss)
            lpwebfrontend.sAjaxDate = "";
            return date;
        }
        catch (Exception ex)
        {
            log.Error("Error in GetCalendarDate (Ajax): ", ex);
            return "";
        }
    }

    [AjaxPro.AjaxMethod(AjaxPro.HttpSessionStateRequirement.ReadWrite)]
    public void EnablePreView(bool enable)
    {
        // Stores the preview checkbox state in session; Page_Load reads it back into chkPreView on
        // the next first load.
        Session["EnablePreView"] = enable;
    }

    [AjaxPro.AjaxMethod(AjaxPro.HttpSessionStateRequirement.ReadWrite)]
    public void PrepareLookup(String field)
    {
        // Prepares a customer/reseller lookup for the given field in session state in
        // WITH_RESELLER mode; GetLookupResult later handles the result for the same field name.
        clLookup.PrepareLookup(field, "", "", Session, (int)LookupModes.WITH_RESELLER);
    }

    /// <summary>
    /// Needs only read access to session state, unlike the other Ajax methods here, which request
    /// read-write access.
    /// </summary>
    [AjaxPro.AjaxMethod(AjaxPro.HttpSessionStateRequirement.Read)]
    public string GetLookupResult(String field)
    {
        return DraleLiaFrontend.HandleCustomerLookupResult(Session, field);
    }
    /// <summary>
    /// Fills the various gridviews with data or just applies new settings without reading the database
    /// Real database-reading including grid layout stuff
    /// </summary>
    /// <param name="pageIndex">The new page index to display in the grid</param>
    /// <param name="sortExpression">An SQL-like sortExpression</param>
    /// <param name="justInitGrid">true if just the grid layout stuff should be applied, else the grid will be filled with data from the database</param>
    private void FillGrid(int pageIndex, String sortExpression, bool justInitGrid)
    {
        // Each case first sets panel visibility, grid paging, styles and the view's field list.
        // Only when justInitGrid is false does it build the SQL, read the table, set column
        // visibility, bind the grid and update the header. DoSearch, the only caller, always
        // passes false.
        String strGridQuery = "";

        // Allow new initialisation only once i.e.
        // on first call or
        // on new search.
        //
        // Otherwise the user just might requery to get a sorting.
        // This is done to prevent the newinitialisation of the grid.
        //        
        if (iReqCount == 0)
        {
            // Before a data load, only gvRequests has its columns cleared here.
            if (!justInitGrid)
            {
                gvRequests.Columns.Clear();
            }

            // ViewAndModify comes from the hidden field, so postbacks use the same view as the
            // first load.
            switch (ViewAndModify)
            {
                case VIEW_ACTIVATIONS:
                    {
                        log.Debug("ManageActivations.FillGrid VIEW_ACTIVATIONS");

                        //
                        // Switches visibility:
                        //
                        CustomerResellerVisible = true;
                        // Activations show the customer/reseller filters and the all/unused keys
                        // choice.
                        UnusedKeysVisible = true;

                        //
                        // Configure the activations-gridview:
                        //
                        gvfActivations = new GridViewFrame(gvActivations);
                        // Sorting and paging are enabled so the grid raises the Sorting and
                        // PageIndexChanging events handled further down.
                        gvfActivations.Grid.AllowSorting = true;
                        gvfActivations.Grid.AllowPaging = true;

                        // A positive GridRowCount from the user's settings sets the page size;
                        // zero or a negative value falls back to 25 rows.
                        if (lpwebfrontend.userloggedin.getFieldByName("GridRowCount").AsInteger > 0)
                        {
                            gvfActivations.Grid.PageSize = lpwebfrontend.userloggedin.getFieldByName("GridRowCount").AsInteger;
                        }
                        else
                        {
                            gvfActivations.Grid.PageSize = 25;
                        }
                        gvfActivations.Grid.EditRowStyle.CssClass = "Basic_EditItem";
                        gvfActivations.Grid.RowStyle.CssClass = "Basic_Item";
                        gvfActivations.Grid.AlternatingRowStyle.CssClass = "Basic_AlternateItem";
                        gvfActivations.Grid.HeaderStyle.CssClass = "Basic_Header";
                        gvfActivations.Grid.FooterStyle.CssClass = "Basic_Footer";
                        gvfActivations.Grid.PagerStyle.CssClass = "Basic_Pager";

                        // The activation field list drives column generation here, the search
                        // field dropdown in FillCombos and the export's DataFields.
                        gvfActivations.DataFields = lpwebfrontend.ActivationFields;

                        if (!justInitGrid)
                        {
                            // If no sort is stored under 'ma_a', the first view sorts by Created,
                            // newest first. The key keeps this view's sort apart from the requests
                            // ('ma_r') and license files ('ma_l') views.
                            if (String.IsNullOrEmpty(lpwebfrontend.getLastSortExpression("ma_a")))
                            {
                                lpwebfrontend.setLastSortExpression("ma_a", "Created");
                                lpwebfrontend.setLastSortDirection("ma_a", SortDirection.Descending);
                            }

                            // The customer and reseller text filters go into the base SQL. The
                            // boolean argument tells IntegrateSearchNSortInSQL whether the
                            // requested page differs from the grid's current page.
                            strGridQuery = lpwebfrontend.IntegrateSearchNSortInSQL(lpwebfrontend.ActivationsSQL("", "", tbCustomername.Text, tbReseller.Text), sSearchCondition, sortExpression,
                                pageIndex != gvActivations.PageIndex, "ma_a", "vA");

                            sqlData = new SqlDataAdapter(strGridQuery, sqlConn);
                            dtActivations = new DataTable("tblWASActivation");
                            sqlData.Fill(dtActivations);

                            
                            // Try to add columns for "max unsuccessful activations" and "max unsuccessful overall requests"
                            // This is a minimal invasive way to acchieve the desired information.
                            // Therefor DataTable.NewRow(), Row[<column_name>] = value and DataTable.Rows.Add() are used to add new columns and content.
                            //                                      
                            lpwebfrontend.UpdateMaxTries(dtActivations);

                            // Add deletion image column, corresponding xlsx template has to be modified
                            lpwebfrontend.AddImageColumn(dtActivations, pageIndex, gvfActivations.Grid.PageSize);
                        
                            // Taken after the helper calls, so the header shows the table's final
                            // row count; 42 rows under the title 'Activations' give 'Activations
                            // (42)'.
                            iRecordCount = dtActivations.Rows.Count;
                            
                            // A specific project selection hides the Projectname column. '%' (all
                            // projects) or no selection shows it.
                            if (ddlProjects.SelectedValue != "%" && !string.IsNullOrEmpty(ddlProjects.SelectedValue))
                            {
                                gvfActivations.DataFields["Projectname"].VisibleInGrid = false;
                            }
                            else
                            {
                                gvfActivations.DataFields["Projectname"].VisibleInGrid = true;
                            }

                            gvfActivations.Grid.DataSource = dtActivations;
                            gvfActivations.GenerateColumns();
                            // PageIndex is set before DataBind, so the bind shows the requested
                            // page of the full table.
                            gvfActivations.Grid.PageIndex = pageIndex;
                            gvfActivations.Grid.DataBind();

                            lblGridHeader.Text = ViewAndModifyName + " (" + iRecordCount + ")";
                        }
                    } break;

                case VIEW_REQUESTS:
                    {
                        log.Debug("ManageActivations.FillGrid VIEW_REQUESTS");

                        //
                        // Switches visibility:
                        //
                        CustomerResellerVisible = false;
                        // Requests hide both the customer/reseller filters and the keys choice.
                        UnusedKeysVisible = false;

                        //
                        // Configure the requests-gridview:
                        //
                        gvfRequests = new GridViewFrame(gvRequests);
                        gvfRequests.Grid.AllowSorting = true;
                        gvfRequests.Grid.AllowPaging = true;

                        if (lpwebfrontend.userloggedin.getFieldByName("GridRowCount").AsInteger > 0)
                        {
                            gvfRequests.Grid.PageSize = lpwebfrontend.userloggedin.getFieldByName("GridRowCount").AsInteger;
                        }
                        else
                        {
                            gvfRequests.Grid.PageSize = 25;
                        }

                        gvfRequests.Grid.EditRowStyle.CssClass = "Basic_EditItem";
                        gvfRequests.Grid.RowStyle.CssClass = "Basic_Item";
                        gvfRequests.Grid.AlternatingRowStyle.CssClass = "Basic_AlternateItem";
                        gvfRequests.Grid.HeaderStyle.CssClass = "Basic_Header";
                        gvfRequests.Grid.FooterStyle.CssClass = "Basic_Footer";
                        gvfRequests.Grid.PagerStyle.CssClass = "Basic_Pager";

                        // The requests view has its own field list, its own grid and its own SQL
                        // text RequestsSQL4VnM, which takes no customer or reseller filter.
                        gvfRequests.DataFields = lpwebfrontend.RequestFields;

                        if (!justInitGrid)
                        {
                            if (String.IsNullOrEmpty(lpwebfrontend.getLastSortExpression("ma_r")))
                            {
                                // Requests default to RequestTime, newest first, stored under the
                                // 'ma_r' key.
                                lpwebfrontend.setLastSortExpression("ma_r", "RequestTime");
                                lpwebfrontend.setLastSortDirection("ma_r", SortDirection.Descending);
                            }

                            // Same argument order as for activations, with the requests grid's
                            // page index, the 'ma_r' key and 'vR'.
                            strGridQuery = lpwebfrontend.IntegrateSearchNSortInSQL(lpwebfrontend.RequestsSQL4VnM, sSearchCondition, sortExpression, pageIndex != gvRequests.PageIndex, "ma_r", "vR");
                            sqlData = new SqlDataAdapter(strGridQuery, sqlConn);
                            dtRequests = new DataTable("tblWASRequests");
                            sqlData.Fill(dtRequests);

                            // Add deletion image column, corresponding xlsx template has to be modified
                            lpwebfrontend.AddImageColumn(dtRequests, pageIndex, gvfRequests.Grid.PageSize);
                            
                            // Counted after AddImageColumn; unlike the other two views, requests
                            // skip UpdateMaxTries.
                            iRecordCount = dtRequests.Rows.Count;

                            if (ddlProjects.SelectedValue != "%" && !string.IsNullOrEmpty(ddlProjects.SelectedValue))
                            {
                                gvfRequests.DataFields["Projectname"].VisibleInGrid = false;                                
                            }
                            else
                            {
                                gvfRequests.DataFields["Projectname"].VisibleInGrid = true;
                            }
                        
                            gvfRequests.Grid.DataSource = dtRequests;
                            gvfRequests.GenerateColumns();
                            gvfRequests.Grid.PageIndex = pageIndex;
                            gvfRequests.Grid.DataBind();

                            lblGridHeader.Text = ViewAndModifyName + " (" + iRecordCount + ")";
                        }
                    } break;

                case VIEW_LICENSEFILES:
                    {
                        log.Debug("ManageActivations.FillGrid VIEW_LICENSEFILES");

                        //
                        // Switches visibility:
                        //
                        CustomerResellerVisible = true;
                        // License files show the customer/reseller filters but not the keys
                        // choice, and they reuse the activations grid and frame.
                        UnusedKeysVisible = false;

                        //
                        // Configure the license files-gridview:
                        //
                        gvfActivations = new GridViewFrame(gvActivations);
                        gvfActivations.Grid.AllowSorting = true;
                        gvfActivations.Grid.AllowPaging = true;

                        if (lpwebfrontend.userloggedin.getFieldByName("GridRowCount").AsInteger > 0)
                        {
                            gvfActivations.Grid.PageSize = lpwebfrontend.userloggedin.getFieldByName("GridRowCount").AsInteger;
                        }
                        else
                        {
                            gvfActivations.Grid.PageSize = 25;
                        }
                        gvfActivations.Grid.EditRowStyle.CssClass = "Basic_EditItem";
                        gvfActivations.Grid.RowStyle.CssClass = "Basic_Item";
                        gvfActivations.Grid.AlternatingRowStyle.CssClass = "Basic_AlternateItem";
                        gvfActivations.Grid.HeaderStyle.CssClass = "Basic_Header";
                        gvfActivations.Grid.FooterStyle.CssClass = "Basic_Footer";
                        gvfActivations.Grid.PagerStyle.CssClass = "Basic_Pager";

                        // Only the field list, the SQL and the sort key set this view apart from
                        // activations; the 'vA' argument and the dtActivations table name are
                        // shared.
                        gvfActivations.DataFields = lpwebfrontend.LicenseFileFields;

                        if (!justInitGrid)
                        {
                            if (String.IsNullOrEmpty(lpwebfrontend.getLastSortExpression("ma_l")))
                            {
                                // License files default to Created descending under their own
                                // 'ma_l' key.
                                lpwebfrontend.setLastSortExpression("ma_l", "Created");
                                lpwebfrontend.setLastSortDirection("ma_l", SortDirection.Descending);
                            }

                            strGridQuery = lpwebfrontend.IntegrateSearchNSortInSQL(lpwebfrontend.LicenseFileSQL("", "", tbCustomername.Text, tbReseller.Text), sSearchCondition, sortExpression,
                                pageIndex != gvActivations.PageIndex, "ma_l", "vA");

                            sqlData = new SqlDataAdapter(strGridQuery, sqlConn);
                            dtActivations = new DataTable("tblWASActivation");
                            sqlData.Fill(dtActivations);


                            // Try to add columns for "max unsuccessful activations" and "max unsuccessful overall requests"
                            // This is a minimal invasive way to acchieve the desired information.
                            // Therefor DataTable.NewRow(), Row[<column_name>] = value and DataTable.Rows.Add() are used to add new columns and content.
                            //                                      
                            lpwebfrontend.UpdateMaxTries(dtActivations);
                        
                            // Add deletion image column, corresponding xlsx template has to be modified
                            lpwebfrontend.AddImageColumn(dtActivations, pageIndex, gvfActivations.Grid.PageSize);
                        
                            iRecordCount = dtActivations.Rows.Count;

                            if (ddlProjects.SelectedValue != "%" && !string.IsNullOrEmpty(ddlProjects.SelectedValue))
                            {
                                gvfActivations.DataFields["Projectname"].VisibleInGrid = false;
                            }
                            else
                            {
                                gvfActivations.DataFields["Projectname"].VisibleInGrid = true;
                            }
                                                        
                            gvfActivations.Grid.DataSource = dtActivations;
                            gvfActivations.GenerateColumns();
                            gvfActivations.Grid.PageIndex = pageIndex;
                            gvfActivations.Grid.DataBind();
                        
                            lblGridHeader.Text = ViewAndModifyName + " (" + iRecordCount + ")";
                        }

                    } break;
            }

            // Layout-only calls are not counted, so a later data load in the same request still
            // runs.
            if (!justInitGrid)
            {
                iReqCount++;
            }
        }
    }

    //
    // Model-View-Separation:
    // 3. Action: FillLabels
    //
    private void FillLabels()
    {
        // Sets every static text from the language collection, by id, for the user's language.
        // Page_Load calls it only in its first-load branch.
        log.Debug("ManageActivations.FillLabels called");

        // Search:
        lblStartDate.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 51);
        lblEndDate.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 52);
        lblSearchField.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 113);
        lblSearchCreteria.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 48);
        lblSearchValue.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 115);
        

        //Non search initializations
        lblProjectname.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 40);
        lblCustomername.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 38);
        lblReseller.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 492);
        lblEntrykey.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 39);
        lblHeader.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 26);
        lblSearchCreteriaHead.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 114);
        chkPreView.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 333);

        //Buttons
        lblSearch.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 50);
        lblGenExport.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 56);
        lblGenerateReport.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 397);

        //AllKeys - rblKeys
        rblKeys.Items[0].Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 601);
        rblKeys.Items[1].Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 602);
        rblKeys.Items[0].Selected = true;
    }

    //
    // Model-View-Separation:
    // 2. Action: FillCombos
    //
    private void FillCombos()
    {
        // ViewAndModify must be set before this call, so Page_Load sets the view first. Any
        // failure is logged and can leave the dropdowns partly filled.
        log.Debug("ManageActivations.FillCombos called");

        try
        {                        
            ArrayList arrActivationSearchFields = null;
            ArrayList arrRequestSearchFields = null;

            //
            // Display Fields in DDLs
            //

            // Initiallise ArrayLists with parameters from tblAdministratorLevel:           
            arrActivationSearchFields = DraleLiaFrontend.String2ArrayList(lpwebfrontend.userloggedin.getFieldByName("DisplayFieldsWASActivation").AsString, ";");            
            arrRequestSearchFields = DraleLiaFrontend.String2ArrayList(lpwebfrontend.userloggedin.getFieldByName("DisplayFieldsWASRequest").AsString, ";");

            // Activation and Request
            ddlSearchCondition.Items.Clear();
            ddlSearchCondition.Items.Add("like");
            ddlSearchCondition.Items.Add("not like");
            ddlSearchCondition.Items.Add("=");
            ddlSearchCondition.Items.Add("<>");
            ddlSearchCondition.Items.Add("<");
            ddlSearchCondition.Items.Add(">");

            // For projectFilter, project must be set in search API, that's why ddlProjects is necessary
            lpwebfrontend.FillProjectCombo(ddlProjects, false, true, true, false);

            switch (ViewAndModify)
            {
                case VIEW_ACTIVATIONS:
                    {
                        // Initiallise dll list
                        lpwebfrontend.ActivationFields.FillDropDownList(ddlSearchField, false, true, true);

                        // For activations, some fields are removed because they do not appear in tblActivation or other dropdowns are already available
                        for (int i = ddlSearchField.Items.Count - 1; i >= 0; i--)
                        {
                            // The loop walks backwards so RemoveAt does not shift items that have
                            // not been visited yet. Values are compared in lower case, so matching
                            // ignores case.
                            switch (ddlSearchField.Items[i].Value.ToLower())
                            {                                
                                case "customername":
                                case "thereseller":
                                case "companyname":
                                case "companynamereseller":
                                case "entrykey":
                                case "productname":
                                    ddlSearchField.Items.RemoveAt(i);
                                    break;

                                default:
                                    break;
                            }
                        }
                    }
                    break;

                case VIEW_LICENSEFILES:
                    {
                        // Initiallise dll list
                        lpwebfrontend.LicenseFileFields.FillDropDownList(ddlSearchField, false, true, true);

                        // For activations, some fields are removed because they do not appear in tblActivation or other dropdowns are already available
                        for (int i = ddlSearchField.Items.Count - 1; i >= 0; i--)
                        {
                            switch (ddlSearchField.Items[i].Value.ToLower())
                            {                                
                                case "customername":
                                case "thereseller":
                                case "companyname":
                                case "companynamereseller":
                                case "entrykey":
                                case "productname":
                                    ddlSearchField.Items.RemoveAt(i);
                                    break;

                                default:
                                    break;
                            }
                        }
                    }
                    break;

                // Requests and the unset view (-1) both get the request field list with nothing
                // removed.
                default: //VIEW_REQUESTS
                    {
                        // Initiallise dll list
                        lpwebfrontend.RequestFields.FillDropDownList(ddlSearchField, false, true, true);
                    } break;
            }            
        }
        catch (Exception ex)
        {
            log.Error("Error while filling DropDownLists: ", ex);
        }
    }
    #endregion
    #region Methods: Search

    /// <summary>
    /// Returns or sets the currently selected search value
    /// </summary>
    private String SearchValue
    {
        get
        {
            // Reads the value from whichever input matches the selected field. tbSearchType picks
            // the field list, and a Boolean data type always reads the checkbox. Otherwise control
            // type 2 asks SearchEngine, type 3 reads the calendar text box, type 9 the checkbox,
            // and any other type the plain text box.
            String searchValue = "";
            int iControlType = -1;
            TypeCode typeCode = TypeCode.String;
            SearchEngine searchEngine = new SearchEngine();

            try
            {
                // No selected field or an exception gives an empty string. An unknown tbSearchType
                // leaves the type as String and the control type as -1, so the text box is read.
                // Checkbox values come out as 'True' or 'False'.
                if (!string.IsNullOrEmpty(ddlSearchField.SelectedValue))
                {
                    switch (tbSearchType.Value)
                    {
                        case "ma_r":
                            {
                                iControlType = lpwebfrontend.RequestFields[ddlSearchField.SelectedValue].ControlType;
                                typeCode = lpwebfrontend.RequestFields[ddlSearchField.SelectedValue].DataType;
                            } break;

                        case "ma_a":
                            {
                                iControlType = lpwebfrontend.ActivationFields[ddlSearchField.SelectedValue].ControlType;
                                typeCode = lpwebfrontend.ActivationFields[ddlSearchField.SelectedValue].DataType;
                            } break;

                        case "ma_l":
                            {
                                iControlType = lpwebfrontend.LicenseFileFields[ddlSearchField.SelectedValue].ControlType;
                                typeCode = lpwebfrontend.LicenseFileFields[ddlSearchField.SelectedValue].DataType;
                            } break;
                    }

                    if (typeCode == TypeCode.Boolean)
                    {
                        searchValue = chkSearchvalue.Checked.ToString();
                    }
                    else { 
                        switch (iControlType)
                        {
                            case 2: // editable combobox: LASTMODIFIEDBY, CONTRACTTYPE*, PRODUCTVERSION*, DISTRIBUTIONTYPEEN*, CTFIELD01...02*
                                {
                                    // For editable combos the value comes from SearchEngine, by
                                    // field name and search type.
                                    searchValue = searchEngine.getSearchValue(ddlSearchField.SelectedValue, tbSearchType.Value);
                                }
                                break;

                            case 3: // calendar: STARTDATE, ENDDATE
                                {
                                    searchValue = tbCalendarvalue.Text;
                                } break;

                            case 9: // checkbox: ISENABLED, VIEWANDMODIFY

                                searchValue = chkSearchvalue.Checked.ToString();
                                break;

                            default: //TEXTTEXTBOX:     // ENTRYKEY -> NOW IN tbEntryKey
                                // all else
                                searchValue = tbSearchvalue.Text;
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("ManageActivation.SearchValue(get) causes an exception:", ex);
            }

            return searchValue;
        }

        set
        {
            // Writes a value back into the input for the selected field's control type. There is
            // no checkbox case, so Boolean fields fall to the text box. ddlSearchField must
            // already have its selection, which LoadSearchData sets first.
            try
            {
                if (!string.IsNullOrEmpty(ddlSearchField.SelectedValue))
                {
                    int iControlType = -1;

                    if (!string.IsNullOrEmpty(ddlSearchField.SelectedValue))
                    {
                        switch (tbSearchType.Value)
                        {
                            case "ma_r":
                                iControlType = lpwebfrontend.RequestFields[ddlSearchField.SelectedValue].ControlType;
                                break;

                            case "ma_a":
                                iControlType = lpwebfrontend.ActivationFields[ddlSearchField.SelectedValue].ControlType;
                                break;

                            case "ma_l":
                                iControlType = lpwebfrontend.LicenseFileFields[ddlSearchField.SelectedValue].ControlType;
                                break;
                        }
                    }

                    switch (iControlType)
                    {
                        case 2: // editable combobox
                            try
                            {
                                // DropDownList.SelectedValue can throw ArgumentOutOfRangeException
                                // for a value that is not among its items. The inner catch only
                                // logs it, and the setter then returns normally.
                                ddlSearchvalue.SelectedValue = value;
                            }
                            catch (Exception ex)
                            {
                                log.Error("ManageActivation.SearchValue(set) causes an exception:", ex);
                            }
                            break;

                        case 3: // calendar
                            tbCalendarvalue.Text = value;
                            break;

                        
                        default:                    // else TEXTTEXTBOX        
                            tbSearchvalue.Text = value;
                            break;
                           
                    }
                }
                          
            }
            catch (Exception ex)
            {
                log.Error("ManageActivation.SearchValue(set) causes an exception:", ex);
            }
        }
    }
    #endregion
    #region Search Methods & more
     
    /// <summary>
    /// Every grid refresh goes through here: SearchEngine.DoSearch writes the condition into
    /// sSearchCondition by ref, then FillGrid uses it. iPI is the page to show, and sortExp is a
    /// new sort expression or empty.
    /// </summary>
    private void DoSearch(int iPI, String sortExp, bool store)
    {
        String exceptionMessage = "";

        // The last argument is true when the 'unused keys only' radio item is selected; passing
        // SearchValue runs its getter at this point.
        SearchEngine.DoSearch(
            tbSearchType.Value, ddlProjects.SelectedValue, tbCustomername.Text, 
            tbReseller.Text, tbEntrykey.Text, tbStartDate.Text, 
            tbEndDate.Text, ddlSearchField.SelectedValue, 
            ddlSearchCondition.SelectedValue, SearchValue, 
            ref sSearchCondition, ref exceptionMessage, lpwebfrontend, rblKeys.Items[(int)LicenseKey.UnUsedKeysOnly].Selected);

        // A message from the search engine is shown, but the grid is still filled with whatever
        // condition it returned.
        if (!string.IsNullOrEmpty(exceptionMessage))
        {
            lblError.Text = exceptionMessage;
            lblError.Visible = true;
        }
        
        FillGrid(iPI, sortExp, false);
    }
    #endregion
    
    #region DataStoraging-Stuff              
    private void InitSearchData()
    {
        // A new SearchData starts with 'all keys' selected for every view.
        _searchData.AllKeys_Activations = true;
        _searchData.AllKeys_Requests = true;
        _searchData.AllKeys_LicenseFiles = true;
        
        // A TransactionPeriodInMonths that is neither empty nor '-1' preloads the requests start
        // date that many months back.
        if (
            !string.IsNullOrEmpty(lpwebfrontend.userloggedin.getFieldByName("TransactionPeriodInMonths").AsString) &&
            lpwebfrontend.userloggedin.getFieldByName("TransactionPeriodInMonths").AsString != "-1"            
            )
        {            
            try
            {
                // A setting of '6', for example, gives the current time minus six months,
                // formatted by the frontend, and splitting on spaces keeps only the date part. A
                // non-numeric setting throws, and the empty catch leaves the start date unset.
                _searchData.StartDate_Requests = lpwebfrontend.GetFormatedDateString(DateTime.Now.AddMonths(Convert.ToInt32((lpwebfrontend.userloggedin.getFieldByName("TransactionPeriodInMonths").AsString), 10) * -1)).Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries)[0];
            } 
            catch (Exception) { }
        }        
    }
    
    private void StoreSearchData()
    {
        try
        {
            // Key and project are shared by all views; everything else is stored per view, so
            // switching views keeps each view's own filters.
            _searchData.Key = tbEntrykey.Text;
            _searchData.Project = ddlProjects.SelectedValue;
            
            switch (ViewAndModify)
            {
                case VIEW_ACTIVATIONS: // 1
                    _searchData.Customer_Activations = tbCustomername.Text;
                    _searchData.Reseller_Activations = tbReseller.Text;

                    _searchData.StartDate_Activations = tbStartDate.Text;
                    _searchData.EndDate_Activations = tbEndDate.Text;
                    _searchData.SearchField_Activations = ddlSearchField.SelectedValue;
                    _searchData.SearchCondition_Activations = ddlSearchCondition.SelectedValue;
                    // Captured through the SearchValue getter, so the stored value depends on the
                    // selected field's control type.
                    _searchData.SearchValue_Activations = SearchValue;

                    _searchData.AllKeys_Activations = rblKeys.SelectedIndex == (int) LicenseKey.AllKeys;
                    break;

                case VIEW_REQUESTS: // 0
                    _searchData.StartDate_Requests = tbStartDate.Text;
                    _searchData.EndDate_Requests = tbEndDate.Text;
                    _searchData.SearchField_Requests = ddlSearchField.SelectedValue;
                    _searchData.SearchCondition_Requests = ddlSearchCondition.SelectedValue;
                    _searchData.SearchValue_Requests = SearchValue;

                    _searchData.AllKeys_Requests = rblKeys.SelectedIndex == (int) LicenseKey.AllKeys;
                    break;

                case VIEW_LICENSEFILES: // 2                    
                    _searchData.Customer_LicenseFiles = tbCustomername.Text;
                    _searchData.Reseller_LicenseFiles = tbReseller.Text;

                    _searchData.StartDate_LicenseFiles = tbStartDate.Text;
                    _searchData.EndDate_LicenseFiles = tbEndDate.Text;
                    _searchData.SearchField_LicenseFiles = ddlSearchField.SelectedValue;
                    _searchData.SearchCondition_LicenseFiles = ddlSearchCondition.SelectedValue;
                    _searchData.SearchValue_LicenseFiles = SearchValue;

                    _searchData.AllKeys_LicenseFiles = rblKeys.SelectedIndex == (int) LicenseKey.AllKeys;
                    break;
            }

            // Assigned to the session key after each search, so the next first load of the page
            // restores these filters.
            Session[SESSION_SEARCHDATA] = _searchData;
        }
        catch (Exception ex)
        {
            log.Error("ManageActivations.StoreSearchData caused an exception:", ex);
        }
    }

    private void LoadSearchData()
    {
        try
        {
            // Mirror of StoreSearchData. It must run after ViewAndModify is set and after
            // FillCombos, because the dropdown selections need their items. The first exception
            // stops the rest of the restore and is only logged.
            tbEntrykey.Text = _searchData.Key;
            ddlProjects.SelectedValue = _searchData.Project;

            switch (ViewAndModify)
            {
                case VIEW_ACTIVATIONS: // 1
                    tbCustomername.Text = _searchData.Customer_Activations;
                    tbReseller.Text = _searchData.Reseller_Activations;

                    tbStartDate.Text = _searchData.StartDate_Activations;
                    tbEndDate.Text = _searchData.EndDate_Activations;
                    // ddlSearchField is set before SearchValue because the setter picks its target
                    // control from the selected field.
                    ddlSearchField.SelectedValue = _searchData.SearchField_Activations;

                    ddlSearchCondition.SelectedValue = _searchData.SearchCondition_Activations;
                    SearchValue = _searchData.SearchValue_Activations;

                    rblKeys.SelectedIndex = _searchData.AllKeys_Activations ? (int)LicenseKey.AllKeys : (int)LicenseKey.UnUsedKeysOnly;
                    break;

                case VIEW_REQUESTS: // 0
                    tbStartDate.Text = _searchData.StartDate_Requests;
                    tbEndDate.Text = _searchData.EndDate_Requests;
                    ddlSearchField.SelectedValue = _searchData.SearchField_Requests;

                    ddlSearchCondition.SelectedValue = _searchData.SearchCondition_Requests;
                    SearchValue = _searchData.SearchValue_Requests;

                    rblKeys.SelectedIndex = _searchData.AllKeys_Requests ? (int)LicenseKey.AllKeys : (int)LicenseKey.UnUsedKeysOnly;
                    break;

                case VIEW_LICENSEFILES: // 2                    
                    tbCustomername.Text = _searchData.Customer_LicenseFiles;
                    tbReseller.Text = _searchData.Reseller_LicenseFiles;

                    tbStartDate.Text = _searchData.StartDate_LicenseFiles;
                    tbEndDate.Text = _searchData.EndDate_LicenseFiles;
                    ddlSearchField.SelectedValue = _searchData.SearchField_LicenseFiles;

                    ddlSearchCondition.SelectedValue = _searchData.SearchCondition_LicenseFiles;
                    SearchValue = _searchData.SearchValue_LicenseFiles;

                    rblKeys.SelectedIndex = _searchData.AllKeys_LicenseFiles ? (int)LicenseKey.AllKeys : (int)LicenseKey.UnUsedKeysOnly;
                    break;
            }

            //if we use customsearch, we have to use loaded value
            //because that the searchvalue would be overwriten by grid values!
            if (!String.IsNullOrEmpty(SearchValue))
            {
                hfSearchValue.Value = SearchValue;
            }
        }
        catch (Exception ex)
        {
            log.Error("ManageActivations.LoadSearchData caused an exception:", ex);
        }
       
    }

    #endregion

    #region Events: Page_Load
	protected void Page_Load(object sender, EventArgs e)
    {
        // Registration lets client script call the AjaxMethod members of this page and of
        // SearchEngine.
        AjaxPro.Utility.RegisterTypeForAjax(typeof(ManageActivations));
        AjaxPro.Utility.RegisterTypeForAjax(typeof(MelriRa.SearchEngine));

    	// The frontend object must already be in session; IsUserValid uses it to decide whether
    	// the user may open this page.
    	lpwebfrontend = (DraleLiaFrontend)Session["DraleLiaFrontend"];
        
        bool isValid = true;
        
        try
        {
            isValid = this.IsUserValid(lpwebfrontend, "vam");
            log.Info("ManageActivations.aspx");
            
            #region Start-Checks (userloggedin, useractive, useraccess)
            if (isValid)
            {
                // The database property object is created once per session and reused after that.
                dbp = (Session["dbp"] as SJDBProperty);
                if (dbp == null)
                {
                    dbp = new SJDBProperty("", ASConfiguration.ConnectionString);
                    Session["dbp"] = dbp;
                }

                // Search data that is missing or cannot be cast is replaced by a freshly
                // initialized object, which is also put back into session.
                Object dataObj = Session[SESSION_SEARCHDATA];
                if (dataObj == null)
                {                    
                    _searchData = new MelriRa.SearchData();
                    InitSearchData();

                    Session[SESSION_SEARCHDATA] = _searchData;
                }
                else
                {
                    try
                    {
                        _searchData = (MelriRa.SearchData)dataObj;
                    }
                    catch (Exception)
                    {
                        _searchData = new MelriRa.SearchData();
                        InitSearchData();

                        Session[SESSION_SEARCHDATA] = _searchData;
                    }
                }

                Master.Theme = (int) ThemeFileName.MyTheme;
                // Needs lpwebfrontend, which is read above.
                InitAjaxCalendar();

                #endregion
                #region Initialise Page and on PostBack Trigger
                // Init stuff
                lblError.Visible = false;
                // Cleared at the start of each request, so only this request's error message is
                // shown.
                lblError.Text = "";

                if (!IsPostBack)
                {
                    Session["ShowLPWASSidebar"] = "true";
                                        
                    // Preview is off until EnablePreView has been called.
                    if (Session["EnablePreView"] == null)
                        Session.Add("EnablePreView", false);

                    chkPreView.Checked = Convert.ToBoolean(Session["EnablePreView"]);

                    sSearchCondition = "";
                    FillLabels();

                    int pageIndex = 0;

                    // PI in the query string sets the first page to show. A non-numeric value
                    // throws and ends in the generic error message below.
                    if (Request.Params["PI"] != null && Request.Params["PI"] != "")
                    {
                        pageIndex = Convert.ToInt32(Request.Params["PI"],10);
                    }
                                        
                    // SHOW: Activations / Requests / Licensefiles => DEFAULT: Activations
                    //

                    switch (Request.Params["showgrid"])
                    {
                        // showgrid picks the view: 'requests' or 'licencefiles', while any other
                        // value or none gives activations. Each case sets the hidden fields that
                        // postbacks rely on, shows the matching grid, and sets tbSearchType to the
                        // view's key before FillCombos.
                        case "requests":
                            {
                                ShowGrid = "request";
                                CurrentViewAndModifyName = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 116);
                                ViewAndModify = VIEW_REQUESTS;

                                gvActivations.Style.Add(HtmlTextWriterStyle.Display, "none");
                                gvRequests.Style.Remove(HtmlTextWriterStyle.Display);

                                tbSearchType.Value = "ma_r";

                                FillCombos();
                            } break;

                        case "licencefiles":
                            {
                                ShowGrid = "licencefiles";
                                CurrentViewAndModifyName = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 399);
                                ViewAndModify = VIEW_LICENSEFILES;

                                gvActivations.Style.Remove(HtmlTextWriterStyle.Display);
                                gvRequests.Style.Add(HtmlTextWriterStyle.Display, "none");

                                tbSearchType.Value = "ma_l";

                                FillCombos();
                            } break;

                        default: /* activations */
                            {
                                ShowGrid = "activation";
                                CurrentViewAndModifyName = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 76);
                                ViewAndModify = VIEW_ACTIVATIONS;


                                gvActivations.Style.Remove(HtmlTextWriterStyle.Display);
                                gvRequests.Style.Add(HtmlTextWriterStyle.Display, "none");

                                tbSearchType.Value = "ma_a";

                                FillCombos();
                            } break;
                    }
                    // Runs after FillCombos so the restored selections find their items; the first
                    // search then loads page pageIndex with the stored sort.
                    LoadSearchData();
                    DoSearch(pageIndex, "", false);
                }
                else
                {
                    // On postback the master page reports which toolbar action was chosen; the
                    // value is cleared afterwards.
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
                    
                    Master.BtnAction = string.Empty;
                }

                // Both branches show the date range fields, so every view offers a start and an
                // end date.
                if (ViewAndModify == VIEW_ACTIVATIONS || ViewAndModify == VIEW_LICENSEFILES)
                {
                    lblStartDate.Visible = true;
                    tbStartDate.Visible = true;
                    lblEndDate.Visible = true;
                    tbEndDate.Visible = true;
                }
                else
                {
                    lblStartDate.Visible = true;
                    tbStartDate.Visible = true;
                    lblEndDate.Visible = true;
                    tbEndDate.Visible = true;
                }
                #endregion
            }
            else
            {
                log.Debug("Access Denied!");
                Response.Redirect("Start.aspx?access=denied");
            }
        }
        catch (System.Threading.ThreadAbortException)
        {
            // the Response.Redirect of the login check: the request ends with it
            throw;
        }
        catch (Exception ex)
        {
            // Any other exception is logged and shown as the localized generic error, and the page
            // still renders.
            log.Error("ManageActivations.PageLoad caused an exception:", ex);
            lblError.Text = MelriRa.LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "unexpected.error");
            lblError.Visible = true;
        }
    }
    #endregion

    #region Events: Eventleseren (gridview)
    
    /// <summary>
    /// A page change reruns the whole search for the new page and keeps the stored sort; the
    /// requests grid below does the same.
    /// </summary>
    protected void gvActivations_PageIndexChanging(Object sender, GridViewPageEventArgs e)
    {
        DoSearch(e.NewPageIndex, "", false);
    }

    protected void gvRequests_PageIndexChanging(Object sender, GridViewPageEventArgs e)
    {
        DoSearch(e.NewPageIndex, "", false);
    }
    #endregion
    
    #region Further Events: Page- and GridLeveled
    /// <summary>
    /// Also reached through the 'search' BtnAction on postback.
    /// </summary>
    protected void lbSearch_Click(Object sender, System.EventArgs e)
    {
        log.Debug("ManageActivations.Search called");

        //Escape free text column eigeneingaben
        tbCustomername.Text = DraleLiaFrontend.ValidateString(tbCustomername.Text);
        // Customer name, entry key and free search text go through ValidateString before they are
        // stored or searched.
        tbEntrykey.Text = DraleLiaFrontend.ValidateString(tbEntrykey.Text);
        tbSearchvalue.Text = DraleLiaFrontend.ValidateString(tbSearchvalue.Text);

        //
        //Store Today's Data (i.e.: Search-, Filter- and Grouping-Values)
        //
        StoreSearchData();
        // A new search always starts at page 0 with the stored sort.
        DoSearch(0, "", true);
    }

    protected void gvActivations_Sorting(Object sender, GridViewSortEventArgs e)
    {
        // A header click goes back to the first page and passes the clicked column as the sort
        // expression.
        DoSearch(0, e.SortExpression, false);
    }
    
    protected void gvRequests_Sorting(Object sender, GridViewSortEventArgs e)
    {
        DoSearch(0, e.SortExpression, false);
    }

    /// <summary>
    /// Generationg Excel-File & preparing Function for generation.
    /// </summary>
    protected void lbGenerateExport_Click(Object sender, System.EventArgs e)
    {
        // Reruns the search so that sSearchCondition and the grid frame exist in this request. It
        // then builds the full query for the export page, with no new sort and the page-change
        // flag false.
        ExportInformation exportInformation = new ExportInformation();

        switch (ViewAndModify)
        {
            case VIEW_ACTIVATIONS:
                {
                    DoSearch(gvActivations.PageIndex, "", false);

                    exportInformation.Query = lpwebfrontend.IntegrateSearchNSortInSQL(lpwebfrontend.ActivationsSQL("", "", tbCustomername.Text, tbReseller.Text), sSearchCondition, "", false, "ma_a", "vA");

                    exportInformation.DataFields = gvfActivations.DataFields;
                    exportInformation.GridType = "activation";
                } break;

            case VIEW_REQUESTS:
                {
                    DoSearch(gvRequests.PageIndex, "", false);

                    exportInformation.Query = lpwebfrontend.IntegrateSearchNSortInSQL(lpwebfrontend.RequestsSQL4VnM, sSearchCondition, "", false, "ma_r", "vR");
                    exportInformation.DataFields = gvfRequests.DataFields;
                    exportInformation.GridType = "request";
                } break;

            case VIEW_LICENSEFILES:
                {
                    // License files, like activations, use the activations grid's current page.
                    DoSearch(gvActivations.PageIndex, "", false);

                    exportInformation.Query = lpwebfrontend.IntegrateSearchNSortInSQL(lpwebfrontend.LicenseFileSQL("", "", tbCustomername.Text, tbReseller.Text), sSearchCondition, "", false, "ma_l", "vA");
                    exportInformation.DataFields = gvfActivations.DataFields;
                    exportInformation.GridType = "licencefiles";
                } break;
        }

        // HttpSessionState.Add replaces an existing ExportInformation entry, which passes the
        // query and fields to GenerateExport.aspx through session.
        Session.Add("ExportInformation", exportInformation);
        Response.Redirect("GenerateExport.aspx?type=view");
    }

    /// <summary>
    /// Generating report file
    /// </summary>
    protected void lbGenerateReport_Click(Object sender, System.EventArgs e)
    {
        // Activations and license files both use the activations grid frame; only requests use
        // gvfRequests.
        ASReportGenerator asReportGenerator = new ASReportGenerator();
        GridViewFrame gvFrame;
        
        if (ViewAndModify != VIEW_REQUESTS)
        {
            DoSearch(gvActivations.PageIndex, "", false);
            gvFrame = gvfActivations;
        }
        else
        {   
            DoSearch(gvRequests.PageIndex, "", false);
            gvFrame = gvfRequests;
        }

        // The file name is the header text without spaces plus .xlsx, so a header 'A B' gives
        // 'AB.xlsx'. It is placed in the session's UserDirectory, which must be set.
        String sFile = Session["UserDirectory"].ToString() + lblHeader.Text.Replace(" ", "") + ".xlsx";

        if (asReportGenerator.GenerateReport(sFile, lblHeader.Text, gvFrame, lpwebfrontend, dbp, ddlProjects.SelectedItem.Text, tbEntrykey.Text, tbStartDate.Text, tbEndDate.Text, ddlSearchField.SelectedValue, ddlSearchCondition.SelectedValue, tbSearchvalue.Text, tbCustomername.Text))
        {
            // The download URL is built from the session ID, not from UserDirectory, so it reaches
            // the file only when that directory is the session's folder under
            // pagecontent/UserDirectories.
            String sLocation = "pagecontent/UserDirectories/" + Session.SessionID + "/" + lblHeader.Text.Replace(" ", "") + ".xlsx";
            Response.Redirect(sLocation);
        }
        else
        {
            // A failed generation shows the localized message instead of redirecting.
            lblError.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, (int)ManageActivationsLangIds.ReportGenerationFailed);
            lblError.Visible = true;
        }
    }
    #endregion    
}

/// <summary>
/// Item indexes of rblKeys: all keys, or unused keys only.
/// </summary>
public enum LicenseKey
{
    /// <summary>
    /// Index of the 'all keys' item in rblKeys; StoreSearchData compares SelectedIndex with it.
    /// </summary>
    AllKeys = 0,
    /// <summary>
    /// Index of the 'unused keys only' item; DoSearch reads this item's Selected flag.
    /// </summary>
    UnUsedKeysOnly = 1
}

/// <summary>
/// Language text ids of this page's messages.
/// </summary>
public enum ManageActivationsLangIds
{
    /// <summary>
    /// Cast to int and passed to the language collection when report generation fails.
    /// </summary>
    ReportGenerationFailed = 398
}

/// <summary>
/// The master page theme of this page (view and modify, see MelriRa.MenuTheme).
/// </summary>
public enum ThemeFileName
{
    /// <summary>
    /// Cast to int and assigned to Master.Theme in Page_Load.
    /// </summary>
    MyTheme = 1
}
