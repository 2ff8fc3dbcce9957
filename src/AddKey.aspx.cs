using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using DraleLia;
using System.Reflection;
using MelriRa;
using MKLanguageCollection;
using AjaxPro;

public partial class AddKey : ActivationServerPage
{
    private DraleLiaFrontend lpwebfrontend;

    private ManuallyActivationFields maFields;

    /// <summary>
    /// The logger is named after the declaring type, so entries from this page can be filtered by
    /// class.
    /// </summary>
    private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

    private PelteLin.NET.SJDBProperty dbp = null;


    /// <summary>
    /// Determines the wanted modules of a project and fills the ddlModules combobox.
    /// </summary>
    /// <param name="project">The project of wich the modules should be determined.</param>
    /// <param name="activationType">Is it a manual activation (MA) or a key generation (Lic)?</param>
    /// <returns>A string with the option to check the first item of the combobox manually if 
    /// there is exactly one item in the combobox afterwards or an empty string if there isn't.</returns>
    [AjaxPro.AjaxMethod(HttpSessionStateRequirement.ReadWrite)]
    public string DetermineModules(string project, string activationType)
    {
        // This runs as an AjaxPro call without the page lifecycle, so page controls are not
        // populated. It works on the module list kept in the session's DraleLiaFrontend. Postbacks
        // copy that list back into the page.
        try
        {
            //get the right modules of the project and fill ddlModules with them
            lpwebfrontend = (DraleLiaFrontend)Session["DraleLiaFrontend"];
            ddlModules = lpwebfrontend.ddlModules;
            // The list is cleared first so modules of a previously selected project never remain.
            ddlModules.Items.Clear();
            WebProject wp = ASConfiguration.Projects.getProjectByIdOrDesc(project);
            // Only the "MA" path passes true as the first flag. Any other activation type,
            // including an empty one, takes the second branch.
            if (activationType == "MA")
                return lpwebfrontend.DetermineModules(wp, ddlModules, null, true, true, false);
            else
                return lpwebfrontend.DetermineModules(wp, ddlModules, null, false, true, false);
        }
        catch (Exception ex)
        {
            log.Error("Error in DetermineModules: ", ex);
            // Any failure, such as a missing session object or an unknown project, yields an empty
            // string. The client then gets no "check first item" instruction.
            return "";
        }
    }

    /// <summary>
    /// If the module changes in ddlModules combobox this function ensures that this
    /// module is still selected the next time the module combobox is loaded.
    /// </summary>
    /// <param name="module">The name of the selected module.</param>
    [AjaxPro.AjaxMethod(HttpSessionStateRequirement.ReadWrite)]
    public void ModuleChange(String module)
    {
        // Only the session copy is changed. The selection becomes visible on the page when
        // Page_Load restores ddlModules from it on the next postback.
        lpwebfrontend = (DraleLiaFrontend)Session["DraleLiaFrontend"];
        ddlModules = lpwebfrontend.ddlModules;
        ddlModules.SelectedValue = module;
    }

    /// <summary>
    /// PrepareLookup is given the session, so the method requests read-write session access.
    /// </summary>
    [AjaxPro.AjaxMethod(HttpSessionStateRequirement.ReadWrite)]
    public void PrepareLookup(string field)
    {
        clLookup.PrepareLookup(field, "", 
            "", 
            Session, 
            2);
    }

    /// <summary>
    /// This call only reads the session, so it requests read-only session access.
    /// </summary>
    [AjaxPro.AjaxMethod(HttpSessionStateRequirement.Read)]
    public string GetLookupResult(string field)
    {
        return DraleLiaFrontend.HandleCustomerLookupResult(Session, field);
    }


