/*
 * Web page for creating serial numbers for a chosen project and module, either as one batch
 * through KeyGenerator or as custom keys stored directly in the database. Page_Load handles both
 * request kinds. On the first load it fills labels and dropdowns and applies any customer or
 * reseller passed in the query string. On a postback it restores the dropdowns from the session
 * object CreateSerialnumberInfo, re-applies InitForm and runs the action the master page reports.
 * The AjaxPro methods DetermineModules and ModuleChange read the same session object and return
 * '#'-separated strings, so the dropdowns stay in step between AJAX calls and later postbacks.
 * GenerateSerialnumber runs only after CheckInput has normalized and validated the text boxes it
 * reads.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using MKLanguageCollection;
using DraleLia;
using MelriRa;

/// <summary>
/// Code-behind of the serial number page; the control fields below are bound to the page markup,
/// and the three private fields are reloaded from Session on each request and each AJAX call.
/// </summary>
public class CreateSerialnumber : ActivationServerPage
{
    protected Image imgHeader;
    protected Label lblHeader;
    protected Label lblInformation;
    protected Label lblError;
    protected Label lblInfo;
    protected RegularExpressionValidator revMaxTries;
    protected Label lblSubHeader;
    protected DropDownList ddlProjects;
    protected Label lblProjectname;
    protected DropDownList ddlModules;
    protected Label lblModuleID;
    protected HtmlGenericControl divModule;
    protected Image imgSearch;
    protected Image imgClearCustomer;
    protected TextBox tbCustomer;
    protected Label lblCustomer;
    protected TextBox tbAdditionalDays;
    protected Label lblAdditionalDays;
    protected HtmlGenericControl divAdditionalDays;
    protected TextBox tbExpiryDate;
    protected AjaxControlToolkit.CalendarExtender ceExpiryDate;
    protected Label lblExpiryDate;
    protected HtmlGenericControl divExpiration;
    protected TextBox tbAmount;
    protected Label lblAmount;
    protected HtmlGenericControl divAmount;
    protected TextBox tbLicenceInfo;
    protected Label lblLicenceInfo;
    protected HtmlGenericControl divLicenceInfo;
    protected TextBox tbExpiresAfterDays;
    protected Label lblExpiresAfterDays;
    protected HtmlGenericControl divExpiresAfterDays;
    protected TextBox tbMaxVersion;
    protected Label lblMaxVersion;
    protected HtmlGenericControl divMaxVersion;
    protected DropDownList ddlNumberOfSNs;
    protected Label lblNumberOfSNs;
    protected Label lblActivationHeader;
    protected CheckBox chkIsLocked;
    protected Label lblIsLocked;
    protected TextBox tbMaxTries;
    protected Label lblMaxTries;
    protected TextBox tbExternalGroup;
    protected Label lblExternalGroup;
    protected TextBox tbExternalID;
    protected Label lblExternalID;
    protected Image imgClearReseller;
    protected Image imgSearchReseller;
    protected TextBox tbReseller;
    protected Label lblReseller;
    protected TextBox tbNotice;
    protected Label lblNotice;
    protected CheckBox chkKeyDetails;
    protected Label lblKeyDetails;
    protected Label lblCreatedKey;
    protected Label lblKeys;
    protected HyperLink hlKeyFile;
    protected HtmlGenericControl divCreatedKey;
    protected Label lblSave;
    protected Label lblCreateList;
    protected Label lblCancel;
    protected Label lblGenerating;
    protected HiddenField hfRowCount;
    protected HiddenField hfCustomerResult;
    protected HiddenField hfResellerResult;

    /// <summary>
    /// The frontend, csInfo and dbp are taken from Session rather than kept here, because each
    /// request and each AJAX call works on a new page instance.
    /// </summary>
    private DraleLiaFrontend lpwebfrontend;
    private CreateSerialnumberInfo csInfo;
    private PelteLin.NET.SJDBProperty dbp;

    /// <summary>
    /// One static logger shared by all instances, named after the declaring type.
    /// </summary>
    private static log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

	/// <summary>
	/// Typed access to the master page, which supplies the Theme setting and the BtnAction value
	/// that Page_Load dispatches on postbacks.
	/// </summary>
	public ASMaster Master
	{
		get { return (ASMaster)Page.Master; }
	}

    /// <summary>
    /// Called from the browser when the project changes. Returns '#'-separated fields in a fixed
    /// order: module list, amount field, label text, max tries, activation state, serial type,
    /// licence info, expiry days, max version, reseller id and reseller name. Any exception gives
    /// "".
    /// </summary>
    [AjaxPro.AjaxMethod(AjaxPro.HttpSessionStateRequirement.ReadWrite)]
	public string DetermineModules(string project)
	{
		string ajaxReturnValue = "";
		try
		{
            lpwebfrontend = Session["DraleLiaFrontend"] as DraleLiaFrontend;
            csInfo = Session["CreateSerialnumberInfo"] as CreateSerialnumberInfo;
            dbp = Session["dbp"] as PelteLin.NET.SJDBProperty;
            // The module dropdown is the instance stored in the session, so clearing and refilling
            // it here is what the next postback copies back into the page in Page_Load.
            ddlModules = csInfo.Modules;
            ddlModules.Items.Clear();
            ddlProjects = csInfo.Projects;
            
            // Keeping the selection in the session copy makes the postback's ddlProjects, which
            // Page_Load replaces with this instance, point at the project chosen by AJAX.
            ddlProjects.SelectedValue = project;

            WebProject prj = ASConfiguration.Projects.getProjectByIdOrDesc(project);

			ajaxReturnValue = lpwebfrontend.DetermineModules(prj, ddlModules, null, true, true, false);

		    // After refilling, the first module is the one the client shows as selected, so its id
		    // drives the amount and activation-state fields; with no modules the id is empty.
		    string moduleId = (ddlModules.Items.Count > 0)
                ? DraleLiaFrontend.AcquireModuleID(ddlModules.Items[0].Value)
                : string.Empty;

            // DisplayAmount itself starts with '#' or "none#", so this adds an empty field before
            // the label text, or "#none#" when no amount is needed.
            ajaxReturnValue += "#" + DisplayAmount(project, moduleId);

            // The same threshold of 10 on ActivationStateAfterCPon is used in ModuleChange,
            // InitForm and GenerateSerialnumber; here it chooses between text 600 and text 377 for
            // the additional-days label.
            if(prj.ProjectXMLFile != null && prj.ProjectXMLFile[moduleId].ActivationStateAfterCPon >= 10)
            {
                ajaxReturnValue += "#" + LanguageCollection.getTextForID(lpwebfrontend.Language, 600);
            }
            else
            {
                ajaxReturnValue += "#" + LanguageCollection.getTextForID(lpwebfrontend.Language, 377);
            }

			ajaxReturnValue += "#" + prj.NoOfAllowedEntryOccur; //83 Number of maximum tries

            // Without a project XML file this field is left empty, so the position of every later
            // field stays the same for the caller.
            ajaxReturnValue += "#" + ((prj.ProjectXMLFile != null) ? prj.ProjectXMLFile[moduleId].ActivationStateAfterCPon.ToString() : ""); //Activation state after CP on

			// To be able to determine the default value for the serial type
			ajaxReturnValue += "#" + prj.SerialType;
            ajaxReturnValue += "#" + prj.DefaultLicenceInfo;
            ajaxReturnValue += "#" + prj.ExpiresAfterDay;
		    ajaxReturnValue += "#" + prj.DefaultMaxVersion;
            // FillReseller in AJAX mode returns its own leading '#', either "#id#name" or "##", so
            // no separator is added here.
            ajaxReturnValue += FillReseller(prj, true);
		}
		catch(Exception ex)
		{
			log.Error("Error in DetermineModules (Ajax): ", ex);
			ajaxReturnValue = "";
		}

		return ajaxReturnValue;
	}

    /// <summary>
    /// Called from the browser when the module changes. Returns the DisplayAmount result followed
    /// by the label text and the activation state, e.g. "none##&lt;text&gt;#&lt;state&gt;" for a
    /// module that needs no amount.
    /// </summary>
    [AjaxPro.AjaxMethod(AjaxPro.HttpSessionStateRequirement.ReadWrite)]
	public string ModuleChange(string project, string module)
	{
		string ajaxReturnValue = "";
		try
		{
            lpwebfrontend = Session["DraleLiaFrontend"] as DraleLiaFrontend;
            csInfo = Session["CreateSerialnumberInfo"] as CreateSerialnumberInfo;
            ddlModules = csInfo.Modules;
            // The raw dropdown value is stored in the session copy before it is reduced to a
            // module id, because the dropdown holds the unreduced values.
            ddlModules.SelectedValue = module;
            module = DraleLiaFrontend.AcquireModuleID(module);
			ajaxReturnValue = DisplayAmount(project, module);
			WebProject prj = ASConfiguration.Projects.getProjectByIdOrDesc(project);

            if(prj.ProjectXMLFile != null && prj.ProjectXMLFile[module].ActivationStateAfterCPon >= 10)
            {
                ajaxReturnValue += "#" + LanguageCollection.getTextForID(lpwebfrontend.Language, 600);
            }
            else
            {
                ajaxReturnValue += "#" + LanguageCollection.getTextForID(lpwebfrontend.Language, 377);
            }

            ajaxReturnValue += "#" + ((prj.ProjectXMLFile != null) ? prj.ProjectXMLFile[module].ActivationStateAfterCPon.ToString() : ""); //Activation state after CP on
		}
		catch(Exception ex)
		{
			log.Error("Error in LPWASCreateSerialnumber.ModuleChange: ", ex);
			ajaxReturnValue = "";
		}

		return ajaxReturnValue;
	}

    /// <summary>
    /// Registers a customer lookup in the session for the given field, with empty filters and
    /// reseller mode. GetLookupResult later reads the outcome from the same session.
    /// </summary>
    [AjaxPro.AjaxMethod(AjaxPro.HttpSessionStateRequirement.ReadWrite)]
    public void PrepareLookup(string field)
    {
        clLookup.PrepareLookup(field, "", "", Session, (int)LookupModes.WITH_RESELLER);
    }

    /// <summary>
    /// Only reads the session, so read-only session access is requested.
    /// </summary>
    [AjaxPro.AjaxMethod(AjaxPro.HttpSessionStateRequirement.Read)]
    public string GetLookupResult(string field)
    {
        return DraleLiaFrontend.HandleCustomerLookupResult(Session, field);
    }

    /// <summary>
    /// Turns the user's DateFormat setting into a .NET format string for the calendar extender: 'D'
    /// becomes 'd', 'Y' becomes 'y' and 'm' becomes 'M'. For example "DD.mm.YYYY" becomes
    /// "dd.MM.yyyy", because lowercase "mm" would mean minutes.
    /// </summary>
    private void InitAjaxCalendar()
    {
        //Init ExpiryDate extender
        ceExpiryDate.Format = lpwebfrontend.userloggedin.getFieldByName("DateFormat").AsString.Replace('D', 'd').Replace('Y', 'y').Replace('m', 'M');
    }

    /// <summary>
    /// Loads the project's default reseller from its XML file. For AJAX it returns two '#' fields.
    /// Otherwise it writes the hidden id and the name box and returns "". InitForm calls it only on
    /// the first load, so a reseller chosen or prefilled later is kept on postbacks.
    /// </summary>
    private string FillReseller(WebProject prj, bool ajaxRequest)
    {
        // Nothing is looked up unless the project XML names a reseller; the name is resolved only
        // among reseller-type addresses.
        if(prj.ProjectXMLFile != null && !string.IsNullOrEmpty(prj.ProjectXMLFile.Reseller))
        {
            var reseller = CustomerInfo.ReadByName(dbp, prj.ProjectXMLFile.Reseller, CustomerInfo.ADDRESSTYPE_RESELLER);
            if(reseller != null)
            {
                if(ajaxRequest)
                {
                    return
                        "#" + reseller.getFieldByName("idCustomerInfo").AsString +
                        "#" + reseller.getFieldByName("CompanyName").AsString;
                }

                hfResellerResult.Value = reseller.getFieldByName("idCustomerInfo").AsString;
                tbReseller.Text = reseller.getFieldByName("CompanyName").AsString;
            }
        }

        // In AJAX mode "##" still provides two empty fields, so the caller can read the reseller
        // id and name at fixed positions.
        return !ajaxRequest ? string.Empty : "##";
    }

    /// <summary>
    /// Sets every static caption from the language collection in the user's language. It runs only
    /// on the first load, because labels keep their text in view state across postbacks.
    /// </summary>
    private void FillLabels()
    {
        log.Debug("CreaSN: FillLabels");
        lblHeader.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 28);      //Create serial number
        lblProjectname.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 85);//Projectname:
        lblModuleID.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 46); //Module:
        lblAdditionalDays.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 377);//Additional licenses:
        lblSubHeader.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 320);//Serial number settings
        lblInformation.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 321);//Please specify the settings, you would like to create a new serial number with.

        lblSave.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 256);                                       //Save and exit
        lblCancel.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 34);                                  //Cancel

        lblActivationHeader.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 345);   //Activation Information
        lblIsLocked.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 35);            //Is locked
        lblMaxTries.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 36);            //Maximum tries
        lblExternalGroup.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 87);       //External group
        lblExternalID.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 88);          //External ID
        lblNotice.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 135);             //Notice
        lblCustomer.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 481);           //Customer
        lblReseller.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 492);           //Reseller

        // The validator message uses the "wrong.type" template, filled with the max-tries caption
        // (text 36) and the expected type (text 61), the same pair CheckInput uses for that field.
        revMaxTries.ErrorMessage = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "wrong.type", MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 36), MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 61));
        lblNumberOfSNs.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 346);//Create

        lblKeyDetails.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 517);//Create keyfile with key details
        hlKeyFile.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 519);//Keyfile:
        lblGenerating.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 599); //Please wait ...
        lblExpiryDate.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 325);    //Expiry date
        lblCreateList.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 518);                    //Create keylist
        lblCreatedKey.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 279);        //Created serial number

        lblLicenceInfo.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 643); //Licence info:
        lblExpiresAfterDays.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 644); //Licencing period:
        lblMaxVersion.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 645); //Max. supported version:
    }

    /// <summary>
    /// Fills the project and module dropdowns and stores both instances in csInfo so that AJAX
    /// calls and postbacks reuse them. It then applies first-load defaults and fills the count
    /// list. Exceptions are only logged, so the page still renders with whatever was filled.
    /// </summary>
    private void FillCombos()
    {
        log.Debug("ManReqs.FillCombos called");
        try
        {
            lpwebfrontend.FillProjectCombo(ddlProjects, false, false, true, false);
            csInfo.Projects = ddlProjects;
            // The module list depends on the project selected by the fill above, so the project
            // must be filled first.
            lpwebfrontend.FillModuleCombo(ddlModules, ASConfiguration.Projects.getProjectByIdOrDesc(ddlProjects.SelectedValue), false, true, false);
            csInfo.Modules = ddlModules;
            // pb=false, so InitForm also sets the default max tries and the project's reseller.
            InitForm(false);

            //Fill ddlNumberOfSNs
            ddlNumberOfSNs.Items.Clear();
            // These strings are parsed as the number of keys to create in GenerateSerialnumber, so
            // each entry must stay a plain integer.
            ddlNumberOfSNs.Items.Add("1");
            ddlNumberOfSNs.Items.Add("10");
            ddlNumberOfSNs.Items.Add("25");
            ddlNumberOfSNs.Items.Add("50");
            ddlNumberOfSNs.Items.Add("100");
            ddlNumberOfSNs.Items.Add("250");
            ddlNumberOfSNs.Items.Add("500");
            ddlNumberOfSNs.Items.Add("1000");
        }
        catch(Exception ex)
        {
            log.Error("Error while filling DropDownLists: ", ex);
        }
    }

    /// <summary>
    /// Shows or hides the form sections for the selected project and module. pb is true on
    /// postbacks; when it is false, the max-tries default and the reseller from the project XML are
    /// written, so on postbacks the user's values are kept.
    /// </summary>
    private void InitForm(bool pb)
    {
        // A module choice is pointless with a single module, so its row is hidden.
        if(ddlModules.Items.Count == 1)
        {
            divModule.Style.Add(HtmlTextWriterStyle.Display, "none");
        }
        else
        {
            divModule.Style.Add(HtmlTextWriterStyle.Display, "");
        }

        // DisplayAmount returns "none#" or "#<caption>", so index 1 after splitting on '#' is the
        // caption for the amount field.
        string ret = DisplayAmount(ddlProjects.SelectedValue, DraleLiaFrontend.AcquireModuleID(ddlModules.SelectedValue));

        if(ret.StartsWith("none"))
        {
            divAmount.Style.Add(HtmlTextWriterStyle.Display, "none");
            lblAmount.Text = "";
        }
        else
        {
            divAmount.Style.Add(HtmlTextWriterStyle.Display, "");
            lblAmount.Text = ret.Split('#')[1];
        }

        WebProject prj = ASConfiguration.Projects.getProjectByIdOrDesc(ddlProjects.SelectedValue);
        if(prj != null)
        {
            if(!pb)
            {
                tbMaxTries.Text = prj.NoOfAllowedEntryOccur.ToString();
            }

            // Expiration is shown and the additional-days caption switches to text 600 when the
            // module's activation state is 10 or more; otherwise text 377 is used and the expiry
            // date is hidden.
            if(prj.ProjectXMLFile != null && prj.ProjectXMLFile[DraleLiaFrontend.AcquireModuleID(ddlModules.SelectedValue)].ActivationStateAfterCPon >= 10)
            {
                divExpiration.Style[HtmlTextWriterStyle.Display] = "inherit";
                lblAdditionalDays.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 600);
            }
            else
            {
                divExpiration.Style[HtmlTextWriterStyle.Display] = "none";
                lblAdditionalDays.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 377);
            }

            //For serialtype 0 the default form, for serialtype 1 the group form
            if(prj.SerialType == 0)
            {
    			divAdditionalDays.Style.Add(HtmlTextWriterStyle.Display, "inherit");
                divLicenceInfo.Style.Add(HtmlTextWriterStyle.Display, "none");
                divExpiresAfterDays.Style.Add(HtmlTextWriterStyle.Display, "none");
                divMaxVersion.Style.Add(HtmlTextWriterStyle.Display, "none");
            }
            else
            {
                // Other serial types use the group form. They hide module, expiration, amount and
                // additional days, overriding the display values set above, and show licence info,
                // licence period and max version.
                divModule.Style.Add(HtmlTextWriterStyle.Display, "none");
                divExpiration.Style.Add(HtmlTextWriterStyle.Display, "none");
                divAmount.Style.Add(HtmlTextWriterStyle.Display, "none");
                divAdditionalDays.Style.Add(HtmlTextWriterStyle.Display, "none");
                divLicenceInfo.Style.Add(HtmlTextWriterStyle.Display, "inherit");
                divExpiresAfterDays.Style.Add(HtmlTextWriterStyle.Display, "inherit");
                divMaxVersion.Style.Add(HtmlTextWriterStyle.Display, "inherit");
                // Project defaults are written only on the first load, so values the user typed
                // survive postbacks.
                if(!IsPostBack)
                {
                    tbExpiresAfterDays.Text = prj.ExpiresAfterDay.ToString();
                    tbLicenceInfo.Text = prj.DefaultLicenceInfo;
                    tbMaxVersion.Text = prj.DefaultMaxVersion;
                }
            }
            
            if(!pb)
            {
                FillReseller(prj, false);
            }
        }
    }

    /// <summary>
    /// Maps the module's ModuleType to the amount field. Types 1, 2, 3, 5 and 6 return "#" plus the
    /// text whose id is "35" followed by the type, e.g. type 3 gives id 353. Type 4 and unknown
    /// types return "none#". Without a project XML file type 2 is assumed, and an exception returns
    /// "".
    /// </summary>
    private string DisplayAmount(string project, string moduleid)
    {
        try
        {
            log.Debug("LPWASCreateSerialnumber.NeedAmount called for " + project + " / " + moduleid);

            WebProject prj = ASConfiguration.Projects.getProjectByIdOrDesc(project);

            int r = (prj.ProjectXMLFile != null) ? prj.ProjectXMLFile[moduleid].ModuleType : 2;

            string resourcestring = "35" + r;
            switch(r)
            {
                case 1:
                case 2:
                case 3:
                case 5:
                case 6:
                    return "#" + LanguageCollection.getTextForID(lpwebfrontend.Language, Convert.ToInt32(resourcestring, 10)).ToString();
                case 4:
                default:
                    return "none#";
            }
        }
        catch(Exception ex)
        {
            log.Error("Error in LPWASCreateSerialnumber.NeedAmount: ", ex);
            return "";
        }
    }
	
	/// <summary>
	/// Validates the form in a fixed order and stops at the first failure, writing a localized
	/// message to lblError. Several text boxes are first normalized with ValidateString, so
	/// GenerateSerialnumber later reads the normalized values.
	/// </summary>
	private bool CheckInput()
	{
		if(string.IsNullOrEmpty(ddlProjects.SelectedValue))
		{
            lblError.Text = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "specify.field", lblProjectname.Text.Replace(":", ""));
			lblError.Visible = true;
			return false;
		}

        tbAdditionalDays.Text = DraleLiaFrontend.ValidateString(tbAdditionalDays.Text);

        // The Check methods share one convention: 0 means valid or empty, -1 means not an integer
        // and -2 means out of range.
        int ac = CheckAdditionalDays();
		if(ac == -1)
		{
            lblError.Text = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "wrong.type", lblAdditionalDays.Text.Replace(":", ""), MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 61));
			lblError.Visible = true;
			return false;
		}
        else if (ac == -2)
        {
            lblError.Text = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "must.be.greater.then", lblAdditionalDays.Text.Replace(":", ""), "-1");
            lblError.Visible = true;
            return false;
        }

        tbAmount.Text = DraleLiaFrontend.ValidateString(tbAmount.Text);

        // The amount rule depends on the module type, so DisplayAmount is recomputed for the
        // current selection and also passed to CheckAmount.
        string disp = DisplayAmount(ddlProjects.SelectedValue, DraleLiaFrontend.AcquireModuleID(ddlModules.SelectedValue));
        ac = CheckAmount(disp);
		if(ac == -1)
		{
            // The split on '#' is used to put the amount field's caption into the message.
            lblError.Text = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "wrong.type", disp.Split('#')[1].Replace(":", ""), MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 61));
			lblError.Visible = true;
			return false;
		}
		else if (ac == -2)
		{
			// The allowed range for the amount is -23328 to 23328, matching the bounds tested in
			// CheckAmount.
			lblError.Text = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "invalid.range", disp.Split('#')[1].Replace(":", ""), "-23328", "23328");
			lblError.Visible = true;
			return false;
		}

		tbExternalGroup.Text = DraleLiaFrontend.ValidateString(tbExternalGroup.Text);
		tbExternalID.Text = DraleLiaFrontend.ValidateString(tbExternalID.Text);
		tbMaxTries.Text = DraleLiaFrontend.ValidateString(tbMaxTries.Text);
		ac = CheckMaxTries();
		if(ac == -1)
		{
			lblError.Text = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "wrong.type", lblMaxTries.Text.Replace(":", ""), MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 61));
			lblError.Visible = true;
			return false;
		}
		else if(ac == -2)
		{
			lblError.Text = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "must.be.greater.then", lblMaxTries.Text.Replace(":", ""), "0");
			lblError.Visible = true;
			return false;
		}

        ac = CheckExpiresAfterDays();
        if (ac == -1)
        {
            lblError.Text = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "wrong.type", lblExpiresAfterDays.Text.Replace(":", ""), MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 61));
            lblError.Visible = true;
            return false;
        }
        else if (ac == -2)
        {
            lblError.Text = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "must.be.greater.then", lblExpiresAfterDays.Text.Replace(":", ""), "0");
            lblError.Visible = true;
            return false;
        }

        tbNotice.Text = DraleLiaFrontend.ValidateString(tbNotice.Text);

        // Additional licences and an expiry date are mutually exclusive; one of the two must be
        // empty.
        if (!string.IsNullOrEmpty(tbAdditionalDays.Text) && !string.IsNullOrEmpty(tbExpiryDate.Text))
        {
            lblError.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 641); //Entering both, licences and an expiry date, is not possible. Please remove one or the other entry.
            lblError.Visible = true;
            return false;
        }

		return true;
	}
    
    /// <summary>
    /// An empty value passes. Text that Convert.ToInt32 cannot parse or that overflows Int32 gives
    /// -1, e.g. "abc". A negative value gives -2, e.g. "-3".
    /// </summary>
    private int CheckAdditionalDays()
    {
		try
		{
			if(tbAdditionalDays.Text != "")
			{
				int c = Convert.ToInt32(tbAdditionalDays.Text);
				if(c < 0)
					return -2;
			}
			return 0;
		}
		catch (Exception)
		{
			log.Debug("CreaAK.CheckAdditionalLicences: tbAdditionalDays.Text is no valid integer");
			return -1;
		}
	}

	/// <summary>
	/// When the module needs no amount, the box is forced to "1" so the later Convert.ToInt32 in
	/// GenerateSerialnumber succeeds. An empty box becomes "0".
	/// </summary>
	private int CheckAmount(string displayAmount)
	{
		try
		{
			if(displayAmount.StartsWith("none"))
			{
				tbAmount.Text = "1";
				return 0;
			}

			if(tbAmount.Text == "")
			{
				tbAmount.Text = "0";
			}
			// The value is parsed as double first so that the range check also catches numbers too
			// large for Int32, e.g. "30000" gives -2.
			double c = Convert.ToDouble(tbAmount.Text);
			if(c > 23328 || c < -23328)
				return -2;
			// The integer parse rejects fractions that passed the range check; "2.5" throws here
			// and gives -1.
			Convert.ToInt32(tbAmount.Text);
			return 0;
		}
		catch (Exception)
		{
            log.Debug("CreaAK.CheckAmount: tbAmount.Text is no valid integer");
            return -1;
		}
	}

	/// <summary>
	/// Empty passes, in which case GenerateSerialnumber keeps maxTries at 0. Zero or negative
	/// values give -2, and non-integers give -1.
	/// </summary>
	private int CheckMaxTries()
	{
		try
		{
			if(tbMaxTries.Text != "")
			{
				int c = Convert.ToInt32(tbMaxTries.Text);
				if(c <= 0)
					return -2;
			}
			return 0;
		}
		catch (Exception)
		{
			log.Debug("CreaAK.CheckLicenceDays: tbCheckLicenceDays.Text is no valid integer");
			return -1;
		}
	}

    /// <summary>
    /// Only negative values give -2, so 0 passes this check; non-integers give -1 and empty passes.
    /// </summary>
    private int CheckExpiresAfterDays()
    {
        try
        {
            if (tbExpiresAfterDays.Text != "")
            {
                int c = Convert.ToInt32(tbExpiresAfterDays.Text);
                if (c < 0)
                    return -2;
            }
            return 0;
        }
        catch (Exception)
        {
            log.Debug("CreaAK.CheckLicenceDays: tbCheckLicenceDays.Text is no valid integer");
            return -1;
        }
    }

    /// <summary>
    /// Creates the requested number of serial numbers after CheckInput passes. storeInFile is true
    /// for the "createList" action and is passed only to KeyGenerator. On success the keys and info
    /// text are shown; otherwise the returned message goes to lblError.
    /// </summary>
    private void GenerateSerialnumber(bool storeInFile)
    {
        log.Debug("CreaSN.GenerateSerialnumber called with storeInFile = " + storeInFile);

        var returnValue = string.Empty;
		if(CheckInput())
		{
			int maxTries = 0;
			if(!string.IsNullOrEmpty(tbMaxTries.Text))
				maxTries = Convert.ToInt32(tbMaxTries.Text, 10);

			// The expiry date is converted from the user's date format into the "d" format string
			// that KeyGenerator receives.
			string expiryDate = ZaldeTro.ManipulationItem.DecodeDate(tbExpiryDate.Text, lpwebfrontend.userloggedin.getFieldByName("DateFormat").AsString, "d");

			// Group of serialnumbers
			int intNumber = Convert.ToInt32(ddlNumberOfSNs.SelectedValue, 10);
			string strSerialnumberList = string.Empty;
			string strSerialnumberInfo = string.Empty;

		    // Network keys are unlimited unless the module's activation state is 10 or more. If
		    // reading that state fails, the error is logged and the unlimited default is kept.
		    var isNetworkKeyUnlimited = true;
			WebProject prj = ASConfiguration.Projects.getProjectByIdOrDesc(ddlProjects.SelectedValue);
            try
            {
                string mod = DraleLiaFrontend.AcquireModuleID(ddlModules.SelectedValue);
                if(prj.ProjectXMLFile != null && prj.ProjectXMLFile[mod].ActivationStateAfterCPon >= 10)
                {
                    isNetworkKeyUnlimited = false;
                }
            }
            catch(Exception ex)
            {
                log.Error("Unable to determine value for unlimit installations.", ex);
            }

			// Serial type 0 delegates everything to KeyGenerator, which fills the key list and
			// info text through the ref parameters and returns an error text or an empty string.
			if(prj.SerialType == 0)
			{
				log.Debug("Generate default serial number.");
				returnValue = KeyGenerator.GenerateSerialnumber(ddlProjects.SelectedValue, ddlModules.SelectedValue,
				                                                tbAdditionalDays.Text, expiryDate, 
				                                                Convert.ToInt32(tbAmount.Text, 10), 
				                                                chkKeyDetails.Checked,
				                                                true, //Amount
				                                                storeInFile,
				                                                tbExternalGroup.Text, tbExternalID.Text, 
				                                                chkIsLocked.Checked, 
				                                                maxTries,
                                                                hfCustomerResult.Value, hfResellerResult.Value, tbReseller.Text,
                                                                tbNotice.Text, Request.UserHostName,
				                                                intNumber,
                                                                lpwebfrontend.Language, 
                                                                lpwebfrontend.userloggedin.getFieldByName("Alias").AsString,
                                                                ref strSerialnumberList, 
                                                                ref strSerialnumberInfo, 
                                                                dbp, 
                                                                ASConfiguration.Projects, 
                                                                Session["UserDirectory"].ToString(), 
                                                                Response, 
                                                                Server,
                                                                isNetworkKeyUnlimited);
			}
			else
			{
                // All custom keys of one request are written in a single transaction, so any
                // failure rolls back the whole batch.
                try
                {
                    dbp.startTransaction();

                    for(int i = 0; i < intNumber; i++)
                    {
                        log.Debug("Generate special serial number " + (i + 1) + " of " + intNumber + ".");

                        bool keyexists = true;
                        string sKey = string.Empty;
                        WASActivation wa;
                        int expiresafter;

                        // Keys are regenerated until no row in tblWASActivation has the same
                        // EntryKey; single quotes are doubled inside the SQL literal.
                        while(keyexists == true)
                        {
                            sKey = LPUtils.generateCustomKey(prj.SerialType, prj.SerialLength, prj.SerialDelimChar, prj.SerialDelimEvery);
                            log.Debug("Check generated key: " + sKey);
                            keyexists = dbp.existsRecord("select * from tblWASActivation where Entrykey = '" + sKey.Replace("'", "''") + "'");
                        }

                        //Store in DB
                        log.Debug("Store the key " + sKey + " in db.");
                        wa = new WASActivation();
                        wa.initObject(new WASActivations());

                        wa.getFieldByName("Projectname").AsString = prj.ProjectID;
                        wa.getFieldByName("EntryKey").AsString = sKey;
                        wa.getFieldByName("Keytype").AsInteger = 3;
                        wa.getFieldByName("ExternalGroup").AsString = tbExternalGroup.Text;
                        wa.getFieldByName("ExternalId").AsString = tbExternalID.Text;
                        wa.getFieldByName("IsLocked").AsBoolean = chkIsLocked.Checked;
                        // MaxTries is written only for a positive value; with an empty box the
                        // field keeps whatever WASActivation initializes it to.
                        if(maxTries > 0)
                        {
                            wa.getFieldByName("MaxTries").AsInteger = maxTries;
                        }
                        wa.getFieldByName("Notice").AsString = tbNotice.Text;
                        wa.getFieldByName("LicenceInfo").AsString = tbLicenceInfo.Text;
                        // The licence period defaults to the project's ExpiresAfterDay and is
                        // replaced by the box value when one is entered.
                        expiresafter = prj.ExpiresAfterDay;
                        if (!string.IsNullOrEmpty(tbExpiresAfterDays.Text))
                        {
                            expiresafter = Convert.ToInt32(tbExpiresAfterDays.Text, 10);
                        }
                        wa.getFieldByName("ExpiresAfterDays").AsInteger = expiresafter;
                        wa.getFieldByName("MaxVersion").AsString = tbMaxVersion.Text;
                        wa.getFieldByName("Created").AsDate = DateTime.Now;
                        wa.getFieldByName("CreatedBy").AsString = lpwebfrontend.userloggedin.getFieldByName("Alias").AsString;

                        // After a successful store, the record's idWASActivation is used to link
                        // the key to the customer and the reseller. Both links are made when both
                        // hidden fields are set.
                        if(wa.storeInRecord(dbp))
                        {
                            if (!string.IsNullOrEmpty(hfCustomerResult.Value))
                            {
                                log.Debug("Create mapping to customer: " + hfCustomerResult.Value);
                                dbp.execQuery("insert into tblCustomerInfoWASActivation " +
                                    "(idxCustomerInfo, idxWASActivation) " +
                                    "values (" + Convert.ToInt32(hfCustomerResult.Value, 10) + ", " + wa.getFieldByName("idWASActivation").AsString + ")");
                            }
                            if (!string.IsNullOrEmpty(hfResellerResult.Value))
                            {
                                log.Debug("Create mapping to reseller: " + hfResellerResult.Value);
                                dbp.execQuery("insert into tblCustomerInfoWASActivation " +
                                    "(idxCustomerInfo, idxWASActivation) " +
                                    "values (" + Convert.ToInt32(hfResellerResult.Value, 10) + ", " + wa.getFieldByName("idWASActivation").AsString + ")");
                            }

                            // The same info text is assigned on every pass; only the key list
                            // grows.
                            strSerialnumberInfo = LanguageCollection.getTextForID(lpwebfrontend.Language, 411);
                            if (!string.IsNullOrEmpty(strSerialnumberList))
                            {
                                // Keys are joined with "<br />" because lblKeys renders them as
                                // HTML, one per line.
                                strSerialnumberList += "<br />";
                            }
                            strSerialnumberList += sKey;
                        }
                        else
                        {
                            // A failed store throws the localized text 127. The catch below turns
                            // it into the error message and rolls back every key created so far.
                            throw new Exception(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 127));
                        }
                    }

                    dbp.commit();
                }
                catch(Exception ex)
                {
                    // The list is cleared so no key from the rolled-back batch is shown as
                    // created.
                    strSerialnumberList = "";
                    returnValue = ex.Message;
                    dbp.rollback();
                }
			}
			
			// An empty returnValue is the success signal from both paths.
			if(string.IsNullOrEmpty(returnValue))
			{
				divCreatedKey.Visible = true;
				lblKeys.Text = strSerialnumberList;
				lblInfo.Text = strSerialnumberInfo;
                lblInfo.Visible = true;
			}
			else
			{
				lblError.Text = returnValue;
				lblError.Visible = true;
			}
		}
    }

	/// <summary>
	/// Runs on every request. It resets message visibility, checks access and makes sure csInfo and
	/// dbp exist in the session. It then either initializes the form on the first load or, on a
	/// postback, restores the dropdowns and runs the master page's button action.
	/// </summary>
	protected void Page_Load(object sender, System.EventArgs e)
	{
		// AjaxPro needs the type registered on each render so the client can call the AjaxMethod
		// members.
		AjaxPro.Utility.RegisterTypeForAjax(typeof(CreateSerialnumber));

        bool aliasValid = true;

		lpwebfrontend = (DraleLiaFrontend)Session["DraleLiaFrontend"];
		// Messages and the created-key section are hidden at the start of every request, so only
		// the current request's outcome is shown.
		lblError.Visible = false;
		lblInfo.Visible = false;

        lblError.Text = "";

		hlKeyFile.Visible = false;
		divCreatedKey.Visible = false;

        // Access is checked with "key"; a false result leads to the redirect at the end.
        aliasValid = IsUserValid(lpwebfrontend, "key");

        log.Info("CreateSerialnumber.aspx");

		// Information about adding serial numbers are written in the
		// Session["CreateSerialnumberInfo"]
        if (!(Session["CreateSerialnumberInfo"] is CreateSerialnumberInfo))
		{
			csInfo = new CreateSerialnumberInfo();
			Session.Add("CreateSerialnumberInfo", csInfo);
		}
		else
		{
			csInfo = (CreateSerialnumberInfo)Session["CreateSerialnumberInfo"];
		}

		if(aliasValid)
		{
            Master.Theme = 2;

            Session["ShowLPWASSidebar"] = "true";

            // The database object is stored in the session and created on first use from the
            // configured connection string; FillReseller and GenerateSerialnumber use this
            // instance.
            dbp = Session["dbp"] as PelteLin.NET.SJDBProperty;
            if(dbp == null)
            {
                dbp = new PelteLin.NET.SJDBProperty("", ASConfiguration.ConnectionString);
                Session["dbp"] = dbp;
            }

            // The calendar format is set on every request because it comes from the user's
            // settings rather than view state.
            InitAjaxCalendar();

            if (!IsPostBack)
			{
				FillLabels();		
				FillCombos();

                // The amount defaults to 1 on the first load; CheckAmount also forces 1 when no
                // amount is needed.
                tbAmount.Text = "1";

                // A caller can preselect a customer through idCustomerInfo. With Mode "2" the id
                // goes to the reseller fields, otherwise to the customer fields. The company name
                // is looked up only when the id parses as an integer, but the hidden field keeps
                // the raw value either way.
                object objCustomerResult = Request.Params["idCustomerInfo"];
                object objMode = Request.Params["Mode"];
                if(objCustomerResult != null && objMode != null)
                {
                    if(objMode.ToString() == "2") //Reseller
                    {
                        hfResellerResult.Value = objCustomerResult.ToString();
                        int idReseller;
                        if (int.TryParse(hfResellerResult.Value, out idReseller))
                        {
                            var sql = "select CompanyName from tblCustomerInfo where idCustomerInfo = " + idReseller;
                            tbReseller.Text = dbp.getStr(sql, "CompanyName");
                        }
                    }
                    else
                    {
                        hfCustomerResult.Value = objCustomerResult.ToString();
                        int idCustomer;
                        if(int.TryParse(hfCustomerResult.Value, out idCustomer))
                        {
                            var sql = "select CompanyName from tblCustomerInfo where idCustomerInfo = " + idCustomer;
                            tbCustomer.Text = dbp.getStr(sql, "CompanyName");
                        }
                    }
                }
            }
            else
            {
                // On postback the project dropdown is replaced by the session instance, which
                // carries any selection made through DetermineModules.
                if(csInfo.Projects != null)
                {
                    ddlProjects = csInfo.Projects;
                }

                // Module items are copied one by one into the page's own dropdown, together with
                // the selected index, so the module list and choice set by AJAX survive the
                // postback.
                if(csInfo.Modules != null)
                {
                    ddlModules.Items.Clear();
                    for(int mod = 0; mod < csInfo.Modules.Items.Count; mod++)
                    {
                        ddlModules.Items.Add(csInfo.Modules.Items[mod]);
                    }
                    ddlModules.SelectedIndex = csInfo.Modules.SelectedIndex;
                }
                // pb=true, so the user's max tries and reseller are not overwritten before the
                // action runs.
                InitForm(true);
                
                // "save" creates keys without a file, "createList" passes storeInFile = true and
                // "cancel" leaves the page; any other value does nothing.
                switch(Master.BtnAction)
                {
                    case "save":
                        GenerateSerialnumber(false);
                        break;
                    case "createList":
                        GenerateSerialnumber(true);
                        break;
                    case "cancel":
                        lbCancel_Click(sender, e);
                        break;
                }
                // The action is cleared so that a later postback does not repeat it.
                Master.BtnAction = string.Empty;
            }
		}
		else
		{
            //Lizenz-Alias ist nicht mehr gültig
            log.Debug("Access Denied!");
            // Users who fail the access check are sent to the start page with access=denied.
            Response.Redirect("Start.aspx?access=denied");
		}
	}	
	
	/// <summary>
	/// Leaves the page without creating anything; the Response.Redirect call ends the current
	/// request.
	/// </summary>
	protected void lbCancel_Click(object sender, System.EventArgs e)
	{
        log.Debug("CreaSN.Cancel called");

        Response.Redirect("Start.aspx");
	}
}
