/*
 * Lets an admin user view and edit the e-mail server settings: server, port, account, password and
 * sender. Page_Load takes the frontend object from session and checks admin access, redirecting to
 * Start.aspx if it fails. On first load it fills the labels and loads the stored configuration
 * into the textboxes. On postback it dispatches Master.BtnAction to the save or cancel handler,
 * which both work on one EmailSetting object kept in session.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using MKLanguageCollection;
using MelriRa;

/// <summary>
/// The LPWAS eMail Settings
/// </summary>

public partial class EmailSettings : ActivationServerPage, IRequiresSessionState
{
    // Log4Net Logger
    private static log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);    

    /// <summary>
    /// Comes from session in Page_Load and supplies the Language used by every text lookup, so it
    /// must be set before FillLabels or either click handler runs.
    /// </summary>
    private DraleLiaFrontend lpwebfrontend;

    /// <summary>
    /// Stored in session under "EmailSettings" so the same object, with any edits copied into it,
    /// carries across postbacks.
    /// </summary>
    private MelriRa.EmailSetting esObj;

    #region Private methods

    /// <summary>
    /// Each text is looked up by a numeric id in the user's language; the page only calls this on
    /// first access.
    /// </summary>
    private void FillLabels()
    {
        log.Debug("UsrSets.FillLabels called");

        lblHeader.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 28);
        lblSubHeader.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 349);
        lblInformation.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 350);
        lblSave.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 72);
        lblCancel.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 34);

        lblServer.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 494);
        lblPort.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 358);
        lblAccount.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 359);
        lblPassword.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 2);
        lblRepetition.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 25);
        lblSender.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 360);
    }

    private void FillTextboxes()
    {
        tbServer.Text = esObj.Server;
        // A port of zero or less shows as an empty box; the save path stores -1 for an empty or
        // invalid port, so that value round-trips as blank.
        if (esObj.Port > 0) tbPort.Text = esObj.Port.ToString(); else tbPort.Text = "";
        tbAccount.Text = esObj.Account;
        tbSender.Text = esObj.Sender;

    }

    #endregion

    #region Page events

    /// <summary>
    /// Page Loaded.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {

        // Get DraleLiaFrontend object
        lpwebfrontend = ((DraleLiaFrontend)Session["DraleLiaFrontend"]);
        // Reset on every request, to red, because a successful save switches the colour to green.
        lblError.Visible = false;
        lblError.ForeColor = System.Drawing.Color.Red;
        lblError.Text = "";

        // Check to see whether LPWAS user is connected or not
        bool bCheck = IsUserValid(lpwebfrontend, "admin");

        log.Info("EmailSettings.aspx");

        if (bCheck)
        {
            // Use the LPWAS theme.
            Master.Theme = 2;
            // Visible the sidebar.
            Session["ShowLPWASSidebar"] = "true";

            // The type test is false both when the key is missing and when it holds another type,
            // and either case starts a new object.
            if(!(Session["EmailSettings"] is EmailSetting))
            {
                esObj = new EmailSetting();
                Session.Add("EmailSettings", esObj);
            }else
            {
                esObj = (EmailSetting)Session["EmailSettings"];
            }

            if(!IsPostBack) // First access to the page.
            {
                FillLabels();

                // If reading fails, only the error shows and the textboxes stay unfilled.
                if(esObj.ReadConfiguration()) // Get provider configuration
                {
                    FillTextboxes();
                }else
                {
                    lblError.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 361);
                    lblError.Visible = true;
                }
            }else
            {
                // Handle button events.
                switch (Master.BtnAction)
                {
                    case "save":
                        this.lbSave_Click(sender, e);
                        break;
                    case "cancel":
                        this.lbCancel_Click(sender, e);
                        break;
                    default:

                        break;
                }
                // Cleared after dispatch so the handled action is not left set on the master page.
                Master.BtnAction=string.Empty;
            }
        }else
        {
            // Redirect to login page
            log.Debug("Access Denied!");
            // Redirect with the default arguments ends the current response, so nothing after it
            // runs for this request.
            Response.Redirect("Start.aspx?access=denied");
        }
    }
    #endregion 

    /// <summary>
    /// Save button clicked; write the e-mail configuration.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void lbSave_Click(object sender, EventArgs e)
    {
        log.Debug("EmailSets.Cancel called");

        bool bSuccess = true;

        esObj.Server = tbServer.Text;
        // Empty gives -1. Input such as "abc" or "99999999999" makes Convert.ToInt32 throw, which
        // shows a type error, sets -1 and blocks the write.
        if(tbPort.Text != "")
        {
            try
            {
                esObj.Port = Convert.ToInt32(tbPort.Text);
            }catch(Exception)
            {
                lblError.Text = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "wrong.type", lblPort.Text.Replace(":", ""), LanguageCollection.getTextForID(lpwebfrontend.Language, 61));
                lblError.Visible = true;
                esObj.Port = -1;
                bSuccess = false;
            }
        }else
        {
            esObj.Port = -1;
        }
        // The remaining fields are still copied after a failed check, so the session object holds
        // them even though nothing is written.
        esObj.Account = tbAccount.Text;
        if(tbPassword.Text != "" && esObj.Password != tbPassword.Text) // The page never gets the password: an empty box keeps it
        {
            // A mismatch sets error text 29, replacing any port error shown earlier in this call.
            if(tbPassword.Text == tbRepetition.Text)
            {
                esObj.Password = tbPassword.Text;
            }else
            {
                lblError.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 29);
                lblError.Visible = true;
                bSuccess = false;
            }
        }
        esObj.Sender = tbSender.Text;

        // The configuration is written only if every check passed; success shows its message in
        // green.
        if(bSuccess)
        {
            if(esObj.WriteConfiguration())
            {
                lblError.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 363);
                lblError.ForeColor = System.Drawing.Color.ForestGreen;
                lblError.Visible = true;
            }else
            {
                lblError.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 362);
                lblError.Visible = true;
            }
        }

    }

    /// <summary>
    /// Back to Startpage.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void lbCancel_Click(object sender, EventArgs e)
    {
        log.Debug("EmailSets.Cancel called");
        // Leaves without writing; edits from an earlier failed save stay in the session object.
        Response.Redirect("Start.aspx");
    }
}
