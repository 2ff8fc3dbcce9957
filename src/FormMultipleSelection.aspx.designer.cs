//------------------------------------------------------------------------------
// Designer fields for the controls of FormMultipleSelection.aspx (the markup declares the same IDs).
//------------------------------------------------------------------------------

public partial class FormMultipleSelection {
    protected global::MultipleSelection multiSel;
    protected global::System.Web.UI.WebControls.TextBox tbToDo;
}
