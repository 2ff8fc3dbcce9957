//------------------------------------------------------------------------------
// Designer fields for the controls of SecuritySettings.aspx (the markup declares the same IDs).
//------------------------------------------------------------------------------

public partial class frmSecuritySettings {
    protected global::System.Web.UI.WebControls.CheckBox chkHTTPS;
    protected global::System.Web.UI.WebControls.CheckBox chkKeyGeneratorLimitation;
    protected global::System.Web.UI.WebControls.CheckBox chkSendCustomerInfoLimitation;
    protected global::System.Web.UI.WebControls.DropDownList ddlKeyGeneratorIntervalType;
    protected global::System.Web.UI.WebControls.DropDownList ddlSendCustomerInfoIntervalType;
    protected global::System.Web.UI.WebControls.HiddenField hfTmp;
    protected global::System.Web.UI.WebControls.HiddenField hfTmpKG;
    protected global::System.Web.UI.WebControls.Label lblCancel;
    protected global::System.Web.UI.WebControls.Label lblError;
    protected global::System.Web.UI.WebControls.Label lblHeader;
    protected global::System.Web.UI.WebControls.Label lblInfo;
    protected global::System.Web.UI.WebControls.Label lblInformation;
    protected global::System.Web.UI.WebControls.Label lblIPAdresses;
    protected global::System.Web.UI.WebControls.Label lblKeyGeneratorEvery;
    protected global::System.Web.UI.WebControls.Label lblKeyGeneratorSettings;
    protected global::System.Web.UI.WebControls.Label lblPassword;
    protected global::System.Web.UI.WebControls.Label lblPasswordKG;
    protected global::System.Web.UI.WebControls.Label lblSave;
    protected global::System.Web.UI.WebControls.Label lblSendCustomerInfoEvery;
    protected global::System.Web.UI.WebControls.Label lblSendCustomerInfoSettings;
    protected global::System.Web.UI.WebControls.Label lblSubHeader;
    protected global::System.Web.UI.WebControls.TextBox tbIPAdresses;
    protected global::System.Web.UI.WebControls.TextBox tbKeyGeneratorInterval;
    protected global::System.Web.UI.WebControls.TextBox tbKeyGeneratorRequests;
    protected global::System.Web.UI.WebControls.TextBox tbPassword;
    protected global::System.Web.UI.WebControls.TextBox tbPasswordKG;
    protected global::System.Web.UI.WebControls.TextBox tbSendCustomerInfoInterval;
    protected global::System.Web.UI.WebControls.TextBox tbSendCustomerInfoRequests;

    public new global::ASMaster Master {
        get {
            return ((global::ASMaster)(base.Master));
        }
    }
}
