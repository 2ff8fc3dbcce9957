/*
 * Drives an ASP.NET page that creates additional licence keys for a chosen project and module,
 * with templates that store default values and visibility for each form field. The project, module
 * and installation-code-type dropdowns are kept in a CreateAdditionalKeyInfo object in session.
 * Page_Load, the AjaxPro methods and template handling all read and write those same dropdown
 * objects, so the browser's Ajax selections survive into the next postback. On first load the page
 * fills labels and lists, applies the "standard" template and takes customer or reseller IDs from
 * the query string. On postback it restores the lists, then dispatches on the master page's button
 * action to generate keys, save a template or cancel.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using log4net;
using AjaxPro;
using PelteLin.NET;
using ZaldeTro;
using MKLanguageCollection;
using MelriRa;
using WebProject = DraleLia.WebProject;

public partial class CreateAdditionalKey : ActivationServerPage, System.Web.SessionState.IRequiresSessionState
{
    /// <summary>
    /// One logger is shared by every instance of the page and tagged with this type.
    /// </summary>
    private static ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

    /// <summary>
    /// Session-held frontend object, fetched again from session on every request and Ajax call. It
    /// provides the language, the logged-in user, the combo fillers and the cached key-definition
    /// templates.
    /// </summary>
    private DraleLiaFrontend lpwebfrontend;
    /// <summary>
    /// Session-held holder of the project, module and installation-code-type dropdowns. Ajax calls
    /// and postbacks use it to see the lists as the browser last left them.
    /// </summary>
    private CreateAdditionalKeyInfo akInfo;
    /// <summary>
    /// Database property object, cached in session under "dbp" and handed to KeyGenerator and the
    /// customer-name lookups.
    /// </summary>
    private SJDBProperty dbp;

    public CreateAdditionalKey()
        : base()
    {
    }

    #region AjaxMethods
    /// <summary>
    /// Refills the module and installation-code-type lists for the given project and returns three
    /// '#'-joined parts: the frontend's module result, the DisplayAmount string for the first
    /// selected module, and the project's allowed key occurrences. DisplayAmount starts with "#",
    /// "YN#" or "none#", so the whole result has several '#' separators, e.g. X + "#YN#text:" +
    /// "#5". Any exception, including a project value missing from the list, is logged and gives
    /// "".
    /// </summary>
    [AjaxPro.AjaxMethod(AjaxPro.HttpSessionStateRequirement.ReadWrite)]
    public string DetermineModules(string project)
    {
        string result = "";
        try
        {
            // AjaxPro creates a fresh page instance without the usual page lifecycle, so session
            // is the only source of the frontend and dropdown state.
            this.lpwebfrontend = this.Session["DraleLiaFrontend"] as DraleLiaFrontend;
            this.akInfo = this.Session["CreateAdditionalKeyInfo"] as CreateAdditionalKeyInfo;
            // The page's control fields are pointed at the session-held dropdowns, so clearing and
            // refilling them changes the lists that the next postback restores.
            ddlModules = akInfo.Modules;
            ddlModules.Items.Clear();
			ddlProjects = akInfo.Projects;
			// Setting SelectedValue to a value that is not in the list throws. The catch below
			// then turns this into an empty result.
			ddlProjects.SelectedValue = project;
            ddlInstCodeType = akInfo.InstCodeTypes;
            ddlInstCodeType.Items.Clear();
            WebProject wp = ASConfiguration.Projects.getProjectByIdOrDesc(project);
            // Modules are refilled before DisplayAmount runs, because the amount display depends
            // on the module selected after the refill.
            result = lpwebfrontend.DetermineModules(wp, ddlModules, ddlInstCodeType, false, true, true);
            result += "#" + DisplayAmount(project, DraleLiaFrontend.AcquireModuleID(ddlModules.SelectedValue));
            result += "#" + wp.NoOfAllowedKeyOccur;
            return result;
        }
        catch (Exception ex)
        {
            log.Error("Error in DetermineModules (Ajax): ", ex);
            return "";
        }
    }

    /// <summary>
    /// Stores the module choice in the session dropdown and returns the DisplayAmount string for
    /// it, in the form "#text:", "YN#text:", "none#" or "". There is no try block here, so a failed
    /// session lookup or an invalid module value throws to the Ajax caller. DisplayAmount catches
    /// its own errors.
    /// </summary>
    [AjaxPro.AjaxMethod(AjaxPro.HttpSessionStateRequirement.ReadWrite)]
    public string ModuleChange(string project, string module)
    {
        this.lpwebfrontend = this.Session["DraleLiaFrontend"] as DraleLiaFrontend;
        this.akInfo = this.Session["CreateAdditionalKeyInfo"] as CreateAdditionalKeyInfo;
        // Pointing at the session dropdown keeps the new selection for the next postback, when
        // Page_Load copies this list back into the page.
        ddlModules = akInfo.Modules;
        ddlModules.SelectedValue = module;
        return DisplayAmount(project, DraleLiaFrontend.AcquireModuleID(module));
    }

    /// <summary>
    /// Records the selected installation-code-type index in session and returns the value at that
    /// index. A null value becomes "". If anything throws, the error is logged and the result is
    /// still "", because result is assigned only after the index is set.
    /// </summary>
    [AjaxPro.AjaxMethod(AjaxPro.HttpSessionStateRequirement.ReadWrite)]
    public string InstCodeTypeChange(int instCodeTypeIndex)
    {
        string result = "";
        try
        {
            this.lpwebfrontend = (DraleLiaFrontend)this.Session["DraleLiaFrontend"];
            this.akInfo = this.Session["CreateAdditionalKeyInfo"] as CreateAdditionalKeyInfo;
            akInfo.InstCodeTypes.SelectedIndex = instCodeTypeIndex;
            result = akInfo.InstCodeTypes.SelectedValue;
            ddlInstCodeType = akInfo.InstCodeTypes;
            if (result == null)
            {
                result = "";
            }
        }
        catch (Exception ex)
        {
            log.Error("Error in InstCodeTypeChange: ", ex);
        }
        return result;
    }

	/// <summary>
	/// Prepares a customer lookup in session in reseller mode. GetLookupResult later reads the
	/// result for the same field name.
	/// </summary>
	[AjaxPro.AjaxMethod(HttpSessionStateRequirement.ReadWrite)]
	public void PrepareLookup(string field) {
		clLookup.PrepareLookup(field, "", "", this.Session, (int)LookupModes.WITH_RESELLER);
	}

	/// <summary>
	/// Only reads session, so it is registered with read-only session access, unlike the other Ajax
	/// methods.
	/// </summary>
	[AjaxPro.AjaxMethod(HttpSessionStateRequirement.Read)]
	public string GetLookupResult(string field) {
		return DraleLiaFrontend.HandleCustomerLookupResult(this.Session, field);
	}
	#endregion

	/// <summary>
	/// Sets every caption from the language collection by numeric text ID in the user's language.
	/// Some captions are copied rather than looked up, so they always match another control's text.
	/// </summary>
	private void FillLabels() {
		log.Debug("CreaAK.FillLabels called");
		lblHeader.Text = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 28);
		lblSubHeader.Text = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 322);
		lblInformation.Text = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 323);
		lblProjectname.Text = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 85);
		lblModuleID.Text = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 46);
		lblInstCode.Text = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 141);
		lblAdditionalLicences.Text = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 324);
		lblAdditionalDays.Text = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 319);
		lblEndOfEvaluation.Text = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 325);
		chkOnlineValidationRequired.Text = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 326);
		lblReseller.Text = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 492);
		lblSave.Text = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 256);

		lblCancel.Text = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 34);
		lblActivationHeader.Text = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 345);
		chkIsLocked.Text = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 35);

		lblMaxTries.Text = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 36);
		lblCheckLicenceDays.Text = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 71);
		lblExternalGroup.Text = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 87);
		lblExternalID.Text = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 88);
		lblNotice.Text = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 135);
		lblDemoversion.Text = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 389);
		lblExpertSettings.Text = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 422);
		chkUnlimitedInstallations.Text = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 423);
		lblActivationState.Text = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 425);
		lblCustomer.Text = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 481);

		chkAdditionalLicencesFixed.Text = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 577);
		// The days-fixed checkbox reuses the licences-fixed caption, so both show the same
		// wording.
		this.chkAdditionalDaysFixed.Text = this.chkAdditionalLicencesFixed.Text;
		this.chkSerialnumber.Text = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 592);

		lblSaveTemplate.Text = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 593);
		lblEditTemplate.Text = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 594);
		lblCancelTemplate.Text = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 595);
		this.imgbtnDeleteTemplate.ToolTip = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 596);
		hfOverwriteTemplate.Value = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 598);

		// All visibility checkboxes share one caption, looked up once and copied to the rest.
		chkAdditionalDaysVisible.Text = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 381);
		chkActivationStateVisible.Text = chkAdditionalDaysVisible.Text;
		chkAdditionalLicencesVisible.Text = chkAdditionalDaysVisible.Text;
		chkDemoversionVisible.Text = chkAdditionalDaysVisible.Text;
		chkEndOfEvaluationVisible.Text = chkAdditionalDaysVisible.Text;
		chkInstCodeVisible.Text = chkAdditionalDaysVisible.Text;
		chkModulesVisible.Text = chkAdditionalDaysVisible.Text;
		chkOnlineValidationRequiredVisible.Text = chkAdditionalDaysVisible.Text;
		chkProjectsVisible.Text = chkAdditionalDaysVisible.Text;
		chkSerialnumberVisible.Text = chkAdditionalDaysVisible.Text;
		chkUnlimitedInstallationsVisible.Text = chkAdditionalDaysVisible.Text;
		chkYesNoVisible.Text = chkAdditionalDaysVisible.Text;

		lblNumberOfSNs.Text = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 94);
		chkKeyDetails.Text = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 517);
		hlKeyFile.Text = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 519);
		lblGenerating.Text = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 599);
		lblVisibility.Text = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 607);
		lblCreateList.Text = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 518);
		lblCreatedKey.Text = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 328);

	}

	/// <summary>
	/// Fills the dropdowns in dependency order: projects first, then modules and installation-code
	/// types for the selected project. Each dependent list is stored in akInfo right away so Ajax
	/// calls and postbacks can find it. Fixed lists are then rebuilt, and InitForm adjusts the
	/// layout for the first module. Any exception is logged and the remaining lists stay as they
	/// were.
	/// </summary>
	private void FillCombos()
	{
		log.Debug("CreaAK.FillCombos called");
		try
		{
			// Index 0 is selected explicitly so that the module and installation-code lookups
			// below have a project to work from. With an empty list, SelectedValue stays empty and
			// the lookups get whatever getProjectByIdOrDesc returns for it.
			this.lpwebfrontend.FillProjectCombo(ddlProjects, false, false, true, true);
			if (ddlProjects.Items.Count > 0)
			{
				ddlProjects.SelectedIndex = 0;
			}
			// The page's own dropdown instance is stored, not a copy. Later changes made through
			// akInfo are therefore the same list.
			akInfo.Projects = ddlProjects;
			this.lpwebfrontend.FillModuleCombo(ddlModules, MelriRa.ASConfiguration.Projects.getProjectByIdOrDesc(ddlProjects.SelectedValue), false, false, true);
			akInfo.Modules = ddlModules;
			this.lpwebfrontend.FillInstCodeCombo(ddlInstCodeType, MelriRa.ASConfiguration.Projects.getProjectByIdOrDesc(ddlProjects.SelectedValue), true, false, false);
			akInfo.InstCodeTypes = ddlInstCodeType;
            ddlYesNo.Items.Clear();
			ddlYesNo.Items.Add(new ListItem(LanguageCollection.getTextForID(this.lpwebfrontend.Language, 231), "yes"));
			ddlYesNo.Items.Add(new ListItem(LanguageCollection.getTextForID(this.lpwebfrontend.Language, 232), "no"));
			ddlDemoversion.Items.Clear();
			// The first demo-version entry has an empty value and means "no choice"; DesignForm
			// selects it when a template value is neither yes nor no.
			ddlDemoversion.Items.Add(new ListItem(LanguageCollection.getTextForID(this.lpwebfrontend.Language, 388), ""));
			ddlDemoversion.Items.Add(new ListItem(LanguageCollection.getTextForID(this.lpwebfrontend.Language, 231), "yes"));
			ddlDemoversion.Items.Add(new ListItem(LanguageCollection.getTextForID(this.lpwebfrontend.Language, 232), "no"));
			ddlActivationState.Items.Clear();
			// Activation states are ordered so that value "3" comes first and is selected by
			// default, while the remaining values follow as "0", "1", "2". Save sends the chosen
			// value on to KeyGenerator.
			ddlActivationState.Items.Add(new ListItem(LanguageCollection.getTextForID(lpwebfrontend.Language, 2520), "3"));
			ddlActivationState.Items.Add(new ListItem(LanguageCollection.getTextForID(lpwebfrontend.Language, 2521), "0"));
			ddlActivationState.Items.Add(new ListItem(LanguageCollection.getTextForID(lpwebfrontend.Language, 2522), "1"));
			ddlActivationState.Items.Add(new ListItem(LanguageCollection.getTextForID(lpwebfrontend.Language, 2523), "2"));
			ddlActivationState.SelectedIndex = 0;
			// The number of keys is limited to fixed batch sizes. GenerateAdditionalKey parses the
			// selected text as an integer, so each entry must stay numeric.
			ddlNumberOfKeys.Items.Clear();
			ddlNumberOfKeys.Items.Add("1");
			ddlNumberOfKeys.Items.Add("10");
			ddlNumberOfKeys.Items.Add("25");
			ddlNumberOfKeys.Items.Add("50");
			ddlNumberOfKeys.Items.Add("100");
			ddlNumberOfKeys.Items.Add("250");
			ddlNumberOfKeys.Items.Add("500");
			ddlNumberOfKeys.Items.Add("1000");

            // Passing false lets InitForm overwrite the max-tries box with the project's default,
            // which is only wanted on first load.
            InitForm(false);
		}
		catch (Exception ex)
		{
			log.Error("Error while filling DropDownLists: ", ex);
		}
	}

    /// <summary>
    /// Adjusts the layout for the selected project and module: it hides the module row when there
    /// is only one module and picks between the licence-amount box and the yes/no dropdown from
    /// DisplayAmount. When maxTriesRequeried is false, it also resets the max-tries box from the
    /// project. Page_Load passes true on postback so a value the user typed is kept.
    /// </summary>
    private void InitForm(bool maxTriesRequeried)
    {
        // With a single module there is nothing to choose, so the module row is hidden by inline
        // style.
        if (this.ddlModules.Items.Count == 1)
        {
			divModuleId.Style.Add(HtmlTextWriterStyle.Display, "none");
		}
		// needAmount has the form "#label:", "YN#label:", "none#" or "" on error. An empty string
		// leaves the amount controls as they were.
		string needAmount = DisplayAmount(ddlProjects.SelectedValue, DraleLiaFrontend.AcquireModuleID(ddlModules.SelectedValue));
        if (needAmount != "")
        {
            // "none#" hides both amount inputs. "YN#..." shows the yes/no dropdown. Any other
            // non-empty value shows the numeric box. In the last two cases, the part after the
            // first '#' becomes the label text.
            if (needAmount.StartsWith("none"))
            {
                this.divAdditionalLicences.Attributes.Add("class", "invisible");
				this.divYesNo.Style.Add(HtmlTextWriterStyle.Display, "none");
				this.chkYesNoVisible.Visible = false;
			}
            else if (needAmount.StartsWith("YN"))
            {
                this.divAdditionalLicences.Attributes.Add("class", "invisible");
				this.divYesNo.Style.Add(HtmlTextWriterStyle.Display, "inherit");
				this.lblYesNo.Text = needAmount.Split('#')[1];
				this.chkYesNoVisible.Visible = true;
			} 
			else
            {
                this.divAdditionalLicences.Attributes.Add("class", "visible");
				lblAdditionalLicences.Text = needAmount.Split('#')[1];
				this.divYesNo.Style.Add(HtmlTextWriterStyle.Display, "none");
				this.chkYesNoVisible.Visible = false;
			}
        }
        WebProject wp = MelriRa.ASConfiguration.Projects.getProjectByIdOrDesc(this.ddlProjects.SelectedValue);
        // A null project leaves max tries unchanged. So does a postback, because maxTriesRequeried
        // is true then.
        if (wp != null && !maxTriesRequeried)
        {
            this.tbMaxTries.Text = wp.NoOfAllowedKeyOccur.ToString();
        }
    }

    /// <summary>
    /// Lists template names in definition order; the template name is also the item's value, which
    /// DesignForm and the delete handler use for lookup.
    /// </summary>
    private void FillKeyDefinitionsList()
    {
        ddlKeyDefinitions.Items.Clear();
        for (int i = 0; i < lpwebfrontend.kdFieldsAdditionalKey.Count; i++)
        {
            ddlKeyDefinitions.Items.Add(lpwebfrontend.kdFieldsAdditionalKey[i].Name);
        }
    }

    /// <summary>
    /// Turns the user's DateFormat into a .NET date pattern by lowering D and Y and raising m,
    /// since lowercase m means minutes in .NET. For example, "DD.mm.YYYY" becomes "dd.MM.yyyy".
    /// </summary>
    private void InitAjaxCalendar()
    {
        this.calEndOfEvaluation.Format = lpwebfrontend.userloggedin.getFieldByName("DateFormat").AsString.Replace('D', 'd').Replace('Y', 'y').Replace('m', 'M');
    }

    /// <summary>
    /// Loads template definitions from the XML file only when the frontend has none yet, so the
    /// parsed set is reused through the session. It then fills the template list and applies the
    /// "standard" template. With no "standard" entry the form is left as filled and true is
    /// returned.
    /// </summary>
    private bool DesignForm()
    {
        bool result = true;
        log.Debug("CreateAK.DesignForm called...");
        if (this.lpwebfrontend.kdFieldsAdditionalKey == null)
        {
            this.lpwebfrontend.kdFieldsAdditionalKey = new LPWASKeyDefinitions(Server.MapPath("pagecontent/AdditionalKeys.xml"), lpwebfrontend.Language);
        }
        FillKeyDefinitionsList();
        if (this.lpwebfrontend.kdFieldsAdditionalKey["standard"] != null)
        {
            result = DesignForm(this.lpwebfrontend.kdFieldsAdditionalKey["standard"]);
        }
        return result;
    }

    /// <summary>
    /// Applies one template to the form, field by field. A field found in the template sets its
    /// default value and visibility. A missing field resets the control to empty, unchecked or
    /// first entry and makes it visible. Project comes before module and installation code, because
    /// DetermineModules refills those lists for the chosen project. Numeric and date defaults are
    /// parsed first and only copied when parsing succeeds. A failure is logged, leaves that control
    /// unchanged and makes the method return false, but the remaining fields are still applied.
    /// </summary>
    private bool DesignForm(LPWASKeyDefinition kdObj)
	{
		bool result = true;
		LPWASKeyDefinitionField kdField;
        // "standard" cannot be deleted or renamed, so the delete button is hidden and the name box
        // cleared. Other templates show the delete button only to administrators.
        if (kdObj.Name.ToLower() == "standard")
        {
			this.imgbtnDeleteTemplate.Visible = false;
			this.tbTemplateName.Text = "";
        }
        else
        {
            // The delete confirmation text has its "(1)" placeholder replaced by the template
            // name.
            this.imgbtnDeleteTemplate.Visible = lpwebfrontend.userloggedin.getFieldByName("IsAdministrator").AsBoolean;
			this.tbTemplateName.Text = kdObj.Name;
			this.tbDescription.Text = kdObj.Description;
			hfDeleteTemplate.Value = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 597).Replace("(1)", kdObj.Name);
        }
		// Save is enabled again here and disabled only if the template's project cannot be
		// applied. This keeps the page from generating keys with a project the template did not
		// intend.
		this.btnSave.Disabled = false;
		kdField = kdObj["Projectname"];
		if (kdField != null)
		{
			try
			{
				// The template may hold a project ID or description. It is resolved to the project
				// ID before selection, and a project that is not found throws into the catch.
				this.ddlProjects.SelectedValue = ASConfiguration.Projects.getProjectByIdOrDesc(kdField.DefaultValue).ProjectID;
				// Calling the Ajax method directly reuses its session-based refill of the module
				// and installation-code lists. It relies on FillCombos having already stored those
				// lists in akInfo.
				DetermineModules(this.ddlProjects.SelectedValue);
			    this.divProjectname.Attributes.Add("class", kdField.Visible ? "visible" : "invisible");
				this.chkProjectsVisible.Checked = kdField.Visible;
			}
			catch (Exception ex)
			{
				this.btnSave.Disabled = true;
				log.Error("Error in DesignForm(Projectname): ", ex);
				result = false;
			}
		}
		else
		{
			// Without a project field, the first project is selected and its modules loaded, so
			// the module step below always works on a refreshed list.
			if (this.ddlProjects.Items.Count > 0)
			{
				this.ddlProjects.SelectedIndex = 0;
			}
            DetermineModules(this.ddlProjects.SelectedValue);
			this.divProjectname.Attributes.Add("class", "visible");
		}
		kdField = kdObj["ModuleID"];
		if (kdField != null)
		{
			try
			{
				// The module is selected before ModuleChange so that the session dropdown records
				// it. A value not in the list throws and is logged.
				this.ddlModules.SelectedValue = kdField.DefaultValue;
				ModuleChange(this.ddlProjects.SelectedValue, this.ddlModules.SelectedValue);
				this.divModuleId.Attributes.Add("class", kdField.Visible ? "visible" : "invisible");
				this.chkModulesVisible.Checked = kdField.Visible;
			}
			catch (Exception ex)
			{
				log.Error("Error in DesignForm(ModuleID): ", ex);
				result = false;
			}
		}
		else
		{
			// Without a module field, the first module is taken and ModuleChange records it in
			// session.
			if (this.ddlModules.Items.Count > 0)
			{
				this.ddlModules.SelectedIndex = 0;
            }
            ModuleChange(this.ddlProjects.SelectedValue, this.ddlModules.SelectedValue);
			this.divModuleId.Attributes.Add("class", "visible");
		}
		// The installation-code row is shown when either the type dropdown or the code box is
		// marked visible. It is recomputed after each of the two is set.
		kdField = kdObj["InstCodeType"];
		if (kdField != null)
		{
			try
			{
				this.ddlInstCodeType.SelectedValue = kdField.DefaultValue;
				this.ddlInstCodeType.Attributes.Add("class", kdField.Visible ? "visible" : "invisible");
				// At this point the code box still carries the class it had before this template,
				// because the InstCode field is applied next.
				this.divInstCode.Attributes.Add("class", this.tbInstCode.Attributes["class"] == "visible" || this.ddlInstCodeType.Attributes["class"] == "visible" ? "visible" : "invisible");
				this.chkInstCodeVisible.Checked = kdField.Visible;
			}
			catch (Exception ex)
			{
				log.Error("Error in DesignForm(InstCodeType): ", ex);
				result = false;
			}
		}
		else
		{
			if (this.ddlInstCodeType.Items.Count > 0)
			{
				this.ddlInstCodeType.SelectedIndex = 0;
            }
            this.ddlInstCodeType.Attributes.Add("class", "visible");
		}
		// InstCode and InstCodeType share one visibility checkbox, so whichever field is applied
		// last decides its state.
		kdField = kdObj["InstCode"];
		if (kdField != null)
		{
			try
			{
                if (kdField.DefaultValue != "")
                {
                    // The result is discarded. The call only checks that the default is
                    // hexadecimal, so a bad value throws before it reaches the box.
                    Convert.ToInt32(kdField.DefaultValue, 16);
                    this.tbInstCode.Text = kdField.DefaultValue;
                }
                this.tbInstCode.Attributes.Add("class", kdField.Visible ? "visible" : "invisible");
				this.divInstCode.Attributes.Add("class", this.tbInstCode.Attributes["class"] == "visible" || this.ddlInstCodeType.Attributes["class"] == "visible" ? "visible" : "invisible");
				this.chkInstCodeVisible.Checked = kdField.Visible;
			}
			catch (Exception ex)
			{
				log.Error("Error in DesignForm(InstCode): ", ex);
                result = false;
			}
		}
		else
		{
			// Without an InstCode field, the code box is emptied and made visible.
			this.tbInstCode.Text = "";
			this.tbInstCode.Attributes.Add("class", "visible");
		}
		// Licence amounts must parse as decimal integers. InitForm, which runs at the end, can
		// still replace the visibility class set here, depending on the module type.
		kdField = kdObj["AdditionalLicences"];
		if (kdField != null)
		{
			try
			{
                if (kdField.DefaultValue != "")
                {
                    Convert.ToInt32(kdField.DefaultValue, 10);
                    this.tbAdditionalLicences.Text = kdField.DefaultValue;
                }
                // This class is only provisional, because InitForm later sets the same attribute
                // again whenever DisplayAmount returns a value.
                this.divAdditionalLicences.Attributes.Add("class", kdField.Visible ? "visible" : "invisible");
				this.chkAdditionalLicencesVisible.Checked = kdField.Visible;
			}
			catch (Exception ex)
			{
				log.Error("Error in DesignForm(AdditionalLicences): ", ex);
                result = false;
			}
		}
		else
		{
			this.tbAdditionalLicences.Text = "";
			this.divAdditionalLicences.Attributes.Add("class", "visible");
		}
		// The fixed flag is read with SWUtil.isStrYes. It shares the licences visibility checkbox
		// with AdditionalLicences, so the later of the two fields sets it.
		kdField = kdObj["AdditionalLicencesFix"];
		if (kdField != null)
		{
			this.chkAdditionalLicencesFixed.Checked = PelteLin.NET.SWUtil.isStrYes(kdField.DefaultValue);
			this.chkAdditionalLicencesFixed.Attributes.Add("class", kdField.Visible ? "visible" : "invisible");
			this.chkAdditionalLicencesVisible.Checked = kdField.Visible;
		}
		else
		{
			this.chkAdditionalLicencesFixed.Checked = false;
			this.chkAdditionalLicencesFixed.Attributes.Add("class", "visible");
		}
		// Days must parse as a decimal integer. The visibility class goes to the days-fixed
		// checkbox, and the visibility checkbox is shared with AdditionalDaysFix.
		kdField = kdObj["AdditionalDays"];
		if (kdField != null)
		{
			try
			{
                if (kdField.DefaultValue != "")
                {
                    Convert.ToInt32(kdField.DefaultValue, 10);
                    this.tbAdditionalDays.Text = kdField.DefaultValue;
                }
                this.chkAdditionalDaysFixed.Attributes.Add("class", kdField.Visible ? "visible" : "invisible");
				this.chkAdditionalDaysVisible.Checked = kdField.Visible;
			}
			catch (Exception ex)
			{
				log.Error("Error in DesignForm(AdditionalDays): ", ex);
                result = false;
			}
		}
		else
		{
			this.tbAdditionalDays.Text = "";
			this.chkAdditionalDaysFixed.Attributes.Add("class", "visible");
		}
		kdField = kdObj["AdditionalDaysFix"];
		if (kdField != null)
		{
			this.chkAdditionalDaysFixed.Checked = PelteLin.NET.SWUtil.isStrYes(kdField.DefaultValue);
			this.chkAdditionalDaysFixed.Attributes.Add("class", kdField.Visible ? "visible" : "invisible");
			this.chkAdditionalDaysVisible.Checked = kdField.Visible;
		}
		else
		{
			this.chkAdditionalDaysFixed.Checked = false;
			this.chkAdditionalDaysFixed.Attributes.Add("class", "visible");
		}
		// The date default is checked with Convert.ToDateTime, which uses the server's culture,
		// not the user's DateFormat.
		kdField = kdObj["EndOfEvaluation"];
		if (kdField != null)
		{
			try
			{
				if (kdField.DefaultValue != "")
				{
					Convert.ToDateTime(kdField.DefaultValue);
					this.tbEndOfEvaluation.Text = kdField.DefaultValue;
				}
                this.divEndOfEvaluation.Attributes.Add("class", kdField.Visible ? "visible" : "invisible");
				this.chkEndOfEvaluationVisible.Checked = kdField.Visible;
			}
			catch (Exception ex)
			{
				log.Error("Error in DesignForm(EndOfEvaluation): ", ex);
				result = false;
			}
		}
		else
		{
			this.tbEndOfEvaluation.Text = "";
			this.divEndOfEvaluation.Attributes.Add("class", "visible");
		}
		kdField = kdObj["OnlineValidationRequired"];
		if (kdField != null)
		{
			this.chkOnlineValidationRequired.Checked = PelteLin.NET.SWUtil.isStrYes(kdField.DefaultValue);
			this.divOnlineValidationRequired.Attributes.Add("class", kdField.Visible ? "visible" : "invisible");
			this.chkOnlineValidationRequiredVisible.Checked = kdField.Visible;
		}
		else
		{
			this.chkOnlineValidationRequired.Checked = false;
			this.divOnlineValidationRequired.Attributes.Add("class", "visible");
		}
		// A demo value that is neither yes nor no selects the empty entry. A template without this
		// field leaves the current selection unchanged.
		kdField = kdObj["DemoVersion"];
		if (kdField != null)
		{
			if (PelteLin.NET.SWUtil.isStrYes(kdField.DefaultValue))
			{
				this.ddlDemoversion.SelectedValue = "yes";
			}
			else if (PelteLin.NET.SWUtil.isStrNo(kdField.DefaultValue))
			{
				this.ddlDemoversion.SelectedValue = "no";
			}
			else
			{
				this.ddlDemoversion.SelectedValue = "";
			}
			this.divDemoversion.Attributes.Add("class", kdField.Visible ? "visible" : "invisible");
			this.chkDemoversionVisible.Checked = kdField.Visible;
		}
		else
		{
			this.divDemoversion.Attributes.Add("class", "visible");
		}
		kdField = kdObj["UnlimitedInstallations"];
		if (kdField != null)
		{
			this.chkUnlimitedInstallations.Checked = PelteLin.NET.SWUtil.isStrYes(kdField.DefaultValue);
			this.divUnlimitedInstallations.Attributes.Add("class", kdField.Visible ? "visible" : "invisible");
			this.chkUnlimitedInstallationsVisible.Checked = kdField.Visible;
		}
		else
		{
			this.chkUnlimitedInstallations.Checked = false;
			this.divUnlimitedInstallations.Attributes.Add("class", "visible");
		}
		kdField = kdObj["ActivationState"];
		if (kdField != null)
		{
            // Template values are matched by name or by the number that Save writes. An unknown value
            // leaves the current selection unchanged.
            switch (kdField.DefaultValue.ToLower())
            {
                case "unchanged": case "3": this.ddlActivationState.SelectedValue = "3"; 
					break;
                case "none": case "0": this.ddlActivationState.SelectedValue = "0"; 
					break;
                case "required": case "1": this.ddlActivationState.SelectedValue = "1"; 
					break;
                case "activated": case "2": this.ddlActivationState.SelectedValue = "2"; 
					break;
				default: break;
			}
			this.divActivationState.Attributes.Add("class", kdField.Visible ? "visible" : "invisible");
			this.chkActivationStateVisible.Checked = kdField.Visible;
		}
		else
		{
			this.divActivationState.Attributes.Add("class", "visible");
		}
		// The serial-number flag is read like the other yes/no defaults.
		kdField = kdObj["Serialnumber"];
		if (kdField != null)
		{
			this.chkSerialnumber.Checked = PelteLin.NET.SWUtil.isStrYes(kdField.DefaultValue);
            this.divSerialnumber.Attributes.Add("class", kdField.Visible ? "visible" : "invisible");
			this.chkSerialnumberVisible.Checked = kdField.Visible;
		}
		else
		{
			this.chkSerialnumber.Checked = false;
			this.divSerialnumber.Attributes.Add("class", "visible");
		}
		// The template list is synced to the template just applied. InitForm(false) then resets
		// max tries from the project and lays out the amount inputs for the selected module.
		this.ddlKeyDefinitions.SelectedValue = kdObj.Name;
        InitForm(false);
        return result;
	}

    /// <summary>
    /// Builds the amount prompt for a module. It uses the module type from the project's XML file,
    /// or 2 when the project has no XML file. The text ID is "35" followed by the type. Type 4
    /// gives "YN#" + text 354 + ":", types 1, 2, 3, 5 and 6 give "#" + text + ":", and any other
    /// type gives "none#". An unknown project or module throws inside the try, and the result is
    /// "".
    /// </summary>
    private string DisplayAmount(string project, string moduleid)
    {
        string result;
        try
        {
            log.Debug("CreateAdditionalKey.NeedAmount called for " + project + " / " + moduleid);
            WebProject wp = MelriRa.ASConfiguration.Projects.getProjectByIdOrDesc(project);

            int moduleType = wp.ProjectXMLFile != null ? wp.ProjectXMLFile[moduleid].ModuleType : 2;

            // Built before the switch, but only used for the types that show a prompt. For type 7,
            // "357" is built and never looked up.
            string sMessage = "35" + moduleType.ToString();
            switch (moduleType)
            {
                case 1:
                case 2:
                case 3:
                case 5:
                case 6:
                    result = "#" + LanguageCollection.getTextForID(this.lpwebfrontend.Language, Convert.ToInt32(sMessage, 10)) + ":";
                    break;
                case 4:
                    result = "YN#" + LanguageCollection.getTextForID(this.lpwebfrontend.Language, Convert.ToInt32(sMessage, 10)) + ":";
                    break;
                default:
                    result = "none#";
                    break;
            }
        }
        catch (Exception ex)
        {
            log.Error("Error in LPWASCreateSerialnumber.NeedAmount: ", ex);
            result = "";
        }
        return result;
    }

	/// <summary>
	/// Walks the control tree depth-first, descending into children that have controls of their own
	/// and reading the ID and ClientID of leaf controls.
	/// </summary>
	public void ListContr(Control co)
    {
        for (int i = 0; i < co.Controls.Count; i++)
        {
            Control child = co.Controls[i];

            if (child.HasControls())
            {
                this.ListContr(child);
            }
            else
            {
                if (child.ID != null)
                {
                    string str = child.ID;
                    string str2 = child.ClientID;
                }
            }
        }
    }

    /// <summary>
    /// Checks inputs in a fixed order and stops at the first failure, writing its message to
    /// lblError: project, licence amount, days, then installation code. The installation-code check
    /// runs only when a type other than "0" is selected. Licence and day texts are passed through
    /// ValidateString and written back before the checks, so what is checked is what
    /// GenerateAdditionalKey later sends.
    /// </summary>
    private bool CheckInput()
    {
        log.Debug("CreaAK.CheckInput called");
        if (string.IsNullOrEmpty(ddlProjects.SelectedValue))
        {
            lblError.Text = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "specify.field", lblProjectname.Text.Replace(":", ""));
            lblError.Visible = true;
            return false;
        }
        tbAdditionalLicences.Text = DraleLiaFrontend.ValidateString(tbAdditionalLicences.Text);
        tbAdditionalDays.Text = DraleLiaFrontend.ValidateString(tbAdditionalDays.Text);
        // 0 means valid, -1 means not an integer, and -2 means outside ±23328, matching the range
        // shown in the error.
        int ret = CheckAdditionalLicences();
        if (ret == -1)
        {
            lblError.Text = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "wrong.type", lblAdditionalLicences.Text.Replace(":", ""), LanguageCollection.getTextForID(lpwebfrontend.Language, 61));
            lblError.Visible = true;
            return false;
        }
        else if (ret == -2)
        {
            lblError.Text = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "invalid.range", lblAdditionalLicences.Text.Replace(":", ""), "-23328", "23328");
            lblError.Visible = true;
            return false;
        }
        else if (!this.CheckAdditionalDays())
        {
            lblError.Text = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "wrong.type", lblAdditionalDays.Text.Replace(":", ""), LanguageCollection.getTextForID(lpwebfrontend.Language, 61));
            lblError.Visible = true;
            return false;
        }
        else if (ddlInstCodeType.SelectedValue != "0")
        {
            string ret2 = CheckInstCode();
            if (ret2 != "")
            {
                lblError.Text = ret2;
                lblError.Visible = true;
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Checks the licence amount unless the selected module is of type 4, which uses the yes/no
    /// dropdown instead. The text is parsed as double first, for the range check, then as int. For
    /// example, "30000" gives -2, "12.5" passes the range but fails the int parse and gives -1, and
    /// "abc" gives -1. Any exception, including a missing project or module, gives -1.
    /// </summary>
    private int CheckAdditionalLicences()
    {
        int iRet = 0;
        try
        {
            double testValue;
            WebProject wp = MelriRa.ASConfiguration.Projects.getProjectByIdOrDesc(ddlProjects.SelectedValue);
            // Without a project XML file the module type is unknown, so the numeric check always
            // runs.
            if ((wp.ProjectXMLFile == null) || ((wp.ProjectXMLFile != null) && wp.ProjectXMLFile[DraleLiaFrontend.AcquireModuleID(ddlModules.SelectedValue)].ModuleType != 4))
            {
                testValue = Convert.ToDouble(tbAdditionalLicences.Text);
                if (testValue > 23328d || testValue < -23328d)
                {
                    iRet = -2;
                }
                else
                {
                    Convert.ToInt32(tbAdditionalLicences.Text);
                }
            }
        }
        catch (Exception)
        {
            log.Debug("CreaAK.CheckAdditionalLicences: tbAdditionalLicences.Text is no valid integer");
            iRet = -1;
        }
        return iRet;
    }

    /// <summary>
    /// An empty days box is allowed. Otherwise the text must parse as an int.
    /// </summary>
    private bool CheckAdditionalDays()
    {
        try
        {
            if (tbAdditionalDays.Text != "")
            {
                Convert.ToInt32(tbAdditionalDays.Text);
            }
            return true;
        }
        catch (Exception)
        {
            log.Debug("CreaAK.CheckAdditionalLicences: tbAdditionalDays.Text is no valid integer");
            return false;
        }
    }

    /// <summary>
    /// Returns "" when the code is acceptable or the type is "0", and a localized error message
    /// otherwise. A code must be exactly 8 hexadecimal characters. Convert.ToInt32 with base 16
    /// reads 8 digits as two's complement, so "FFFFFFFF" is accepted as -1, while "12345G78" throws
    /// and gives the wrong-type message. An empty code gives "specify field", and any other length
    /// gives the range message.
    /// </summary>
    private string CheckInstCode()
    {
        string instCodeName = "";
        string iC = "";
        string sRet = "";
        bool bRet = false;

        log.Debug("CreaAK.CheckInstCode called");
        try
        {
            instCodeName = ddlInstCodeType.SelectedValue;
            iC = tbInstCode.Text;
            if (instCodeName != "0")
            {
                if (iC.Length == 8)
                {
                    Convert.ToInt32(iC, 16);
                    bRet = true;
                }
                else
                {
                    // In the empty-code branch bRet stays false, so the "specify field" message is
                    // returned.
                    if (iC.Length > 0)
                    {
                        sRet = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "invalid.range", lblInstCode.Text.Replace(":", "") + " (" + instCodeName + ")", "00000000", "FFFFFFFF");
                        bRet = false;
                    }
                    else
                    {
                        sRet = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "specify.field", lblInstCode.Text.Replace(":", ""));
                    }
                }
            }
        }
        catch (Exception ex)
        {
            log.Error("Error converting " + iC + " to hex: ", ex);
            // The selected type name is added to the message when there is one.
            if (instCodeName != "")
            {
                sRet = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "wrong.type", lblInstCode.Text.Replace(":", "") + " (" + instCodeName + ")", LanguageCollection.getTextForID(lpwebfrontend.Language, 258));
            }
            else
            {
                sRet = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "wrong.type", lblInstCode.Text.Replace(":", ""), LanguageCollection.getTextForID(lpwebfrontend.Language, 258));
            }
            bRet = false;
        }
        return bRet ? "" : sRet;
    }

    /// <summary>
    /// Validates the form and then calls KeyGenerator with all field values. storeInFile is true
    /// for the "createList" action and false for "save". On success the generated keys and result
    /// text are shown. Otherwise KeyGenerator's message goes to lblError.
    /// </summary>
    private void GenerateAdditionalKey(bool storeInFile)
    {
        log.Debug("CreaAK.Send called with storeInFile = " + storeInFile);
		string amount = string.Empty;
		if (this.CheckInput())
		{
			int maxTries = 0;
			// An empty max-tries box means 0, an empty check-licence-days box means -1, and an
			// empty installation-code type means 0. These are the values passed on when the user
			// leaves the boxes blank.
			if (!string.IsNullOrEmpty(this.tbMaxTries.Text))
			{
				maxTries = Convert.ToInt32(this.tbMaxTries.Text, 10);
			}
			int noOfKeys = Convert.ToInt32(ddlNumberOfKeys.SelectedValue, 10);
			string licencedStr = string.Empty;
			string ergebnisStr = string.Empty;
            WebProject wp = MelriRa.ASConfiguration.Projects.getProjectByIdOrDesc(ddlProjects.SelectedValue);
            // Type 4 modules send the yes/no value ("yes" or "no") as the amount. Every other
            // module sends the licence text. This matches what InitForm showed.
            if ((wp.ProjectXMLFile != null) && (wp.ProjectXMLFile[MelriRa.DraleLiaFrontend.AcquireModuleID(ddlModules.SelectedValue)].ModuleType == 4))
            {
                amount = ddlYesNo.SelectedValue;
            }
            else
            {
                amount = tbAdditionalLicences.Text;
            }
            // The end date is converted from the user's DateFormat into the "d" short-date format
            // before it is sent.
            string endOfEvaluation = ManipulationItem.DecodeDate(tbEndOfEvaluation.Text, lpwebfrontend.userloggedin.getFieldByName("DateFormat").AsString, "d");
			int iCheckLicenceDays = -1;
			if (!string.IsNullOrEmpty(this.tbCheckLicenceDays.Text))
			{
				iCheckLicenceDays = Convert.ToInt32(this.tbCheckLicenceDays.Text, 10);
			}
			int instCodeValue = 0;
			if (!string.IsNullOrEmpty(this.ddlInstCodeType.SelectedValue))
			{
				instCodeValue = Convert.ToInt32(this.ddlInstCodeType.SelectedValue, 10);
			}
			// licencedStr and ergebnisStr are filled by reference. An empty or null return value
			// means success.
			string sRet = KeyGenerator.GenerateAdditionalKey(this.ddlProjects.SelectedValue, this.ddlModules.SelectedValue, this.tbAdditionalDays.Text, amount, chkKeyDetails.Checked, 
				                                             		endOfEvaluation, instCodeValue, this.tbInstCode.Text, chkOnlineValidationRequired.Checked, this.ddlDemoversion.SelectedValue, 
				                                             		ddlActivationState.SelectedValue, chkUnlimitedInstallations.Checked, chkAdditionalLicencesFixed.Checked, 
				                                             		chkAdditionalDaysFixed.Checked, this.chkSerialnumber.Checked, iCheckLicenceDays, true, storeInFile, 
				                                             		this.tbExternalGroup.Text, this.tbExternalID.Text, this.chkIsLocked.Checked, maxTries, 
				                                             		this.hfCustomerResult.Value, this.hfResellerResult.Value, this.tbReseller.Text, this.tbNotice.Text, 
				                                             		this.Request.UserHostName, noOfKeys, lpwebfrontend.Language, lpwebfrontend.userloggedin.getFieldByName("Alias").AsString, 
				                                             		ref licencedStr, ref ergebnisStr, dbp, Session["UserDirectory"].ToString(), Response, Server);
			if (String.IsNullOrEmpty(sRet))
			{
				lblKeys.Text = licencedStr;
				divCreatedKey.Visible = true;
				lblInfo.Text = ergebnisStr;
				lblInfo.Visible = true;
			}
			else
			{
				lblError.Text = sRet;
				lblError.Visible = true;
            }
        }
    }

	/// <summary>
	/// Saves the current form as a template under the name in tbTemplateName. An existing template
	/// with that name is overwritten. Otherwise a new one is created in the loaded set. Each known
	/// field is found or created, then given the control's value and visibility flag. Checkbox
	/// values are stored as Boolean.ToString() text. Any exception, or a failed Save, returns
	/// false.
	/// </summary>
	private bool StoreTemplate()
	{
		bool bRet = true;
		try
		{
			LPWASKeyDefinition kdObject = lpwebfrontend.kdFieldsAdditionalKey[tbTemplateName.Text];
			if (kdObject == null)
			{
				kdObject = new LPWASKeyDefinition(lpwebfrontend.kdFieldsAdditionalKey);
			}
			kdObject.Name = this.tbTemplateName.Text;
			kdObject.Description = this.tbDescription.Text;
			// Each field is looked up before it is created, so saving again updates existing
			// entries instead of adding duplicates.
			LPWASKeyDefinitionField kdField = kdObject["Projectname"];
			if (kdField == null)
			{
				kdField = new LPWASKeyDefinitionField();
				kdField.ID = "Projectname";
				kdObject.Add(kdField);
			}
            kdField.DefaultValue = this.ddlProjects.SelectedValue;
            kdField.Visible = this.chkProjectsVisible.Checked;
            kdField = kdObject["ModuleID"];
			if (kdField == null)
			{
				kdField = new LPWASKeyDefinitionField();
				kdField.ID = "ModuleID";
				kdObject.Add(kdField);
            }
            kdField.DefaultValue = ddlModules.SelectedValue;
			kdField.Visible = this.chkModulesVisible.Checked;

			kdField = kdObject["InstCodeType"];
			if (kdField == null)
			{
				kdField = new LPWASKeyDefinitionField();
				kdField.ID = "InstCodeType";
				kdObject.Add(kdField);
			}
			kdField.DefaultValue = ddlInstCodeType.SelectedValue;
			kdField.Visible = this.chkInstCodeVisible.Checked;
			kdField = kdObject["InstCode"];
			if (kdField == null)
			{
				kdField = new LPWASKeyDefinitionField();
				kdField.ID = "InstCode";
				kdObject.Add(kdField);
			}
			// InstCode and InstCodeType are saved with the same visibility checkbox, so they
			// always share a visibility.
			kdField.DefaultValue = this.tbInstCode.Text;
			kdField.Visible = this.chkInstCodeVisible.Checked;
			kdField = kdObject["AdditionalLicences"];
			if (kdField == null)
			{
				kdField = new LPWASKeyDefinitionField();
				kdField.ID = "AdditionalLicences";
				kdObject.Add(kdField);
			}
			kdField.DefaultValue = this.tbAdditionalLicences.Text;
			kdField.Visible = this.chkAdditionalLicencesVisible.Checked;
			kdField = kdObject["AdditionalLicencesFix"];
			if (kdField == null)
			{
				kdField = new LPWASKeyDefinitionField();
				kdField.ID = "AdditionalLicencesFix";
				kdObject.Add(kdField);
			}
			// Stored as "True" or "False", and DesignForm reads it back with SWUtil.isStrYes.
			kdField.DefaultValue = this.chkAdditionalLicencesFixed.Checked.ToString();
			kdField.Visible = this.chkAdditionalLicencesVisible.Checked;
			kdField = kdObject["AdditionalDays"];
			if (kdField == null)
			{
				kdField = new LPWASKeyDefinitionField();
				kdField.ID = "AdditionalDays";
				kdObject.Add(kdField);
			}

			kdField.DefaultValue = this.tbAdditionalDays.Text;
			kdField.Visible = this.chkAdditionalDaysVisible.Checked;

			kdField = kdObject["AdditionalDaysFix"];
			if (kdField == null)
			{
				kdField = new LPWASKeyDefinitionField();
				kdField.ID = "AdditionalDaysFix";
				kdObject.Add(kdField);
			}
			kdField.DefaultValue = this.chkAdditionalDaysFixed.Checked.ToString();
			kdField.Visible = this.chkAdditionalDaysVisible.Checked;
			kdField = kdObject["EndOfEvaluation"];
			if (kdField == null)
			{
				kdField = new LPWASKeyDefinitionField();
				kdField.ID = "EndOfEvaluation";
				kdObject.Add(kdField);
			}
			kdField.DefaultValue = this.tbEndOfEvaluation.Text;
			kdField.Visible = this.chkEndOfEvaluationVisible.Checked;
			kdField = kdObject["OnlineValidationRequired"];
			if (kdField == null)
			{
				kdField = new LPWASKeyDefinitionField();
				kdField.ID = "OnlineValidationRequired";
				kdObject.Add(kdField);
			}
			kdField.DefaultValue = this.chkOnlineValidationRequired.Checked.ToString();
			kdField.Visible = this.chkOnlineValidationRequiredVisible.Checked;
			kdField = kdObject["DemoVersion"];
			if (kdField == null)
			{
				kdField = new LPWASKeyDefinitionField();
				kdField.ID = "DemoVersion";
				kdObject.Add(kdField);
			}
			kdField.DefaultValue = this.ddlDemoversion.SelectedValue;
			kdField.Visible = this.chkDemoversionVisible.Checked;
			kdField = kdObject["UnlimitedInstallations"];
			if (kdField == null)
			{
				kdField = new LPWASKeyDefinitionField();
				kdField.ID = "UnlimitedInstallations";
				kdObject.Add(kdField);
			}
			kdField.DefaultValue = this.chkUnlimitedInstallations.Checked.ToString();
			kdField.Visible = this.chkUnlimitedInstallationsVisible.Checked;
			kdField = kdObject["ActivationState"];
			if (kdField == null)
			{
				kdField = new LPWASKeyDefinitionField();
				kdField.ID = "ActivationState";
				kdObject.Add(kdField);
			}
			kdField.DefaultValue = this.ddlActivationState.SelectedValue;
			kdField.Visible = this.chkActivationStateVisible.Checked;
			kdField = kdObject["Serialnumber"];
			if (kdField == null)
			{
				kdField = new LPWASKeyDefinitionField();
				kdField.ID = "Serialnumber";
				kdObject.Add(kdField);
			}
			kdField.DefaultValue = this.chkSerialnumber.Checked.ToString();
			kdField.Visible = this.chkSerialnumberVisible.Checked;
			bRet = kdObject.Save();
		}
		catch (Exception)
		{
			bRet = false;
		}
		return bRet;
	}

	protected void Page_Init(object sender, EventArgs e) {
	}

	#region Events
	/// <summary>
	/// Runs on every request. It registers the page for AjaxPro, resets messages, checks that the
	/// user may use "key" pages and makes sure akInfo and dbp exist in session. A user who fails
	/// the check is sent to Start.aspx with access=denied. On first load it builds the form and
	/// applies the default template and query-string values. On postback it restores the session
	/// dropdowns and dispatches the master page's button action.
	/// </summary>
	protected void Page_Load(object sender, EventArgs e)
	{
        AjaxPro.Utility.RegisterTypeForAjax(typeof(CreateAdditionalKey));
		this.lpwebfrontend = (DraleLiaFrontend)Session["DraleLiaFrontend"];
		this.lblError.Visible = false;
		this.lblInfo.Visible = false;
		this.lblError.Text = "";
		bool bRet = true;
		this.divCreatedKey.Visible = false;
		bRet = base.IsUserValid(lpwebfrontend, "key");
		log.Info("AddActivationRequest.aspx");
		// akInfo is created on the first request of a session and reused afterwards. This happens
		// before the access check, so it runs for every visitor.
		if (!(this.Session["CreateAdditionalKeyInfo"] is CreateAdditionalKeyInfo))
		{
			this.akInfo = new CreateAdditionalKeyInfo();
			this.Session.Add("CreateAdditionalKeyInfo", this.akInfo);
		}
		else
		{
			this.akInfo = this.Session["CreateAdditionalKeyInfo"] as CreateAdditionalKeyInfo;
		}
		if (bRet)
        {
            this.Master.Theme = 2;
            this.Session["ShowLPWASSidebar"] = "true";
			divET.Visible = lpwebfrontend.userloggedin.getFieldByName("IsAdministrator").AsBoolean;
			this.dbp = Session["dbp"] as SJDBProperty;
			if (dbp == null)
			{
				dbp = new SJDBProperty("", MelriRa.ASConfiguration.ConnectionString);
				Session["dbp"] = dbp;
			}
			// The fixed values set after DesignForm override whatever the standard template chose
			// for licences, unlimited installations and the two fixed flags.
			if (!this.IsPostBack)
			{
#region initialize fields
				this.FillLabels();
				this.FillCombos();
                this.InitAjaxCalendar();
				if (!this.DesignForm())
				{
					this.lblError.Text = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 337);
					this.lblError.Visible = true;
				}
				this.tbAdditionalLicences.Text = "0";
				this.chkUnlimitedInstallations.Checked = true;
				this.chkAdditionalDaysFixed.Checked = false;
				this.chkAdditionalLicencesFixed.Checked = false;
				object paramIdCustomer = Request.Params["idCustomerInfo"];
				object paramMode = Request.Params["Mode"];
				// A customer ID with Mode "2" fills the reseller fields. Any other mode fills the
				// customer fields. In both cases the company name is only looked up when the ID
				// parses as an int, and the parsed number is what goes into the query.
				if (paramIdCustomer != null && paramMode != null)
				{
					if (paramMode.ToString() == "2")
					{
						this.hfResellerResult.Value = paramIdCustomer.ToString();
						int idReseller;
						if (!String.IsNullOrEmpty(this.hfResellerResult.Value) && int.TryParse(this.hfResellerResult.Value, out idReseller))
						{
							string sSQL = "select CompanyName from tblCustomerInfo where idCustomerInfo = " + idReseller;
							this.tbReseller.Text = dbp.getStr(sSQL, "CompanyName");
						}
					}
					else
                    {
                        this.hfCustomerResult.Value = paramIdCustomer.ToString();
						int idCustomer;
						if (!String.IsNullOrEmpty(hfCustomerResult.Value) && int.TryParse(hfCustomerResult.Value, out idCustomer))
						{
							string sSQL = "select CompanyName from tblCustomerInfo where idCustomerInfo = " + idCustomer;
							this.tbCustomer.Text = dbp.getStr(sSQL, "CompanyName");
						}
					}
				}
#endregion
			}
			else
			{
#region refill comboboxes from session
				// The projects dropdown is replaced by the session instance, while modules and
				// installation-code types are copied item by item into the page's own controls. In
				// each case the selection the Ajax calls recorded is carried over.
				if (this.akInfo.Projects != null)
				{
					this.ddlProjects = this.akInfo.Projects;
				}
				if (this.akInfo.Modules != null)
				{
					ddlModules.Items.Clear();
					for (int i = 0; i < this.akInfo.Modules.Items.Count; i++)
					{
						ddlModules.Items.Add(this.akInfo.Modules.Items[i]);
					}
					ddlModules.SelectedIndex = this.akInfo.Modules.SelectedIndex;
				}
				if (this.akInfo.InstCodeTypes != null)
				{
                    ddlInstCodeType.Items.Clear();
                    for (int i = 0; i < this.akInfo.InstCodeTypes.Items.Count; i++)
					{
                        ddlInstCodeType.Items.Add(this.akInfo.InstCodeTypes.Items[i]);
					}
                    ddlInstCodeType.SelectedIndex = this.akInfo.InstCodeTypes.SelectedIndex;
				}
#endregion
				// true keeps the max-tries value the user posted instead of resetting it from the
				// project.
				this.InitForm(true);
				switch (this.Master.BtnAction)
				{
					case "save": this.GenerateAdditionalKey(false); break;
					case "createList": this.GenerateAdditionalKey(true); break;
					case "cancel": this.lbCancel_Click(sender, e); break;
					case "saveTemplate": this.lbSaveTemplate_Click(sender, e); break;
					default: break;
				}
				// The action is cleared after dispatch so that a later postback does not repeat
				// it.
				this.Master.BtnAction = String.Empty;
			}
		}
		else
        {
            log.Debug("Access Denied!");
			Response.Redirect("Start.aspx?access=denied");
		}
	}

	/// <summary>
	/// Requires a template name. After a successful save, it reloads the definitions from the XML
	/// file so the list and form show what was written, then applies the saved template.
	/// </summary>
	protected void lbSaveTemplate_Click(object sender, EventArgs e)
	{
		log.Debug("CreaAK.SaveTemplate called");
		if (!String.IsNullOrEmpty(tbTemplateName.Text))
		{
			if (StoreTemplate())
			{
				this.lpwebfrontend.kdFieldsAdditionalKey = new LPWASKeyDefinitions(Server.MapPath("pagecontent/AdditionalKeys.xml"), lpwebfrontend.Language);
				this.FillKeyDefinitionsList();
				this.DesignForm(this.lpwebfrontend.kdFieldsAdditionalKey[tbTemplateName.Text]);
			}
            else
            {
                this.lblError.Text = LPWASLanguageCollection.getErrorText(this.lpwebfrontend.Language, "unexpected.error");
                this.lblError.Visible = true;
            }
		}
        else
        {
            this.lblError.Text = LPWASLanguageCollection.getErrorText(this.lpwebfrontend.Language, "specify.field", LanguageCollection.getTextForID(lpwebfrontend.Language, 610));
            this.lblError.Visible = true;
        }
    }

	protected void lbCancel_Click(object sender, EventArgs e)
	{
		log.Debug("CreaAK.Cancel called");
		Response.Redirect("Start.aspx");
	}

	/// <summary>
	/// Applies the chosen template. If any field fails to apply, a general error text is shown
	/// while the rest of the template stays applied.
	/// </summary>
	protected void ddlKeyDefinitions_SelectedIndexChanged(object sender, EventArgs e)
	{
		if (!DesignForm(this.lpwebfrontend.kdFieldsAdditionalKey[ddlKeyDefinitions.SelectedValue]))
        {
			this.lblError.Text = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 337);
			this.lblError.Visible = true;
		}
	}

	/// <summary>
	/// Deletes the selected template. On success, it reloads the definitions and applies the first
	/// remaining one, at index 0. A failed delete changes nothing on the page.
	/// </summary>
	protected void imgbtnDeleteTemplate_Click(object sender, ImageClickEventArgs e)
	{
		log.Debug("CreaAK.DeleteTemplate called");
		if (this.lpwebfrontend.kdFieldsAdditionalKey.Delete(ddlKeyDefinitions.SelectedValue))
		{
			this.lpwebfrontend.kdFieldsAdditionalKey = new LPWASKeyDefinitions(Server.MapPath("pagecontent/AdditionalKeys.xml"), lpwebfrontend.Language);
			this.FillKeyDefinitionsList();
			this.DesignForm(this.lpwebfrontend.kdFieldsAdditionalKey[0]);
		}
	}
	#endregion
}
