/*
 * Lets a user view and change their own or another user's preferences (grid row count, date
 * format, language, default project and transaction period), which are kept on the `user4settings`
 * record of the frontend object stored in the session. On first load, `Page_Load` reads the
 * frontend and the database property object from the session and decides manage mode from the
 * `action` parameter. It then sets `UserId`, which loads the target user, and fills labels, lists
 * and controls from that record. On postback, the master page's `BtnAction` chooses save or
 * cancel; `Save` writes the controls back into the record and stores it through `dbp`. Choosing a
 * user in `ddlUsers` loads that user and refills the lists.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Reflection;
using System.Web.SessionState;
using System.Web.UI.HtmlControls;

using MelriRa;
using MKLanguageCollection;
using BrimeVik;
using log4net;

public partial class UserSettings : ActivationServerPage, IRequiresSessionState
{
    //---------------------------------------------------------------------------------
    private string sUserID = "";
    /// <summary>
    /// Taken from the session in `Page_Load` before anything else runs. Every other method reads
    /// `Language`, `Users`, `userloggedin` or `user4settings` from it.
    /// </summary>
    private DraleLiaFrontend lpwebfrontend;
    /// <summary>
    /// Reused from the session key "dbp", or created once and put there. `Save` passes it to
    /// `storeInRecord`.
    /// </summary>
    private PelteLin.NET.SJDBProperty dbp;

    // User Id
    private string UserId
    {
        get { return sUserID; }
        set
        {
            sUserID = value;
            // Every later read and write of user fields goes through `user4settings`, so this
            // setter must run before `FillCombos`, `FillControls` or `Save` use the record.
            lpwebfrontend.user4settings = lpwebfrontend.Users.GetByID(sUserID);
            if (lpwebfrontend.user4settings == null)
            {
                // `Response.Redirect` with only a URL ends the response, so the link setup below
                // is not reached for an unknown ID.
                Response.Redirect("ManageUsers.aspx");
            }
            // `bManageUser` must be set before `UserId` is assigned. For example, in manage mode
            // with ID "7", the link becomes "ChangePassword.aspx?action=manage&idUser=7", which
            // carries manage mode on to the linked pages.
            if (bManageUser)
            {
                hlChangePassword.NavigateUrl = "ChangePassword.aspx?action=manage&idUser=" + sUserID;
                hlCustomizeViewAndModifyScreen.NavigateUrl = "DisplayFields.aspx?action=manage&idUser=" + sUserID;
            }
            else
            {
                hlChangePassword.NavigateUrl = "ChangePassword.aspx?idUser=" + sUserID;
                hlCustomizeViewAndModifyScreen.NavigateUrl = "DisplayFields.aspx?idUser=" + sUserID;
            }
        }
    }

    //---------------------------------------------------------------------------------
    private bool bManageUser = false;

    //---------------------------------------------------------------------------------
    private void Save()
    {
        int iGridRowCount = 0;
        try
        {
            // Text that is not a base-10 integer, or that is outside the `int` range, throws here.
            // The catch then shows a type error.
            iGridRowCount = Convert.ToInt32(TextBoxGridItemsCount.Text, 10);
        }
        catch (Exception ex)
        {
            log.Error("Error converting " + TextBoxGridItemsCount.Text + " to int32: ", ex);
            lblError.Text = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "wrong.type", LanguageCollection.getTextForID(lpwebfrontend.Language, 79), LanguageCollection.getTextForID(lpwebfrontend.Language, 61));
            lblError.Visible = true;
        }
        // `Page_Load` hides `lblError` on every request, so it is visible here only if the parse
        // above failed. In that case nothing is written to the record or stored.
        if (!lblError.Visible)
        {
            lpwebfrontend.user4settings.getFieldByName("GridRowCount").AsInteger = iGridRowCount;
            lpwebfrontend.user4settings.getFieldByName("DateFormat").AsString = ddlDateFormat.SelectedValue;
            // The stored language is compared before it is overwritten, so menus reload and labels
            // are refilled only when the chosen language differs from the saved one.
            if (lpwebfrontend.user4settings.getFieldByName("Language").AsString != ddlLanguages.SelectedValue)
            {
                lpwebfrontend.user4settings.getFieldByName("Language").AsString = ddlLanguages.SelectedValue;
                // Menu in User's Language neu laden
                lpwebfrontend.ReloadMenues();
                FillLabels();
            }
            else
            {
                lpwebfrontend.user4settings.getFieldByName("Language").AsString = ddlLanguages.SelectedValue;
            }
            
            lpwebfrontend.user4settings.getFieldByName("DefaultProject").AsString = ddlDefaultProject.SelectedValue;

            // When the period changes and the session holds search data, its request start date is
            // moved back by the chosen number of months. For example, "3" gives a start three
            // months before now, formatted by `GetFormatedDateString` and cut to its first 10
            // characters. "-1" or an empty value clears the start date.
            if (lpwebfrontend.user4settings.getFieldByName("TransactionPeriodInMonths").AsString != ddlTransactionPeriodInMonths.SelectedValue)
            {
                object o = Session["SearchData_ManageAtivations"];
                if (o != null)
                {
                    SearchData sd = (SearchData)o;
                    if (!string.IsNullOrEmpty(ddlTransactionPeriodInMonths.SelectedValue) && ddlTransactionPeriodInMonths.SelectedValue != "-1")
                    {
                        try
                        {
                            // The catch also covers a formatted string shorter than 10 characters;
                            // in either failure the old start date stays, and `sd` is still
                            // written back below.
                            sd.StartDate_Requests = lpwebfrontend.GetFormatedDateString(DateTime.Now.AddMonths(Convert.ToInt32(ddlTransactionPeriodInMonths.SelectedValue, 10) * -1)).Substring(0, 10);
                        }
                        catch (Exception ex)
                        {
                            // nothing here
                        }
                    }
                    else
                    {
                        sd.StartDate_Requests = string.Empty;
                    }
                    Session["SearchData_ManageAtivations"] = sd;
                }
            }

            // The new period is written to the record only after the old stored value was used for
            // the comparison above.
            lpwebfrontend.user4settings.getFieldByName("TransactionPeriodInMonths").AsString = ddlTransactionPeriodInMonths.SelectedValue;

            // `storeInRecord` reports success as a `bool`, which picks either the info text or the
            // error text shown to the user.
            if (lpwebfrontend.user4settings.storeInRecord(dbp))
            {
                lblInfo.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 281);
                lblInfo.Visible = true;
            }
            else
            {
                lblError.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 282);
                lblError.Visible = true;
            }
        }
    }

    //---------------------------------------------------------------------------------
    private void FillLabels()
    {
        log.Debug("UsrSets.FillLabels called");
        // Every text is looked up by numeric ID in the frontend's current language, so calling
        // this again after a language change redraws the page texts.
        lblHeader.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 28);
        hlChangePassword.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 10);
        hlCustomizeViewAndModifyScreen.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 84);
        lblSubHeader.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 82);
        lblInformation.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 151);
        lblSave.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 72);
        lblCancel.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 34);
        lblGridItemsCount.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 79);
        lblDateFormat.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 81);
        lblLanguage.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 206);
        lblDefaultProject.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 364);
        lblTransactionPeriodInMonths.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 667);
        // The required-field message reuses the grid-count label with any colons removed.
        rfvGridItemsCount.ErrorMessage = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "specify.field", lblGridItemsCount.Text.Replace(":", ""));
    }

    //---------------------------------------------------------------------------------
    private void FillCombos()
    {
        // Each list is rebuilt and then preselected from the record. Setting `SelectedValue` to a
        // value not in a `DropDownList` throws, and the empty catches below keep the list's
        // default selection instead.
        ListItem lItem;
        int i;

        // Language: Current User's Language is required due to Menu! 
        ddlLanguages.Items.Clear();
        for (i = 0; i < LanguageCollection.Languages.Count; i++)
        {
            lItem = new ListItem();
            // The list value is the language's short name, which is what `Save` stores in the
            // "Language" field.
            lItem.Value = LanguageCollection.Languages[i].ShortName;
            lItem.Text = LanguageCollection.Languages[i].Name;
            ddlLanguages.Items.Add(lItem);
        }
        try
        {
            ddlLanguages.SelectedValue = lpwebfrontend.user4settings.getFieldByName("Language").AsString;
        }
        catch (Exception ex)
        {
            // irgnore the error intentionally
        }
        // Default project
        lpwebfrontend.FillProjectCombo(ddlDefaultProject, true, false, false, false, lpwebfrontend.user4settings);
        // The first entry is selected first, so a stored project that is missing from the list
        // falls back to it.
        ddlDefaultProject.SelectedIndex = 0;
        try
        {
            ddlDefaultProject.SelectedValue = lpwebfrontend.user4settings.getFieldByName("DefaultProject").AsString;
        }
        catch (Exception ex)
        {
            // irgnore the error intentionally
        }

        // Today's date parts, without zero padding, show a sample for each format. For example, on
        // the 5th of March the entries read "3/5/…", "5/3/…" and "5.3.…" followed by the year.
        string sDay, sMonth, sYear;
        sDay = DateTime.Now.Day.ToString();
        sMonth = DateTime.Now.Month.ToString();
        sYear = DateTime.Now.Year.ToString();

        ddlDateFormat.Items.Clear();

        lItem = new ListItem();
        lItem.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 183) + ": " +
                         sMonth + "/" +
                         sDay + "/" +
                         sYear;

        // The value is the pattern saved in "DateFormat"; the text is only the localized sample.
        lItem.Value = "MM/DD/YYYY";
        ddlDateFormat.Items.Add(lItem);

        lItem = new ListItem();
        lItem.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 184) + ": " +
                         sDay + "/" +
                         sMonth + "/" +
                         sYear;

        lItem.Value = "DD/MM/YYYY";
        ddlDateFormat.Items.Add(lItem);

        lItem = new ListItem();
        lItem.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 185) + ": " +
                         sDay + "." +
                         sMonth + "." +
                         sYear;

        lItem.Value = "DD.MM.YYYY";
        ddlDateFormat.Items.Add(lItem);

        try
        {
            ddlDateFormat.SelectedValue = lpwebfrontend.user4settings.getFieldByName("DateFormat").AsString;
        }
        catch (Exception ex)
        {
            // irgnore the error intentionally
        }

        // Users (bottm)
        lpwebfrontend.FillUserCombo(ddlUsers);

        // TransactionPeriodInMonths
        ddlTransactionPeriodInMonths.Items.Clear();
        // Each value is a month count that `Save` feeds to `AddMonths`. "-1" is the entry `Save`
        // treats as clearing the request start date. The "(1)" placeholder in the localized texts
        // is replaced with the figure shown, such as 30 for value "1" and 90 for value "3".
        ddlTransactionPeriodInMonths.Items.Add(new ListItem(LanguageCollection.getTextForID(lpwebfrontend.Language, 670), "-1"));
        ddlTransactionPeriodInMonths.Items.Add(new ListItem(LanguageCollection.getTextForID(lpwebfrontend.Language, 668).Replace("(1)", "30"), "1"));
        ddlTransactionPeriodInMonths.Items.Add(new ListItem(LanguageCollection.getTextForID(lpwebfrontend.Language, 668).Replace("(1)", "90"), "3"));
        ddlTransactionPeriodInMonths.Items.Add(new ListItem(LanguageCollection.getTextForID(lpwebfrontend.Language, 677).Replace("(1)", "6"), "6"));
        ddlTransactionPeriodInMonths.Items.Add(new ListItem(LanguageCollection.getTextForID(lpwebfrontend.Language, 676), "12"));
        ddlTransactionPeriodInMonths.Items.Add(new ListItem(LanguageCollection.getTextForID(lpwebfrontend.Language, 669).Replace("(1)", "2"), "24"));
        try
        {
            ddlTransactionPeriodInMonths.SelectedValue = lpwebfrontend.user4settings.getFieldByName("TransactionPeriodInMonths").AsString;
        }
        catch (Exception ex)
        {
            // irgnore the error intentionally
        }
    }

    //---------------------------------------------------------------------------------
    private void FillControls()
    {
        log.Debug("UsrSets.FillControls called");
        // The grid row count is shown as text. `Save` converts it back to an integer.
        TextBoxGridItemsCount.Text = lpwebfrontend.user4settings.getFieldByName("GridRowCount").AsString;

        // The sub-header gets the edited user's name appended only when that name is non-empty and
        // differs from the logged-in user's name.
        if (lpwebfrontend.user4settings.getFieldByName("Username").AsString != "" &&
            lpwebfrontend.user4settings.getFieldByName("Username").AsString != lpwebfrontend.userloggedin.getFieldByName("Username").AsString)
        {
            lblSubHeader.Text += " " + LanguageCollection.getTextForID(lpwebfrontend.Language, 344) + " " + lpwebfrontend.user4settings.getFieldByName("Username").AsString;
        }
    }

    //---------------------------------------------------------------------------------
    private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    //---------------------------------------------------------------------------------
    protected void Page_Load(object sender, EventArgs e)
    {
        #region Block page if timeout
        lpwebfrontend = (DraleLiaFrontend)Session["DraleLiaFrontend"];

        // Messages are cleared on each request, so `Save` sees only errors raised during the
        // current request.
        lblError.Visible = false;
        lblError.Text = "";
        lblInfo.Visible = false;
        lblInfo.Text = "";
        // Runs the page's timeout guard against the frontend taken from the session.
        IsUserValid(lpwebfrontend, "no");
        #endregion
        log.Info("UserSettings.aspx");
        Master.Theme = 2;
        Session["ShowLPWASSidebar"] = "true";

        // The database property object lives in the session, so one instance serves all requests
        // of that session.
        dbp = Session["dbp"] as PelteLin.NET.SJDBProperty;
        if (dbp == null)
        {
            dbp = new PelteLin.NET.SJDBProperty("", ASConfiguration.ConnectionString);
            Session["dbp"] = dbp;
        }

        if (!Page.IsPostBack)
        {
            // Manage mode has to be decided before `UserId` is set, because the setter builds the
            // links from it.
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
            UserId = Request.Params["idUser"];
            FillLabels();
            FillCombos();
            FillControls();
        }
        else //---------------POSTBACK -> reset events raised by buttons
        {
            // On postback, `bManageUser` keeps its default, and `Save` edits the `user4settings`
            // kept on the session frontend from the earlier request.
            switch (Master.BtnAction)
            {
                case "save":
                    lbSave_Click(sender, e);
                    break;
                case "cancel":
                    lbCancel_Click(sender, e);
                    break;
            }
        }
        // `BtnAction` is cleared after every request so that a button's action is not replayed on
        // the next postback.
        Master.BtnAction = string.Empty;
    }

    //---------------------------------------------------------------------------------
    protected void lbSave_Click(object sender, EventArgs e)
    {
        log.Debug("UsrSets.Save called");
        Save();
    }

    //---------------------------------------------------------------------------------
    protected void lbCancel_Click(object sender, EventArgs e)
    {
        log.Debug("UsrSets.Cancel called");
        // Leaves without storing anything; edits already made to the session record are not
        // undone.
        Response.Redirect("Tools.aspx");
    }

    //---------------------------------------------------------------------------------
    protected void ddlUsers_SelectedIndexChanged(object sender, EventArgs e)
    {
        log.Debug("UsrSets.SelectedIndexChanged called");
        bManageUser = true;
        // The list values are user names, so the user is found by name and then reloaded by ID
        // through `UserId`.
        lpwebfrontend.user4settings = lpwebfrontend.Users.GetByUsername(ddlUsers.SelectedValue);
        UserId = lpwebfrontend.user4settings.getFieldByName("idUser").AsString;
        if (lpwebfrontend.user4settings.getFieldByName("Username").AsString != "" &&
            lpwebfrontend.user4settings.getFieldByName("Username").AsString != lpwebfrontend.userloggedin.getFieldByName("Username").AsString)
        {
            lblSubHeader.Text += " " + LanguageCollection.getTextForID(lpwebfrontend.Language, 344) + " " + lpwebfrontend.user4settings.getFieldByName("Username").AsString;
        }
        // the lists show the chosen user's values; the user list selects that user again
        FillCombos();
        // Refilling the lists reselects every preference from the newly chosen user's record.
        FillControls();
    }
}
