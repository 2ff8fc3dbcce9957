//------------------------------------------------------------------------------
// Designer fields for the controls of LPWASTabulators.ascx (the markup declares the same IDs).
//------------------------------------------------------------------------------

namespace MelriRa
{
    public partial class LPWASTabulators {
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divTabs;
        protected global::System.Web.UI.WebControls.HyperLink hlHelp;
        protected global::System.Web.UI.WebControls.LinkButton lbLogout;
        protected global::System.Web.UI.WebControls.Label lblUsername;
        protected global::System.Web.UI.HtmlControls.HtmlTable tblTabs;
    }
}
