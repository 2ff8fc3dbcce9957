/*
 * Runs an admin page for editing one project's settings. Page_Load reads the frontend object from
 * the session and passes it to IsUserValid with "admin". On the first request it fills the
 * controls from the selected WebProject. On postbacks it runs the save, cancel or delete action
 * named by the master page. Saving has two steps: CheckInput validates the text fields and
 * rebuilds two dropdowns from semicolon lists held in hidden fields, then storeProjectConfig
 * copies every control value onto the project and calls its own storeProjectConfig. The
 * lpwebfrontend field supplies the language for every text lookup, so it must be set before any
 * Fill method runs.
 */
using System;
using System.Collections;
using System.Web.UI.WebControls;

using MKLanguageCollection;

using MelriRa;
using DraleLia;

public partial class ProjectConfig : ActivationServerPage
{
    /// <summary>
    /// One logger for the page class, resolved through reflection from the declaring type.
    /// </summary>
    static log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

    /// <summary>
    /// Session-held frontend object whose Language picks every displayed text. It is reloaded at
    /// the start of each request, because ASP.NET builds a new page instance per request.
    /// </summary>
    private DraleLiaFrontend lpwebfrontend;

    protected void Page_Load(object sender, EventArgs e)
    {
        lpwebfrontend = (DraleLiaFrontend)Session["DraleLiaFrontend"];
        bool isUserValid = true;
        // Clears any old error on each request. ErrorMessage makes the label visible again when a
        // later step fails.
        lblError.Text = string.Empty;
        lblError.Visible = false;

        isUserValid = IsUserValid(lpwebfrontend, "admin");

        log.Info("ProjectConfig.aspx");

        if (isUserValid)
        {
            Master.Theme = MelriRa.Theme.turquoise;

            Session["ShowLPWASSidebar"] = "true";

            // Controls are filled only on the first request. On a postback, view state keeps the
            // user's edits, and refilling would overwrite them before they are saved.
            if (!IsPostBack)
            {
                FillPage();
            }
            else
            {
                // BtnAction holds the name of the button pressed on the master page. Any other
                // value, including empty, falls through with no action.
                switch (Master.BtnAction)
                {
                    case "save":
                        lbSave_Click(sender, e);
                        break;
                    case "cancel":
                        lbCancel_Click(sender, e);
                        break;
                    case "delete":
                        DeleteConfig();
                        break;
                }
                // Reset so the same action is not run again on a later postback.
                Master.BtnAction = string.Empty;
            }
        } else
        {
            log.Debug("Access Denied!");
            // Users who fail the check are sent back to the start page with a query flag, and none
            // of the page is filled.
            Response.Redirect("Start.aspx?access=denied");
        }
    }

    #region events

    #region page events

    /// <summary>
    /// Order matters: the mapping dropdown must have its items before FillProjectCombo runs. That
    /// method goes on to FillProjectInfo, which sets the dropdown's selected value.
    /// </summary>
    private void FillPage()
    {
        FillLabels();
        FillCustomerInfoMappingCombo();
        FillProjectCombo();
    }

    #endregion

    #region control events

    /// <summary>
    /// Reloads every field from the project that is now selected, which replaces any unsaved edits.
    /// </summary>
    protected void ddlProjects_SelectedIndexChanged(object sender, EventArgs e)
    {
        FillProjectInfo();
    }

