/*
 * Page with a key field whose analyse button only reveals the result label, which Page_Load clears
 * and hides on every request. Access is checked with "admin", and labels are filled on the first
 * request.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Reflection;
using System.Data.SqlTypes;
using PelteLin;
using PelteLin.NET;
using MelriRa;
using DraleLia;
using MKLanguageCollection;
using log4net;

public partial class LicenceInformation : ActivationServerPage, System.Web.SessionState.IRequiresSessionState
{
    private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    /// <summary>
    /// Set from the session on every Page_Load; its language drives all label texts.
    /// </summary>
    private DraleLiaFrontend lpwebfrontend = null;
    
    //Hilfsfunktion um die globalen Textkonstanten zu belegen
    private void FillLabels()
    {
        log.Debug("Import.FillLabels called");

        // Captions, button texts and the required-key message come from numeric text ids in the
        // frontend language; button texts are padded with a space on each side.
        this.lblHeader.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 28);
        this.lblReqInfo.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 11);
        this.lblSubHeader.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 317);
        this.lblInformation.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 318);
        
        //Buttons
        this.btnAnalyseKey.Text = " " + LanguageCollection.getTextForID(lpwebfrontend.Language, 316) + " ";
        this.btnCancel.Text = " " + LanguageCollection.getTextForID(lpwebfrontend.Language, 34) + " ";

        this.lblKey.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 39) + ":";

        //Validators
        this.rfvKey.ErrorMessage = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "specify.field", LanguageCollection.getTextForID(lpwebfrontend.Language, 39));
    }

    /// <summary>
    /// Only makes the result label visible; its text stays empty because Page_Load cleared it.
    /// </summary>
    private void AnalyseKey()
    {
        this.lblResult.Visible = true;
    }

    //Page Load Handler
    protected void Page_Load(object sender, EventArgs e)
    {
        lpwebfrontend = (DraleLiaFrontend)Session["DraleLiaFrontend"];

        this.lblError.Visible = false;
        this.lblError.Text = "";
        // Cleared and hidden on every request, so the label shows only after the analyse button in
        // the same postback.
        this.lblResult.Text = "";
        this.lblResult.Visible = false;

        bool cUserValid = true;

        //Check access
        cUserValid = this.IsUserValid(this.lpwebfrontend, "admin");

        log.Info("LPWASLicenceInformation.aspx");

        this.Master.Theme = 2;

        this.Session["ShowLPWASSidebar"] = "true";

        if (cUserValid)
        {
            if (!IsPostBack)
            {
                //Labeltexte belegen
                this.FillLabels();
            }
        }
        else
        {
            log.Debug("Access Denied!");
            // Users who fail the "admin" check are sent back to Start.aspx with access=denied.
            this.Response.Redirect("Start.aspx?access=denied");
        }
    }

    protected void btnAnalyseKey_Click(object sender, EventArgs e)
    {
        AnalyseKey();
    }

    protected void btnCancel_Click(object sender, EventArgs e)
    {
        log.Debug("Import.Cancel called");

        this.Response.Redirect("Start.aspx");
    }
}
