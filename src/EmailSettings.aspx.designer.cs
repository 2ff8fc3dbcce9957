//------------------------------------------------------------------------------
// Designer fields for the controls of EmailSettings.aspx (the markup declares the same IDs).
//------------------------------------------------------------------------------

public partial class EmailSettings {
    protected global::System.Web.UI.WebControls.Label lblAccount;
    protected global::System.Web.UI.WebControls.Label lblCancel;
    protected global::System.Web.UI.WebControls.Label lblError;
    protected global::System.Web.UI.WebControls.Label lblHeader;
    protected global::System.Web.UI.WebControls.Label lblInformation;
    protected global::System.Web.UI.WebControls.Label lblPassword;
    protected global::System.Web.UI.WebControls.Label lblPort;
    protected global::System.Web.UI.WebControls.Label lblRepetition;
    protected global::System.Web.UI.WebControls.Label lblSave;
    protected global::System.Web.UI.WebControls.Label lblSender;
    protected global::System.Web.UI.WebControls.Label lblServer;
    protected global::System.Web.UI.WebControls.Label lblSubHeader;
    protected global::System.Web.UI.WebControls.TextBox tbAccount;
    protected global::System.Web.UI.WebControls.TextBox tbPassword;
    protected global::System.Web.UI.WebControls.TextBox tbPort;
    protected global::System.Web.UI.WebControls.TextBox tbRepetition;
    protected global::System.Web.UI.WebControls.TextBox tbSender;
    protected global::System.Web.UI.WebControls.TextBox tbServer;

    public new global::ASMaster Master {
        get {
            return ((global::ASMaster)(base.Master));
        }
    }
}