    /// <summary>
    /// Fills all labels with correct text.
    /// </summary>
    private void FillLabels()
    {
        log.Debug("ManActs.FillLabels called");
        lblHeader.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 28);
        lblProjectname.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 85) + ":";
        lblEntrykey.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 173) + ":";
        lblSubHeader.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 277);
        lblNotice.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 135) + ":";
        lblCustomer.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 481) + ":";
        lblReseller.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 492) + ":";
        lblSave.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 72);
        lblSaveAndShow.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 83);
        lblCancel.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 34);
        lblInformation.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 278);
    }

    /// <summary>
    /// Fills the form's fields with the settings from maFields.
    /// </summary>
    private void DesignForm()
    {
        log.Debug("ManActs.DesignForm called");
        for (int i = 0; i < maFields.Count; i++)
        {
            // Names are compared in lower case. Fields with unknown names are ignored.
            switch (maFields.Get(i).Name.ToLower())
            {
                case "entrykey":
                    // When DisplayValue is empty the label shows only ":".
                    lblEntrykey.Text = maFields.Get(i).DisplayValue + ":";
                    tbEntrykey.Text = maFields.Get(i).DefaultValue;
                    if (maFields.Get(i).IsRequired)
                    {
                        lblEntrykey.CssClass = "required";
                    }
                    else
                    {
                        lblEntrykey.CssClass = "";
                    }
                    break;
                case "moduleid":
                    lblModuleID.Text = maFields.Get(i).DisplayValue + ":";
                    
                    for (int modPos = 0; modPos < ddlModules.Items.Count; modPos++)
                    {
                        // The default value is compared with the module ID derived from each
                        // item's text, not with the item's value.
                        if (DraleLiaFrontend.AcquireModuleID(ddlModules.Items[modPos].Text) == maFields.Get(i).DefaultValue)
                        {
                            ddlModules.Items[modPos].Selected = true;
                        }
                    }
                    
                    if (maFields.Get(i).IsRequired)
                    {
                        lblModuleID.CssClass = "required";
                    }
                    else
                    {
                        lblModuleID.CssClass = "";
                    }
                    break;
                case "projectname":
                    lblProjectname.Text = maFields.Get(i).DisplayValue + ":";
                    try
                    {
                        // The default may be a project id or description, but the combo is keyed
                        // by project id. An unknown project throws, and the exception is
                        // swallowed, leaving the current selection.
                        ddlProjects.SelectedValue = ASConfiguration.Projects.getProjectByIdOrDesc(maFields.Get(i).DefaultValue).ProjectID;
                    }
                    catch (Exception)
                    {
                    }
                    if (maFields.Get(i).IsRequired)
                    {
                        lblProjectname.CssClass = "required";
                    }
                    else
                    {
                        lblProjectname.CssClass = "";
                    }
                    break;
                case "activation":
                    lblActivation.Text = maFields.Get(i).DisplayValue + ":";
                    try
                    {
                        // A default that is not one of the combo's values throws and is ignored,
                        // leaving AK selected with the module area hidden.
                        ddlActivation.SelectedValue = maFields.Get(i).DefaultValue;
                        if (ddlActivation.SelectedValue == "MA")
                            divModule.Visible = true;
                    }
                    catch (Exception)
                    {
                    }
                    if (maFields.Get(i).IsRequired)
                    {
                        lblActivation.CssClass = "required";
                    }
                    else
                    {
                        lblActivation.CssClass = "";
                    }
                    break;
                case "islocked":
                    lblIsLocked.Text = maFields.Get(i).DisplayValue + ":";
                    try
                    {
                        if (PelteLin.NET.SWUtil.isStrYes(maFields.Get(i).DefaultValue))
                        {
                            chkIsLocked.Checked = true;
                        }
                        else
                        {
                            chkIsLocked.Checked = false;
                        }
                    }
                    catch (Exception)
                    {
                    }
                    if (maFields.Get(i).IsRequired)
                    {
                        lblIsLocked.CssClass = "required";
                    }
                    else
                    {
                        lblIsLocked.CssClass = "";
                    }
                    break;
                case "maxtries":
                    lblMaxTries.Text = maFields.Get(i).DisplayValue + ":";
                    try
                    {
                        tbMaxTries.Text = maFields.Get(i).DefaultValue;
                    }
                    catch (Exception)
                    {
                    }
                    if (maFields.Get(i).IsRequired)
                    {
                        lblMaxTries.CssClass = "required";
                    }
                    else
                    {
                        lblMaxTries.CssClass = "";
                    }
                    break;
                case "checklicencedays":
                    lblCheckLicenceDays.Text = maFields.Get(i).DisplayValue + ":";
                    try
                    {
                        tbCheckLicenceDays.Text = maFields.Get(i).DefaultValue;
                    }
                    catch (Exception)
                    {
                    }
                    if (maFields.Get(i).IsRequired)
                    {
                        lblCheckLicenceDays.CssClass = "required";
                    }
                    else
                    {
                        lblCheckLicenceDays.CssClass = "";
                    }
                    break;
                case "externalgroup":
                    lblExternalGroup.Text = maFields.Get(i).DisplayValue + ":";
                    try
                    {
                        tbExternalGroup.Text = maFields.Get(i).DefaultValue;
                    }
                    catch (Exception)
                    {
                    }
                    if (maFields.Get(i).IsRequired)
                    {
                        lblExternalGroup.CssClass = "required";
                    }
                    else
                    {
                        lblExternalGroup.CssClass = "";
                    }
                    break;
                case "externalid":
                    lblExternalID.Text = maFields.Get(i).DisplayValue + ":";
                    try
                    {
                        tbExternalID.Text = maFields.Get(i).DefaultValue;
                    }
                    catch (Exception)
                    {
                    }
                    if (maFields.Get(i).IsRequired)
                    {
                        lblExternalID.CssClass = "required";
                    }
                    else
                    {
                        lblExternalID.CssClass = "";
                    }
                    break;
                default:
                    break;
            }
        }

        // Labels may have changed above, and the validator messages are built from label text, so
        // they are rebuilt here.
        InitForm();
    }

    /// <summary>
    /// Fills the ddlModules and ddlProjects with the needed info and selects the first entry in ddlActivation.
    /// </summary>
    private void FillCombos()
    {
        log.Debug("ManActs.FillCombos called");

        try
        {
            //first fill ddlProjects
            lpwebfrontend.FillProjectCombo(ddlProjects, false, false, true, false);

            //then fill ddlModules with the relevant modules of the selected project
            lpwebfrontend.FillModuleCombo(ddlModules, ASConfiguration.Projects.getProjectByIdOrDesc(ddlProjects.SelectedValue), true, true, false);
            // The filled combo is stored in the session's frontend so AJAX calls and later
            // postbacks work on the same list.
            lpwebfrontend.ddlModules = ddlModules;
            //now the relevant combobox for activation types
            ddlActivation.Items.Clear();
            ListItem lAct = new ListItem();
            lAct.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 173);
            lAct.Value = "AK";
            ddlActivation.Items.Add(lAct);

            lAct = new ListItem();
            lAct.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 174);
            lAct.Value = "MA";
            ddlActivation.Items.Add(lAct);

            // Key activation (AK) is the default, so the module area starts hidden.
            ddlActivation.SelectedIndex = 0;

            divModule.Visible = false;
            InitForm();
        }
        catch (Exception ex)
        {
            log.Error("Error while filling DropDownLists: ", ex);
        }
    }

    /// <summary>
    /// If there is no need to have a module combo box with more than one item in it
    /// the visibility of the divModule div element (including the corresponding combo box)
    /// will be set to false to avoid an ugly DOM element overlapping in the html editing view.
    /// </summary>
    private void InitForm()
    {
        // With exactly one module the choice is hidden through CSS instead of Visible. The list is
        // still rendered and its single value still posts back.
        if (ddlModules.Items.Count == 1)
        {
            divModule.Style.Add(HtmlTextWriterStyle.Display, "none");
        }
        else
        {
            divModule.Style.Add(HtmlTextWriterStyle.Display, "");
        }

        // The colon that labels carry is stripped for the message, for example "Entry key:"
        // becomes "Entry key". Any other colon in the label text is removed as well.
        rfvEntryKey.ErrorMessage = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "specify.field", lblEntrykey.Text.Replace(":", ""));
        revMaxTries.ErrorMessage = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "wrong.type",
            lblMaxTries.Text.Replace(":", ""), LanguageCollection.getTextForID(lpwebfrontend.Language, 61));
        revCheckLicenceDays.ErrorMessage = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "wrong.type",
            lblCheckLicenceDays.Text.Replace(":", ""), LanguageCollection.getTextForID(lpwebfrontend.Language, 61));
    }

    /// <summary>
    /// Saves a newly create activation key or a key generation string.
    /// </summary>
    /// <param name="show">Is set to true if the saved entry should be shown afterwards.</param>
    private void Save(bool show)
    {
        // keyType stays -1 if the selected value matches no case, and that value is then written
        // to Keytype.
        int keyType = -1;
        // The connection is opened before CheckFields because the duplicate-key check in
        // KeyAlreadyExists queries through the same dbp.
        try
        {
            //open the database connection
            dbp.open("", "");

            if (CheckFields())
            {
                WebProject currProject = ASConfiguration.Projects.getProjectByIdOrDesc(ddlProjects.SelectedValue);
                WASActivation actrec = new WASActivation();                
                actrec.initObject(new WASActivations());
                actrec.getFieldByName("Projectname").AsString = currProject.ProjectID;
                switch (ddlActivation.SelectedValue)
                {
                    case "AK":
                        // A key activation (AK) stores an empty ModuleID. Only the module-based
                        // types take the module from ddlModules.
                        keyType = 1;
                        actrec.getFieldByName("ModuleID").AsString = String.Empty;
                        break;
                    case "MA":
                        keyType = 2;
                        actrec.getFieldByName("ModuleID").AsString = DraleLiaFrontend.AcquireModuleID(ddlModules.SelectedValue);
                        break;
                    case "LI":
                        keyType = 3;
                        actrec.getFieldByName("ModuleID").AsString = DraleLiaFrontend.AcquireModuleID(ddlModules.SelectedValue);
                        break;
                    default:
                        break;
                }
                actrec.getFieldByName("Keytype").AsInteger = keyType;
                // CheckCheckLicenceDays has already accepted this text as empty or a valid Int32,
                // so the conversion cannot fail here. An empty box leaves the field unset on the
                // record rather than writing 0.
                if (this.tbCheckLicenceDays.Text != "")
                {
                    actrec.getFieldByName("CheckLicenceDays").AsInteger = Convert.ToInt32(tbCheckLicenceDays.Text, 10);
                }

                actrec.getFieldByName("ExternalGroup").AsString = tbExternalGroup.Text;
                actrec.getFieldByName("ExternalId").AsString = tbExternalID.Text;
                actrec.getFieldByName("IsLocked").AsBoolean = this.chkIsLocked.Checked;
                actrec.getFieldByName("EntryKey").AsString = this.tbEntrykey.Text;
                if (tbMaxTries.Text != "")
                {
                    actrec.getFieldByName("MaxTries").AsInteger = Convert.ToInt32(tbMaxTries.Text, 10);
                }
                actrec.getFieldByName("Reseller").AsString = this.tbReseller.Text;
                actrec.getFieldByName("Notice").AsString = this.tbNotice.Text;
                actrec.getFieldByName("LicenceInfo").AsString = currProject.DefaultLicenceInfo;
                actrec.getFieldByName("ExpiresAfterDays").AsInteger = currProject.ExpiresAfterDay;
                actrec.getFieldByName("MaxVersion").AsString = currProject.DefaultMaxVersion;
                actrec.getFieldByName("Created").AsDate = DateTime.Now;
                actrec.getFieldByName("CreatedBy").AsString = lpwebfrontend.userloggedin.getFieldByName("Alias").AsString;

                // Both mappings read idWASActivation, so they may only run after the record has
                // been stored successfully.
                if (actrec.storeInRecord(dbp))
                {
                    long customerId;
                    // The hidden field carries the id chosen in the lookup. Empty or non-numeric
                    // values skip the mapping without any message, and the activation is still
                    // saved.
                    if (!string.IsNullOrEmpty(hfCustomerResult.Value) && long.TryParse(hfCustomerResult.Value, out customerId))
                    {
                        log.Debug("Create mapping to customer: " + tbCustomer.Text);
                        string sQuery = "insert into tblCustomerInfoWASActivation (idxCustomerInfo, idxWASActivation) values (" + customerId + ", " + actrec.getFieldByName("idWASActivation").AsString + ")";
                        dbp.execQuery(sQuery);
                    }
                    long resellerId;
                    // Resellers are mapped into the same table as customers, both keyed by a
                    // customer-info id.
                    if (!string.IsNullOrEmpty(hfResellerResult.Value) && long.TryParse(hfResellerResult.Value, out resellerId))
                    {
                        log.Debug("Create mapping to reseller: " + tbReseller.Text);
                        string sQuery = "insert into tblCustomerInfoWASActivation (idxCustomerInfo, idxWASActivation) values (" + resellerId + ", " + actrec.getFieldByName("idWASActivation").AsString + ")";
                        dbp.execQuery(sQuery);
                    }

                    // With show set, the user is sent to the editor for the new record. Otherwise
                    // a success message stays on this page.
                    if (show)
                    {
                        Response.Redirect("EditKey.aspx?BrimeVikRF_idWASActivation=" + actrec.getFieldByName("idWASActivation").AsString + "&PI=0");
                    }
                    else
                    {
                        lblError.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 178);
                        lblError.ForeColor = System.Drawing.Color.ForestGreen;
                        lblError.Visible = true;
                    }
                }
                else
                {
                    lblError.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 127);
                    lblError.Visible = true;
                }
            }
        }
        catch (Exception ex)
        {
            log.Error("AddKey.Save causes an exception: ", ex);
            lblError.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 127);
            lblError.Visible = true;
        }
        finally
        {
            // close the database connection
            if (dbp.Open)
            {
                dbp.close();
            }
        }
    }

    /// <summary>
    /// Checks all fields for errors.
    /// </summary>
    /// <returns>True if no error is found, otherwise false.</returns>
    private bool CheckFields()
    {
        log.Debug("ManActs.CheckFields called");
        bool ret = true;
        string errorMsg = "";
        //project is not allowed to be empty

        if (errorMsg == "" && maFields.Get("projectname").IsRequired)
        {
            errorMsg = CheckProjectname();
        }

        // The duplicate-key check lives in CheckEntryKey for a required entrykey field. For an
        // optional field a given key is still checked for duplicates.
        if (errorMsg == "" && maFields.Get("entrykey").IsRequired)
        {
            errorMsg = CheckEntryKey();
        }
        else if (errorMsg == "" && tbEntrykey.Text != "" && KeyAlreadyExists())
        {
            errorMsg = LanguageCollection.getTextForID(lpwebfrontend.Language, 347);
        }

        if (errorMsg == "" && maFields.Get("moduleid").IsRequired)
        {
            errorMsg = CheckModuleID();
        }

        if (errorMsg == "" && maFields.Get("activation").IsRequired)
        {
            errorMsg = CheckActivation();
        }

        // MaxTries and CheckLicenceDays are always checked, even when not required. The format
        // test must run whenever text is present, and Save converts both fields without further
        // checks.
        if (errorMsg == "")
        {
            errorMsg = CheckMaxTries(maFields.Get("maxtries").IsRequired);
        }

        if (errorMsg == "")
        {
            errorMsg = CheckCheckLicenceDays(maFields.Get("checklicencedays").IsRequired);
        }

        if (errorMsg == "" && maFields.Get("externalgroup").IsRequired)
        {
            errorMsg = CheckExternalGroup();
        }

        if (errorMsg == "" && maFields.Get("externalid").IsRequired)
        {
            errorMsg = CheckExternalID();
        }
        
        if (errorMsg != "")
        {
            ret = false;
            lblError.Text = errorMsg;
            lblError.Visible = true;
        }

        return ret;
    }

    /// <summary>
    /// Checks the MaxTries entry for errors.
    /// </summary>
    /// <param name="required">Is the field required?</param>
    /// <returns>A string if an error is found or just an empty string otherwise.</returns>
    private string CheckMaxTries(bool required)
    {
        log.Debug("ManActs.CheckMaxTries called");
        if (required && tbMaxTries.Text == "")
            return LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "specify.field", lblMaxTries.Text);

        try
        {
            if (tbMaxTries.Text != "")
            {
                // Convert.ToInt32 with base 10 rejects non-numeric text and values outside the
                // Int32 range, for example "2147483648". Both produce the wrong.type message.
                Convert.ToInt32(tbMaxTries.Text, 10);
                log.Debug("ManActs: MaxTries is correct");
            }
        }
        catch (Exception ex)
        {
            log.Error("Error converting " + tbMaxTries.Text + " to int32: ", ex);
            return LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "wrong.type",
                lblMaxTries.Text, LanguageCollection.getTextForID(lpwebfrontend.Language, 61));
        }

        return "";
    }

    /// <summary>
    /// Checks the CheckLicenceDays entry for errors.
    /// </summary>
    /// <param name="required">Is the field required?</param>
    /// <returns>A string if an error is found or just an empty string otherwise.</returns>
    private string CheckCheckLicenceDays(bool required)
    {
        log.Debug("ManActs.CheckMaxTries called");
        if (required && tbCheckLicenceDays.Text == "")
            return LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "specify.field", lblCheckLicenceDays.Text);

        try
        {
            if (tbCheckLicenceDays.Text != "")
            {
                Convert.ToInt32(tbCheckLicenceDays.Text, 10);
                log.Debug("ManActs: CheckLicenceDays is correct");
            }
        }
        catch (Exception ex)
        {
            log.Error("Error converting " + tbCheckLicenceDays.Text + " to int32: ", ex);
            return LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "wrong.type", 
                lblCheckLicenceDays.Text, LanguageCollection.getTextForID(lpwebfrontend.Language, 61));
        }

        return "";
    }

    /// <summary>
    /// Checks the ExternalGroup entry for errors.
    /// </summary>
    /// <returns>A string if an error is found or just an empty string otherwise.</returns>
    private string CheckExternalGroup()
    {
        log.Debug("ManActs.CheckExternalGroup called");
        if (tbExternalGroup.Text == "")
        {
            return LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "specify.field", lblExternalGroup.Text);
        }
        return "";
    }

    /// <summary>
    /// Checks the externalid entry for errors.
    /// </summary>
    /// <returns>A string if an error is found or just an empty string otherwise.</returns>
    private string CheckExternalID()
    {
        log.Debug("ManActs.CheckExternalID called");
        if (tbExternalID.Text == "")
        {
            return LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "specify.field", lblExternalID.Text);
        }
        return "";
    }

    /// <summary>
    /// Checks the entrykey entry for errors.
    /// </summary>
    /// <returns>A string if an error is found or just an empty string otherwise.</returns>
    private string CheckEntryKey()
    {
        log.Debug("ManActs.CheckEntryKey called");
        
        if (tbEntrykey.Text == "")
        {
            return LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "specify.field", lblEntrykey.Text);
        }

        if (KeyAlreadyExists())
            return LanguageCollection.getTextForID(lpwebfrontend.Language, 347);
        
        
        return "";
    }

    /// <summary>
    /// Checks the moduleid entry for errors.
    /// </summary>
    /// <returns>A string if an error is found or just an empty string otherwise.</returns>
    private string CheckModuleID()
    {
        log.Debug("ManActs.CheckModuleID called");
        if (ddlModules.SelectedValue == "")
        {
            return LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "specify.field", lblModuleID.Text);
        }
        return "";
    }

    /// <summary>
    /// Checks the Projectname entry for errors.
    /// </summary>
    /// <returns>A string if an error is found or just an empty string otherwise.</returns>
    private string CheckProjectname()
    {
        log.Debug("ManActs.CheckProjectname called");
        if (ddlProjects.SelectedValue == "")
        {
            return LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "specify.field", lblProjectname.Text);
        }
        return "";
    }

    /// <summary>
    /// Checks the activation entry for errors.
    /// </summary>
    /// <returns>A string if an error is found or just an empty string otherwise.</returns>
    private string CheckActivation()
    {
        log.Debug("ManActs.CheckActivation called");
        if (ddlActivation.SelectedValue == "")
        {
            return LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "specify.field", lblActivation.Text);
        }
        return "";
    }


    /// <summary>
    /// Looks up if the key that the user is trying to add already exists.
    /// </summary>
    /// <returns>True if the key already exists and otherwise false.</returns>
    private bool KeyAlreadyExists()
    {
        bool ret = false;
        // Duplicates are checked per project, so the same key may exist under another project.
        // Single quotes are doubled to stay inside the N'' Unicode literals.
        string sQuery = "SELECT * FROM tblWASActivation WHERE EntryKey = N'" + tbEntrykey.Text.Replace("'", "''") +
            "' and Projectname = N'" + ASConfiguration.Projects.getProjectByIdOrDesc(ddlProjects.SelectedValue).ProjectID.Replace("'", "''") + "'";

            
        try
        {
            ret = dbp.existsRecord(sQuery);
        }
        catch (Exception BaseException)
        {
            log.Error("AdKey.KeyAlreadyExists: Error while searhing for the new key: ", BaseException);
            // A failed lookup counts as "exists", so the save is refused rather than risking a
            // duplicate key.
            ret = true;
        }
        return ret;
    }

    #region Event Handler
    /// <summary>
    /// Is run when the page is loaded.
    /// </summary>
    /// <param name="sender">Object sender</param>
    /// <param name="e">EventArgs e</param>
    protected void Page_Load(object sender, EventArgs e)
    {
        // The page type must be registered on every load so the AjaxPro client proxies for the
        // AjaxMethod members are emitted.
        AjaxPro.Utility.RegisterTypeForAjax(typeof(AddKey));
        lpwebfrontend = (DraleLiaFrontend)Session["DraleLiaFrontend"];
        // The error label is reset on every request. Red is the default, and a successful save
        // switches it to green.
        lblError.Visible = false;
        lblError.ForeColor = System.Drawing.Color.Red;
        lblError.Text = "";
        bool validUser = true;
        validUser = base.IsUserValid(lpwebfrontend, "key");
        log.Info("AddKey.aspx");

        if (validUser)
        {
            Master.Theme = 2;
            Session["ShowLPWASSidebar"] = ("true");

            // One database property object is shared across all pages of the session and created
            // only once.
            dbp = Session["dbp"] as PelteLin.NET.SJDBProperty;
            if (dbp == null)
            {
                dbp = new PelteLin.NET.SJDBProperty("", ASConfiguration.ConnectionString);
                Session["dbp"] = dbp;
            }

            if (!IsPostBack)
            {                                
                // The field settings are read from the XML once per session, in the language
                // current at that time. Later requests reuse the cached object.
                if ((Session["ManuallyActivationFields"] as ManuallyActivationFields) == null)
                    Session.Add("ManuallyActivationFields", new ManuallyActivationFields(Server.MapPath("pagecontent/ManuallyActivations.xml"), lpwebfrontend.Language));

                maFields = Session["ManuallyActivationFields"] as ManuallyActivationFields;
                
                //fills the ddlModules and the ddlProjects with the needed info
                FillCombos();

                //fills all labels with text
                FillLabels();

                //sets all labels an so on for the form
                if (maFields != null)
                    DesignForm();
            }
            else
            {
                maFields = Session["ManuallyActivationFields"] as ManuallyActivationFields;

                // AJAX calls change the module list held in the session, not this page's view
                // state. On postback the control is rebuilt from the session copy, including its
                // selected index, so the user's AJAX choice survives.
                if (lpwebfrontend.ddlModules != null)
                {
                    ddlModules.Items.Clear();

                    for (int i = 0; i < lpwebfrontend.ddlModules.Items.Count; i++)
                    {
                        ddlModules.Items.Add(lpwebfrontend.ddlModules.Items[i]);
                    }
                    ddlModules.SelectedIndex = lpwebfrontend.ddlModules.SelectedIndex;
                }
                InitForm();

                // The master page records which button was pressed, and the matching handler is
                // invoked here after the modules and validators are restored.
                switch (Master.BtnAction)
                {
                    case "save":
                        lbSave_Click(sender, e);
                        break;
                    case "saveAndShow":
                        lbSaveAndShow_Click(sender, e);
                        break;
                    case "cancel":
                        lbCancel_Click(sender, e);
                        break;
                    default:
                        break;
                }

               // The action is cleared after dispatch so a later postback does not repeat the same
               // save or cancel.
               Master.BtnAction = String.Empty;
            }


        }
        else
        {
            log.Debug("Access Denied!");
            Response.Redirect("Start.aspx?access=denied");
        }
    }

    /// <summary>
    /// Will automatically be called when the selected index of ddlActivation changes. Makes the
    /// ddlModules combobox visible if needed.
    /// </summary>
    /// <param name="sender">the sender</param>
    /// <param name="e">the event</param>
    protected void ddlActivation_SelectedIndexChanged(object sender, EventArgs e)
    {
        log.Debug("ManActs.SelectedIndexChanged called");
        if (ddlActivation.SelectedValue == "MA")
        {
            divModule.Visible = true;
            lblEntrykey.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 39);
            lblModuleID.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 46);

            // The module list is refilled only when projects are configured, for the project
            // currently selected.
            if (ASConfiguration.Projects.Count > 0)
            {
                WebProject wp = ASConfiguration.Projects.getProjectByIdOrDesc(ddlProjects.SelectedValue);
                lpwebfrontend.FillModuleCombo(ddlModules, wp, true, true, false);
            }
        }
        else
        {
            // Switching away from MA hides the module area and restores the key-activation label.
            divModule.Visible = false;
            lblEntrykey.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 173);
        }
    }

    /// <summary>
    /// Will automatically be called when someone clicks on the save button.
    /// </summary>
    /// <param name="sender">the sender</param>
    /// <param name="e">the event</param>
    protected void lbSave_Click(object sender, EventArgs e)
    {
        log.Debug("ManActs.Save called");
        Save(false);
    }

    /// <summary>
    /// Will automatically be called when someone clicks on the save & show button.
    /// </summary>
    /// <param name="sender">the sender</param>
    /// <param name="e">the event</param>
    protected void lbSaveAndShow_Click(object sender, EventArgs e)
    {
        log.Debug("ManActs.SaveAndShow called");
        Save(true);
    }

    /// <summary>
    /// Will automatically be called when someone clicks on the cancel button.
    /// </summary>
    /// <param name="sender">the sender</param>
    /// <param name="e">the event</param>
    protected void lbCancel_Click(object sender, EventArgs e)
    {
        log.Debug("ManActs.Cancel called");
        Response.Redirect("Start.aspx");
    }

    /// <summary>
    /// Will automatically be called when someone clicks on the logout button.
    /// </summary>
    /// <param name="sender">the sender</param>
    /// <param name="e">the event</param>
    protected void lbLogout_Click(object sender, EventArgs e)
    {
        log.Debug("ManActs.Logout called");
        // Abandoning the session also discards the cached frontend, database property object and
        // field settings.
        Session.Abandon();
        Response.Redirect("Login.aspx");
    }
    #endregion
}

