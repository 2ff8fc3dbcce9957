/*
 * Lists all users except supervisor in a paged, sortable grid for administrators. Page_Load
 * redirects anyone who is not an administrator to Start.aspx. On a first request it restores the
 * page number from the PI parameter and calls FillGrid. FillGrid defines the localized columns
 * through a GridViewFrame, lets the frontend fit the sort into the SQL under the key "mu_u", fills
 * a DataTable and binds it. The paging and sorting handlers call FillGrid again with the new page
 * or sort expression.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.Profile;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.SessionState;
using MelriRa;
using BrimeVik;
using log4net;
using System.Reflection;


public partial class ManageUsers : ActivationServerPage, System.Web.SessionState.IRequiresSessionState
{
    /// <summary>
    /// Created with the page instance; SqlDataAdapter.Fill opens and closes a closed connection by
    /// itself.
    /// </summary>
    SqlConnection sqlConn = new SqlConnection(ASConfiguration.ConnectionString);

    #region members

    private static ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

   private DraleLiaFrontend lpwebfrontend;

    private DataTable dtManageUsers;
    private GridViewFrame gvfManageUsers;
    private SqlDataAdapter sqlData;
    
    #endregion

    #region properties

    protected new DefaultProfile Profile
    {
        get { return (DefaultProfile)Context.Profile; }
    }

    protected new ASP.global_asax ApplicationInstance
    {
        get { return (ASP.global_asax)(this.Context.ApplicationInstance); }
    }

    public new ASMaster Master
    {
        get
        {
            return ((ASMaster)(base.Master));
        }
    }

    #endregion

    #region population
    
    /// <summary>
    /// Fills the data controls
    /// </summary>
    private void FillGrid(int pageIndex, string sortExpression)
    {
        log.Debug("MngUsrs.FillGrid called");
        
        #region init gridViewFrame, set sorting and paging, then define datafields
        
        // The frame is built anew on each call, so the columns and settings below are defined
        // again on every page or sort change.
        gvfManageUsers = new GridViewFrame(this.gvManageUsers);
        gvfManageUsers.Grid.AllowPaging = true;
        gvfManageUsers.Grid.AllowSorting = true;        
        
        // The page size comes from the logged-in user's GridRowCount. Zero or a negative value
        // falls back to 25 rows.
        if (lpwebfrontend.userloggedin.getFieldByName("GridRowCount").AsInteger > 0)
            gvfManageUsers.Grid.PageSize = lpwebfrontend.userloggedin.getFieldByName("GridRowCount").AsInteger;
        else
            gvfManageUsers.Grid.PageSize = 25;
        
        // The ID column uses the literal header "idUser"; all other headers come from the language
        // table.
        DataField df = new DataField("idUser", "idUser", (int)myGVFEnums.GVF_BoundFieldReadOnly, TypeCode.Int32, false, true, true);
        gvfManageUsers.DataFields.Add(df);
        // Username is the only column of link type, pointing to ManageUser.aspx.
        df = new DataField(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 1), "Username", (int)myGVFEnums.GVF_BoundFieldReadOnlyMOUSEOVER, TypeCode.String, true, false, "", "ManageUser.aspx", false, true);
        gvfManageUsers.DataFields.Add(df);
        df = new DataField(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 193), "FirstName", (int)myGVFEnums.GVF_BoundFieldReadOnly,TypeCode.String, true);
        gvfManageUsers.DataFields.Add(df);
        df = new DataField(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 194), "LastName",(int)myGVFEnums.GVF_BoundFieldReadOnly, TypeCode.String, true);
        gvfManageUsers.DataFields.Add(df);
        df = new DataField(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 224), "Alias", (int)myGVFEnums.GVF_BoundFieldReadOnly, TypeCode.String, true);
        gvfManageUsers.DataFields.Add(df);
        df = new DataField(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 45), "eMail", (int)myGVFEnums.GVF_BoundFieldReadOnly, TypeCode.String, true);
        gvfManageUsers.DataFields.Add(df);
        // The permission flags are passed the grid image folder and the YesNo manipulation instead
        // of a control type.
        df = new DataField(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 225), "IsAdministrator", "pagecontent/img/grid_column/", lpwebfrontend.DataManipulation.YesNo, true);
        gvfManageUsers.DataFields.Add(df);
        df = new DataField(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 26), "ViewAndModify", "pagecontent/img/grid_column/", lpwebfrontend.DataManipulation.YesNo, true);
        gvfManageUsers.DataFields.Add(df);
        df = new DataField(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 28), "Tools", "pagecontent/img/grid_column/", lpwebfrontend.DataManipulation.YesNo, true);
        gvfManageUsers.DataFields.Add(df);
        df = new DataField(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 336), "CreateKeys", "pagecontent/img/grid_column/", lpwebfrontend.DataManipulation.YesNo, true);
        gvfManageUsers.DataFields.Add(df);
        df = new DataField(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 343), "Reports", "pagecontent/img/grid_column/", lpwebfrontend.DataManipulation.YesNo, true);
        gvfManageUsers.DataFields.Add(df);  
        df = new DataField(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 541), "AllProjects", "pagecontent/img/grid_column/", lpwebfrontend.DataManipulation.YesNo, true);
        gvfManageUsers.DataFields.Add(df);
        df = new DataField(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 105), "IsActive", "pagecontent/img/grid_column/", lpwebfrontend.DataManipulation.YesNo, true);
        gvfManageUsers.DataFields.Add(df);
        
        df = new DataField(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 206), "Language", (int)myGVFEnums.GVF_BoundFieldReadOnly, TypeCode.String, true);
        gvfManageUsers.DataFields.Add(df);
        df = new DataField(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 226), "LastLogin", (int)myGVFEnums.GVF_BoundFieldReadOnly, TypeCode.String, true);
        // The DateTime manipulation formats LastLogin, which the query already delivers as text in
        // CONVERT style 120.
        df.ManipulationData = lpwebfrontend.DataManipulation.DateTime;
        gvfManageUsers.DataFields.Add(df);

        // IsNull maps missing flags to 0, so every yes/no column gets a value.
        String sFieldsAndValues = "SELECT idUser, Username, FirstName, LastName, Alias, eMail, IsNull(IsAdministrator, 0) as IsAdministrator, " +
                            "IsNull(ViewAndModify, 0) as ViewAndModify, IsNull(Tools, 0) as Tools, IsNull(CreateKeys, 0) as CreateKeys, " +
                            "IsNull(Reports, 0) as Reports, " +
                            "IsNull(IsActive, 0) as IsActive, " +
                            "Language, " +
                            "IsNull(AllProjects, 0) as AllProjects, " + 
                            "CONVERT(varchar, LastLogin, 120) as LastLogin FROM tblUser WHERE Username != N'supervisor' ORDER BY Username";
        // With no stored sort for "mu_u", Username becomes the stored sort before the query is
        // built.
        if (String.IsNullOrEmpty(lpwebfrontend.getLastSortExpression("mu_u")))
            lpwebfrontend.setLastSortExpression("mu_u", "Username");
        // The fourth argument is true only when the requested page differs from the grid's current
        // one. Paging from page 0 to 2 passes true, while sorting (page 0) from page 0 passes
        // false.
        sqlData = new SqlDataAdapter(lpwebfrontend.IntegrateSearchNSortInSQL(sFieldsAndValues, "", sortExpression, pageIndex != gvManageUsers.PageIndex, "mu_u", ""), sqlConn);
        dtManageUsers = new DataTable("tblWASActivation");
        sqlData.Fill(dtManageUsers);
        #endregion

        #region fill gridView with data
        
        //assign datasource to gridcontrol
        gvfManageUsers.Grid.DataSource = dtManageUsers;
        //fill and build gridview
        gvfManageUsers.GenerateColumns();
        //assign current page index
        gvfManageUsers.Grid.PageIndex = pageIndex;
        //assign dataset to gridview
        gvfManageUsers.Grid.DataBind();


        // The new-user link carries the current page number, which Page_Load reads from PI to
        // reopen that page.
        hlNewUser.NavigateUrl = "ManageUser.aspx?option=new&PI=" + pageIndex;

        // The new-user button is hidden under a basic license.
        btnNewUser.Visible = !ASConfiguration.BasicLicense;

        // CSS
        gvfManageUsers.Grid.EditRowStyle.CssClass = "Basic_EditItem";
        gvfManageUsers.Grid.RowStyle.CssClass = "Basic_Item";
        gvfManageUsers.Grid.AlternatingRowStyle.CssClass = "Basic_AlternateItem";
        gvfManageUsers.Grid.HeaderStyle.CssClass = "Basic_Header";
        gvfManageUsers.Grid.FooterStyle.CssClass = "Basic_Footer";
        gvfManageUsers.Grid.PagerStyle.CssClass = "Basic_Pager";

        #endregion

    }

    
    /// <summary>
    /// Fills Labels und ToolTips
    /// </summary>
    private void FillLabels()
    {
        log.Debug("MngUsrs.FillLabels called");

        hlNewUser.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 223);
    }


    #endregion

    #region event handlers

    /// <summary>
    /// is executed before controls are rendered
    /// fills data controls and fills header texts and tooltips
    /// </summary>
    /// <param name="sender">Object</param>
    /// <param name="e">EventArgs</param>
    protected void Page_Load(object sender, EventArgs e)
    {
        lpwebfrontend = (DraleLiaFrontend)Session["DraleLiaFrontend"];

        lblError.Visible = false;
        lblError.Text = "";

        bool bOK = true;

        // The "admin" argument makes the rest of the page depend on the user being an
        // administrator.
        bOK = IsUserValid(lpwebfrontend, "admin");
        log.Info("ManageUsers.aspx");

        if (bOK)
        {
            Master.Theme = 2;
            Session["ShowLPWASSidebar"] = "true";
            if (!IsPostBack)
            {
                int pageIndex = 0;
                //use pagenumber in case the site has been left and will be visited again
                if (Request.Params["PI"] != null && Request.Params["PI"] != "")
                {
                    pageIndex = Convert.ToInt32(Request.Params["PI"], 10);
                }
                FillGrid(pageIndex, "");
                FillLabels();
            }
        }
        else
        {
            log.Debug("Access Denied!");
            Response.Redirect("Start.aspx?access=denied");
        }
    }


    protected void GridViewManageUsers_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        // Paging passes an empty sort expression, so the ordering is left to what the frontend
        // holds under "mu_u".
        FillGrid(e.NewPageIndex, "");
    }

    /// <summary>
    /// Executes when the grid is sorted
    /// </summary>
    /// <param name="sender">Object</param>
    /// <param name="e">EventArgs</param>
    protected void GridViewManageUsers_Sorting(Object sender, GridViewSortEventArgs e)
    {
        // A new sort always starts again at the first page.
        FillGrid(0, e.SortExpression);
    }
    #endregion
}

/// <summary>
/// Column kinds of the user grid, as BrimeVik.DataField control types: read-only text, and
/// read-only text that links to the user.
/// </summary>
public enum myGVFEnums
{
    /// <summary>
    /// Cast to int wherever a DataField constructor takes a column control type.
    /// </summary>
    GVF_BoundFieldReadOnly = BrimeVik.DataField.ControlType_Label,
    GVF_BoundFieldReadOnlyMOUSEOVER = BrimeVik.DataField.ControlType_Link
}
