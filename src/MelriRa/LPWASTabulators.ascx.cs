/*
 * Builds header navigation for three areas (reports, view and modify, and tools), marking the area
 * given as scope with its own CSS classes. For IE-like browsers, it also puts a matching
 * background image on tblTabs. Page_Load first takes the DraleLiaFrontend object from the session,
 * because Generate, the labels and the submenu all read its language and logged-in user. It then
 * calls Generate and fills in the help link, the logout text and the user name. Generate also
 * rebuilds divTabs as a menu entry holding the Reports link and a div with the menu as JSON.
 * Logout_Click ends the session and returns to the login page.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.SessionState;
using System.Web.Script.Serialization;
using PelteLin.NET;
using PelteLin;
using MKLanguageCollection;


namespace MelriRa
{
	public partial class LPWASTabulators : System.Web.UI.UserControl
	{
		/// <summary>
		/// Per-class log4net logger; Logout_Click writes a debug entry through it.
		/// </summary>
		private static log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Values accepted as scope; any other value leaves every tab in its plain style and the
		/// bottom cell without a class.
		/// </summary>
		public const int Scope_Report       = 0;
		public const int Scope_ViewAndModify  = 1;
		public const int Scope_Tools        = 2;
		private int scope;
		private bool enabled;
		/// <summary>
		/// Set from the session in Page_Load before Generate runs; if the session entry is missing,
		/// this is null and the first read of Language or userloggedin throws.
		/// </summary>
		private DraleLiaFrontend lpwebfrontend;


		public LPWASTabulators()
		{

		}


		/// <summary>
		/// Shorthand for Initialize(scope, true), which leaves the tab links enabled.
		/// </summary>
		public void Initialize(int scope)
		{
			Initialize(scope, true);
		}


		public void Initialize(int scope, bool enabled)
		{
            this.scope = scope;
			this.enabled = enabled;
		}

		public void Generate(Boolean isIE)
		{
			HtmlGenericControl container = new HtmlGenericControl("div");
			container.ID = "container";
			container.Attributes.Add("name", this.ID + "_container");

			HtmlTable tabsTable = new HtmlTable();
			tabsTable.Height = "3%";
			tabsTable.CellPadding = 0;
			tabsTable.CellSpacing = 0;
			tabsTable.BgColor = "#ffffff";
			tabsTable.Attributes.Add("style", "margin:0px;");
			tabsTable.Border = 0;

			HtmlTableRow caption = new HtmlTableRow();
			caption.Height = "25px";
			caption.Height = "3%";

#region    Linker Default-Abstand
			HtmlTableCell c = new HtmlTableCell("td");
			c.Height = "3%";
			c.InnerHtml = "&nbsp;";
			caption.Controls.Add(c);
#endregion
#region    Bereich für Report-Tab
			//links Ecke
			c = new HtmlTableCell("td");
			c.Width = "10px";
			// Each tab is a narrow left cell plus a right cell for the link; the tab matching
			// scope gets its area-specific Left/Right classes, and the others get TabLeft and
			// TabRight.
			if (scope == Scope_Report)	c.Attributes.Add("class", "TabLeftReport");
			else						c.Attributes.Add("class", "TabLeft");
			c.InnerHtml="&nbsp;";
			caption.Controls.Add(c);

			c = new HtmlTableCell("td");
			if (scope == Scope_Report)	c.Attributes.Add("class", "TabRightReport");
			else						c.Attributes.Add("class", "TabRight");
			c.InnerHtml="&nbsp;";

			HyperLink link = new HyperLink();
			link.ID = "HyperLinkReports";
			link.CssClass = "TabLink";
			link.NavigateUrl = "../Reports.aspx";
			// Tab captions come from LanguageCollection by numeric text ID, in the user's
			// language.
			link.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 33);
			link.Enabled = enabled;

			c.Controls.Add(link);
			
			// add blanks for expand
			c.Controls.Add(Blank);
			c.Controls.Add(Blank);
			c.Controls.Add(Blank);

			caption.Controls.Add(c);
			HyperLink Hyper_Report = link;
#endregion

#region    Bereich für View & Modify
			c = new HtmlTableCell("td");
			c.Width = "10px";

			if (scope == Scope_ViewAndModify)	c.Attributes.Add("class", "TabLeftView");
			else							c.Attributes.Add("class", "TabLeft");
			c.InnerHtml="&nbsp;";
			caption.Controls.Add(c);

			c = new HtmlTableCell("td");
			if (scope == Scope_ViewAndModify)		c.Attributes.Add("class", "TabRightView");
			else							c.Attributes.Add("class", "TabRight");
			c.InnerHtml="&nbsp;";

			link = new HyperLink();
			link.ID = "HyperLinkViewAndModify";
			link.CssClass = "TabLink";
			link.NavigateUrl = "../ManageActivations.aspx";
			link.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 26);
			link.Enabled = enabled;

			caption.Controls.Add(c);
#endregion

#region    Bereich für Tools
			c = new HtmlTableCell("td");
			c.Width = "10px";

			if (scope == Scope_Tools)			c.Attributes.Add("class", "TabLeftTools");
			else								c.Attributes.Add("class", "TabLeft");
			c.InnerHtml="&nbsp;";
			caption.Controls.Add(c);

			c = new HtmlTableCell("td");
			if (scope == Scope_Tools)			c.Attributes.Add("class", "TabRightTools");
			else								c.Attributes.Add("class", "TabLast");
			c.InnerHtml="&nbsp;";

			link = new HyperLink();
			link.ID = "HyperLinkTools";
			link.CssClass = "TabLink";
			link.NavigateUrl = "../Tools.aspx";
			link.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 28);
			link.Enabled = enabled;
			
			c.Controls.Add(link);
			
			// add blanks for expand
			c.Controls.Add(Blank);
			c.Controls.Add(Blank);
			c.Controls.Add(Blank);

			caption.Controls.Add(c);
#endregion


			//rechte Ecke
			c = new HtmlTableCell("td");
			c.Width = "*%";
			c.InnerHtml = "&nbsp;";
			caption.Controls.Add(c);
			tabsTable.Controls.Add(caption);


			HtmlTable bottomTable = new HtmlTable();
			bottomTable.Width = "100%";
			bottomTable.CellPadding = 0;
			bottomTable.CellSpacing = 0;
			bottomTable.BgColor = "#ffffff";
			bottomTable.Attributes.Add("style", "margin:0px;");
			bottomTable.Border = 0;


			HtmlTableRow row = new HtmlTableRow();
			c = new HtmlTableCell("td");
			c.Width = "100%";
			c.Height = "2%";
			c.InnerHtml = "&nbsp;";
			// The bottom cell's class follows the same scope choice; an unknown scope adds none.
			switch (scope)
			{
				case Scope_Report:			c.Attributes.Add("class", "TabBottomReport"); break;
				case Scope_ViewAndModify:		c.Attributes.Add("class", "TabBottomView"); break;
				case Scope_Tools:			c.Attributes.Add("class", "TabBottomTools"); break;
				default: break;
			}

			// isIE comes from Page_Load as a substring test for ie in the browser name; when true,
			// tblTabs gets the background image for the active scope.
			if (isIE)
			{
				switch (scope)
				{
					case Scope_Report:		tblTabs.Style.Add(HtmlTextWriterStyle.BackgroundImage, "url(pagecontent/img/tabs/tabs_report_back.jpg)"); break;
					case Scope_ViewAndModify:	tblTabs.Style.Add(HtmlTextWriterStyle.BackgroundImage, "url(pagecontent/img/tabs/tabs_view_back.jpg)"); break;
					case Scope_Tools:		tblTabs.Style.Add(HtmlTextWriterStyle.BackgroundImage, "url(pagecontent/img/tabs/tabs_tools_back.jpg)"); break;
					default: break;
				}
			}

			row.Controls.Add(c);
			bottomTable.Controls.Add(row);



			container.Controls.Add(tabsTable);

			// turn off EnableViewState for every control
			for (int i = 0; i < container.Controls.Count; i++)
				container.Controls[i].EnableViewState = false;


			divTabs.Controls.Clear();

			HtmlGenericControl menuitem = new HtmlGenericControl("li");
			menuitem.Attributes.Add("class", "mainMenu");
			// A control has only one parent, so adding the Report link here moves it out of the
			// Report tab cell it was placed in earlier.
			menuitem.Controls.Add(Hyper_Report);

			divTabs.Controls.Add(menuitem);

			// Appends the submenu div inside this li, after the link.
			FillSubmenuItems(lpwebfrontend.ReportsMenu, menuitem);
		}


		/// <summary>
		/// Returns a new element on every get, never a cached one.
		/// </summary>
		private HtmlGenericControl Blank
		{
			get 
			{
				HtmlGenericControl mypanel = new HtmlGenericControl("b");
				mypanel.InnerHtml = "&nbsp;";
				return mypanel;
			}
		}
#region Events
		protected void Page_Load(object sender, EventArgs e)
		{
			lpwebfrontend = (DraleLiaFrontend)Session["DraleLiaFrontend"];
			// Any browser name containing ie, compared in lowercase, counts as IE here.
			this.Generate(Request.Browser.Browser.ToLower().IndexOf("ie") != -1);

			hlHelp.Target = "_blank";
			hlHelp.CssClass = "HeaderLink";
			hlHelp.NavigateUrl = DraleLiaFrontend.HelpLink;
			hlHelp.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 285);

			lbLogout.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 152);
            // The full name is first and last name joined by a space. When both are empty, the
            // text is a single space, which trims to empty and triggers the fallback to the
            // Username field.
            lblUsername.Text = lpwebfrontend.userloggedin.getFieldByName("Firstname").AsString + " " + lpwebfrontend.userloggedin.getFieldByName("Lastname").AsString;
            if (String.IsNullOrEmpty(lblUsername.Text.Trim()))
                lblUsername.Text = lpwebfrontend.userloggedin.getFieldByName("Username").AsString;
		}

		protected void Logout_Click(Object sender, EventArgs e)
		{
            log.Debug("Logout");
            // Clear drops the stored items, including DraleLiaFrontend, at once; Abandon ends the
            // session when the request finishes, so the next request starts a new one.
            Session.Clear();
            Session.Abandon();
            // Redirect ends the current response, so nothing after it runs.
            Response.Redirect("Login.aspx");
		}




        /// <summary>
        /// Wraps the list from MenuItemsToHtmlList in a div and appends that div to the given
        /// container.
        /// </summary>
        protected void FillSubmenuItems(LPWASMenuItems items, HtmlGenericControl container)
        {
            HtmlGenericControl div = new HtmlGenericControl("div");

            HtmlGenericControl menu = MenuItemsToHtmlList(items);
            div.Controls.Add(menu);
            
            container.Controls.Add(div);
        }

        /// <summary>
        /// Builds a ul with a single li whose HTML is a div with id menuJson. That div holds the
        /// tabs of a global ASMenu, built for the current language and logged-in user and
        /// serialized by JavaScriptSerializer.
        /// </summary>
        protected HtmlGenericControl MenuItemsToHtmlList(LPWASMenuItems items)
        {
            HtmlGenericControl ul = new HtmlGenericControl("ul");

            HtmlGenericControl li = new HtmlGenericControl("li");
            global::ASMenu asm = new global::ASMenu(lpwebfrontend.Language, lpwebfrontend.userloggedin);
            JavaScriptSerializer ser = new JavaScriptSerializer();
            string sMenujson = ser.Serialize(asm.tabs);
            ul.Controls.Clear();
            li.InnerHtml = "<div id=\"menuJson\">" + sMenujson + "</div>";

            ul.Controls.Add(li);

            return ul;
        }
    }
#endregion
}
