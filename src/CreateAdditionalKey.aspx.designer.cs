//------------------------------------------------------------------------------
// Designer fields for the controls of CreateAdditionalKey.aspx (the markup declares the same IDs).
//------------------------------------------------------------------------------

public partial class CreateAdditionalKey {
    protected global::System.Web.UI.HtmlControls.HtmlInputButton btnSave;
    protected global::AjaxControlToolkit.CalendarExtender calEndOfEvaluation;
    protected global::System.Web.UI.WebControls.CheckBox chkActivationStateVisible;
    protected global::System.Web.UI.WebControls.CheckBox chkAdditionalDaysFixed;
    protected global::System.Web.UI.WebControls.CheckBox chkAdditionalDaysVisible;
    protected global::System.Web.UI.WebControls.CheckBox chkAdditionalLicencesFixed;
    protected global::System.Web.UI.WebControls.CheckBox chkAdditionalLicencesVisible;
    protected global::System.Web.UI.WebControls.CheckBox chkDemoversionVisible;
    protected global::System.Web.UI.WebControls.CheckBox chkEndOfEvaluationVisible;
    protected global::System.Web.UI.WebControls.CheckBox chkInstCodeVisible;
    protected global::System.Web.UI.WebControls.CheckBox chkIsLocked;
    protected global::System.Web.UI.WebControls.CheckBox chkKeyDetails;
    protected global::System.Web.UI.WebControls.CheckBox chkModulesVisible;
    protected global::System.Web.UI.WebControls.CheckBox chkOnlineValidationRequired;
    protected global::System.Web.UI.WebControls.CheckBox chkOnlineValidationRequiredVisible;
    protected global::System.Web.UI.WebControls.CheckBox chkProjectsVisible;
    protected global::System.Web.UI.WebControls.CheckBox chkSerialnumber;
    protected global::System.Web.UI.WebControls.CheckBox chkSerialnumberVisible;
    protected global::System.Web.UI.WebControls.CheckBox chkUnlimitedInstallations;
    protected global::System.Web.UI.WebControls.CheckBox chkUnlimitedInstallationsVisible;
    protected global::System.Web.UI.WebControls.CheckBox chkYesNoVisible;
    protected global::System.Web.UI.WebControls.DropDownList ddlActivationState;
    protected global::System.Web.UI.WebControls.DropDownList ddlDemoversion;
    protected global::System.Web.UI.WebControls.DropDownList ddlInstCodeType;
    protected global::System.Web.UI.WebControls.DropDownList ddlKeyDefinitions;
    protected global::System.Web.UI.WebControls.DropDownList ddlModules;
    protected global::System.Web.UI.WebControls.DropDownList ddlNumberOfKeys;
    protected global::System.Web.UI.WebControls.DropDownList ddlProjects;
    protected global::System.Web.UI.WebControls.DropDownList ddlYesNo;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divActivationState;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divAdditionalLicences;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divCreatedKey;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divDemoversion;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divEndOfEvaluation;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divET;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divInstCode;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divModuleId;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divOnlineValidationRequired;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divProjectname;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divSerialnumber;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divUnlimitedInstallations;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divYesNo;
    protected global::System.Web.UI.WebControls.HiddenField hfCustomerResult;
    protected global::System.Web.UI.WebControls.HiddenField hfDeleteTemplate;
    protected global::System.Web.UI.WebControls.HiddenField hfOverwriteTemplate;
    protected global::System.Web.UI.WebControls.HiddenField hfResellerResult;
    protected global::System.Web.UI.WebControls.HyperLink hlKeyFile;
    protected global::System.Web.UI.WebControls.ImageButton imgbtnDeleteTemplate;
    protected global::System.Web.UI.WebControls.Label lblActivationHeader;
    protected global::System.Web.UI.WebControls.Label lblActivationState;
    protected global::System.Web.UI.WebControls.Label lblAdditionalDays;
    protected global::System.Web.UI.WebControls.Label lblAdditionalLicences;
    protected global::System.Web.UI.WebControls.Label lblCancel;
    protected global::System.Web.UI.WebControls.Label lblCancelTemplate;
    protected global::System.Web.UI.WebControls.Label lblCheckLicenceDays;
    protected global::System.Web.UI.WebControls.Label lblCreatedKey;
    protected global::System.Web.UI.WebControls.Label lblCreateList;
    protected global::System.Web.UI.WebControls.Label lblCustomer;
    protected global::System.Web.UI.WebControls.Label lblDemoversion;
    protected global::System.Web.UI.WebControls.Label lblEditTemplate;
    protected global::System.Web.UI.WebControls.Label lblEndOfEvaluation;
    protected global::System.Web.UI.WebControls.Label lblError;
    protected global::System.Web.UI.WebControls.Label lblExpertSettings;
    protected global::System.Web.UI.WebControls.Label lblExternalGroup;
    protected global::System.Web.UI.WebControls.Label lblExternalID;
    protected global::System.Web.UI.WebControls.Label lblGenerating;
    protected global::System.Web.UI.WebControls.Label lblHeader;
    protected global::System.Web.UI.WebControls.Label lblInfo;
    protected global::System.Web.UI.WebControls.Label lblInformation;
    protected global::System.Web.UI.WebControls.Label lblInstCode;
    protected global::System.Web.UI.WebControls.Label lblKeys;
    protected global::System.Web.UI.WebControls.Label lblMaxTries;
    protected global::System.Web.UI.WebControls.Label lblModuleID;
    protected global::System.Web.UI.WebControls.Label lblNotice;
    protected global::System.Web.UI.WebControls.Label lblNumberOfSNs;
    protected global::System.Web.UI.WebControls.Label lblProjectname;
    protected global::System.Web.UI.WebControls.Label lblReseller;
    protected global::System.Web.UI.WebControls.Label lblSave;
    protected global::System.Web.UI.WebControls.Label lblSaveTemplate;
    protected global::System.Web.UI.WebControls.Label lblSubHeader;
    protected global::System.Web.UI.WebControls.Label lblVisibility;
    protected global::System.Web.UI.WebControls.Label lblYesNo;
    protected global::System.Web.UI.WebControls.TextBox tbAdditionalDays;
    protected global::System.Web.UI.WebControls.TextBox tbAdditionalLicences;
    protected global::System.Web.UI.WebControls.TextBox tbCheckLicenceDays;
    protected global::System.Web.UI.WebControls.TextBox tbCustomer;
    protected global::System.Web.UI.WebControls.TextBox tbDescription;
    protected global::System.Web.UI.WebControls.TextBox tbEndOfEvaluation;
    protected global::System.Web.UI.WebControls.TextBox tbExternalGroup;
    protected global::System.Web.UI.WebControls.TextBox tbExternalID;
    protected global::System.Web.UI.WebControls.TextBox tbInstCode;
    protected global::System.Web.UI.WebControls.TextBox tbMaxTries;
    protected global::System.Web.UI.WebControls.TextBox tbNotice;
    protected global::System.Web.UI.WebControls.TextBox tbReseller;
    protected global::System.Web.UI.WebControls.TextBox tbTemplateName;

    public new global::ASMaster Master {
        get {
            return ((global::ASMaster)(base.Master));
        }
    }
}
