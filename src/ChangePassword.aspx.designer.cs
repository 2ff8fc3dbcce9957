//------------------------------------------------------------------------------
// Designer fields for the controls of ChangePassword.aspx (the markup declares the same IDs).
//------------------------------------------------------------------------------

public partial class ChangePassword {
    protected global::System.Web.UI.WebControls.DropDownList ddlDateFormat;
    protected global::System.Web.UI.WebControls.DropDownList ddlLanguages;
    protected global::System.Web.UI.WebControls.DropDownList ddlUsers;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divAddInfo;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divEmail;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divOldPwd;
    protected global::System.Web.UI.WebControls.HyperLink hlCustomizeViewAndModifyScreen;
    protected global::System.Web.UI.WebControls.HyperLink hlUserSettings2;
    protected global::System.Web.UI.WebControls.Label LabelNewPwd;
    protected global::System.Web.UI.WebControls.Label LabelOldPwd;
    protected global::System.Web.UI.WebControls.Label LabelRep;
    protected global::System.Web.UI.WebControls.Label lblCancel;
    protected global::System.Web.UI.WebControls.Label lblDateFormat;
    protected global::System.Web.UI.WebControls.Label lblEmail;
    protected global::System.Web.UI.WebControls.Label lblError;
    protected global::System.Web.UI.WebControls.Label lblHeader;
    protected global::System.Web.UI.WebControls.Label lblInfo;
    protected global::System.Web.UI.WebControls.Label lblInformation;
    protected global::System.Web.UI.WebControls.Label lblLanguage;
    protected global::System.Web.UI.WebControls.Label lblSave;
    protected global::System.Web.UI.WebControls.Label lblSubHeader;
    protected global::System.Web.UI.WebControls.Label lblUsername;
    protected global::System.Web.UI.WebControls.Label lblUsernameTxt;
    protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidatorNewPassword;
    protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidatorRepetition;
    protected global::System.Web.UI.WebControls.TextBox tbEmail;
    protected global::System.Web.UI.WebControls.TextBox tbNewPassword;
    protected global::System.Web.UI.WebControls.TextBox tbOldPassword;
    protected global::System.Web.UI.WebControls.TextBox tbRepetition;
}
