/*
 * Runs a restart page for users that the base page's IsUserValid accepts for "tls", using the
 * front-end object kept in the session; anyone else is sent to Start.aspx with access=denied. A
 * first load fills three labels with language texts. On a postback, the master page's BtnAction
 * value "restart" triggers the restart. The restart flips a marker file in the bin folder, unloads
 * the AppDomain and sends the user to Login.aspx.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

using log4net;
using System.IO;
using BrimeVik;
using MKLanguageCollection;
using System.Diagnostics;
using MelriRa;


public class RestartService : ActivationServerPage
{
    private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);

    protected System.Web.UI.WebControls.Image imgHeader;
    protected Label lblHeader;
    protected Label lblInformation;
    protected Label lblRestart;

    protected System.Web.Profile.DefaultProfile Profile
    {
        get { return (System.Web.Profile.DefaultProfile)Context.Profile; }
    }

    protected ASP.global_asax ApplicationInstance
    {
        get { return (ASP.global_asax)Context.ApplicationInstance; }
    }

    private DraleLiaFrontend lpwebfrontend;
    public new ASMaster Master
    {
        get { return (ASMaster)base.Master; }
    }
    
    #region methods

    /// <summary>
    /// Looks up each label text by numeric ID in the front end's language, so lpwebfrontend must
    /// already be read from the session in Page_Load.
    /// </summary>
    private void FillLabels()
    {
        log.Debug("RestartService.FillLabels called");
        this.lblHeader.Text = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 28);
        this.lblInformation.Text = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 299);
        this.lblRestart.Text = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 298);
    }

    #endregion

    protected void Page_Load(object sender, EventArgs e)
    {
        this.lpwebfrontend = (DraleLiaFrontend)Session["DraleLiaFrontend"];
        bool isUserValid = true;
        isUserValid = base.IsUserValid(this.lpwebfrontend, "tls");
        log.Info("RestartService.aspx");
        if (isUserValid == true)
        {
            Master.Theme = 2;
            this.Session["ShowLPWASSidebar"] = "true";
            if (!Page.IsPostBack)
            {
                this.FillLabels();
            }
            else
            {
                // Master-page buttons report through BtnAction rather than their own click events;
                // any value other than "restart" is simply cleared.
                switch (Master.BtnAction)
                {
                    case "restart":
                        this.lbRestart_Click(sender, e);
                        break;                    
                }
                Master.BtnAction = string.Empty;
            }
        }
        else
        {
            // Access Denied
            log.Debug("Access Denied!");
            Response.Redirect("Start.aspx?access=denied");
        }
    }

    protected void lbRestart_Click(object sender, EventArgs e)
    {
        log.Debug("RestartService.Restart called");
        // An existing marker is deleted and a missing one is created, so every call changes the
        // bin folder's contents.
        string file = Server.MapPath(Request.ApplicationPath) + @"\bin\lpwas.rs";
        if (File.Exists(file))
        {
            File.Delete(file);
        }
        else
        {
            // Disposing closes the stream that File.Create opens, so the file is not left locked.
            File.Create(file).Dispose();
        }
        // A server that watches only the assemblies in bin (Mono) does not restart for the marker file.
        HttpRuntime.UnloadAppDomain();
        Response.Redirect("Login.aspx");
    }

    protected void lbLogout_Click(object sender, EventArgs e)
    {
        log.Debug("RestartService.Logout called");
        // Drops the whole session, including the stored front-end object, before the login page
        // loads.
        this.Session.Abandon();
        Response.Redirect("Login.aspx");
    }
}