/// <summary>
/// This class represents an ManuallyActivationField.
/// </summary>
public class ManuallyActivationField
{
    private string sName;
    private string sDisplayName;
    private string sDefaultValue;
    /// <summary>
    /// sLanguage is static, so it is shared by every field of every session. Setting Language on
    /// one instance changes it for all.
    /// </summary>
    private static string sLanguage;
    private int iLanguageID;
    private bool bIsRequired;

    /// <summary>
    /// Constructor for a ManuallyActivationField.
    /// </summary>
    public ManuallyActivationField()
    {
        sName = "";
        sDisplayName = "";
        sDefaultValue = "";
        iLanguageID = 0;
        bIsRequired = false;
        // This keeps the shared language non-null so DisplayValue lookups never receive null.
        if (sLanguage == null)
            sLanguage = "";
    }

    /// <summary>
    /// Constructor for a ManuallyActivationField.
    /// </summary>
    /// <param name="language">Which language should be used by default?</param>
    public ManuallyActivationField(string language)
    {
        sName = "";
        sDisplayName = "";
        sDefaultValue = "";
        iLanguageID = 0;
        bIsRequired = false;

        // Only the first non-empty language is kept. Later instances created with another language
        // still use the one already stored.
        if (sLanguage == null || sLanguage == "")
            sLanguage = language;
    }