    protected void lbSave_Click(object sender, EventArgs e)
    {
        log.Debug("ProjectConfig.Save called");

        // Shows a success text on save. A failure shows the specific message set by CheckInput, or
        // a generic save failure if none was set.
        if (storeProjectConfig())
        {
            lblInfo.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 630);
        }
        else
        {
            // An empty label means validation passed but storing the project failed, so a generic
            // message is needed.
            if (String.IsNullOrEmpty(lblError.Text))
            {
                ErrorMessage(LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "save.failed"));
            }
        }
    }

    protected void lbCancel_Click(object sender, EventArgs e)
    {
        log.Debug("ProjectConfig.Cancel called");

        Response.Redirect("Start.aspx");
    }

    #endregion

    #endregion

    #region methods

    /// <summary>
    /// The item values 2, 1 and 0 are stored as the project's CustomerInfoMapping integer.
    /// FillProjectInfo falls back to "2" when the stored value has no matching item.
    /// </summary>
    private void FillCustomerInfoMappingCombo()
    {
        ddlCustomerInfoMapping.Items.Clear();

        ddlCustomerInfoMapping.Items.Add(new ListItem(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 2730), "2"));
        ddlCustomerInfoMapping.Items.Add(new ListItem(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 2731), "1"));
        ddlCustomerInfoMapping.Items.Add(new ListItem(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 2732), "0"));
    }

    /// <summary>
    /// Loads all static captions from the language collection by numeric text ID. The delete
    /// question goes into a hidden field instead of a visible label.
    /// </summary>
    private void FillLabels()
    {
        lblHeader.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 544);
        lblTitle.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 544);
        lblInformation.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 546);

        lblSave.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 72);
        lblCancel.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 34);

        lblProjectname.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 85);
        lblProjectId.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 547);

        chkCheckActivationKeys.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 549);
        chkStoreKey.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 550);
        lblNoOfAllowedKeyOccur.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 551);

        chkCheckEntries.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 552);
        chkEntryRequired.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 553);
        lblNoOfAllowedEntryOccur.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 554);

        lblInstCodeTypeSet.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 573);
        lblInstCodeTypeAll.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 574);

        chkAllowReactivation.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 558);
        lblMinIdenticalInstcodes.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 559);

        lblCheckInstCodeTypeSet.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 575);
        lblCheckInstCodeTypeAll.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 576);

        lblCheckLicenceDays.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 563);

        lblCustomerInfoMapping.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 564);

        chkMultipleLVS.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 565);
        lblNumberOfKeysToDisplay.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 566);
        lblLVSDefaultName.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 567);
        chkLVSOverwriteServerChanges.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 568);
        lblGeneratorPath.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 569);
        lblGeneratorApp.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 570);
        lblGeneratorConfig.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 571);
        lblTicketValidMinutes.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 572);

        chkIgnoreLocalInstCodes.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 629);

        lblMacSettings.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 631);
        chkInitSystemIDRequired.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 632);
        lblProjectPassword.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 633);

        chkCheckInits.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 638);

        lblDelete.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 236);

        hfDeleteQuestion.Value = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 191);

        lblNoOfErrsToActivateAbuse.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 557);
        lblSelectProject.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 653);
    }

    private void FillProjectCombo()
    {
        // Fills the project dropdown through the frontend, then loads the selected project's
        // values into the form.
        lpwebfrontend.FillProjectCombo(ddlProjects, false, false, true, false);

        FillProjectInfo();
    }

    private void FillProjectInfo()
    {
        // The dropdown's selected value is used as the lookup key, which getProjectByIdOrDesc
        // matches against either ID or description.
        WebProject project = ASConfiguration.Projects.getProjectByIdOrDesc(ddlProjects.SelectedValue);

        // Fills both pairs of repeaters: install code types first, then the check install code
        // types used for reactivation.
        FillInstCodeTypeLists(project, false);
        FillInstCodeTypeLists(project, true);

        tbProjectname.Text = project.ProjectDescription;
        lblProjectIdText.Text = project.ProjectID;

        chkCheckActivationKeys.Checked = project.CheckActivationKeys;
        chkStoreKey.Checked = project.StoreKey;
        tbNoOfAllowedKeyOccur.Text = project.NoOfAllowedKeyOccur.ToString();

        chkCheckEntries.Checked = project.CheckEntries;
        chkEntryRequired.Checked = project.EntryRequired;
        tbNoOfAllowedEntryOccur.Text = project.NoOfAllowedEntryOccur.ToString();

        chkAllowReactivation.Checked = project.AllowReactivation;
        tbMinIdenticalInstcodes.Text = project.MinIdenticalInstcodes.ToString();
        tbCheckLicenceDays.Text = project.CheckLicenceDays.ToString();

        // set selected value in CustomerInfoMapping dropdown
        try
        {
            // Setting SelectedValue to a value that is not among the items throws. For example, a
            // stored mapping of 5 has no item, so the catch selects "2".
            ddlCustomerInfoMapping.SelectedValue = project.CustomerInfoMapping.ToString();
        }
        catch (Exception)
        {
            ddlCustomerInfoMapping.SelectedValue = "2";
        }

        chkMultipleLVS.Checked = project.MultipleLVS;
        tbNumberOfKeysToDisplay.Text = project.NumberOfKeysToDisplay.ToString();
        tbLVSDefaultName.Text = project.LvsDefaultName;
        chkLVSOverwriteServerChanges.Checked = project.LvsOverwriteServerChanges;

        tbGeneratorPath.Text = project.GeneratorPath;
        tbGeneratorApp.Text = project.GeneratorApp;
        tbGeneratorConfig.Text = project.GeneratorConfig;
        tbTicketValidMinutes.Text = project.TicketValidMinutes.ToString();

        chkIgnoreLocalInstCodes.Checked = project.IgnoreLocalInstCodes;

        chkInitSystemIDRequired.Checked = project.InitSystemIDRequired;
        chkCheckInits.Checked = project.CheckInits;

        // The project password goes into the hidden field hfTmp, and tbProjectPassword is not
        // filled here.
        hfTmp.Value = project.ProjectPassword;
        // The MAC section is hidden only when an XML file exists and its NoKeys is false. With no
        // XML file, divMAC keeps its current visibility.
        if (project.ProjectXMLFile != null)
        {
            if (!project.ProjectXMLFile.NoKeys)
            {
                divMAC.Visible = false;
            }
        }

        tbNoOfErrsToActivateAbuse.Text = project.NoOfErrsToActivateAbuse.ToString();
    }

    /// <summary>
    /// Splits the install code types 1..NumberOfInstCodes into the project's chosen types (listSet,
    /// in project order) and the rest (listAll). Each type's display text uses text ID 2550 plus
    /// the type. For example, with 5 types and chosen {4,2}, listSet is 4,2, listAll is 1,3,5, and
    /// the hidden field gets "4;2;". The check flag chooses between the project's InstCodeTypes and
    /// CheckInstCodeTypes, and which repeaters and hidden field get the result.
    /// </summary>
    private void FillInstCodeTypeLists(WebProject project, bool check)
    {
        ArrayList listSet = new ArrayList();
        ArrayList listAll = new ArrayList();
        string codeTypes = string.Empty;

        if (check)
        {
            foreach (object o in project.CheckInstCodeTypes)
            {
                // Entries are converted through their string form in base 10, so a non-numeric
                // entry throws here.
                int instCodeType = Convert.ToInt32(o.ToString(), 10);
                listSet.Add(new InstCodeType(instCodeType.ToString(), MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 2550 + instCodeType)));
                // Each type is followed by ";", leaving a trailing separator. CheckInput splits
                // with RemoveEmptyEntries, which drops the empty piece.
                codeTypes += instCodeType + ";";
            }
        } else
        {
            foreach (object o in project.InstCodeTypes)
            {
                int instCodeType = Convert.ToInt32(o.ToString(), 10);
                listSet.Add(new InstCodeType(instCodeType.ToString(), MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 2550 + instCodeType)));
                codeTypes += instCodeType + ";";
            }
        }

        bool found = false;
        // Only types 1 through NumberOfInstCodes inclusive are offered. A chosen type outside that
        // range shows in listSet but never affects listAll.
        for (int i = 1; i <= ASConfiguration.NumberOfInstCodes; i++)
        {
            found = false;
            for (int j = 0; j < listSet.Count; j++)
            {
                object o = listSet[j];
                if (o != null) {
                    // IDs are compared as strings, which works because both sides come from
                    // int.ToString().
                    if ((o as InstCodeType).Id == i.ToString())
                    {
                        found = true;
                        break;
                    }
                }
            }
            if (!found)
            {
                listAll.Add(new InstCodeType(i.ToString(), MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 2550 + i)));
            }
        }

        if (check)
        {
            rpCheckInstCodeTypeSet.DataSource = listSet;
            rpCheckInstCodeTypeSet.DataBind();

            rpCheckInstCodeTypeAll.DataSource = listAll;
            rpCheckInstCodeTypeAll.DataBind();

            // The hidden field carries the semicolon list to the next postback, where CheckInput
            // rebuilds ddlCheckInstCodeTypeSet from it.
            hfCheckInstCodeTypes.Value = codeTypes;
        }
        else
        {
            rpInstCodeTypeSet.DataSource = listSet;
            rpInstCodeTypeSet.DataBind();

            rpInstCodeTypeAll.DataSource = listAll;
            rpInstCodeTypeAll.DataBind();

            hfInstCodeTypes.Value = codeTypes;
        }
    }

    /// <summary>
    /// The field checks form an else-if chain, so only the first failing field is reported. After
    /// that the dropdowns are always rebuilt from the hidden fields, whatever the result.
    /// </summary>
    private bool CheckInput()
    {
        bool result = true;

        if (string.IsNullOrEmpty(tbGeneratorApp.Text))
        {
            ErrorMessage(LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "specify.field", lblGeneratorApp.Text.Replace(":",""))); // You have to specify the {0}
            result = false;
        }
        else if (string.IsNullOrEmpty(tbGeneratorConfig.Text))
        {
            ErrorMessage(LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "specify.field", lblGeneratorConfig.Text.Replace(":", ""))); // You have to specify the {0}
            result = false;
        }
        else if (string.IsNullOrEmpty(tbGeneratorPath.Text))
        {
            ErrorMessage(LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "specify.field", lblGeneratorPath.Text.Replace(":", ""))); // You have to specify the {0}
            result = false;
        }
        else if (!IsInteger(tbNoOfAllowedKeyOccur.Text))
        {
            ErrorMessage(LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "wrong.type", lblNoOfAllowedKeyOccur.Text.Replace(":", ""), MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 61))); // The field {0} is not from the expected type {1}
            result = false;
        }
        else if (!IsInteger(tbNoOfAllowedEntryOccur.Text))
        {
            ErrorMessage(LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "wrong.type", lblNoOfAllowedEntryOccur.Text.Replace(":", ""), MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 61))); // The field {0} is not from the expected type {1}
            result = false;
        }
        else if (!String.IsNullOrEmpty(tbMinIdenticalInstcodes.Text) && !IsInteger(tbMinIdenticalInstcodes.Text))
        {
            ErrorMessage(LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "wrong.type", lblMinIdenticalInstcodes.Text.Replace(":", ""), MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 61))); // The field {0} is not from the expected type {1}
            result = false;
        }
        else if (!String.IsNullOrEmpty(tbMinIdenticalInstcodes.Text) && Convert.ToInt32(tbMinIdenticalInstcodes.Text, 10) > ASConfiguration.NumberOfInstCodes)
        {
            ErrorMessage(LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "must.be.smaller.then", lblMinIdenticalInstcodes.Text.Replace(":", ""), ASConfiguration.NumberOfInstCodes.ToString())); // {0} must be smaller then {1}
            result = false;
        }
        else if (!IsInteger(tbTicketValidMinutes.Text))
        {
            ErrorMessage(LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "wrong.type", lblTicketValidMinutes.Text.Replace(":", ""), MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 61))); // The field {0} is not from the expected type {1}
            result = false;
        }
        else if (!String.IsNullOrEmpty(tbNoOfErrsToActivateAbuse.Text) && !IsInteger(tbNoOfErrsToActivateAbuse.Text))
        {
            ErrorMessage(LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "wrong.type", lblNoOfErrsToActivateAbuse.Text.Replace(":", ""), MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 61))); // The field {0} is not from the expected type {1}
            result = false;
        }

        string[] listSet, listAll;

        // For example, "3;1;" becomes the items "3" and "1". When the hidden field is empty, the
        // dropdown keeps the items it already has instead of being cleared.
        if (!String.IsNullOrEmpty(hfInstCodeTypes.Value))
        {
            listSet = hfInstCodeTypes.Value.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
            ddlInstCodeTypeSet.Items.Clear();
            foreach (string s in listSet)
            {
                ddlInstCodeTypeSet.Items.Add(s);
            }
        }

        if (!String.IsNullOrEmpty(hfCheckInstCodeTypes.Value))
        {
            listAll = hfCheckInstCodeTypes.Value.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
            ddlCheckInstCodeTypeSet.Items.Clear();
            foreach (string s in listAll)
            {
                ddlCheckInstCodeTypeSet.Items.Add(s);
            }
        }

        return result;
    }

    /// <summary>
    /// Treats a value as an integer when Convert.ToInt32 in base 10 accepts it. Empty text,
    /// non-digits and values that overflow Int32 throw and give false.
    /// </summary>
    private bool IsInteger(string val)
    {
        try
        {
            Convert.ToInt32(val, 10);
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    private void ErrorMessage(string msg)
    {
        lblError.Text = msg;
        lblError.Visible = true;
    }

    /// <summary>
    /// Returns false when validation fails or when the project's own store call reports failure.
    /// The combo is refilled only when a valid save changed the description.
    /// </summary>
    private bool storeProjectConfig()
    {
        bool isOK = true;
        bool projectDescriptionChanged = false;

        log.Debug("storeProjectConfig called for project " + ddlProjects.SelectedValue);

        if (CheckInput())
        {
            WebProject project = ASConfiguration.Projects.getProjectByIdOrDesc(ddlProjects.SelectedValue);

            // The description change is tracked so the project dropdown can be rebuilt with the
            // new name after saving.
            if (project.ProjectDescription != tbProjectname.Text) {
                project.ProjectDescription = tbProjectname.Text;
                projectDescriptionChanged = true;
            }
            project.CheckActivationKeys = chkCheckActivationKeys.Checked;
            project.StoreKey = chkStoreKey.Checked;
            project.NoOfAllowedKeyOccur = Convert.ToInt32(tbNoOfAllowedKeyOccur.Text, 10);

            project.CheckEntries = chkCheckEntries.Checked;
            project.EntryRequired = chkEntryRequired.Checked;
            project.NoOfAllowedEntryOccur = Convert.ToInt32(tbNoOfAllowedEntryOccur.Text, 10);

            // The type list is rebuilt from the dropdown that CheckInput just filled from the
            // hidden field. Entries that are not integers are skipped with a warning instead of
            // stopping the save.
            project.InstCodeTypes.Clear();
            foreach (ListItem item in ddlInstCodeTypeSet.Items)
            {
                try
                {
                    project.InstCodeTypes.Add(Convert.ToInt32(item.Value));
                }
                catch (Exception)
                {
                    log.Warn("The inst code isn't an integer: " + item.Value);
                }
            }
            // Rebinds the repeaters and hidden field so the page shows the list as it was stored.
            FillInstCodeTypeLists(project, false);

            project.AllowReactivation = chkAllowReactivation.Checked;
            // With reactivation on, the two criteria exclude each other. With no check types
            // selected, the minimum identical count is used and the type list is cleared. With
            // check types selected, the count is set to 0 and only the listed types are stored.
            if (project.AllowReactivation)
            {
                if (ddlCheckInstCodeTypeSet.Items.Count == 0)
                {
                    project.MinIdenticalInstcodes = String.IsNullOrEmpty(tbMinIdenticalInstcodes.Text) ? 0 : Convert.ToInt32(tbMinIdenticalInstcodes.Text, 10);
                    project.CheckInstCodeTypes.Clear();
                }
                else
                {
                    project.MinIdenticalInstcodes = 0;
                    project.CheckInstCodeTypes.Clear();
                    foreach (ListItem item in ddlCheckInstCodeTypeSet.Items)
                    {
                        try
                        {
                            project.CheckInstCodeTypes.Add(Convert.ToInt32(item.Value));
                        }
                        catch (Exception)
                        {
                            log.Warn("The check inst code isn't an integer: " + item.Value);
                        }
                    }
                }
            }
            else
            {
                // With reactivation off, both criteria are cleared in the project and in the form,
                // so the next postback does not bring back stale values.
                project.MinIdenticalInstcodes = 0;
                tbMinIdenticalInstcodes.Text = string.Empty;

                project.CheckInstCodeTypes.Clear();
                ddlCheckInstCodeTypeSet.Items.Clear();
            }
            FillInstCodeTypeLists(project, true);

            project.CheckLicenceDays = Convert.ToInt32(tbCheckLicenceDays.Text, 10);

            project.CustomerInfoMapping = Convert.ToInt32(ddlCustomerInfoMapping.SelectedValue, 10);

            project.MultipleLVS = chkMultipleLVS.Checked;
            project.NumberOfKeysToDisplay = Convert.ToInt32(tbNumberOfKeysToDisplay.Text, 10);
            project.LvsDefaultName = tbLVSDefaultName.Text;
            project.LvsOverwriteServerChanges = chkLVSOverwriteServerChanges.Checked;

            project.GeneratorPath = tbGeneratorPath.Text;
            project.GeneratorApp = tbGeneratorApp.Text;
            project.GeneratorConfig = tbGeneratorConfig.Text;
            project.TicketValidMinutes = Convert.ToInt32(tbTicketValidMinutes.Text, 10);

            project.IgnoreLocalInstCodes = chkIgnoreLocalInstCodes.Checked;

            // The MAC fields are written only when the XML file has NoKeys set, the same condition
            // under which FillProjectInfo leaves divMAC visible.
            if (project.ProjectXMLFile != null) {
                if (project.ProjectXMLFile.NoKeys)
                {
                    project.InitSystemIDRequired = chkInitSystemIDRequired.Checked;
                    project.ProjectPassword = tbProjectPassword.Text;
                    project.CheckInits = chkCheckInits.Checked;
                }
            }

            // An empty field is stored as 0.
            project.NoOfErrsToActivateAbuse = String.IsNullOrEmpty(tbNoOfErrsToActivateAbuse.Text) ? 0 : Convert.ToInt32(tbNoOfErrsToActivateAbuse.Text, 10);
            isOK = project.storeProjectConfig();
        }
        else
        {
            isOK = false;
        }

        // Rebuilding the combo shows the new description and also reloads the form through
        // FillProjectInfo.
        if (projectDescriptionChanged)
        {
            FillProjectCombo();
        }

        return isOK;
    }

    /// <summary>
    /// Deletes by renaming the config file with a ".del" suffix instead of removing it. The project
    /// list is then reloaded and the whole page refilled. If any step throws, the error is logged
    /// and a message names the project.
    /// </summary>
    private void DeleteConfig()
    {
        WebProject project = ASConfiguration.Projects.getProjectByIdOrDesc(ddlProjects.SelectedValue);

        try
        {
            System.IO.FileInfo f = new System.IO.FileInfo(project.projectConfigFile);
            f.MoveTo(project.projectConfigFile + ".del");
            ASConfiguration.RefreshProjects();
            FillPage();
        }
        catch (Exception e)
        {
            log.Error("Delete project configuration failed!", e);
            // The message uses the description, or the project ID when the description is empty.
            lblError.Text = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "delete.failed", project.ProjectDescription != "" ? project.ProjectDescription : project.ProjectID);
            lblError.Visible = true;
        }
    }

    #endregion
}
