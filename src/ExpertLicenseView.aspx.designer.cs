//------------------------------------------------------------------------------
// Designer fields for the controls of ExpertLicenseView.aspx (the markup declares the same IDs).
//------------------------------------------------------------------------------

public partial class ExpertLicenseView {
    protected global::System.Web.UI.WebControls.Button btnNewConfigurationItem;
    protected global::DropDownMultiBox ddmbLicenceView;
    protected global::System.Web.UI.WebControls.DataGrid dgConfiguration;
    protected global::System.Web.UI.WebControls.DataGrid dgLicenseKeys;
    protected global::System.Web.UI.WebControls.DataGrid dgLicenseView;
    protected global::System.Web.UI.WebControls.DataGrid dgModuleDetail;
    protected global::System.Web.UI.WebControls.DataGrid dgModuleDetailKeys;
    protected global::System.Web.UI.WebControls.DataGrid dgModuleDetailUsers;
    protected global::System.Web.UI.WebControls.DataGrid dgModules;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divModDetailKeys;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divModDetails;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divModDetailUsers;
    protected global::System.Web.UI.WebControls.SqlDataSource dsConfiguration;
    protected global::System.Web.UI.WebControls.SqlDataSource dsLicenseKeys;
    protected global::System.Web.UI.WebControls.SqlDataSource dsLicenseView;
    protected global::System.Web.UI.WebControls.SqlDataSource dsModuleDetail;
    protected global::System.Web.UI.WebControls.SqlDataSource dsModuleDetailKeys;
    protected global::System.Web.UI.WebControls.SqlDataSource dsModuleDetailUsers;
    protected global::System.Web.UI.WebControls.SqlDataSource dsModules;
    protected global::System.Web.UI.WebControls.HiddenField hfIdHistory;
    protected global::System.Web.UI.WebControls.HiddenField hfIdLicValueSet;
    protected global::System.Web.UI.WebControls.HiddenField hfScroll;
    protected global::System.Web.UI.WebControls.Label lblConfigHeader;
    protected global::System.Web.UI.WebControls.Label lblError;
    protected global::System.Web.UI.WebControls.Label lblHeader;
    protected global::System.Web.UI.WebControls.Label lblInformation;
    protected global::System.Web.UI.WebControls.Label lblKey;
    protected global::System.Web.UI.WebControls.Label lblKeyTxt;
    protected global::System.Web.UI.WebControls.Label lblLicHeader;
    protected global::System.Web.UI.WebControls.Label lblLicKeys;
    protected global::System.Web.UI.WebControls.Label lblLVSName;
    protected global::System.Web.UI.WebControls.Label lblLVSNameTxt;
    protected global::System.Web.UI.WebControls.Label lblLVSType;
    protected global::System.Web.UI.WebControls.Label lblLVSTypeTxt;
    protected global::System.Web.UI.WebControls.Label lblModuleDetailHeader;
    protected global::System.Web.UI.WebControls.Label lblModuleDetailKeysHeader;
    protected global::System.Web.UI.WebControls.Label lblModuleDetailUsersHeader;
    protected global::System.Web.UI.WebControls.Label lblModuleHeader;
    protected global::System.Web.UI.WebControls.Label lblNewConfigurationItem;
    protected global::System.Web.UI.WebControls.Label lblProductname;
    protected global::System.Web.UI.WebControls.Label lblProductnameTxt;
    protected global::System.Web.UI.WebControls.LinkButton lbSaveLicInfo;
    protected global::System.Web.UI.WebControls.TextBox tbNewConfigurationItem;

    public new global::ASMaster Master {
        get {
            return ((global::ASMaster)(base.Master));
        }
    }
}
