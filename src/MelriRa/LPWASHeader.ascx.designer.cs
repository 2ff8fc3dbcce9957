//------------------------------------------------------------------------------
// Designer fields for the controls of LPWASHeader.ascx (the markup declares the same IDs).
//------------------------------------------------------------------------------

namespace MelriRa
{
    public partial class LPWASHeader {
        protected global::System.Web.UI.WebControls.Image imgCompanyLogo;
    }
}
