//------------------------------------------------------------------------------
// Designer fields for the controls of ManageUsers.aspx (the markup declares the same IDs).
//------------------------------------------------------------------------------

public partial class ManageUsers {
    protected global::System.Web.UI.HtmlControls.HtmlButton btnNewUser;
    protected global::System.Web.UI.WebControls.GridView gvManageUsers;
    protected global::System.Web.UI.WebControls.HyperLink hlNewUser;
    protected global::System.Web.UI.WebControls.Label lblError;
}
