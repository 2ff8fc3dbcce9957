/*
 * Shows customer records in a paged, sortable grid, filtered by address mode and an optional
 * search text. Page_Load takes the frontend object from session and checks access. On first load
 * it reads the page index and mode from the request into the hidden field, then fills the grid and
 * labels. On postbacks, a master-page search action, paging and sorting all go back through
 * FillGrid. The hidden field keeps the mode across postbacks, so every query uses the same mode.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Drawing.Imaging;
using AjaxControlToolkit;
using BrimeVik;
using log4net;
using System.Reflection;
using MKLanguageCollection;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using PelteLin.NET;
using MelriRa;

public class ManageCustomers : ActivationServerPage, System.Web.SessionState.IRequiresSessionState
{
	protected TextBox tbSearch;
	protected Label lblSearch;
	protected HyperLink hlNewCustomer;
	protected Label lblError;
	protected GridView gvManageCustomers;
	protected HiddenField hfMode;

	private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
	private DraleLiaFrontend lpwebfrontend;
	SqlConnection sqlConn = new SqlConnection(MelriRa.ASConfiguration.ConnectionString);
	DataTable dtManageCustomers;
	BrimeVik.GridViewFrame gvfManageCustomers;
	SqlDataAdapter sqlData;

	//To allow generic access to the Site
	protected System.Web.Profile.DefaultProfile Profile { get { return (System.Web.Profile.DefaultProfile)Context.Profile; } }
	protected ASP.global_asax ApplicationInstance { get { return (ASP.global_asax)Context.ApplicationInstance; } }
	public new ASMaster Master { get { return (ASMaster)base.Master; } }

	#region additional Methods
	/// <summary>
	/// Rebuilds the query and rebinds the grid on each call. The fourth argument to
	/// IntegrateSearchNSortInSQL is true only when pageIndex differs from the grid's current page,
	/// for example 0 to 2.
	/// </summary>
	private void FillGrid(int pageIndex, string sortExpression)
	{
		log.Debug("MngCusts.FillGrid called");
		gvfManageCustomers = new GridViewFrame(gvManageCustomers);
		gvfManageCustomers.Grid.AllowSorting = true;
		gvfManageCustomers.Grid.AllowPaging = true;
		// The user's GridRowCount sets the page size when it is positive. Zero or a negative value
		// falls back to 25 rows.
		if (lpwebfrontend.userloggedin.getFieldByName("GridRowCount").AsInteger > 0) {
			gvfManageCustomers.Grid.PageSize = lpwebfrontend.userloggedin.getFieldByName("GridRowCount").AsInteger;
		} else {
			gvfManageCustomers.Grid.PageSize = 25; 
		}
		gvfManageCustomers.DataFields = lpwebfrontend.CustomerFields(hfMode.Value);
		// A null CompanyName shows as localized text 111 with a leading space. Rows whose
		// AddressType is null count as mode 1.
		string sqlCommText = "SELECT idCustomerInfo, FirstName, LastName, isnull(CompanyName, ' " + MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 111) + "') as CompanyName, JobTitle, StreetAddress1, ZIP," +
			"City, State, Country, eMail, Language FROM tblCustomerInfo where isnull(AddressType, 1) = @Mode";

		string sTxt = null;
		// The search matches a substring of company, last name or e-mail through one parameter.
		// The text is wrapped in % further down.
		if (!String.IsNullOrEmpty(tbSearch.Text)) {
			sTxt = tbSearch.Text;
			sqlCommText += " and (CompanyName like @Search or LastName like @Search or eMail like @Search)";
		}
		sqlCommText += " ORDER BY CompanyName";
		// Stores CompanyName as the default sort under the "mc_c" key only when no sort has been
		// stored yet.
		if (String.IsNullOrEmpty(lpwebfrontend.getLastSortExpression("mc_c"))) {
			lpwebfrontend.setLastSortExpression("mc_c", "CompanyName");
		}
		sqlData = new SqlDataAdapter(lpwebfrontend.IntegrateSearchNSortInSQL(sqlCommText, "", sortExpression, !(pageIndex == gvManageCustomers.PageIndex), "mc_c", ""), sqlConn);
		// A null mode is sent as DBNull. Page_Load normally makes sure the mode is at least "1".
		sqlData.SelectCommand.Parameters.AddWithValue("@Mode", (object)hfMode.Value ?? DBNull.Value);
		if (sTxt != null) {
			sqlData.SelectCommand.Parameters.AddWithValue("@Search", "%" + sTxt + "%");
		}
		dtManageCustomers = new DataTable("tblCustomerInfo");
		sqlData.Fill(dtManageCustomers);
		gvfManageCustomers.Grid.DataSource = dtManageCustomers;
		gvfManageCustomers.GenerateColumns();
		// The page index is set after the columns are generated and before binding, so the
		// requested page is the one rendered.
		gvfManageCustomers.Grid.PageIndex = pageIndex;
		gvfManageCustomers.Grid.DataBind();
		// The new-customer link carries the current mode and page index to ManageCustomer.aspx.
		hlNewCustomer.NavigateUrl = "ManageCustomer.aspx?Mode=" + hfMode.Value + "&option=new&origin=mc&PI=" + pageIndex;
		hlNewCustomer.NavigateUrl = "ManageCustomer.aspx?Mode=" + hfMode.Value + "&option=new&origin=mc&PI=" + pageIndex;

		gvfManageCustomers.Grid.EditRowStyle.CssClass = "Basic_EditItem";
		gvfManageCustomers.Grid.RowStyle.CssClass = "Basic_Item";
		gvfManageCustomers.Grid.AlternatingRowStyle.CssClass = "Basic_AlternateItem";
		gvfManageCustomers.Grid.HeaderStyle.CssClass = "Basic_Header";
		gvfManageCustomers.Grid.FooterStyle.CssClass = "Basic_Footer";
		gvfManageCustomers.Grid.PagerStyle.CssClass = "Basic_Pager";
	}
	private void FillLabels()
	{
		log.Debug("MngCusts.FillLabels called");
		// Mode "2" takes text 527 for the link. Any other mode takes text 403.
		if(hfMode.Value == "2") {
			hlNewCustomer.Text =  MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 527);

		} else {
			hlNewCustomer.Text =  MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 403);
		
		}
		lblSearch.Text =  MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 50).ToLower();
	}
	#endregion

	#region default Methods
	protected void Page_Load(object sender, EventArgs e)
	{
		lpwebfrontend = (DraleLiaFrontend)Session["DraleLiaFrontend"];
		lblError.Visible = false;
		lblError.Text = "";

		bool isValid = true;
		isValid = IsUserValid(lpwebfrontend, "vam");
		log.Info("ManageCustomers.aspx");
		if (isValid){
			Master.Theme = 2;
			Session["ShowLPWASSidebar"] = "true";
			if (!IsPostBack) {
				int pageIndex = 0;
				// PI is parsed as base 10, so a non-numeric value throws. A missing or empty PI
				// keeps page 0.
				if ((Request.Params["PI"] != null) && (Request.Params["PI"] != "")) { pageIndex = Convert.ToInt32(Request.Params["PI"], 10); }
				hfMode.Value = Request.Params["Mode"];
				// A missing or empty Mode defaults to "1".
				if (String.IsNullOrEmpty(hfMode.Value)) { hfMode.Value = "1"; }
				FillGrid(pageIndex, "");
				FillLabels();
			} else {
				// Only the "search" action is handled here. BtnAction is cleared afterwards so a
				// later postback does not repeat it.
				if (Master.BtnAction != null) {
					switch (Master.BtnAction) {
					case "search":
						lbSearch_Click(sender, e);
						break;
					}
				}
				Master.BtnAction = string.Empty;
			}
		} else {
			log.Debug("Access Denied!");
			// Users who fail the check are redirected before any grid data is loaded.
			Response.Redirect("Start.aspx?access=denied");
		}
	}

	protected void gvManageCustomers_PageIndexChanging(object sender, GridViewPageEventArgs e){
		FillGrid(e.NewPageIndex, "");
	}
	protected void gvManageCustomers_Sorting(object sender, GridViewSortEventArgs e){
		// A new sort always starts again at the first page.
		FillGrid(0, e.SortExpression);
	}
	protected void lbSearch_Click(object sender, EventArgs e) {
		// A search also restarts at page 0 with no new sort expression.
		FillGrid(0, "");
	}
	#endregion
}