    /// <summary>
    /// Gets or sets the name of the ManuallyActivationField.
    /// </summary>
    public string Name
    {
        get { return sName; }
        set { sName = value; }
    }

    /// <summary>
    /// Gets or sets the displayname of the ManuallyActivationField.
    /// </summary>
    public string DisplayName
    {
        get { return sDisplayName; }
        set { sDisplayName = value; }
    }

    /// <summary>
    /// Gets or sets the default value of the ManuallyActivationField.
    /// </summary>
    public string DefaultValue
    {
        get { return sDefaultValue; }
        set { sDefaultValue = value; }
    }

    /// <summary>
    /// Gets or sets the language that should be used by this ManuallyActivationField (used in combination with MKLanguageCollection).
    /// </summary>
    public string Language
    {
        get { return sLanguage; }
        set { sLanguage = value; }
    }

    /// <summary>
    /// Gets or sets the language ID that should be used by this ManuallyActivationField (used in combination with MKLanguageCollection).
    /// </summary>
    public int LanguageID
    {
        get { return iLanguageID; }
        set { iLanguageID = value; }
    }

    /// <summary>
    /// Gets or sets, if this ManuallyActivationField is required. Is set to false by default.
    /// </summary>
    public bool IsRequired
    {
        get { return bIsRequired; }
        set { bIsRequired = value; }
    }

