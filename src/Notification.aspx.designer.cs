//------------------------------------------------------------------------------
// Designer fields for the controls of Notification.aspx (the markup declares the same IDs).
//------------------------------------------------------------------------------

public partial class Notification {
    protected global::System.Web.UI.WebControls.Button btnReject;
    protected global::System.Web.UI.WebControls.HiddenField hfNotificationId;
    protected global::System.Web.UI.WebControls.Label lblBody;
    protected global::System.Web.UI.WebControls.Label lblHead;
}
