/*
 * Serves the administration page where a user account is created, edited or deleted, and where the
 * user's password is reset, IP access list is kept and projects are assigned. Page_Load lets only
 * admins in. It takes the session's frontend object and a shared database handle from session. On
 * the first request it fills labels, fields and combos. On a postback it runs the action the
 * master page reports in BtnAction. The ID "-1" marks a form for a new user. The UserId setter
 * keeps the frontend's user4settings and the subpage links in step with the current ID. Save,
 * delete and reset all read that state. The AjaxPro methods at the end read session themselves and
 * change a user's project assignments.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web.UI;
using System.Web.UI.WebControls;
using MelriRa;
using DraleLia;
using PelteLin.NET;

public partial class ManageUser : ActivationServerPage
{
    /// <summary>
    /// One static logger for the page type, shared by all requests.
    /// </summary>
    private static log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

    /// <summary>
    /// Read from Session["DraleLiaFrontend"] at the start of Page_Load and of each Ajax method. It
    /// carries the cached Users list, the edited user (user4settings), the logged-in user and the
    /// display language.
    /// </summary>
    private DraleLiaFrontend lpwebfrontend;
    /// <summary>
    /// Database handle kept in Session["dbp"], so one object is reused across this session's
    /// requests. It is created on first need by Page_Load or AssignProjects.
    /// </summary>
    private SJDBProperty dbp;
    /// <summary>
    /// Backing field for UserId. "" means no user, and FillTextBoxes then does nothing. "-1" means
    /// the new-user form. Page_Load writes it directly for new users so the setter's lookup is
    /// skipped.
    /// </summary>
    private string sUserID = "";

    /// <summary>
    /// The getter is plain, but the setter also loads the user object and rewrites three links, so
    /// assign it only when that lookup is wanted.
    /// </summary>
    private string UserId
    {
        get
        {
            return sUserID;
        }
        set
        {
            sUserID = value;
            // a user added since the list was read: read it again
            if (lpwebfrontend.Users.GetByID(sUserID) == null) lpwebfrontend.Users = null;
            // user4settings is the object that FillTextBoxes, FillCombos, SaveUser, DeleteUser and
            // the Ajax methods all read, so each assignment here switches the whole page to that
            // user.
            lpwebfrontend.user4settings = lpwebfrontend.Users.GetByID(sUserID);
            // Links to the subpages carry the ID in the query string. They are rebuilt on every
            // postback, because Page_Load assigns UserId each time.
            hlUserSettings2.NavigateUrl = "UserSettings.aspx?idUser=" + sUserID + "&action=manage";
            hlCustomizeViewAndModifyScreen.NavigateUrl = "DisplayFields.aspx?action=manage&idUser=" + sUserID;
            hlChangePassword.NavigateUrl = "ChangePassword.aspx?action=manage&idUser=" + sUserID;
        }
    }

    /// <summary>
    /// Marks all of the user's project assignments for deletion and stores them first, then stores
    /// the user itself in the delete state. Either failure throws into the catch, which logs it and
    /// shows a localized message built from the names in the form. The connection is closed in
    /// finally on every path.
    /// </summary>
    private void DeleteUser()
    {
        try
        {
            // dbp is opened here and closed in finally, only when its Open flag says it is open.
            dbp.open("", "");
            LPWASUser user;
            // If no user was loaded, the ID saved in the hidden field is used to look the user up
            // in the cached list.
            if (lpwebfrontend.user4settings == null)
            {
                user = lpwebfrontend.Users.GetByID(hfUserId.Value);
            }
            else
            {
                user = lpwebfrontend.user4settings;
            }
            // Project rows go first; the user row follows only once they were stored without
            // error.
            user.Projects.setAllDel();
            if (!user.Projects.storeCollInDB(dbp))
            {
                throw new Exception("Store in db failed!");
            }
            // The user is given the same delete state the project collection received from
            // setAllDel before its record is stored.
            user.State = PelteLinConstants.OS_DELETE;
            if (!user.storeInRecord(dbp))
            {
                throw new Exception("Store in db failed!");
            }
        }
        catch (Exception ex)
        {
            log.Error("Error while deleting user: ", ex);
            lblError.Text = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "delete.failed", tbFirstName.Text, tbLastName.Text, tbUsername.Text);
            lblError.Visible = true;
        }
        finally
        {
            if (dbp.Open)
            {
                dbp.close();
            }
        }
        // The redirect sits after the try block, so the ThreadAbortException from
        // Response.Redirect(url) is not caught and reported as a failed delete. The redirect
        // happens only when no error was shown.
        if (!lblError.Visible)
        {
            Response.Redirect("ManageUsers.aspx");
        }
    }

    /// <summary>
    /// Adds to the user's access lists a new list "ValidIPAddresses" with the addresses of the IP
    /// address box (separated by ',' or ';').
    /// </summary>
    private AccessList AddValidIPAddresses(LPWASUser user)
    {
        AccessList accessList = new AccessList();
        // The new list is initialised against the user's collection before its fields are set.
        accessList.initObject(user.AccessLists);
        accessList.getFieldByName("Name").AsString = "ValidIPAddresses";
        accessList.getFieldByName("isBlacklist").AsBoolean = false;
        accessList.getFieldByName("Internal").AsBoolean = true;
        accessList.getFieldByName("Type").AsInteger = AccessList.Type_IPAddress;
        // The list joins the collection before its items are added. Nothing is written to the
        // database here; callers store it with AccessLists.storeCollInDB and then AssignToUser.
        user.AccessLists.Add(accessList);
        string[] addresses = tbIPAddress.Text.Replace(",", ";").Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
        foreach (string address in addresses)
        {
            accessList.AccessListItems.AddValue(address);
        }
        return accessList;
    }

    /// <summary>
    /// Validates the form and, if it passes, creates a new user (UserId "-1") or updates the loaded
    /// user4settings. Outcomes are reported through lblInfo/lblError. FillCombos runs at the end on
    /// both paths to rebuild the drop-down lists.
    /// </summary>
    private void SaveUser()
    {
        // CheckInput has already set lblError for the failing check, so nothing more is shown
        // here.
        if (!CheckInput())
        {
            return;
        }

        if (UserId == "-1")
        {
            log.Debug("MngUsr.Save new LPWASUser");
            LPWASUser user = new LPWASUser();
            user.initObject(lpwebfrontend.Users);
            user.getFieldByName("Alias").AsString = tbAlias.Text;
            user.getFieldByName("Email").AsString = tbEmail.Text;
            user.getFieldByName("Firstname").AsString = tbFirstName.Text;
            user.getFieldByName("Lastname").AsString = tbLastName.Text;
            user.getFieldByName("Username").AsString = tbUsername.Text;
            user.getFieldByName("Language").AsString = ddlLanguages.SelectedValue;
            user.getFieldByName("IsActive").AsBoolean = chkActive.Checked;
            user.getFieldByName("IsAdministrator").AsBoolean = chkAdminUser.Checked;
            user.getFieldByName("ViewAndModify").AsBoolean = chkViewAndModify.Checked;
            user.getFieldByName("Tools").AsBoolean = chkCanTools.Checked;
            user.getFieldByName("CreateKeys").AsBoolean = chkCreateKeys.Checked;
            user.getFieldByName("Reports").AsBoolean = chkReports.Checked;
            user.getFieldByName("DefaultProject").AsString = ddlDefaultProject.SelectedValue;
            // New users start with fixed grid settings and display field lists, stored exactly as
            // written.
            user.getFieldByName("GridFontSize").AsString = "10pt";
            user.getFieldByName("GridRowCount").AsInteger = 50;
            user.getFieldByName("DisplayFieldsWASRequest").AsString = "100;38;45;47;46;85;68;69;39;493;496;492";
            user.getFieldByName("DisplayFieldsWASActivation").AsString = "39;35;37;36;46;85;70;89;492;203;38;45";
            user.getFieldByName("DateFormat").AsString = "DD/MM/YYYY";
            // Administrators always get AllProjects. For example, with admin checked and
            // all-projects unchecked the field becomes true.
            user.getFieldByName("AllProjects").AsBoolean = chkAllProjects.Checked || user.getFieldByName("IsAdministrator").AsBoolean;
            user.getFieldByName("ShowModulename").AsBoolean = true;
            // An empty box leaves the field unset. A filled box already parsed as a base-10 Int32
            // in CheckSessionTimeout, so Convert cannot throw here.
            if (!string.IsNullOrEmpty(tbSessionTimeout.Text))
            {
                user.getFieldByName("SessionTimeout").AsInteger = Convert.ToInt32(tbSessionTimeout.Text, 10);
            }
            if (user.storeInRecord(dbp))
            {
                // The access list is handled only after the user row is stored, because
                // AssignToUser is given the user's idUser. This path uses no transaction, so the
                // user row stays stored even when this step fails.
                if (!string.IsNullOrEmpty(tbIPAddress.Text))
                {
                    AddValidIPAddresses(user);
                    // Short-circuit: AssignToUser runs only when storing the list succeeded.
                    if (!user.AccessLists.storeCollInDB(dbp) || !user.AccessLists.AssignToUser(dbp, user.getFieldByName("idUser").AsString))
                    {
                        log.Error("Unable to store access list for customer " + user.getFieldByName("Username").AsString);
                        lblError.Text = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "save.failed");
                        lblError.Visible = true;
                    }
                }
                lblInfo.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 241);
                lblInfo.Visible = true;
                // Dropping the cached list makes the next read, here the UserId setter below, read
                // the users again so the new one is found.
                lpwebfrontend.Users = null;
            }
            else
            {
                lblError.Text = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "save.failed");
                lblError.Visible = true;
            }
            // From here on the form edits the stored record. hfUserId keeps the ID, so the next
            // Save takes the existing-user branch.
            UserId = user.getFieldByName("idUser").AsString;
            hfUserId.Value = UserId;
            lbProjects.Visible = true;
            // Refills the fields from the stored record, including the delete and reset question
            // texts.
            FillTextBoxes();
            ButtonVisibility(true);
        }
        else
        {
            log.Debug("MngUsr.Save existing LPWASUser");
            // Edits the cached object in place. Old values are compared with the form before each
            // is overwritten.
            LPWASUser user = lpwebfrontend.user4settings;
            user.getFieldByName("Alias").AsString = tbAlias.Text;
            user.getFieldByName("Email").AsString = tbEmail.Text;
            user.getFieldByName("Firstname").AsString = tbFirstName.Text;
            user.getFieldByName("Lastname").AsString = tbLastName.Text;
            user.getFieldByName("Username").AsString = tbUsername.Text;
            // Must be computed before the assignment below, or it would always be false.
            bool languageChanged = user.getFieldByName("Language").AsString != ddlLanguages.SelectedValue;
            user.getFieldByName("Language").AsString = ddlLanguages.SelectedValue;
            // Any of the seven flags differing counts as a rights change. AllProjects is compared
            // with the raw checkbox. For example, an admin stored with AllProjects true and the
            // box unchecked gives true != false, so rightsChanged is true.
            bool rightsChanged = user.getFieldByName("IsActive").AsBoolean != chkActive.Checked
                || user.getFieldByName("IsAdministrator").AsBoolean != chkAdminUser.Checked
                || user.getFieldByName("ViewAndModify").AsBoolean != chkViewAndModify.Checked
                || user.getFieldByName("Tools").AsBoolean != chkCanTools.Checked
                || user.getFieldByName("CreateKeys").AsBoolean != chkCreateKeys.Checked
                || user.getFieldByName("Reports").AsBoolean != chkReports.Checked
                || user.getFieldByName("AllProjects").AsBoolean != chkAllProjects.Checked;
            user.getFieldByName("IsActive").AsBoolean = chkActive.Checked;
            user.getFieldByName("IsAdministrator").AsBoolean = chkAdminUser.Checked;
            user.getFieldByName("ViewAndModify").AsBoolean = chkViewAndModify.Checked;
            user.getFieldByName("Tools").AsBoolean = chkCanTools.Checked;
            user.getFieldByName("CreateKeys").AsBoolean = chkCreateKeys.Checked;
            user.getFieldByName("Reports").AsBoolean = chkReports.Checked;
            // Same rule as for new users: IsAdministrator forces AllProjects on.
            user.getFieldByName("AllProjects").AsBoolean = chkAllProjects.Checked || user.getFieldByName("IsAdministrator").AsBoolean;
            if (!string.IsNullOrEmpty(tbSessionTimeout.Text))
            {
                user.getFieldByName("SessionTimeout").AsInteger = Convert.ToInt32(tbSessionTimeout.Text, 10);
            }

            // Syncs the "ValidIPAddresses" list with the box. If the list is missing it is
            // created. If it exists, its items are loaded and compared with the box. If loading
            // fails, an exception is thrown; this happens before the try block below, so it leaves
            // SaveUser uncaught.
            if (!string.IsNullOrEmpty(tbIPAddress.Text))
            {
                // The indexer by name gives null when the user has no such list, which is checked
                // next.
                AccessList accessList = user.AccessLists["ValidIPAddresses"];
                if (accessList == null)
                {
                    accessList = AddValidIPAddresses(user);
                }
                else if (accessList.ReadItems(dbp))
                {
                    string[] addresses = tbIPAddress.Text.Replace(",", ";").Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
                    // First pass: each stored item whose value is not among the entries is marked
                    // for deletion. For example, stored {A, B} and box "B;C" mark A.
                    foreach (AccessListItem item in accessList.AccessListItems)
                    {
                        bool found = false;
                        foreach (string address in addresses)
                        {
                            if (item.getFieldByName("Value").AsString == address)
                            {
                                found = true;
                                break;
                            }
                        }
                        if (!found)
                        {
                            item.State = PelteLinConstants.OS_DELETE;
                        }
                    }
                    // Second pass: each entry with no item of equal value is added. Continuing the
                    // example, C is added and B is left as it is. Matching is exact string
                    // equality.
                    foreach (string address in addresses)
                    {
                        bool found = false;
                        foreach (AccessListItem item in accessList.AccessListItems)
                        {
                            if (address == item.getFieldByName("Value").AsString)
                            {
                                found = true;
                                break;
                            }
                        }
                        if (!found)
                        {
                            accessList.AccessListItems.AddValue(address);
                        }
                    }
                }
                else
                {
                    throw new Exception("Unable to load items for access list " + accessList.getFieldByName("idAccessList").AsString);
                }
            }
            else
            {
                // An empty box marks every item of an existing list for deletion. The list record
                // itself stays.
                AccessList accessList = user.AccessLists["ValidIPAddresses"];
                if (accessList != null)
                {
                    if (accessList.ReadItems(dbp))
                    {
                        foreach (AccessListItem item in accessList.AccessListItems)
                        {
                            item.State = PelteLinConstants.OS_DELETE;
                        }
                    }
                    else
                    {
                        throw new Exception("Unable to load items for access list " + accessList.getFieldByName("idAccessList").AsString);
                    }
                }
            }

            user.getFieldByName("DefaultProject").AsString = ddlDefaultProject.SelectedValue;
            // An existing date format is kept; the default is written only when the field is
            // empty.
            if (string.IsNullOrEmpty(user.getFieldByName("DateFormat").AsString))
            {
                user.getFieldByName("DateFormat").AsString = "DD/MM/YYYY";
            }

            // User row, access list and assignment are written in one transaction. Any thrown
            // failure reaches the catch and is rolled back. If the transaction cannot start,
            // nothing is written and an error is shown.
            try
            {
                if (dbp.startTransaction())
                {
                    if (!user.storeInRecord(dbp))
                    {
                        throw new Exception("Unable to store customer " + user.getFieldByName("Username").AsString);
                    }
                    if (!user.AccessLists.storeCollInDB(dbp))
                    {
                        throw new Exception("Unable to store access list for customer " + user.getFieldByName("Username").AsString);
                    }
                    // Runs after storeCollInDB, so lists created above have been stored before
                    // they are assigned.
                    if (!user.AccessLists.AssignToUser(dbp, user.getFieldByName("idUser").AsString))
                    {
                        throw new Exception("Unable to assign access list to customer " + user.getFieldByName("Username").AsString);
                    }
                    dbp.commit();
                    lblInfo.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 241);
                    lblInfo.Visible = true;
                    // Clears the cached user list after a successful commit.
                    lpwebfrontend.Users = null;
                }
                else
                {
                    log.Error("Unable to start transaction!");
                    lblError.Text = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "save.failed");
                    lblError.Visible = true;
                }
            }
            catch (Exception ex)
            {
                log.Error("Unable to store user data:", ex);
                dbp.rollback();
                lblError.Text = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "save.failed");
                lblError.Visible = true;
            }

            // Only when the edited user is the logged-in one are the menus reloaded and the labels
            // and fields refilled. Editing another user changes nothing on this page.
            if (languageChanged || rightsChanged)
            {
                if (user.getFieldByName("idUser").AsString == lpwebfrontend.userloggedin.getFieldByName("idUser").AsString)
                {
                    lpwebfrontend.ReloadMenues();
                    FillLabels();
                    FillTextBoxes();
                }
            }
        }
        FillCombos();
    }

    /// <summary>
    /// &amp;&amp; short-circuits, so later checks do not run once one fails. CheckRequired itself
    /// runs all four of its tests, and each overwrites lblError.Text. For example, with alias and
    /// email both empty only the email message remains.
    /// </summary>
    private bool CheckInput()
    {
        return CheckRequired() && CheckUsername() && CheckEmail() && CheckSessionTimeout();
    }

    private bool CheckRequired()
    {
        log.Debug("MngUsr.CheckRequired called");
        bool valid = true;
        // A field counts as missing when ValidateString returns an empty string for it.
        if (DraleLiaFrontend.ValidateString(tbAlias.Text) == "")
        {
            lblError.Text = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "specify.field", MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 224));
            lblError.Visible = true;
            valid = false;
        }
        if (DraleLiaFrontend.ValidateString(tbLastName.Text) == "")
        {
            lblError.Text = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "specify.field", MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 194));
            lblError.Visible = true;
            valid = false;
        }
        if (DraleLiaFrontend.ValidateString(tbUsername.Text) == "")
        {
            lblError.Text = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "specify.field", MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 1));
            lblError.Visible = true;
            valid = false;
        }
        if (DraleLiaFrontend.ValidateString(tbEmail.Text) == "")
        {
            lblError.Text = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "specify.field", MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 45));
            lblError.Visible = true;
            valid = false;
        }
        return valid;
    }

    private bool CheckUsername()
    {
        log.Debug("MngUsr.CheckUsername called");
        bool valid = true;
        // SqlDataAdapter.Fill opens the closed connection itself and closes it again afterwards.
        SqlConnection connection = new SqlConnection(ASConfiguration.ConnectionString);
        // Looks for another row with the same username. The current user's own row is excluded by
        // idUser. For a new user UserId is "-1", so only a row with that ID would be excluded.
        SqlDataAdapter adapter = new SqlDataAdapter("SELECT * FROM tblUser WHERE Username = @Username AND idUser != @idUser", connection);
        adapter.SelectCommand.Parameters.AddWithValue("@Username", DraleLiaFrontend.ValidateString(tbUsername.Text));
        adapter.SelectCommand.Parameters.AddWithValue("@idUser", UserId);
        DataSet dataSet = new DataSet();
        adapter.Fill(dataSet);
        // Any matching row means the name is taken.
        if (dataSet.Tables[0].Rows.Count > 0)
        {
            lblError.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 237);
            lblError.Visible = true;
            valid = false;
        }
        return valid;
    }

    private bool CheckEmail()
    {
        log.Debug("MngUsr.CheckEmail called");
        // Reached only after CheckRequired passed, so the email box is not blank here.
        if (DraleLiaFrontend.IsEmail(tbEmail.Text))
        {
            return true;
        }
        lblError.Text = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "no.valid.email.address");
        lblError.Visible = true;
        return false;
    }

    private bool CheckSessionTimeout()
    {
        log.Debug("MngUsr.CheckEmail called");
        // An empty box is valid and means the stored timeout is not changed.
        if (string.IsNullOrEmpty(tbSessionTimeout.Text))
        {
            return true;
        }
        try
        {
            // Only parsed to test it. "30" or "-5" pass. "3.5" throws FormatException and
            // "99999999999" throws OverflowException, and both land in the catch.
            Convert.ToInt32(tbSessionTimeout.Text, 10);
            return true;
        }
        catch (Exception)
        {
            // The label text without its colons names the field in the message.
            lblError.Text = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "wrong.type", lblSessionTimeout.Text.Replace(":", ""), MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 61));
            lblError.Visible = true;
            return false;
        }
    }

    /// <summary>
    /// Writes straight to tblUser by ID: ChangePassword is set to 1 and Password to an empty
    /// string. The cached user object is not updated. Close in finally does no harm when Open never
    /// succeeded.
    /// </summary>
    private void ResetPassword()
    {
        log.Debug("MngUsr.ResetPassword called");
        string connectionString = ASConfiguration.ConnectionString;
        SqlConnection connection = new SqlConnection(connectionString);
        try
        {
            string sql = "UPDATE tblUser set ChangePassword = 1, Password = N'' WHERE idUser = @idUser";
            SqlCommand command = new SqlCommand(sql, connection);
            command.Parameters.AddWithValue("@idUser", UserId);
            connection.Open();
            command.ExecuteNonQuery();
            lblInfo.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 67);
            lblInfo.Visible = true;
        }
        catch (Exception ex)
        {
            log.Error("Error while reseting password: ", ex);
            lblError.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 229);
            lblError.Visible = true;
        }
        finally
        {
            connection.Close();
        }
    }

    /// <summary>
    /// Sets every caption from the text table for the current language. Called on first load and
    /// after the logged-in user saved their own record.
    /// </summary>
    private void FillLabels()
    {
        log.Debug("MngUsr.FillLabels called");
        lblHeader.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 28);
        hlChangePassword.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 10);
        hlCustomizeViewAndModifyScreen.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 84);
        hlUserSettings2.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 82);
        chkActive.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 105);
        chkAdminUser.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 225);
        chkCanTools.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 28);
        chkViewAndModify.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 26);
        chkCreateKeys.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 336);
        chkReports.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 343);
        lblAlias.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 224);
        lblEMail.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 45);
        lblFirstName.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 193);
        lblLanguage.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 206);
        lblLastLogin.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 226);
        lblLastName.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 194);
        lblUsername.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 1);
        lblInformation.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 227);
        // Reads hfUserId rather than UserId, so Page_Load must set the hidden field before calling
        // this.
        if (hfUserId.Value == "-1")
        {
            lblSubHeader.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 223);
        }
        else
        {
            lblSubHeader.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 272);
        }
        lblReqInfo.Text = " = " + MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 11);
        lblSave.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 72);
        lblDelete.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 236);
        lblCancel.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 34);
        lblResetPassword.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 230);
        lblDefaultProject.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 364);
        lblProjects.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 469);
        lbProjects.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 470);
        hfProjectError.Value = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 471);
        lblNoProjectsAssigned.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 482);
        chkAllProjects.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 541);
        lblIPAddress.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 47);
        lblSessionTimeout.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 603);
        lblLoginData.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 604);
        lblOtherData.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 605);
        lblRights.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 606);
    }

    private void FillTextBoxes()
    {
        log.Debug("MngUsr.FillTextBoxes called");
        // "" means no user was selected, so the form stays as it is.
        if (UserId == "")
        {
            return;
        }
        if (UserId == "-1")
        {
            tbAlias.Text = "";
            tbEmail.Text = "";
            tbFirstName.Text = "";
            lblLastLoginTxt.Text = "";
            tbLastName.Text = "";
            tbUsername.Text = "";
            // A blank new-user form: first language, active on, all rights off.
            ddlLanguages.SelectedIndex = 0;
            chkActive.Checked = true;
            chkAdminUser.Checked = false;
            chkViewAndModify.Checked = false;
            chkCanTools.Checked = false;
            chkCreateKeys.Checked = false;
            chkReports.Checked = false;
            // The placeholders are filled for a new user: "(1)" becomes a space and the text for
            // ID 223, and "(2)" and "((3))" are removed.
            string question = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 234);
            question = question.Replace("(1)", " " + MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 223));
            question = question.Replace("(2)", "");
            question = question.Replace("((3))", "");
            hfDeleteQuestion.Value = question;
            tbIPAddress.Text = "";
            return;
        }

        LPWASUser user = lpwebfrontend.user4settings;
        tbAlias.Text = user.getFieldByName("Alias").AsString;
        tbEmail.Text = user.getFieldByName("Email").AsString;
        tbFirstName.Text = user.getFieldByName("Firstname").AsString;
        lblLastLoginTxt.Text = user.getFieldByName("Lastlogin").AsString;
        tbLastName.Text = user.getFieldByName("Lastname").AsString;
        tbUsername.Text = user.getFieldByName("Username").AsString;
        try
        {
            // Setting SelectedValue to a value that is not in the list throws, so the error is
            // only logged. On first load this runs before FillCombos builds the list, and
            // FillCombos then sets the selection again itself.
            ddlLanguages.SelectedValue = user.getFieldByName("Language").AsString;
        }
        catch (Exception ex)
        {
            log.Error("error while selecting language: ", ex);
        }
        chkActive.Checked = user.getFieldByName("IsActive").AsBoolean;
        chkAdminUser.Checked = user.getFieldByName("IsAdministrator").AsBoolean;
        chkViewAndModify.Checked = user.getFieldByName("ViewAndModify").AsBoolean;
        chkCanTools.Checked = user.getFieldByName("Tools").AsBoolean;
        chkCreateKeys.Checked = user.getFieldByName("CreateKeys").AsBoolean;
        chkReports.Checked = user.getFieldByName("Reports").AsBoolean;
        chkAllProjects.Checked = user.getFieldByName("AllProjects").AsBoolean;

        string text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 234);
        // The space is added only before a non-empty first name. An empty first name just removes
        // "(1)", so no stray space is left.
        if (tbFirstName.Text != "")
        {
            text = text.Replace("(1)", " " + tbFirstName.Text);
        }
        else
        {
            text = text.Replace("(1)", "");
        }
        text = text.Replace("(2)", tbLastName.Text);
        text = text.Replace("(3)", tbUsername.Text);
        hfDeleteQuestion.Value = text;

        // The reset question uses the same placeholders as the delete question.
        text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 233);
        if (tbFirstName.Text != "")
        {
            text = text.Replace("(1)", " " + tbFirstName.Text);
        }
        else
        {
            text = text.Replace("(1)", "");
        }
        text = text.Replace("(2)", tbLastName.Text);
        text = text.Replace("(3)", tbUsername.Text);
        hfResetQuestion.Value = text;

        // The box is rebuilt from the items loaded on the list and joined with "; ". For example,
        // items A and B give "A; B".
        tbIPAddress.Text = string.Empty;
        AccessList accessList = user.AccessLists["ValidIPAddresses"];
        if (accessList != null)
        {
            foreach (AccessListItem item in accessList.AccessListItems)
            {
                if (!string.IsNullOrEmpty(tbIPAddress.Text))
                {
                    tbIPAddress.Text += "; ";
                }
                tbIPAddress.Text += item.getFieldByName("Value").AsString;
            }
        }
        tbSessionTimeout.Text = user.getFieldByName("SessionTimeout").AsString;
    }

    /// <summary>
    /// Rebuilds the language list (value = short name, text = name) and selects the edited user's
    /// language. For an existing user it also fills the default-project combo and shows the project
    /// controls; for a new user those controls are hidden.
    /// </summary>
    private void FillCombos()
    {
        ddlLanguages.Items.Clear();
        for (int index = 0; index < MKLanguageCollection.LanguageCollection.Languages.Count; index++)
        {
            ListItem item = new ListItem();
            item.Value = MKLanguageCollection.LanguageCollection.Languages[index].ShortName;
            item.Text = MKLanguageCollection.LanguageCollection.Languages[index].Name;
            ddlLanguages.Items.Add(item);
        }
        try
        {
            // The empty catch also covers a null user4settings when a new user is being entered,
            // leaving the first language selected.
            ddlLanguages.SelectedValue = lpwebfrontend.user4settings.getFieldByName("Language").AsString;
        }
        catch (Exception)
        {
        }
        if (UserId != "-1")
        {
            // Display is set through CSS rather than Visible, so these controls are still rendered
            // into the HTML in both cases.
            lbProjects.Style.Add(HtmlTextWriterStyle.Display, "inherit");
            chkAllProjects.Style.Add(HtmlTextWriterStyle.Display, "inherit");
            lblDefaultProject.Style.Add(HtmlTextWriterStyle.Display, "inherit");
            ddlDefaultProject.Style.Add(HtmlTextWriterStyle.Display, "inherit");
            lblNoProjectsAssigned.Style.Add(HtmlTextWriterStyle.Display, "inherit");
            lpwebfrontend.FillProjectCombo(ddlDefaultProject, true, false, false, false, lpwebfrontend.user4settings);
            // The first entry is selected first, so it stays selected when the stored default
            // project is not in the list.
            ddlDefaultProject.SelectedIndex = 0;
            try
            {
                ddlDefaultProject.SelectedValue = lpwebfrontend.user4settings.getFieldByName("DefaultProject").AsString;
            }
            catch (Exception)
            {
            }
        }
        else
        {
            lbProjects.Style.Add(HtmlTextWriterStyle.Display, "none");
            chkAllProjects.Style.Add(HtmlTextWriterStyle.Display, "none");
            lblDefaultProject.Style.Add(HtmlTextWriterStyle.Display, "none");
            ddlDefaultProject.Style.Add(HtmlTextWriterStyle.Display, "none");
            lblNoProjectsAssigned.Style.Add(HtmlTextWriterStyle.Display, "none");
        }
    }

    /// <summary>
    /// Shows or hides the action buttons together. The delete button is never shown while the
    /// username box holds "admin".
    /// </summary>
    private void ButtonVisibility(bool visible)
    {
        btnResetPassword.Visible = visible;
        if (tbUsername.Text == "admin")
        {
            btnDelete.Visible = false;
        }
        else
        {
            btnDelete.Visible = visible;
        }
        btnUS.Visible = visible;
        btnCP.Visible = visible;
        btnCVMS.Visible = visible;
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        // Registers this type with AjaxPro so client script can call the [AjaxMethod] members
        // below.
        AjaxPro.Utility.RegisterTypeForAjax(typeof(ManageUser));
        lpwebfrontend = (DraleLiaFrontend)Session["DraleLiaFrontend"];
        // Messages are reset on every request; later steps set them again.
        lblError.Visible = false;
        lblInfo.Visible = false;
        lblError.Text = "";
        // Only admins pass; everyone else is sent to Start.aspx with access=denied.
        bool isValid = IsUserValid(lpwebfrontend, "admin");
        log.Info("ManageUser.aspx");
        if (isValid)
        {
            Master.Theme = 2;
            Session["ShowLPWASSidebar"] = "true";
            dbp = Session["dbp"] as SJDBProperty;
            if (dbp == null)
            {
                dbp = new SJDBProperty("", ASConfiguration.ConnectionString);
                Session["dbp"] = dbp;
            }
            if (!IsPostBack)
            {
                // The "new" option works only without BasicLicense; otherwise the user is
                // redirected back to the list. sUserID is set directly because there is no user to
                // look up, and user4settings is cleared so later checks treat the page as a new
                // user.
                if (Request.Params["option"] == "new")
                {
                    if (!ASConfiguration.BasicLicense)
                    {
                        sUserID = "-1";
                        lbProjects.Visible = false;
                        lpwebfrontend.user4settings = null;
                    }
                    else
                    {
                        Response.Redirect("ManageUsers.aspx");
                    }
                }
                else
                {
                    // An existing user's ID comes from the request; the setter loads the user and
                    // its links.
                    UserId = Request.Params["BrimeVikRF_idUser"];
                }
                // The hidden fields carry the ID and the list's page index (PI) across postbacks.
                // lbCancel_Click uses PI to return to the same list page.
                hfUserId.Value = UserId;
                hfPageCount.Value = Request.Params["PI"];
                FillLabels();
                FillTextBoxes();
                FillCombos();
            }
            else
            {
                // The setter reloads user4settings from the cached list on every postback, before
                // any action runs.
                UserId = hfUserId.Value;
                // The master page reports which of its buttons was pressed. The action is cleared
                // after it is handled.
                switch (Master.BtnAction)
                {
                    case "save":
                        lbSave_Click(sender, e);
                        break;
                    case "cancel":
                        lbCancel_Click(sender, e);
                        break;
                    case "delete":
                        DeleteUser();
                        break;
                    case "reset":
                        ResetPassword();
                        break;
                }
                Master.BtnAction = string.Empty;
            }

            // Administrators get no project controls, since AllProjects is forced on for them.
            if (lpwebfrontend.user4settings != null && lpwebfrontend.user4settings.getFieldByName("IsAdministrator").AsBoolean)
            {
                lblProjects.Visible = false;
                lbProjects.Visible = false;
                chkAllProjects.Visible = false;
            }
            else
            {
                lblProjects.Visible = true;
                lbProjects.Visible = true;
                chkAllProjects.Visible = true;
            }

            // A new user always shows as active, and the buttons that need a stored ID are hidden.
            if (UserId == "-1")
            {
                chkActive.Checked = true;
                ButtonVisibility(false);
            }
            else
            {
                ButtonVisibility(true);
            }

            // A hidden field set to "true" makes the combos, including the project list, fill
            // again.
            if (hfReloadProjects.Value == "true")
            {
                FillCombos();
            }

            // The no-projects note is hidden when the user has project rows, is an admin or has
            // AllProjects. It is shown otherwise, including when no user is loaded.
            if (lpwebfrontend.user4settings != null
                && (lpwebfrontend.user4settings.Projects.Count > 0
                    || lpwebfrontend.user4settings.getFieldByName("IsAdministrator").AsBoolean
                    || lpwebfrontend.user4settings.getFieldByName("AllProjects").AsBoolean))
            {
                lblNoProjectsAssigned.Visible = false;
            }
            else
            {
                lblNoProjectsAssigned.Visible = true;
            }
        }
        else
        {
            log.Debug("Access Denied!");
            Response.Redirect("Start.aspx?access=denied");
        }
    }

    protected void lbSave_Click(object sender, EventArgs e)
    {
        log.Debug("MngUsr.Save called");
        // Also reached from Page_Load when BtnAction is "save".
        SaveUser();
    }

    protected void lbCancel_Click(object sender, EventArgs e)
    {
        log.Debug("MngUsr.Cancel called");
        Response.Redirect("ManageUsers.aspx?PI=" + hfPageCount.Value);
    }

    /// <summary>
    /// Logs only; deleting runs through the "delete" action in Page_Load.
    /// </summary>
    protected void lbDelete_Click(object sender, EventArgs e)
    {
        log.Debug("MngUsr.Delete called");
    }

    /// <summary>
    /// Logs only; the reset runs through the "reset" action in Page_Load.
    /// </summary>
    protected void lbResetPassword_Click(object sender, EventArgs e)
    {
        log.Debug("MngUsr.ResetPassword called");
    }

    protected void lbLogout_Click(object sender, EventArgs e)
    {
        log.Debug("MngUsr.Logout called");
        // The session is abandoned before the redirect, which ends this request.
        Session.Abandon();
        Response.Redirect("Login.aspx");
    }

    [AjaxPro.AjaxMethod(AjaxPro.HttpSessionStateRequirement.ReadWrite)]
    public void PrepareMultipleSelection(string field)
    {
        lpwebfrontend = Session["DraleLiaFrontend"] as DraleLiaFrontend;
        if (lpwebfrontend.user4settings == null)
        {
            clMultipleSelection.PrepareMultipleSelection(field, "", Session);
            return;
        }
        clMultipleSelection.PrepareMultipleSelection(field, lpwebfrontend.user4settings.getFieldByName("Username").AsString, Session);
    }

    [AjaxPro.AjaxMethod(AjaxPro.HttpSessionStateRequirement.Read)]
    public string GetMultipleSelectionResult(string field)
    {
        return (Session["MultipleSelectionSettings"] as clMultipleSelection).Result;
    }

    [AjaxPro.AjaxMethod(AjaxPro.HttpSessionStateRequirement.ReadWrite)]
    public string AssignProjects(string userId, string projects)
    {
        try
        {
            lpwebfrontend = Session["DraleLiaFrontend"] as DraleLiaFrontend;
            if (!IsUserValid(lpwebfrontend, "admin"))
            {
                return "error";
            }
            dbp = Session["dbp"] as SJDBProperty;
            if (dbp == null)
            {
                dbp = new SJDBProperty("", ASConfiguration.ConnectionString);
                Session["dbp"] = dbp;
            }
            if (!projects.StartsWith("selected"))
            {
                return "noselection";
            }

            // Skips "selected" (8 characters) plus one more character. For example "selected:12;
            // 15" leaves "12; 15", which splits into "12" and " 15". Exactly "selected" throws
            // here and returns "error". "selected" plus one character leaves an empty list, so
            // every assignment is removed.
            projects = projects.Substring(9);
            string[] projectIds = projects.Split(new char[] { ';' });
            LPWASUser user = lpwebfrontend.Users.GetByID(userId);
            // Every assignment is marked deleted first; selected projects are then revived or
            // added, so anything not selected stays deleted.
            user.Projects.setAllDel();
            // AllProjects is cleared only when IDs were given and the flag was set. The record is
            // stored at once, outside any transaction.
            if (!string.IsNullOrEmpty(projects) && user.getFieldByName("AllProjects").AsBoolean)
            {
                user.getFieldByName("AllProjects").AsBoolean = false;
                if (!user.storeInRecord(dbp))
                {
                    throw new Exception("Storing user failed!");
                }
            }
            // Only projects in the configured project list are considered; unknown IDs in the
            // request are ignored.
            foreach (WebProject project in ASConfiguration.Projects)
            {
                bool selected = false;
                for (int index = 0; index < projectIds.Length; index++)
                {
                    // IDs are trimmed before comparing, so spaces after ';' do not stop a match.
                    if (projectIds[index].Trim() == project.ProjectID)
                    {
                        selected = true;
                        break;
                    }
                }
                if (selected)
                {
                    LPWASProjectUser projectUser = user.GetProjectByProjectId(project.ProjectID);
                    if (projectUser == null)
                    {
                        if (!user.AddProject(project, dbp))
                        {
                            throw new Exception("Adding project assignmants failed!");
                        }
                    }
                    else
                    {
                        // An assignment that already exists is returned to the normal state,
                        // undoing the delete mark set above.
                        projectUser.State = PelteLinConstants.OS_NORM;
                    }
                }
            }
            // Writes all changes at once: deletions for unselected projects and updates for kept
            // ones.
            if (!user.Projects.storeCollInDB(dbp))
            {
                throw new Exception("Storing project assignmants failed!");
            }
        }
        catch (Exception ex)
        {
            log.Error("ManageUser.AssignProjects causes an exception: ", ex);
            return "error";
        }
        return "";
    }
}
