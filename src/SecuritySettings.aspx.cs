/*
 * Code-behind for an admin page that edits security settings: a list of allowed IP addresses and a
 * password held in a SecuritySettings object, plus request limits for two pages whose settings
 * live in KeyGenerator.xml and SendCustomerInfo.xml. Page_Load checks the session user for the
 * "admin" role and redirects anyone else to Start.aspx. On the first request it reads the
 * configuration and fills the form. On a postback it runs the save or cancel action requested by
 * the master page, then fills the form again. Save writes the security configuration first, and
 * then writes the two XML files only if CheckInput passes.
 */
using System;
using System.Web;
using System.Web.UI;
using MelriRa;
using MKLanguageCollection;
using log4net;

public partial class frmSecuritySettings : ActivationServerPage
{
    private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    /// <summary>
    /// Frontend object taken from session state on each Page_Load; every text lookup uses its
    /// Language.
    /// </summary>
    private DraleLiaFrontend lpwebfrontend;
    private SecuritySettings ssObj = new SecuritySettings();
    /// <summary>
    /// Limit settings for the key generator page, read from and stored to
    /// pagecontent/KeyGenerator.xml.
    /// </summary>
    private DataPageSettings keygenerator = new DataPageSettings();
    /// <summary>
    /// Limit settings for sending customer info, read from and stored to
    /// pagecontent/SendCustomerInfo.xml.
    /// </summary>
    private DataPageSettings sendcustomerinfo = new DataPageSettings();

    /// <summary>
    /// Labels are filled before values, so the interval type lists can be built from the same
    /// language texts.
    /// </summary>
    private void FillForm()
    {
        FillLabels();
        FillTextBoxes();
    }