    /// <summary>
    /// Gets the final display value for this ManuallyActivationField. If sDisplayValue is set and is different from an empty string
    /// this one will be returned. If not, it will try to look up the correct text with LanguageCollection.getTextForID.
    /// Will return an empty string if it doesn't find any usefull information.
    /// </summary>
    public string DisplayValue
    {
        // A configured DisplayName wins. Otherwise the text comes from LanguageID in the shared
        // language, and a LanguageID of 0 or below yields "". For example, with DisplayName "" and
        // LanguageID 173, the text for 173 is returned.
        get { 
            if (sDisplayName != "")
                return sDisplayName; 
            else
            {
                if (LanguageID > 0)
                {
                    return LanguageCollection.getTextForID(sLanguage, this.LanguageID);
                }
                else
                {
                    return "";
                }
            }
        }
    }
}

/// <summary>
/// The fields of the manual activation form, read from an XML file of Field elements (Name,
/// DisplayName, LanguageID, DefaultValue, IsRequired).
/// </summary>
public class ManuallyActivationFields : System.Collections.CollectionBase
{
    private string sLanguage;

    public ManuallyActivationFields(string filename, string language)
    {
        sLanguage = language;
        ReadFromFile(filename);
    }

    /// <summary>
    /// Names are compared case-insensitively; returns null when no field has the name.
    /// </summary>
    public ManuallyActivationField Get(string name)
    {
        for (int i = 0; i < this.Count; i++)
        {
            if (Get(i).Name.ToLower() == name.ToLower())
                return this.List[i] as ManuallyActivationField;
        }
        return null;
    }

