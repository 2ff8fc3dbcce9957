//------------------------------------------------------------------------------
// Designer fields for the controls of UserSettings.aspx (the markup declares the same IDs).
//------------------------------------------------------------------------------

public partial class UserSettings {
    protected global::System.Web.UI.WebControls.DropDownList ddlDateFormat;
    protected global::System.Web.UI.WebControls.DropDownList ddlDefaultProject;
    protected global::System.Web.UI.WebControls.DropDownList ddlLanguages;
    protected global::System.Web.UI.WebControls.DropDownList ddlTransactionPeriodInMonths;
    protected global::System.Web.UI.WebControls.DropDownList ddlUsers;
    protected global::System.Web.UI.WebControls.HyperLink hlChangePassword;
    protected global::System.Web.UI.WebControls.HyperLink hlCustomizeViewAndModifyScreen;
    protected global::System.Web.UI.WebControls.Label lblCancel;
    protected global::System.Web.UI.WebControls.Label lblDateFormat;
    protected global::System.Web.UI.WebControls.Label lblDefaultProject;
    protected global::System.Web.UI.WebControls.Label lblError;
    protected global::System.Web.UI.WebControls.Label lblGridItemsCount;
    protected global::System.Web.UI.WebControls.Label lblHeader;
    protected global::System.Web.UI.WebControls.Label lblInfo;
    protected global::System.Web.UI.WebControls.Label lblInformation;
    protected global::System.Web.UI.WebControls.Label lblLanguage;
    protected global::System.Web.UI.WebControls.Label lblSave;
    protected global::System.Web.UI.WebControls.Label lblSubHeader;
    protected global::System.Web.UI.WebControls.Label lblTransactionPeriodInMonths;
    protected global::System.Web.UI.WebControls.RequiredFieldValidator rfvGridItemsCount;
    protected global::System.Web.UI.WebControls.TextBox TextBoxGridItemsCount;

    public new global::ASMaster Master {
        get {
            return ((global::ASMaster)(base.Master));
        }
    }
}
