/*
 * Runs the password change page for a signed-in user, or for another user when opened with
 * action=manage. Page_Load takes the frontend object and a database wrapper from the session and
 * sets the page's visibility mode with Disabling. On a first request it loads the target user
 * through the UserId setter and fills the labels and controls. On postbacks it sends the master
 * page's button action to Save or Cancel. Save validates through checkInput and ValidatePassword,
 * checks the old password with a query, writes the new settings through user4settings and
 * redirects to Start.aspx on success.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.Profile;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.SessionState;
using log4net;
using MelriRa;
using BrimeVik;


public partial class ChangePassword : ActivationServerPage, System.Web.SessionState.IRequiresSessionState
{
    #region members

    /// <summary>
    /// One logger shared by all instances of the page, named after the declaring type.
    /// </summary>
    private static ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    /// <summary>
    /// Taken from Session["DraleLiaFrontend"] at the start of each request; holds the logged-in
    /// user, the user being edited (user4settings), the language and the forced-change flag.
    /// </summary>
    private DraleLiaFrontend lpwebfrontend;

    /// <summary>
    /// Set only through the UserId property, so the setter's side effects always run with it.
    /// </summary>
    private string sUserID = "";                                                //UserID 
    /// <summary>
    /// A page instance lives for one request, so this is false unless Page_Load or
    /// ddlUsers_SelectedIndexChanged sets it before UserId is assigned.
    /// </summary>
    private bool bManageUser;

    #endregion

    /// <summary>
    /// Database wrapper cached in the session across requests; Save closes it after use but keeps
    /// the instance.
    /// </summary>
    PelteLin.NET.SJDBProperty dbp;

    #region properties

    protected new DefaultProfile Profile
    {
        get { return (DefaultProfile)Context.Profile; }
    }

    protected new ASP.global_asax ApplicationInstance
    {
        get { return (ASP.global_asax)(this.Context.ApplicationInstance); }
    }

    /// <summary>
    /// Typed access to the master page, whose Theme and BtnAction this page reads and writes.
    /// </summary>
    public new ASMaster Master
    {
        get
        {
            return ((ASMaster)(base.Master));
        }
    }

    private string UserId
    {
        get { return sUserID; }
        set
        {
            sUserID = value;
            // Reloads the edited user by ID. A missing ID, or one that finds no user, sends the
            // browser back to ManageUsers.aspx.
            lpwebfrontend.user4settings = lpwebfrontend.Users.GetByID(sUserID);
            if (lpwebfrontend.user4settings == null)
            {
                Response.Redirect("ManageUsers.aspx");
            }
            // In manage mode both links carry action=manage, so the target pages keep working on
            // the selected user.
            if (bManageUser)
            {
                hlUserSettings2.NavigateUrl = "UserSettings.aspx?idUser=" + sUserID + "&action=manage";
                hlCustomizeViewAndModifyScreen.NavigateUrl = "DisplayFields.aspx?action=manage&idUser=" + sUserID;
            }
            else
            {
                hlUserSettings2.NavigateUrl = "UserSettings.aspx?idUser=" + sUserID;
                hlCustomizeViewAndModifyScreen.NavigateUrl = "DisplayFields.aspx?idUser=" + sUserID;
            }
        }
    }

    #endregion

    #region population

    /// <summary>
    /// Checks input; in case of bad input it provides the error hints
    /// </summary>
    /// <returns>false in case of error otherwise true</returns>
    private bool checkInput()
    {
        // action in case of save

        if (DraleLiaFrontend.IsValidString(tbOldPassword.Text)
             && DraleLiaFrontend.IsValidString(tbNewPassword.Text)
             && DraleLiaFrontend.IsValidString(tbRepetition.Text)
             && ValidatePassword(tbNewPassword.Text)
             )
        {
            // All three fields are valid and the new password passed ValidatePassword, so only the
            // match and the admin email rule are left.
            if (tbNewPassword.Text == tbRepetition.Text)
            {
                // An admin who is forced to change the password must also enter a valid email,
                // because Save writes tbEmail into the record only in that case.
                if (lpwebfrontend.IsPasswordRequired &&
                    lpwebfrontend.user4settings.getFieldByName("Username").AsString == "admin" &&
                    (!DraleLiaFrontend.IsValidString(tbEmail.Text) || !DraleLiaFrontend.IsEmail(tbEmail.Text)))
                {
                    log.Debug("ChngPwd: wrong email");
                    lblError.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 261);
                    lblError.Visible = true;
                }
            }
            else
            {
                log.Debug("ChngPwd: new password != repetition");
                lblError.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 29);
                lblError.Visible = true;
            }

        }
        else if (lblError.Text == "")
        {
            // ValidatePassword may already have set a more specific text; this generic text is
            // used only when lblError is still empty.
            log.Debug("ChngPwd: entries not valid");
            lblError.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 31);
            lblError.Visible = true;
        }
        // The result comes from lblError, which Page_Load resets on every request. For example, a
        // 4-character new password makes ValidatePassword set the label, so this returns false and
        // the generic text is skipped.
        return !lblError.Visible;
    }

    /// <summary>
    /// Checks input and stores input in db. Provides error message if an error has occured
    /// </summary>
    private void Save()
    {
        // Set only when the stored language differs from the selected one, so menus and labels are
        // rebuilt only when needed.
        bool bLanguageChanged = false;
        try
        {

            if (checkInput())
            {
                string pwd, pwdnew;
                // Both passwords are stored as SHA1 hashes from FormsAuthentication. An empty old
                // password stays an empty string instead of being hashed.
                if (tbOldPassword.Text != "")
                    pwd = FormsAuthentication.HashPasswordForStoringInConfigFile(tbOldPassword.Text, "sha1");
                else
                    pwd = "";
                pwdnew = FormsAuthentication.HashPasswordForStoringInConfigFile(tbNewPassword.Text, "sha1");

                // check old password

                string sUsername = lpwebfrontend.user4settings.getFieldByName("Username").AsString ?? "";
                // The username's single quotes are doubled before it goes into the literal; pwd is
                // a hex hash. A row with a NULL Password also matches, so a user without a stored
                // password passes with any old password.
                bool bOldOk = dbp.existsRecord("select * from tblUser where Username = N'" + sUsername.Replace("'", "''") + "' and (Password = N'" + pwd + "' or Password is null)");
                if (bOldOk)
                {

                    // changing password

                    lpwebfrontend.user4settings.getFieldByName("ChangePassword").AsBoolean = false;
                    // Clears the forced-change flag and stores the hash of the new password on the
                    // in-memory record; nothing reaches the database until storeInRecord runs.
                    lpwebfrontend.user4settings.getFieldByName("Password").AsString = pwdnew;

                    // changing language

                    if (lpwebfrontend.user4settings.getFieldByName("Language").AsString != ddlLanguages.SelectedValue)
                        bLanguageChanged = true;
                    // Language and DateFormat are saved together with the password from the two
                    // drop-downs that FillControls filled.
                    lpwebfrontend.user4settings.getFieldByName("Language").AsString = ddlLanguages.SelectedValue;
                    lpwebfrontend.user4settings.getFieldByName("DateFormat").AsString = ddlDateFormat.SelectedValue;
                    // Uses the same condition as the email rule in checkInput, so the email is
                    // written only when it was validated.
                    if (lpwebfrontend.IsPasswordRequired && lpwebfrontend.user4settings.getFieldByName("Username").AsString == "admin")
                    {
                        lpwebfrontend.user4settings.getFieldByName("Email").AsString = tbEmail.Text;
                    }
                    // Writes all the changed fields in one call; on false the record is left
                    // unsaved and a localized error is shown.
                    if (lpwebfrontend.user4settings.storeInRecord(dbp))
                    {
                        // Lifts the forced-change mode and turns the sidebar and tabs back on
                        // before leaving for Start.aspx.
                        lpwebfrontend.IsPasswordRequired = false;
                        if (bLanguageChanged)
                        {
                            lpwebfrontend.ReloadMenues();
                            FillLabels();
                        }
                        Session["EnableLPWASSidebar"] = "true";
                        Session["EnableLPWASTabs"] = "true";
                        Response.Redirect("Start.aspx");
                    }
                    else
                    {
                        lblError.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 284);
                        lblError.Visible = true;
                    }
                }
                else
                {
                    log.Debug("ChngPwd: old password not correct");
                    lblError.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 30);
                    lblError.Visible = true;
                }
            }
        }
        catch (Exception ex)
        {
            // Any failure in validation, hashing, the query or storing ends here with a logged
            // error and a localized message.
            log.Error("ChangePassword.Save causes an exception:", ex);
            lblError.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 284);
            lblError.Visible = true;
        }
        finally
        {
            // Runs on every path, so the session-cached connection is not left open between
            // requests.
            if(dbp != null && dbp.Open)
                dbp.close();
        }
    }

    /// <summary>
    /// fills labels
    /// </summary>
    private void FillLabels()
    {
        // Sets every static text from the language table using the frontend's current language.
        // Save calls it again after a language change.
        log.Debug("ChngPwd: FillLabels");

        lblHeader.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 28);
        hlUserSettings2.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 82);
        hlCustomizeViewAndModifyScreen.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 84);
        LabelOldPwd.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 23);
        LabelNewPwd.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 24);
        LabelRep.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 25);
        lblUsername.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 1);
        lblSubHeader.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 22);
        lblEmail.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 45);
        lblSave.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 72);
        lblCancel.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 34);
        RequiredFieldValidatorNewPassword.ErrorMessage = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 27);
        RequiredFieldValidatorRepetition.ErrorMessage = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 27);
        lblInformation.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 144);
        lblLanguage.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 206);
        lblDateFormat.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 81);
    }

    /// <summary>
    /// fills controls
    /// </summary>
    private void FillControls()
    {
        log.Debug("ChngPwd: FillControls");

        // Shows the edited user's name; ValidatePassword later reads this label to reject
        // passwords that contain the username.
        lblUsernameTxt.Text = lpwebfrontend.user4settings.getFieldByName("Username").AsString;
        // The sub header gets a suffix with the username only when the edited user is someone
        // other than the logged-in user.
        if ((lpwebfrontend.user4settings.getFieldByName("Username").AsString != "") && (lpwebfrontend.user4settings.getFieldByName("Username").AsString != lpwebfrontend.userloggedin.getFieldByName("Username").AsString))
        {
            lblSubHeader.Text = lblSubHeader.Text + " " + MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 344) + " " + lpwebfrontend.user4settings.getFieldByName("Username").AsString;
        }

        // Fills the user list, which Page_Load shows only in manage mode.
        lpwebfrontend.FillUserCombo(ddlUsers);

        tbEmail.Text = lpwebfrontend.user4settings.getFieldByName("eMail").AsString;

        // The language list is rebuilt from the language collection each time, with the short name
        // as the value stored in the user's Language field.
        ddlLanguages.Items.Clear();
        for (int i = 0; i < MKLanguageCollection.LanguageCollection.Languages.Count; i++)
        {
            ListItem item = new ListItem();
            item.Value = MKLanguageCollection.LanguageCollection.Languages[i].ShortName;
            item.Text = MKLanguageCollection.LanguageCollection.Languages[i].Name;
            ddlLanguages.Items.Add(item);
        }
        try
        {
            // Assigning a SelectedValue that is not in the list throws, so an unknown stored
            // language keeps the default selection.
            ddlLanguages.SelectedValue = lpwebfrontend.user4settings.getFieldByName("Language").AsString;
        }
        catch (Exception) { }

        // Today's parts without zero padding make the sample text of each format. For day 7 of
        // month 3, the options read 3/7/year, 7/3/year and 7.3.year.
        string sDay, sMonth, sYear;
        sDay = System.DateTime.Now.Day.ToString();
        sMonth = System.DateTime.Now.Month.ToString();
        sYear = System.DateTime.Now.Year.ToString();

        ddlDateFormat.Items.Clear();

        ListItem item1 = new ListItem();
        item1.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 183) + ": " + sMonth + "/" + sDay + "/" + sYear;
        item1.Value = "MM/DD/YYYY";
        ddlDateFormat.Items.Add(item1);

        ListItem item2 = new ListItem();
        item2.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 184) + ": " + sDay + "/" + sMonth + "/" + sYear;
        item2.Value = "DD/MM/YYYY";
        ddlDateFormat.Items.Add(item2);

        ListItem item3 = new ListItem();
        item3.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 185) + ": " + sDay + "." + sMonth + "." + sYear;
        item3.Value = "DD.MM.YYYY";
        ddlDateFormat.Items.Add(item3);

        try
        {
            // As with the language, an unknown stored format is ignored and the first option stays
            // selected.
            ddlDateFormat.SelectedValue = lpwebfrontend.user4settings.getFieldByName("DateFormat").AsString;
        }
        catch (Exception) { }
    }

    /// <summary>
    /// disables modifications in case a password change is required
    /// </summary>
    private void Disabling()
    {
        // While a change is forced, the links to other settings pages are disabled and the sidebar
        // and tabs are switched off through the session.
        hlUserSettings2.Enabled = !lpwebfrontend.IsPasswordRequired;
        hlCustomizeViewAndModifyScreen.Enabled = !lpwebfrontend.IsPasswordRequired;

        if (lpwebfrontend.IsPasswordRequired)
        {
            Session["EnableLPWASSidebar"] = "false";
            Session["EnableLPWASTabs"] = "false";
            // In forced mode the extra info block is shown and the old password row is hidden. The
            // normal mode does the reverse.
            divAddInfo.Style.Remove("display");
            divOldPwd.Style.Add("display", "none");
        }
        else
        {
            Session["EnableLPWASSidebar"] = "true";
            Session["EnableLPWASTabs"] = "true";
            divAddInfo.Style.Add("display", "none");
            divOldPwd.Style.Remove("display");
        }

        // The email row is shown only while the edited user has no stored email.
        if (string.IsNullOrEmpty(lpwebfrontend.user4settings.getFieldByName("Email").AsString))
        {
            divEmail.Style.Remove("display");
        }
        else
        {
            divEmail.Style.Add("display", "none");
        }
    }

    #endregion

    protected void Page_Load(object sender, EventArgs e)
    {
        // Later code uses this without a null check, so the session must already hold the
        // frontend.
        lpwebfrontend = (DraleLiaFrontend)Session["DraleLiaFrontend"];

        // Resetting the labels here is what lets checkInput and Save read lblError.Visible as the
        // error state of this request only.
        lblError.Visible = false;
        lblError.Text = "";
        lblInfo.Visible = false;
        lblInfo.Text = "";

        IsUserValid(lpwebfrontend, "no");
        log.Info("ChangePassword.aspx");

        Master.Theme = 2;
        Session["ShowLPWASSidebar"] = "true";

        // create a database connection
        dbp = Session["dbp"] as PelteLin.NET.SJDBProperty;
        // A connection wrapper is created once per session from the configured connection string
        // and reused afterwards.
        if (dbp == null)
        {
            dbp = new PelteLin.NET.SJDBProperty("", ASConfiguration.ConnectionString);
            Session["dbp"] = dbp;

        }

        // Runs on every request and before the UserId assignment below, so on a first request it
        // reads the user4settings the session frontend already holds.
        Disabling();
        if (!IsPostBack)
        {

            // bManageUser has to be set before UserId, because the setter builds the link URLs
            // from it.
            if (Request.Params["action"] == "manage")
            {
                bManageUser = true;
                ddlUsers.Visible = true;
            }
            else
            {
                bManageUser = false;
                ddlUsers.Visible = false;
            }

            // The setter loads the user and may redirect, so labels and controls are filled only
            // after it.
            UserId = Request.Params["idUser"];
            
            FillLabels();
            FillControls();
        }
        else
        {
            // Button clicks reach the page as a string on the master page rather than through
            // control events.
            switch (Master.BtnAction)
            {
                case "save":
                    {
                        lbSave_Click(sender, e);
                        break;
                    }
                case "cancel":
                    {
                        lbCancel_Click(sender, e);
                        break;
                    }
                default:
                    break;
            }
        }
        // Cleared on every request so an old action does not fire again on a later postback.
        Master.BtnAction = string.Empty;
    }

    #region Eventhandler

    /// <summary>
    /// method called when save should happen; first it checks input and stores db andMK web. Then it redirects to Start.aspx
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void lbSave_Click(object sender, System.EventArgs e)
    {
        log.Debug("ChngPwd.Save called");
        Save();
    }

    /// <summary>
    /// does nothing else but to redirect to Start.aspx if user is not forced to change password
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void lbCancel_Click(object sender, System.EventArgs e)
    {
        log.Debug("ChngPwd.Cancel called");
        // A forced change cannot be skipped: Cancel shows a localized error instead of leaving the
        // page.
        if (!lpwebfrontend.IsPasswordRequired)
            Response.Redirect("Start.aspx");
        else
        {
            lblError.Text = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "specify.field", MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 2));
            lblError.Visible = true;
        }
    }

    /// <summary>
    /// method called when logout button is pressed
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void lbLogout_Click(object sender, System.EventArgs e)
    {
        log.Debug("Logout");
        // Ends the whole session, which drops the frontend and the cached connection, before
        // returning to the login page.
        Session.Abandon();
        Response.Redirect("Login.aspx");
    }

    /// <summary>
    /// method called when user in admin mode selects user from drop down list. In this case the inserted data should be stored for the selected user
    /// first of all the concret user is searched and his id is retrieved, which is used to set the new ID
    /// second the setting for the current user are fetched und written in controls
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void ddlUsers_SelectedIndexChanged(Object sender, EventArgs e)
    {
        log.Debug("ChngPwd.Userlist changed");

        // A selection is only possible in manage mode, so the flag is restored for the UserId
        // setter's link URLs.
        bManageUser = true;
        lpwebfrontend.user4settings = lpwebfrontend.Users.GetByUsername(ddlUsers.SelectedValue);
        // Finds the user by the selected username, then sets UserId to its ID, which loads the
        // record again by ID and updates the links.
        UserId = lpwebfrontend.user4settings.getFieldByName("idUser").AsString;
        // append username to sub header
        if ((lpwebfrontend.user4settings.getFieldByName("Username").AsString != "") && (lpwebfrontend.user4settings.getFieldByName("Username").AsString != lpwebfrontend.userloggedin.getFieldByName("Username").AsString))
        {
            // The suffix is added to the current sub header text.
            lblSubHeader.Text = lblSubHeader.Text + " " + MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 344) + " " + lpwebfrontend.user4settings.getFieldByName("Username").AsString;
        }

        FillControls();
    }

    #endregion

    #region checks

    /// <summary>
    /// This function checks if the given password fullfills some requestments. If some problesm occur, the user has to enter a new one.
    /// </summary>
    /// <param name="Value">new password which has been given by the user</param>
    /// <returns>Success (success) Failure (false)</returns>
    private bool ValidatePassword(String Value)
    {
        log.Debug("ChngPwd: ValidatePassword");
        // Checks run in order and only the first failure sets the message. For example, "abc1"
        // fails on length, and "Xanna12" for user "anna" fails on the case-insensitive username
        // check.
        bool result = true;
        if (Value.Length < 5)
        {
            lblError.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 145);
            lblError.Visible = true;
            result = false;
        }
        else if (Value.ToLower().LastIndexOf(lblUsernameTxt.Text.ToLower()) != -1)
        {
            lblError.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 146);
            lblError.Visible = true;
            result = false;
        }
        return result;
    }
    #endregion
}
