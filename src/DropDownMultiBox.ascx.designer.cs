//------------------------------------------------------------------------------
// Designer fields for the controls of DropDownMultiBox.ascx (the markup declares the same IDs).
//------------------------------------------------------------------------------

public partial class DropDownMultiBox {
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl ddmbContainer;
    protected global::System.Web.UI.WebControls.HiddenField ddmbHF;
}