    /// <summary>
    /// Returns null for an index at or past Count.
    /// </summary>
    public ManuallyActivationField Get(int index)
    {
        return index < Count ? this.List[index] as ManuallyActivationField : null;
    }

    /// <summary>
    /// A missing file throws, and no fields are added.
    /// </summary>
    public void ReadFromFile(string filename)
    {
        if (!System.IO.File.Exists(filename))
            throw new Exception("The file " + filename + " doesn't exist!");

        System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
        doc.XmlResolver = null;
        doc.Load(filename);
        foreach (System.Xml.XmlNode node in doc.GetElementsByTagName("Field"))
        {
            ManuallyActivationField field = new ManuallyActivationField(sLanguage);
            if (node.SelectSingleNode("Name") != null)
                field.Name = node.SelectSingleNode("Name").InnerText;
            if (node.SelectSingleNode("DisplayName") != null)
                field.DisplayName = node.SelectSingleNode("DisplayName").InnerText;
            if (node.SelectSingleNode("LanguageID") != null)
            {
                int id;
                if (int.TryParse(node.SelectSingleNode("LanguageID").InnerText, out id))
                    field.LanguageID = id;
            }
            if (node.SelectSingleNode("DefaultValue") != null)
                field.DefaultValue = node.SelectSingleNode("DefaultValue").InnerText;
            if (node.SelectSingleNode("IsRequired") != null)
                field.IsRequired = node.SelectSingleNode("IsRequired").InnerText.ToLower() == "yes";
            this.List.Add(field);
        }
    }
}
