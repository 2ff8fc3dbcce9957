/*
 * Master page that sets up the shared frame of every page on each load: it takes the logged-in
 * frontend object from the session and lets it time out the session if needed, seeds the sidebar
 * and tab flags in the session, initialises the tab strip, and registers a client-side keep-alive
 * script once per page. It also loads the company record from the database once and caches it in
 * the session, then uses its Logo field to show or hide the logo block. The Theme and Sidebar
 * properties are plain fields that content pages can set.
 */
using MelriRa;
using PelteLin.NET;
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.Profile;

public partial class ASMaster : System.Web.UI.MasterPage
{
    private DraleLiaFrontend lpwebfrontend;
    private int iTheme;
    /// <summary>
    /// Starts as true, so the sidebar is on unless a page turns it off.
    /// </summary>
    private bool bSidebar = true;

    public int Theme
    {
        get
        {
            return iTheme;
        }

        set
        {
            iTheme = value;
        }
    }

    public bool Sidebar
    {
        get
        {
            return bSidebar;
        }
        set
        {
            bSidebar = value;
        }
    }

    /// <summary>
    /// Backed by a hidden field, so the value travels with the form and is read back on postback.
    /// </summary>
    public string BtnAction
    {
        get
        {
            return hfBtnAction.Value;
        }
        set
        {
            hfBtnAction.Value = value;
        }
    }

    #region Page Events

    protected void Page_Load(object sender, EventArgs e)
    {
        AjaxPro.Utility.RegisterTypeForAjax(typeof(LPWASAjaxHandler));

        // The frontend object must already be in the session; this page does not create it.
        lpwebfrontend = (DraleLiaFrontend)Session["DraleLiaFrontend"];
        lpwebfrontend.userloggedin.TimeoutSessionIfNec(this.Session, this.Request, this.Response);

        // Each flag is only added when absent, so a value set elsewhere in the session is kept and
        // a new session defaults to "true".
        if (Session["ShowLPWASSidebar"] == null)
        {
            Session.Add("ShowLPWASSidebar", "true");
        }
        if (Session["EnableLPWASSidebar"] == null)
        {
            Session.Add("EnableLPWASSidebar", "true");
        }
        if (Session["EnableLPWASTabs"] == null)
        {
            Session.Add("EnableLPWASTabs", "true");
        }

        // Tabs are enabled only when the session flag holds exactly the string "true".
        tabs.Initialize(Theme, Session["EnableLPWASTabs"].ToString() == "true");

        lpwebfrontend.PrepareJSWithClientIds(this.Page);

        // The script key is checked first so the keep-alive block is registered at most once per
        // page.
        if (!Page.ClientScript.IsClientScriptBlockRegistered("Reconnect"))
        {
            AddKeepAlive();
        }

        hfDateFormat.Value = lpwebfrontend.userloggedin.getFieldByName("DateFormat").AsString;

        string sLogo = string.Empty;

        CompanyInformation companyInformation = Session["CompanyInformation"] as CompanyInformation;

        if (MelriRa.ASConfiguration.IsMME)
        {
            header.Attributes.Add("class", "header mme");
        }
        else
        {
            header.Attributes.Add("class", "header lp");
        }

        // Company data is read from the database only when the session holds no cached record.
        if (companyInformation == null)
        {
            SJDBProperty dbp = Session["dbp"] as SJDBProperty;
            if (dbp == null)
            {
                dbp = new SJDBProperty("", ASConfiguration.ConnectionString);
                Session["dbp"] = dbp;
            }

            try
            {
                dbp.open("", "");

                CompanyInformations companyInformations = new CompanyInformations();
                // The result is cached only when the read succeeds, so after a failed read the
                // next request queries again.
                if (companyInformations.readCollFromDB(dbp, "select * from tblCompanyInformation"))
                {
                    // Only a single row supplies a logo here; with zero or several rows a fresh
                    // record is built from the collection and the logo stays empty for this
                    // request.
                    if (companyInformations.Count == 1)
                    {
                        companyInformation = companyInformations[0] as CompanyInformation;
                        sLogo = companyInformation.getFieldByName("Logo").AsString;
                    }
                    else
                    {
                        companyInformation = new CompanyInformation();
                        companyInformation.initObject(companyInformations);                        
                    }

                    Session["CompanyInformation"] = companyInformation;
                }
            }
            catch (Exception)
            { }
            finally
            {
                // Closing in finally releases the connection whether or not the read threw.
                if (dbp.Open)
                {
                    dbp.close();
                }
            }
        }
        else
        {
            // On later requests the logo comes from the cached record instead of the database.
            sLogo = companyInformation.getFieldByName("Logo").AsString;
        }

        if (!string.IsNullOrEmpty(sLogo))
        {
            imgCompLogo.ImageUrl = "pagecontent/img/" + sLogo;
            this.divCompLogo.Visible = true;
        }
        else
        {
            this.divCompLogo.Visible = false;
        }
    }
    #endregion

    #region Private Methods

    void AddKeepAlive()
    {
        // The interval in milliseconds is the session timeout less 30 seconds; with a 20-minute
        // timeout that is 20 × 60000 − 30000 = 1,170,000 ms, so a ping fires before the session
        // lapses.
        var interval = (Session.Timeout * 60000) - 30000;
        // The script counts its calls and requests Reconnect.aspx as a 1×1 image only while count
        // < 5, so at most 4 pings are sent.
        string script = "<script type='text/javascript'>\r\n        //Number of Reconnects\r\n        var count=0;\r\n        //Maximum reconnects setting\r\n        var max = 5;\r\n        function Reconnect(){\r\n            count++;\r\n            if (count < max)\r\n            {\r\n                window.status = 'Link to Server Refreshed ' + count.toString()+' time(s)' ;\r\n                var img = new Image(1,1);\r\n                img.src = 'Reconnect.aspx';\r\n            }\r\n        }\r\n        window.setInterval('Reconnect()'," + interval.ToString() + "); //Set to length required\r\n    </script>";

        this.Page.RegisterClientScriptBlock("Reconnect", script);
    }

    #endregion
}
