//------------------------------------------------------------------------------
// Designer fields for the controls of AddKey.aspx (the markup declares the same IDs).
//------------------------------------------------------------------------------

public partial class AddKey {
    protected global::System.Web.UI.WebControls.CheckBox chkIsLocked;
    protected global::System.Web.UI.WebControls.DropDownList ddlActivation;
    protected global::System.Web.UI.WebControls.DropDownList ddlModules;
    protected global::System.Web.UI.WebControls.DropDownList ddlProjects;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divModule;
    protected global::System.Web.UI.WebControls.HiddenField hfCustomerResult;
    protected global::System.Web.UI.WebControls.HiddenField hfResellerResult;
    protected global::System.Web.UI.WebControls.Label lblActivation;
    protected global::System.Web.UI.WebControls.Label lblCancel;
    protected global::System.Web.UI.WebControls.Label lblCheckLicenceDays;
    protected global::System.Web.UI.WebControls.Label lblCustomer;
    protected global::System.Web.UI.WebControls.Label lblEntrykey;
    protected global::System.Web.UI.WebControls.Label lblError;
    protected global::System.Web.UI.WebControls.Label lblExternalGroup;
    protected global::System.Web.UI.WebControls.Label lblExternalID;
    protected global::System.Web.UI.WebControls.Label lblHeader;
    protected global::System.Web.UI.WebControls.Label lblInformation;
    protected global::System.Web.UI.WebControls.Label lblIsLocked;
    protected global::System.Web.UI.WebControls.Label lblMaxTries;
    protected global::System.Web.UI.WebControls.Label lblModuleID;
    protected global::System.Web.UI.WebControls.Label lblNotice;
    protected global::System.Web.UI.WebControls.Label lblProjectname;
    protected global::System.Web.UI.WebControls.Label lblReseller;
    protected global::System.Web.UI.WebControls.Label lblSave;
    protected global::System.Web.UI.WebControls.Label lblSaveAndShow;
    protected global::System.Web.UI.WebControls.Label lblSubHeader;
    protected global::System.Web.UI.WebControls.RegularExpressionValidator revCheckLicenceDays;
    protected global::System.Web.UI.WebControls.RegularExpressionValidator revMaxTries;
    protected global::System.Web.UI.WebControls.RequiredFieldValidator rfvEntryKey;
    protected global::System.Web.UI.WebControls.TextBox tbCheckLicenceDays;
    protected global::System.Web.UI.WebControls.TextBox tbCustomer;
    protected global::System.Web.UI.WebControls.TextBox tbEntrykey;
    protected global::System.Web.UI.WebControls.TextBox tbExternalGroup;
    protected global::System.Web.UI.WebControls.TextBox tbExternalID;
    protected global::System.Web.UI.WebControls.TextBox tbMaxTries;
    protected global::System.Web.UI.WebControls.TextBox tbNotice;
    protected global::System.Web.UI.WebControls.TextBox tbReseller;

    public new global::ASMaster Master {
        get {
            return ((global::ASMaster)(base.Master));
        }
    }
}
