//------------------------------------------------------------------------------
// Designer fields for the controls of ProjectConfig.aspx (the markup declares the same IDs).
//------------------------------------------------------------------------------

public partial class ProjectConfig {
    protected global::System.Web.UI.WebControls.CheckBox chkAllowReactivation;
    protected global::System.Web.UI.WebControls.CheckBox chkCheckActivationKeys;
    protected global::System.Web.UI.WebControls.CheckBox chkCheckEntries;
    protected global::System.Web.UI.WebControls.CheckBox chkCheckInits;
    protected global::System.Web.UI.WebControls.CheckBox chkEntryRequired;
    protected global::System.Web.UI.WebControls.CheckBox chkIgnoreLocalInstCodes;
    protected global::System.Web.UI.WebControls.CheckBox chkInitSystemIDRequired;
    protected global::System.Web.UI.WebControls.CheckBox chkLVSOverwriteServerChanges;
    protected global::System.Web.UI.WebControls.CheckBox chkMultipleLVS;
    protected global::System.Web.UI.WebControls.CheckBox chkStoreKey;
    protected global::System.Web.UI.WebControls.DropDownList ddlCheckInstCodeTypeSet;
    protected global::System.Web.UI.WebControls.DropDownList ddlCustomerInfoMapping;
    protected global::System.Web.UI.WebControls.DropDownList ddlInstCodeTypeSet;
    protected global::System.Web.UI.WebControls.DropDownList ddlProjects;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divMAC;
    protected global::System.Web.UI.WebControls.HiddenField hfCheckInstCodeTypes;
    protected global::System.Web.UI.WebControls.HiddenField hfDeleteQuestion;
    protected global::System.Web.UI.WebControls.HiddenField hfInstCodeTypes;
    protected global::System.Web.UI.WebControls.HiddenField hfTmp;
    protected global::System.Web.UI.WebControls.Label lblCancel;
    protected global::System.Web.UI.WebControls.Label lblCheckInstCodeTypeAll;
    protected global::System.Web.UI.WebControls.Label lblCheckInstCodeTypeSet;
    protected global::System.Web.UI.WebControls.Label lblCheckLicenceDays;
    protected global::System.Web.UI.WebControls.Label lblCustomerInfoMapping;
    protected global::System.Web.UI.WebControls.Label lblDelete;
    protected global::System.Web.UI.WebControls.Label lblError;
    protected global::System.Web.UI.WebControls.Label lblGeneratorApp;
    protected global::System.Web.UI.WebControls.Label lblGeneratorConfig;
    protected global::System.Web.UI.WebControls.Label lblGeneratorPath;
    protected global::System.Web.UI.WebControls.Label lblHeader;
    protected global::System.Web.UI.WebControls.Label lblInfo;
    protected global::System.Web.UI.WebControls.Label lblInformation;
    protected global::System.Web.UI.WebControls.Label lblInstCodeTypeAll;
    protected global::System.Web.UI.WebControls.Label lblInstCodeTypeSet;
    protected global::System.Web.UI.WebControls.Label lblLVSDefaultName;
    protected global::System.Web.UI.WebControls.Label lblMacSettings;
    protected global::System.Web.UI.WebControls.Label lblMinIdenticalInstcodes;
    protected global::System.Web.UI.WebControls.Label lblNoOfAllowedEntryOccur;
    protected global::System.Web.UI.WebControls.Label lblNoOfAllowedKeyOccur;
    protected global::System.Web.UI.WebControls.Label lblNoOfErrsToActivateAbuse;
    protected global::System.Web.UI.WebControls.Label lblNumberOfKeysToDisplay;
    protected global::System.Web.UI.WebControls.Label lblProjectId;
    protected global::System.Web.UI.WebControls.Label lblProjectIdText;
    protected global::System.Web.UI.WebControls.Label lblProjectname;
    protected global::System.Web.UI.WebControls.Label lblProjectPassword;
    protected global::System.Web.UI.WebControls.Label lblSave;
    protected global::System.Web.UI.WebControls.Label lblSelectProject;
    protected global::System.Web.UI.WebControls.Label lblTicketValidMinutes;
    protected global::System.Web.UI.WebControls.Label lblTitle;
    protected global::System.Web.UI.WebControls.Repeater rpCheckInstCodeTypeAll;
    protected global::System.Web.UI.WebControls.Repeater rpCheckInstCodeTypeSet;
    protected global::System.Web.UI.WebControls.Repeater rpInstCodeTypeAll;
    protected global::System.Web.UI.WebControls.Repeater rpInstCodeTypeSet;
    protected global::System.Web.UI.WebControls.TextBox tbCheckLicenceDays;
    protected global::System.Web.UI.WebControls.TextBox tbGeneratorApp;
    protected global::System.Web.UI.WebControls.TextBox tbGeneratorConfig;
    protected global::System.Web.UI.WebControls.TextBox tbGeneratorPath;
    protected global::System.Web.UI.WebControls.TextBox tbLVSDefaultName;
    protected global::System.Web.UI.WebControls.TextBox tbMinIdenticalInstcodes;
    protected global::System.Web.UI.WebControls.TextBox tbNoOfAllowedEntryOccur;
    protected global::System.Web.UI.WebControls.TextBox tbNoOfAllowedKeyOccur;
    protected global::System.Web.UI.WebControls.TextBox tbNoOfErrsToActivateAbuse;
    protected global::System.Web.UI.WebControls.TextBox tbNumberOfKeysToDisplay;
    protected global::System.Web.UI.WebControls.TextBox tbProjectname;
    protected global::System.Web.UI.WebControls.TextBox tbProjectPassword;
    protected global::System.Web.UI.WebControls.TextBox tbTicketValidMinutes;

    public new global::ASMaster Master {
        get {
            return ((global::ASMaster)(base.Master));
        }
    }
}
