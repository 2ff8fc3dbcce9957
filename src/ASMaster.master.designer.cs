//------------------------------------------------------------------------------
// Designer fields for the controls of ASMaster.master (the markup declares the same IDs).
//------------------------------------------------------------------------------

public partial class ASMaster {
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divCompLogo;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl header;
    protected global::System.Web.UI.WebControls.HiddenField hfBtnAction;
    protected global::System.Web.UI.WebControls.HiddenField hfDateFormat;
    protected global::System.Web.UI.WebControls.Image imgCompLogo;
    protected global::MelriRa.LPWASTabulators tabs;
}
