//------------------------------------------------------------------------------
// Designer fields for the controls of LicenceInformation.aspx (the markup declares the same IDs).
//------------------------------------------------------------------------------

public partial class LicenceInformation {
    protected global::System.Web.UI.WebControls.Button btnAnalyseKey;
    protected global::System.Web.UI.WebControls.Button btnCancel;
    protected global::System.Web.UI.WebControls.Label lblError;
    protected global::System.Web.UI.WebControls.Label lblHeader;
    protected global::System.Web.UI.WebControls.Label lblInformation;
    protected global::System.Web.UI.WebControls.Label lblKey;
    protected global::System.Web.UI.WebControls.Label lblReqInfo;
    protected global::System.Web.UI.WebControls.Label lblResult;
    protected global::System.Web.UI.WebControls.Label lblSubHeader;
    protected global::System.Web.UI.WebControls.RequiredFieldValidator rfvKey;

    public new global::ASMaster Master {
        get {
            return ((global::ASMaster)(base.Master));
        }
    }
}
