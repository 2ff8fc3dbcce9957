//------------------------------------------------------------------------------
// Designer fields for the controls of DataView.aspx (the markup declares the same IDs).
//------------------------------------------------------------------------------

public partial class DataView {
    protected global::System.Web.UI.WebControls.CheckBox chkVisibleInLicenseViewer;
    protected global::System.Web.UI.WebControls.HiddenField hfIdLicValueGroup;
    protected global::System.Web.UI.WebControls.HiddenField hfIdLicValuePart;
    protected global::System.Web.UI.WebControls.HiddenField hfIdLicValueSet;
    protected global::System.Web.UI.WebControls.Label lblCancel;
    protected global::System.Web.UI.WebControls.Label lblError;
    protected global::System.Web.UI.WebControls.Label lblHeader;
    protected global::System.Web.UI.WebControls.Label lblInfo;
    protected global::System.Web.UI.WebControls.Label lblInformation;
    protected global::System.Web.UI.WebControls.Label lblParameter;
    protected global::System.Web.UI.WebControls.Label lblSave;
    protected global::System.Web.UI.WebControls.Label lblValue;
    protected global::System.Web.UI.WebControls.TextBox tbParameter;
    protected global::System.Web.UI.WebControls.TextBox tbValue;

    public new global::ASMaster Master {
        get {
            return ((global::ASMaster)(base.Master));
        }
    }
}
