/*
 * Code-behind for a page where a user picks which columns show in two lists, activations and
 * requests, plus a module-name option, and saves the choice to a user record. On first load,
 * Page_Load fills the localized labels, decides whether another user's settings are being managed,
 * sets UserId, and then ticks the boxes from the stored settings. Save turns each ticked box back
 * into the text ID that labelled it and writes two ';'-joined ID lists to the record.
 * CheckTheBoxes reverses this by comparing localized texts with the labels, so labels must be
 * filled before boxes are checked. The frontend and database objects come from session state.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using KeyGenDays;
using log4net;
using MKLanguageCollection;
using PelteLin.NET;
using MelriRa;

public partial class DisplayFields : ActivationServerPage
{
    /// <summary>
    /// One logger shared by all instances of the page, named after the declaring type through
    /// reflection, so log output can be filtered by this class.
    /// </summary>
    private static ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

    /// <summary>
    /// Fetched again from Session on every request in Page_Load. It holds the logged-in user, the
    /// user being edited (user4settings), the user list and the current language used for every
    /// text lookup.
    /// </summary>
    private DraleLiaFrontend lpwebfrontend;
    /// <summary>
    /// Chooses the query strings the UserId setter builds for the password and settings links. It
    /// is set before UserId is assigned, because the setter reads it.
    /// </summary>
    private bool bManageUser;
    /// <summary>
    /// Database handle passed to storeInRecord; Page_Load keeps one per session and creates it only
    /// when the session has none.
    /// </summary>
    private SJDBProperty dbp;
    private string sUserID = "";

    #region common

    /// <summary>
    /// Setting this does more than store the ID: it loads the matching user into user4settings and
    /// rebuilds the two navigation links, so it must run after bManageUser has its final value for
    /// the request.
    /// </summary>
    private string UserId
    {
        get
        {
            return this.sUserID;
        }

        set
        {
            this.sUserID = value;
            // The user record is looked up by ID; a null or unknown ID leaves user4settings null
            // and triggers the redirect below.
            this.lpwebfrontend.user4settings = this.lpwebfrontend.Users.GetByID(this.sUserID);
            if (this.lpwebfrontend.user4settings == null)
            {
                // Response.Redirect with one argument ends the response, so when the ID is unknown
                // the link setup below does not run for this request.
                Response.Redirect("ManageUsers.aspx");
            }

            // In manage mode both links carry action=manage so the target pages also treat the
            // user as managed; otherwise only idUser is passed. For example, ID 42 in manage mode
            // gives "ChangePassword.aspx?action=manage&idUser=42".
            if (bManageUser)
            {
                this.hlChangePassword.NavigateUrl = "ChangePassword.aspx?action=manage&idUser=" + this.sUserID;
                this.hlUserSettings.NavigateUrl = "UserSettings.aspx?idUser=" + this.sUserID + "&action=manage";
            }
            else
            {
                this.hlChangePassword.NavigateUrl = "ChangePassword.aspx?idUser=" + this.sUserID;
                this.hlUserSettings.NavigateUrl = "UserSettings.aspx?idUser=" + this.sUserID;
            }
        }
    }

    /// <summary>
    /// Builds one list of text IDs per grid from the ticked boxes, in the fixed order of the checks
    /// below rather than the order on screen. It stores both lists and the module-name flag on the
    /// user record, writes the record to the database, and reports the outcome through lblInfo or
    /// lblError.
    /// </summary>
    private void Save()
    {
        // Holds the IDs for the activation list. Each box adds the same TextID that
        // FillLabelsActivation used for its label, which is what lets CheckTheBoxesActivation find
        // the box again later.
        ArrayList arrAct = new ArrayList();

        if (this.chkCheckLicenceDays.Checked)
        {
            arrAct.Add((int)TextID.CheckLicenceDays);
        }

        if (this.chkEntrykey.Checked)
        {
            arrAct.Add((int)TextID.Entrykey);
        }

        if (this.chkExternalGroup.Checked)
        {
            arrAct.Add((int)TextID.ExternalGroup);
        }

        if (this.chkExternalID.Checked)
        {
            arrAct.Add((int)TextID.ExternalID);
        }

        if (this.chkIsLocked.Checked)
        {
            arrAct.Add((int)TextID.IsLocked);
        }

        if (this.chkKeytype.Checked)
        {
            arrAct.Add((int)TextID.Keytype);
        }

        if (this.chkMaxTries.Checked)
        {
            arrAct.Add((int)TextID.MaxTrials);
        }

        if (this.chkModuleIDAct.Checked)
        {
            // ModuleIDModuleName and several other IDs also occur in the request list. That causes
            // no clash because the two lists are stored in separate fields.
            arrAct.Add((int)TextID.ModuleIDModuleName);
        }

        if (this.chkProjectnameAct.Checked)
        {
            arrAct.Add((int)TextID.Projectname);
        }

        if (this.chkTries.Checked)
        {
            arrAct.Add((int)TextID.Trials);
        }

        if (this.chkCustomerNameAct.Checked)
        {
            arrAct.Add((int)TextID.CustomerName);
        }

        if (this.chkEmailAct.Checked)
        {
            arrAct.Add((int)TextID.EmailAddress);
        }

        if (this.chkCreated.Checked)
        {
            arrAct.Add((int)TextID.Created);
        }

        if (this.chkResellerAct.Checked)
        {
            arrAct.Add((int)TextID.Reseller);
        }

        if (this.chkCountry.Checked)
        {
            arrAct.Add((int)TextID.Country);
        }

        log.Debug("DispFlds.Save: Activations wrote to List");

        // Request columns are collected the same way but kept apart from the activation list. With
        // none ticked, the list stays empty and an empty list is stored.
        ArrayList arrReq = new ArrayList();

        if (this.chkRequestTime.Checked)
        {
            arrReq.Add((int)TextID.RequestTime);
        }

        if (this.chkCustomername.Checked)
        {
            arrReq.Add((int)TextID.CustomerName);
        }

        if (this.chkEMail.Checked)
        {
            arrReq.Add((int)TextID.EmailAddress);
        }

        if (this.chkFileDate.Checked)
        {
            arrReq.Add((int)TextID.FileDate);
        }

        if (this.chkFileVersion.Checked)
        {
            arrReq.Add((int)TextID.FileVersion);
        }

        if (this.chkIPAddress.Checked)
        {
            arrReq.Add((int)TextID.IPAddress);
        }

        if (this.chkLicenceID.Checked)
        {
            arrReq.Add((int)TextID.LicenceID);
        }

        if (this.chkLPVersion.Checked)
        {
            arrReq.Add((int)TextID.LPVersion);
        }

        if (this.chkModuleID.Checked)
        {
            arrReq.Add((int)TextID.ModuleIDModuleName);
        }

        if (this.chkOEMname.Checked)
        {
            arrReq.Add((int)TextID.OEMname);
        }

        if (this.chkProjectname.Checked)
        {
            arrReq.Add((int)TextID.Projectname);
        }

        if (this.chkRequesttype.Checked)
        {
            arrReq.Add((int)TextID.Requesttype);
        }

        if (this.chkResult.Checked)
        {
            arrReq.Add((int)TextID.Result);
        }

        if (this.chkRunNo.Checked)
        {
            arrReq.Add((int)TextID.RunNo);
        }

        if (this.chkTheKey.Checked)
        {
            // The key box in the request list is labelled with TextID.Entrykey, the same ID
            // chkEntrykey uses in the activation list.
            arrReq.Add((int)TextID.Entrykey);
        }

        if (this.chkReseller.Checked)
        {
            arrReq.Add((int)TextID.Reseller);
        }

        if (this.chkVersion.Checked)
        {
            arrReq.Add((int)TextID.Version);
        }

        if (this.chkCallerType.Checked)
        {
            arrReq.Add((int)TextID.Callertype);
        }

        log.Debug("DispFlds.Save: Requests wrote to List");

        bool bOk;
        // A visible user dropdown means manage mode, so the managed user (user4settings) is
        // updated; otherwise the logged-in user's own record is changed. CheckTheBoxes uses the
        // same test when reading, so reads and writes use the same record.
        if (this.ddlUsers.Visible)
        {
            // Both lists are joined with ';' as the separator, which is the separator
            // String2ArrayList is given when the lists are read back. If Save ticks the
            // Projectname and Country activation boxes, the field gets those two IDs joined by
            // ';'.
            this.lpwebfrontend.user4settings.getFieldByName("DisplayFieldsWASActivation").AsString = DraleLiaFrontend.ArrayList2String(arrAct, ";");
            this.lpwebfrontend.user4settings.getFieldByName("DisplayFieldsWASRequest").AsString = DraleLiaFrontend.ArrayList2String(arrReq, ";");
            this.lpwebfrontend.user4settings.getFieldByName("ShowModulename").AsBoolean = this.chkShowModulename.Checked;
            // Only the boolean result of storeInRecord is used; it picks between the success
            // message and the error message below.
            bOk = this.lpwebfrontend.user4settings.storeInRecord(this.dbp);
        }
        else
        {
            this.lpwebfrontend.userloggedin.getFieldByName("DisplayFieldsWASActivation").AsString = DraleLiaFrontend.ArrayList2String(arrAct, ";");
            this.lpwebfrontend.userloggedin.getFieldByName("DisplayFieldsWASRequest").AsString = DraleLiaFrontend.ArrayList2String(arrReq, ";");
            this.lpwebfrontend.userloggedin.getFieldByName("ShowModulename").AsBoolean = this.chkShowModulename.Checked;
            bOk = this.lpwebfrontend.userloggedin.storeInRecord(this.dbp);
        }

        if (bOk)
        {
            log.Debug("DispFlds.Save successful!");
            // Text IDs 281 and 282 supply the localized success and failure messages; the two
            // labels were hidden and cleared at the start of Page_Load.
            this.lblInfo.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, 281);
            this.lblInfo.Visible = true;
            // The frontend is told only after a successful store, so a failed write does not
            // signal that the display fields changed.
            this.lpwebfrontend.DisplayFieldsChanged();
        }
        else
        {
            log.Debug("DispFlds.Save failed!");
            this.lblError.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, 282);
            this.lblError.Visible = true;
        }
    }
    #endregion common

    #region FillFields
    /// <summary>
    /// When the edited user has a non-empty name that differs from the logged-in user's name, the
    /// section headers get a suffix naming that user. It then fills the user dropdown through the
    /// frontend.
    /// </summary>
    private void FillCombos()
    {
        log.Debug("DispFlds.FillCombos");
        // ManageUser
        if (this.lpwebfrontend.user4settings.getFieldByName("Username").AsString != "" &&
            this.lpwebfrontend.user4settings.getFieldByName("Username").AsString != this.lpwebfrontend.userloggedin.getFieldByName("Username").AsString)
        {
            // Built from text ID 344 and the edited user's name, each with a leading space, and
            // appended to the existing header texts instead of replacing them.
            string strHeaderTo = " " +
                MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, 344) + " " +
                this.lpwebfrontend.user4settings.getFieldByName("Username").AsString;

            this.lblHeaderAct.Text += strHeaderTo;
            this.lblSubHeader.Text += strHeaderTo;
            this.lblGeneralHeader.Text += strHeaderTo;
        }

        this.lpwebfrontend.FillUserCombo(this.ddlUsers);
    }

    /// <summary>
    /// Sets the page heading, link texts, button captions and the general section from the current
    /// language. It runs only on the first load, so on postback the texts are not set again here.
    /// </summary>
    private void FillLabels()
    {
        log.Debug("DispFlds.FillLabels");

        // Headings
        this.lblHeader.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, 28);
        this.hlChangePassword.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, 10);
        this.hlUserSettings.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, 82);

        // Buttons
        this.lblSave.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, 72);
        this.lblCancel.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, 34);

        // General
        this.lblGeneralHeader.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, 581);
        // This checkbox's state is saved as the ShowModulename boolean rather than as a text ID in
        // either list.
        this.chkShowModulename.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, 582);
    }

    /// <summary>
    /// Each activation checkbox is labelled with the text for the same TextID that Save writes for
    /// it. CheckTheBoxesActivation matches stored IDs against these label texts, so the two
    /// mappings must stay in step.
    /// </summary>
    private void FillLabelsActivation()
    {
        log.Debug("DispFlds.FillLabelsActivation");

        this.lblHeaderAct.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, 149);
        this.lblInformation.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, 148);
        this.chkCheckLicenceDays.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, (int)TextID.CheckLicenceDays);
        this.chkProjectnameAct.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, (int)TextID.Projectname);
        this.chkExternalGroup.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, (int)TextID.ExternalGroup);
        this.chkModuleIDAct.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, (int)TextID.ModuleIDModuleName);
        this.chkExternalID.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, (int)TextID.ExternalID);
        this.chkKeytype.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, (int)TextID.Keytype);
        this.chkEntrykey.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, (int)TextID.Entrykey);
        this.chkIsLocked.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, (int)TextID.IsLocked);
        this.chkTries.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, (int)TextID.Trials);
        this.chkMaxTries.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, (int)TextID.MaxTrials);
        this.chkCustomerNameAct.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, (int)TextID.CustomerName);
        this.chkEmailAct.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, (int)TextID.EmailAddress);
        this.chkCreated.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, (int)TextID.Created);
        this.chkResellerAct.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, (int)TextID.Reseller);
        this.chkCountry.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, (int)TextID.Country);
    }

    /// <summary>
    /// Labels the request checkboxes in the same way as the activation ones; here too the TextID
    /// used for each label must be the one Save writes for that box.
    /// </summary>
    private void FillLabelsRequest()
    {
        log.Debug("DispFlds.FillLabelsRequest");

        this.lblSubHeader.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, 147);
        this.chkModuleID.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, (int)TextID.ModuleIDModuleName);
        this.chkProjectname.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, (int)TextID.Projectname);
        this.chkIPAddress.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, (int)TextID.IPAddress);
        this.chkLicenceID.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, (int)TextID.LicenceID);
        this.chkRequestTime.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, (int)TextID.RequestTime);
        this.chkEMail.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, (int)TextID.EmailAddress);
        this.chkTheKey.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, (int)TextID.Entrykey);
        this.chkRequesttype.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, (int)TextID.Requesttype);
        this.chkFileVersion.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, (int)TextID.FileVersion);
        this.chkResult.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, (int)TextID.Result);
        this.chkFileDate.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, (int)TextID.FileDate);
        this.chkLPVersion.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, (int)TextID.LPVersion);
        this.chkCustomername.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, (int)TextID.CustomerName);
        this.chkOEMname.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, (int)TextID.OEMname);
        this.chkRunNo.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, (int)TextID.RunNo);
        this.chkReseller.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, (int)TextID.Reseller);
        this.chkVersion.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, (int)TextID.Version);
        this.chkCallerType.Text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, (int)TextID.Callertype);
    }
    #endregion

    #region CheckTheBoxes
    /// <summary>
    /// Rebuilds all checkbox states from the stored settings: everything is cleared first, then the
    /// two lists tick their boxes, and finally the module-name flag is copied from whichever record
    /// the dropdown's visibility selects.
    /// </summary>
    private void CheckTheBoxes()
    {
        log.Debug("DispFlds.CheckTheBoxes");

        // Clearing first matters when switching users in the dropdown; otherwise boxes ticked for
        // the previous user would stay ticked.
        UncheckTheBoxes();
        CheckTheBoxesActivation();
        CheckTheBoxesRequest();

        if (this.ddlUsers.Visible)
        {
            this.chkShowModulename.Checked = this.lpwebfrontend.user4settings.getFieldByName("ShowModulename").AsBoolean;
        }
        else
        {
            this.chkShowModulename.Checked = this.lpwebfrontend.userloggedin.getFieldByName("ShowModulename").AsBoolean;
        }
    }

    /// <summary>
    /// Resets every checkbox in both sections and the module-name option so the checking methods
    /// only need to set boxes to true.
    /// </summary>
    private void UncheckTheBoxes()
    {
        log.Debug("DispFlds.UncheckTheBoxes");

        this.chkCheckLicenceDays.Checked = false;
        this.chkEntrykey.Checked = false;
        this.chkExternalGroup.Checked = false;
        this.chkExternalID.Checked = false;
        this.chkIsLocked.Checked = false;
        this.chkKeytype.Checked = false;
        this.chkMaxTries.Checked = false;
        this.chkModuleIDAct.Checked = false;
        this.chkProjectnameAct.Checked = false;
        this.chkTries.Checked = false;
        this.chkCustomerNameAct.Checked = false;
        this.chkEmailAct.Checked = false;
        this.chkCountry.Checked = false;

        this.chkRequestTime.Checked = false;
        this.chkCustomername.Checked = false;
        this.chkEMail.Checked = false;
        this.chkCreated.Checked = false;
        this.chkFileDate.Checked = false;
        this.chkFileVersion.Checked = false;
        this.chkIPAddress.Checked = false;
        this.chkLicenceID.Checked = false;
        this.chkLPVersion.Checked = false;
        this.chkModuleID.Checked = false;
        this.chkOEMname.Checked = false;
        this.chkProjectname.Checked = false;
        this.chkRequesttype.Checked = false;
        this.chkResult.Checked = false;
        this.chkRunNo.Checked = false;
        this.chkTheKey.Checked = false;
        this.chkReseller.Checked = false;
        this.chkVersion.Checked = false;
        this.chkCallerType.Checked = false;

        this.chkResellerAct.Checked = false;

        this.chkShowModulename.Checked = false;

    }

    /// <summary>
    /// Reads the stored activation ID list and turns each ID into its localized text. It then ticks
    /// the first activation checkbox whose label equals that text, so matching works through label
    /// text and not through the IDs themselves.
    /// </summary>
    private void CheckTheBoxesActivation()
    {
        log.Debug("DispFlds.CheckTheBoxesActivation");

        String text = "";
        ArrayList arr;
        if (this.ddlUsers.Visible)
        {
            arr = DraleLiaFrontend.String2ArrayList(this.lpwebfrontend.user4settings.getFieldByName("DisplayFieldsWASActivation").AsString, ";");
        }
        else
        {
            arr = DraleLiaFrontend.String2ArrayList(this.lpwebfrontend.userloggedin.getFieldByName("DisplayFieldsWASActivation").AsString, ";");
        }
        // An empty stored string yields no entries from String2ArrayList, so the loop does not run
        // and all boxes stay unchecked.
        for (int i = 0; i < arr.Count; i++)
        {
            // An entry that is not a number, or an ID the lookup cannot resolve, becomes empty
            // text, so one bad entry does not stop the remaining entries from being processed.
            try
            {
                text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, Convert.ToInt32(arr[i]));
            }
            catch (Exception)
            {
                text = "";
            }

            // Because this is an else-if chain, each entry ticks at most one box. An ID with no
            // matching label, for example one that only belongs to the request list, ticks
            // nothing.
            if (text == this.chkCheckLicenceDays.Text)
            {
                this.chkCheckLicenceDays.Checked = true;
            }
            else if (text == this.chkExternalGroup.Text)
            {
                this.chkExternalGroup.Checked = true;
            }
            else if (text == this.chkExternalID.Text)
            {
                this.chkExternalID.Checked = true;
            }
            else if (text == this.chkIsLocked.Text)
            {
                this.chkIsLocked.Checked = true;
            }
            else if (text == this.chkKeytype.Text)
            {
                this.chkKeytype.Checked = true;
            }
            else if (text == this.chkMaxTries.Text)
            {
                this.chkMaxTries.Checked = true;
            }
            else if (text == this.chkModuleIDAct.Text)
            {
                this.chkModuleIDAct.Checked = true;
            }
            else if (text == this.chkProjectnameAct.Text)
            {
                this.chkProjectnameAct.Checked = true;
            }
            else if (text == this.chkTries.Text)
            {
                this.chkTries.Checked = true;
            }
            else if (text == this.chkCustomerNameAct.Text)
            {
                this.chkCustomerNameAct.Checked = true;
            }
            else if (text == this.chkEmailAct.Text)
            {
                this.chkEmailAct.Checked = true;
            }
            else if (text == this.chkCreated.Text)
            {
                this.chkCreated.Checked = true;
            }
            else if (text == this.chkResellerAct.Text)
            {
                this.chkResellerAct.Checked = true;
            }
            else if (text == this.chkCountry.Text)
            {
                this.chkCountry.Checked = true;
            }
        }
    }

    /// <summary>
    /// Mirrors CheckTheBoxesActivation for the request list: stored IDs are turned into localized
    /// text and compared with the request checkbox labels, so only boxes labelled from the same IDs
    /// can be matched.
    /// </summary>
    private void CheckTheBoxesRequest()
    {
        log.Debug("DispFlds.CheckTheBoxesRequest");

        String text = "";
        ArrayList arr;
        if (this.ddlUsers.Visible)
        {
            arr = DraleLiaFrontend.String2ArrayList(this.lpwebfrontend.user4settings.getFieldByName("DisplayFieldsWASRequest").AsString, ";");
        }
        else
        {
            arr = DraleLiaFrontend.String2ArrayList(this.lpwebfrontend.userloggedin.getFieldByName("DisplayFieldsWASRequest").AsString, ";");
        }
        for (int i = 0; i < arr.Count; i++)
        {
            try
            {
                text = MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, Convert.ToInt32(arr[i]));
            }
            catch (Exception)
            {
                text = "";
            }

            if (text == this.chkRequestTime.Text)
            {
                this.chkRequestTime.Checked = true;
            }
            else if (text == this.chkCustomername.Text)
            {
                this.chkCustomername.Checked = true;
            }
            else if (text == this.chkEMail.Text)
            {
                this.chkEMail.Checked = true;
            }
            else if (text == this.chkFileDate.Text)
            {
                this.chkFileDate.Checked = true;
            }
            else if (text == this.chkFileVersion.Text)
            {
                this.chkFileVersion.Checked = true;
            }
            else if (text == this.chkIPAddress.Text)
            {
                this.chkIPAddress.Checked = true;
            }
            else if (text == this.chkLicenceID.Text)
            {
                this.chkLicenceID.Checked = true;
            }
            else if (text == this.chkLPVersion.Text)
            {
                this.chkLPVersion.Checked = true;
            }
            else if (text == this.chkModuleID.Text)
            {
                this.chkModuleID.Checked = true;
            }
            else if (text == this.chkOEMname.Text)
            {
                this.chkOEMname.Checked = true;
            }
            else if (text == this.chkProjectname.Text)
            {
                this.chkProjectname.Checked = true;
            }
            else if (text == this.chkRequesttype.Text)
            {
                this.chkRequesttype.Checked = true;
            }
            else if (text == this.chkResult.Text)
            {
                this.chkResult.Checked = true;
            }
            else if (text == this.chkRunNo.Text)
            {
                this.chkRunNo.Checked = true;
            }
            else if (text == this.chkReseller.Text)
            {
                this.chkReseller.Checked = true;
            }
            else if (text == this.chkVersion.Text)
            {
                this.chkVersion.Checked = true;
            }
            else if (text == this.chkCallerType.Text)
            {
                this.chkCallerType.Checked = true;
            }
        }
    }
    #endregion CheckTheBoxes

    #region Page Events
    // diese Methode wird ausgeführt wenn die gesamte Seite geladen ist.
    protected void Page_Load(object sender, EventArgs e)
    {
        // Frontend holen
        this.lpwebfrontend = (DraleLiaFrontend)Session["DraleLiaFrontend"];
        // The message labels are hidden and cleared at the start of every request, so a message
        // from Save appears only in the response to the postback that saved.
        this.lblError.Visible = false;
        this.lblError.Text = "";
        this.lblInfo.Visible = false;
        this.lblInfo.Text = "";

        // überprüfung ob User gültig ist
        base.IsUserValid(this.lpwebfrontend, "no");

        log.Info("DisplayFields.aspx");

        this.Master.Theme = 2;
        this.Session["ShowLPWASSidebar"] = "true";

        //Datenbankobjekt
        this.dbp = Session["dbp"] as SJDBProperty;
        // The database object is created from the configured connection string only when the
        // session holds none, and is then reused for later requests in the same session.
        if (this.dbp == null)
        {
            this.dbp = new SJDBProperty("", ASConfiguration.ConnectionString);
            Session["dbp"] = this.dbp;
        }

        // The first load labels everything before CheckTheBoxes, because checking compares stored
        // IDs with label texts. Postbacks skip this block and rely on the controls' posted state.
        if (!IsPostBack)
        {
            // Starte html-page-generation 'einmalig'
            this.FillLabels();
            this.FillCombos();
            this.FillLabelsActivation();
            this.FillLabelsRequest();
            // Manage mode comes only from the action query parameter. It decides the dropdown's
            // visibility, which later selects the record to read and write, and it must be set
            // before UserId so the setter builds the right links.
            if (Request.Params["action"] == "manage")
            {
                this.bManageUser = true;
                this.ddlUsers.Visible = true;
            }
            else
            {
                this.bManageUser = false;
                this.ddlUsers.Visible = false;
            }
            // Setting UserId loads the user named by idUser and redirects to ManageUsers.aspx if
            // the ID is missing or unknown, before any checkboxes are set.
            this.UserId = Request.Params["idUser"];
            this.CheckTheBoxes();
        }
        else
        {
            // On postback the master page reports which toolbar button was pressed; only "save"
            // and "cancel" are handled, and any other value does nothing.
            switch (this.Master.BtnAction)
            {
                case "save":
                    this.lbSave_Click(sender, e);
                    break;

                case "cancel":
                    this.lbCancel_Click(sender, e);
                    break;
            }

            // The action is reset after dispatch so a later postback from another control does not
            // run the same save or cancel again.
            this.Master.BtnAction = string.Empty;
        }
    }

    /// <summary>
    /// Thin handler so the master page's save action and a direct button click both go through
    /// Save.
    /// </summary>
    protected void lbSave_Click(Object sender, EventArgs e)
    {
        log.Debug("DispFlds.Save called");
        this.Save();
    }

    /// <summary>
    /// Leaves without saving; the redirect ends the response, so nothing on the page is changed.
    /// </summary>
    protected void lbCancel_Click(Object sender, EventArgs e)
    {
        log.Debug("DispFlds.Cancel called");
        Response.Redirect("Start.aspx");
    }

    /// <summary>
    /// Switches the edited user to the name picked in the dropdown and reloads that user's checkbox
    /// states.
    /// </summary>
    protected void ddlUsers_SelectedIndexChanged(object sender, EventArgs e)
    {
        log.Debug("DispFlds.Userlist changed");

        this.bManageUser = true;
        // The dropdown's value is treated as a username, and the record found is then fetched
        // again by its ID through the UserId setter.
        this.lpwebfrontend.user4settings = this.lpwebfrontend.Users.GetByUsername(this.ddlUsers.SelectedValue);
        // Going through the setter rebuilds the links with manage-mode query strings, because
        // bManageUser was set to true just above.
        this.UserId = this.lpwebfrontend.user4settings.getFieldByName("idUser").AsString;
        // Uses the same rule as FillCombos: the header suffix is added only for a named user other
        // than the one logged in, and it is appended to the current header text.
        if (this.lpwebfrontend.user4settings.getFieldByName("Username").AsString != "" &&
            this.lpwebfrontend.user4settings.getFieldByName("Username").AsString != this.lpwebfrontend.userloggedin.getFieldByName("Username").AsString)
        {
            string strHeaderTo = " " +
                MKLanguageCollection.LanguageCollection.getTextForID(this.lpwebfrontend.Language, 344) + " " +
                this.lpwebfrontend.user4settings.getFieldByName("Username").AsString;

            this.lblHeaderAct.Text += strHeaderTo;
            this.lblSubHeader.Text += strHeaderTo;
            this.lblGeneralHeader.Text += strHeaderTo;
        }
        // Clears and re-ticks every box from the newly selected user's stored lists and
        // module-name flag.
        this.CheckTheBoxes();
    }
    #endregion Page Events
}