    private void FillLabels()
    {
        log.Debug("SecuSett.FillLabels called");
        lblHeader.Text = LanguageCollection.getTextForID(lpwebfrontend.Language,  28);
        lblSubHeader.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 391);
        lblInformation.Text = LanguageCollection.getTextForID(lpwebfrontend.Language,393);
        lblSave.Text = LanguageCollection.getTextForID(lpwebfrontend.Language,  72);
        lblCancel.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 34);
        lblIPAdresses.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 392);
        lblPassword.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 2);
        lblKeyGeneratorSettings.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 489);
        this.chkKeyGeneratorLimitation.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 505);
        this.lblKeyGeneratorEvery.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 506);

        lblSendCustomerInfoSettings.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 507);
        this.chkSendCustomerInfoLimitation.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 505);
        this.lblSendCustomerInfoEvery.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 506);

        this.chkHTTPS.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 109);
        this.lblPasswordKG.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 2);
    }

    private void FillTextBoxes()
    {
        log.Debug("SecuSett.FillTextBoxes called");
        // The stored passwords go into hidden fields, not into the password text boxes.
        tbIPAdresses.Text = ssObj.WebsiteActivation.RestrictedIPAddresses;
        hfTmp.Value = ssObj.WebsiteActivation.Password;

        // ReadSettings returns an empty string on success; any other text is an error message
        // shown at the end of this method.
        string result = keygenerator.ReadSettings(Server.MapPath("pagecontent/KeyGenerator.xml"), lpwebfrontend.Language);
        if (string.IsNullOrEmpty(result))
        {
            // The checkbox is ticked only for a positive interval. For example, Interval 0 or the
            // -1 written by Save both leave it unticked.
            chkKeyGeneratorLimitation.Checked = keygenerator.Interval > 0;
            tbKeyGeneratorInterval.Text = keygenerator.Interval.ToString();
            tbKeyGeneratorRequests.Text = keygenerator.MaxRequests.ToString();
            System.Web.UI.WebControls.ListItem item;
            // The list is cleared before it is rebuilt because FillForm also runs on every
            // postback.
            ddlKeyGeneratorIntervalType.Items.Clear();
            item = new System.Web.UI.WebControls.ListItem(LanguageCollection.getTextForID(lpwebfrontend.Language, 516), "1");
            ddlKeyGeneratorIntervalType.Items.Add(item);
            item = new System.Web.UI.WebControls.ListItem(LanguageCollection.getTextForID(lpwebfrontend.Language, 515), "2");
            ddlKeyGeneratorIntervalType.Items.Add(item);
            item = new System.Web.UI.WebControls.ListItem(LanguageCollection.getTextForID(lpwebfrontend.Language, 514), "3");
            ddlKeyGeneratorIntervalType.Items.Add(item);
            try
            {
                ddlKeyGeneratorIntervalType.SelectedValue = keygenerator.IntervalType.ToString();
            }
            catch (Exception) { }
            chkHTTPS.Checked = keygenerator.Https;
            hfTmpKG.Value = keygenerator.Password;
            // The customer info file is read only after the key generator file read without error,
            // so result holds the first failure message.
            result = sendcustomerinfo.ReadSettings(Server.MapPath("pagecontent/SendCustomerInfo.xml"), lpwebfrontend.Language);
            if (string.IsNullOrEmpty(result))
            {
                chkSendCustomerInfoLimitation.Checked = sendcustomerinfo.Interval > 0;
                tbSendCustomerInfoInterval.Text = sendcustomerinfo.Interval.ToString();
                tbSendCustomerInfoRequests.Text = sendcustomerinfo.MaxRequests.ToString();
                this.ddlSendCustomerInfoIntervalType.Items.Clear();
                item = new System.Web.UI.WebControls.ListItem(LanguageCollection.getTextForID(lpwebfrontend.Language, 516), "1");
                this.ddlSendCustomerInfoIntervalType.Items.Add(item);
                item = new System.Web.UI.WebControls.ListItem(LanguageCollection.getTextForID(lpwebfrontend.Language, 515), "2");
                this.ddlSendCustomerInfoIntervalType.Items.Add(item);
                item = new System.Web.UI.WebControls.ListItem(LanguageCollection.getTextForID(lpwebfrontend.Language, 514), "3");
                this.ddlSendCustomerInfoIntervalType.Items.Add(item);
                try
                {
                    ddlSendCustomerInfoIntervalType.SelectedValue = sendcustomerinfo.IntervalType.ToString();
                }
                catch (Exception) { }
            }
        }
        // Shows the message from whichever read failed.
        if (!string.IsNullOrEmpty(result))
        {
            lblError.Text = result;
            lblError.Visible = true;
        }
    }

    private void Save()
    {
        log.Debug("SecuSett.Save called");
        string ips = tbIPAdresses.Text.Trim().Replace(" ", "").Replace(',', ';');
        ssObj.WebsiteActivation.RestrictedIPAddresses = ips;

        // Takes the password straight from tbPassword, whatever that box holds.
        ssObj.WebsiteActivation.Password = tbPassword.Text;
        // The security configuration is written before any of the limits is checked, so it is
        // saved even when the limit fields are invalid.
        if (ssObj.WriteConfiguration())
        {
            lblInfo.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 428);
            lblInfo.Visible = true;
        }
        else
        {
            lblError.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 427);
            lblError.Visible = true;
        }
        // CheckInput returns false whenever lblError is visible, so an error from
        // WriteConfiguration above also stops the limits from being stored.
        if (CheckInput())
        {
            if (this.chkKeyGeneratorLimitation.Checked)
            {
                keygenerator.Interval = Convert.ToInt32(tbKeyGeneratorInterval.Text, 10);
            }
            else
            {
                // -1 marks "no limit". FillTextBoxes reads any value of 0 or less as an unticked
                // checkbox.
                keygenerator.Interval = -1;
            }
            // Requests and interval type are stored even when the limit is off. CheckInput has
            // already confirmed the request count parses.
            keygenerator.MaxRequests = Convert.ToInt32(tbKeyGeneratorRequests.Text, 10);
            keygenerator.IntervalType = Convert.ToInt32(ddlKeyGeneratorIntervalType.SelectedValue, 10);
            keygenerator.Https = chkHTTPS.Checked;
            keygenerator.Password = tbPasswordKG.Text;
            // StoreXml returns an empty string on success. The customer info file is written only
            // after this write succeeds.
            string result = keygenerator.StoreXml(Server.MapPath("pagecontent/KeyGenerator.xml"), lpwebfrontend.Language);
            if (string.IsNullOrEmpty(result))
            {
                if (this.chkSendCustomerInfoLimitation.Checked)
                {
                    sendcustomerinfo.Interval = Convert.ToInt32(this.tbSendCustomerInfoInterval.Text, 10);
                }
                else
                {
                    sendcustomerinfo.Interval = -1;
                }
                sendcustomerinfo.MaxRequests = Convert.ToInt32(this.tbSendCustomerInfoRequests.Text, 10);
                sendcustomerinfo.IntervalType = Convert.ToInt32(this.ddlSendCustomerInfoIntervalType.SelectedValue, 10);
                result = sendcustomerinfo.StoreXml(Server.MapPath("pagecontent/SendCustomerInfo.xml"), lpwebfrontend.Language);
            }
            if (!string.IsNullOrEmpty(result))
            {
                lblError.Text = result;
                lblError.Visible = true;
            }
        }
    }

    /// <summary>
    /// Checks each of the four numeric boxes, even when its limit checkbox is unticked. Each
    /// failure overwrites lblError.Text, so only the last bad field's message is shown.
    /// </summary>
    private bool CheckInput()
    {
        try
        {
            // The parsed value is thrown away. The call is made only to see whether
            // Convert.ToInt32 throws on text that isn't a base-10 integer.
            Convert.ToInt32(tbKeyGeneratorInterval.Text, 10);
        }
        catch (Exception)
        {
            lblError.Text = MelriRa.LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "wrong.type",
                LanguageCollection.getTextForID(lpwebfrontend.Language, 511) + " (" + LanguageCollection.getTextForID(lpwebfrontend.Language, 510) + ")");
            lblError.Visible = true;
        }
        try
        {
            Convert.ToInt32(tbKeyGeneratorRequests.Text, 10);
        }
        catch (Exception)
        {
            lblError.Text = MelriRa.LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "wrong.type",
                LanguageCollection.getTextForID(lpwebfrontend.Language, 512) + " (" + LanguageCollection.getTextForID(lpwebfrontend.Language, 510) + ")");
            lblError.Visible = true;
        }
        try
        {
            Convert.ToInt32(tbSendCustomerInfoInterval.Text, 10);
        }
        catch (Exception)
        {
            lblError.Text = MelriRa.LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "wrong.type",
                LanguageCollection.getTextForID(lpwebfrontend.Language, 511) + " ("+ LanguageCollection.getTextForID(lpwebfrontend.Language, 513) +")");
            lblError.Visible = true;
        }
        try
        {
            Convert.ToInt32(tbSendCustomerInfoRequests.Text, 10);
        }
        catch (Exception)
        {
            lblError.Text = MelriRa.LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "wrong.type",
                LanguageCollection.getTextForID(lpwebfrontend.Language, 512) + " (" + LanguageCollection.getTextForID(lpwebfrontend.Language, 513) + ")");
            lblError.Visible = true;
        }
        // Returns false if any earlier step made lblError visible, including a failure during Save
        // before this call.
        return !lblError.Visible;
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        // Reads the frontend object from session on every request, because instance fields do not
        // survive between requests.
        lpwebfrontend = (DraleLiaFrontend)Session["DraleLiaFrontend"];
        // The message labels are reset on each request so that a message from an earlier postback
        // does not stay on the page.
        lblError.Visible = false;
        lblError.Text = "";
        lblInfo.Visible = false;
        lblInfo.Text = "";
        bool isUserValid = true;
        isUserValid = base.IsUserValid(lpwebfrontend, "admin");

        log.Info("SecuritySettings.aspx");
        if (isUserValid)
        {
            // Master-page settings are applied on each valid request, postbacks included.
            Master.Theme = 2;
            this.Session["ShowLPWASSidebar"] = "true";

            if (!IsPostBack)
            {
                if (ssObj.ReadConfiguration())
                {
                    FillForm();
                }
                else
                {
                    lblError.Text = LanguageCollection.getTextForID(lpwebfrontend.Language,  426);
                    lblError.Visible = true;
                }
            }
            else
            {
                // The master page's buttons report the clicked action through BtnAction rather
                // than through separate click events.
                switch (Master.BtnAction)
                {
                    case "save":
                        lbSave_Click(sender, e);
                        break;
                    case "cancel":
                        lbCancel_Click(sender, e);
                        break;
                }
                // Cleared so the same action does not run again on the next postback.
                Master.BtnAction = string.Empty;
                // Refills the form after the action so the lists and values are shown again.
                FillForm();
            }
        }
        else
        {
            log.Debug("Access Denied!");
            // Response.Redirect with one argument ends the request, so nothing after this line
            // runs.
            Response.Redirect("Start.aspx?access=denied");
        }
    }

    protected void lbSave_Click(object sender, EventArgs e)
    {
        log.Debug("SecuSett.Save called");
        Save();
    }

    protected void lbCancel_Click(object sender, EventArgs e)
    {
        log.Debug("SecuSett.Cancel called");
        // Leaves without saving anything that was changed on the form.
        Response.Redirect("Start.aspx");
    }
}
