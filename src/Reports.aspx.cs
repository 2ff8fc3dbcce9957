/*
 * Shows the reports menu as a table of links with descriptions, after checking the user's "rep"
 * grant, and sends users without that grant to the start page. All state comes from the
 * DraleLiaFrontend object kept in the session under "DraleLiaFrontend": Page_Load reads it into a
 * field, and FillTable and FillLabels then use that field. SetProjectName is reached through
 * AjaxPro and reads the same session object itself, so the project it sets is seen by later
 * requests. Logout abandons the session.
 */
using System;
using System.Web;
using System.Web.Profile;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.SessionState;
using MelriRa;
using System.Reflection;


using log4net;



public partial class Reports : ActivationServerPage, IRequiresSessionState
{
   
    private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    /// <summary>
    /// Set from the session in Page_Load or SetProjectName. Every other method assumes one of those
    /// ran first.
    /// </summary>
    private DraleLiaFrontend lpwebfrontend;

    protected Image imgHeader;
    protected Label lblHeader;
    protected Label lblError;
    protected HtmlTable tblReports;
    protected Label Label2Help;
    protected HyperLink HyperLink2Help;

    [AjaxPro.AjaxMethod(AjaxPro.HttpSessionStateRequirement.ReadWrite)]
    public void SetProjectName(string project)
    {
        // An AjaxPro request calls this method without going through Page_Load, so the field is
        // read from the session here before it is used.
        lpwebfrontend = (DraleLiaFrontend)(Session["DraleLiaFrontend"]);
        lpwebfrontend.sProject = project;
    }

    private void FillTable()
    {
        // Adds one row per menu item: a link cell built from the item's text, URL and target, and
        // a description cell. An empty menu adds no rows.
        LPWASMenuItems items = lpwebfrontend.ReportsMenu;
        
        for (int i = 0; i < items.Count; i++)
        {
            LPWASMenuItem item = items.Get(i);

            HtmlTableRow r = new HtmlTableRow();

            HtmlTableCell c = new HtmlTableCell("td");

            HyperLink hlLink = new HyperLink();
            hlLink.Text = item.Text;
            hlLink.NavigateUrl = item.Url;
            hlLink.Target = item.Target;

            c.Controls.Add(hlLink);

            r.Cells.Add(c);

            HtmlTableCell c1 = new HtmlTableCell("td");

            Label lDescription = new Label();

            lDescription.Text = item.Description;

            c1.Controls.Add(lDescription);
            r.Cells.Add(c1);

            tblReports.Rows.Add(r);
        }
    }

    private void FillLabels()
    {
        log.Debug("Reports.FillLabels called");
        
        // The header and help texts are looked up by numeric text ID in the user's language.
        lblHeader.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 33);

        Label2Help.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 296);

        HyperLink2Help.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 297);

        // "reports.htm" is passed as the query string of the help link, not as a path segment.
        HyperLink2Help.NavigateUrl=DraleLiaFrontend.HelpLink+"?reports.htm";
        
    }

    private void FillCombo()
    {
        log.Debug("Reports.FillCombo called");

    }


    protected void Page_Load(object sender, EventArgs e)
    {
        // Registering the type lets client script call SetProjectName.
        AjaxPro.Utility.RegisterTypeForAjax(typeof(Reports));

        // This must run before IsUserValid, which receives the frontend object.
        lpwebfrontend = (DraleLiaFrontend)(Session["DraleLiaFrontend"]);

        // Reset error label
        lblError.Visible = false;
        lblError.Text = "";

        bool PageVisitAllowed = true;


        // If no user logged in test if security is on. 
        // If user logged in test his grants
        PageVisitAllowed = base.IsUserValid(lpwebfrontend, "rep");
        
        
        
        log.Info("Reports.aspx");

        if (PageVisitAllowed == true)
        {
            // The theme and sidebar flag are set on every allowed load, postbacks included. The
            // table and labels are filled only on the first request.
            Master.Theme = (int)(MenuTheme.Green);

            Session["ShowLPWASSidebar"] = "false";

            if (!IsPostBack)
            {
                
                FillTable();

                FillLabels();

                FillCombo();
                
            }
            
        }
        else
        {
            log.Debug("Access Denied!");

            // The redirect ends the response, so no content is rendered for a user without the
            // grant.
            Response.Redirect("Start.aspx?access=denied");
        }

    }

    protected void lbLogout_Click(object sender, EventArgs e)
    {
        log.Debug("Reports.Logout called");

        // The session is dropped before redirecting so the login page starts without the old
        // DraleLiaFrontend.
        Session.Abandon();

        Response.Redirect("Login.aspx");
    }


    protected new DefaultProfile Profile
    {
        get { return (DefaultProfile)this.Context.Profile; }
    }

    protected new ASP.global_asax ApplicationInstance
    {
        get { return (ASP.global_asax)this.Context.ApplicationInstance; }
    }

    public new ASMaster Master
    {
        // The master page is cast to ASMaster so Page_Load can set its Theme.
        get { return (ASMaster)((System.Web.UI.Page)this).Master; }
    }
}
