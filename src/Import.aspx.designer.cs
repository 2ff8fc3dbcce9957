//------------------------------------------------------------------------------
// Designer fields for the controls of Import.aspx (the markup declares the same IDs).
//------------------------------------------------------------------------------

public partial class Import {
    protected global::System.Web.UI.WebControls.DropDownList ddlImporttype;
    protected global::System.Web.UI.WebControls.DropDownList ddlProjects;
    protected global::System.Web.UI.WebControls.DropDownList ddlSVIsLocked;
    protected global::System.Web.UI.WebControls.DropDownList ddlSVModules;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divSum;
    protected global::System.Web.UI.WebControls.HiddenField hfResellerResult;
    protected global::System.Web.UI.WebControls.HyperLink hlErrors;
    protected global::System.Web.UI.WebControls.Label LabelImporttype;
    protected global::System.Web.UI.WebControls.Label LabelProject;
    protected global::System.Web.UI.WebControls.Label lblCancel;
    protected global::System.Web.UI.WebControls.Label lblError;
    protected global::System.Web.UI.WebControls.Label lblHeader;
    protected global::System.Web.UI.WebControls.Label lblInformation;
    protected global::System.Web.UI.WebControls.Label lblSameValues;
    protected global::System.Web.UI.WebControls.Label lblSelect;
    protected global::System.Web.UI.WebControls.Label lblStart;
    protected global::System.Web.UI.WebControls.Label lblSubHeader;
    protected global::System.Web.UI.WebControls.Label lblSummary;
    protected global::System.Web.UI.WebControls.Label lblSummaryHead;
    protected global::System.Web.UI.WebControls.Label lblSVCheckLicenceDays;
    protected global::System.Web.UI.WebControls.Label lblSVExternalGroup;
    protected global::System.Web.UI.WebControls.Label lblSVExternalID;
    protected global::System.Web.UI.WebControls.Label lblSVIsLocked;
    protected global::System.Web.UI.WebControls.Label lblSVMaxTries;
    protected global::System.Web.UI.WebControls.Label lblSVModule;
    protected global::System.Web.UI.WebControls.Label lblSVNotice;
    protected global::System.Web.UI.WebControls.Label lblSVReseller;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl pSumLine;
    protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidatorImportType;
    protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidatorProject;
    protected global::System.Web.UI.WebControls.RegularExpressionValidator revSVCheckLicenceDays;
    protected global::System.Web.UI.WebControls.RegularExpressionValidator revSVMaxTries;
    protected global::System.Web.UI.WebControls.TextBox tbSVCheckLicenceDays;
    protected global::System.Web.UI.WebControls.TextBox tbSVExternalGroup;
    protected global::System.Web.UI.WebControls.TextBox tbSVExternalID;
    protected global::System.Web.UI.WebControls.TextBox tbSVMaxTries;
    protected global::System.Web.UI.WebControls.TextBox tbSVNotice;
    protected global::System.Web.UI.HtmlControls.HtmlInputFile uploadCSV;

    public new global::ASMaster Master {
        get {
            return ((global::ASMaster)(base.Master));
        }
    }
}
