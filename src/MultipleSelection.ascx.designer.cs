//------------------------------------------------------------------------------
// Designer fields for the controls of MultipleSelection.ascx (the markup declares the same IDs).
//------------------------------------------------------------------------------

public partial class MultipleSelection {
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divMultiSel;
}
