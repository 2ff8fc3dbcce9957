using System.Security;


public partial class ManageActivations
{
    protected System.Web.UI.WebControls.Image imgHeader;

    /// <summary>
    /// lblHeader-Steuerelement.
    /// </summary>
    /// <remarks>
    /// Automatisch generiertes Feld.
    /// Um dies zu ändern, verschieben Sie die Deklaration des Felds aus der Designerdatei in die Codedatei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label lblHeader;

    /// <summary>
    /// lblSearchCreteriaHead-Steuerelement.
    /// </summary>
    /// <remarks>
    /// Automatisch generiertes Feld.
    /// Um dies zu ändern, verschieben Sie die Deklaration des Felds aus der Designerdatei in die Codedatei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label lblSearchCreteriaHead;

    /// <summary>
    /// lblError-Steuerelement.
    /// </summary>
    /// <remarks>
    /// Automatisch generiertes Feld.
    /// Um dies zu ändern, verschieben Sie die Deklaration des Felds aus der Designerdatei in die Codedatei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label lblError;

    /// <summary>
    /// ddlProjects-Steuerelement.
    /// </summary>
    /// <remarks>
    /// Automatisch generiertes Feld.
    /// Um dies zu ändern, verschieben Sie die Deklaration des Felds aus der Designerdatei in die Codedatei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.DropDownList ddlProjects;

    /// <summary>
    /// lblProjectname-Steuerelement.
    /// </summary>
    /// <remarks>
    /// Automatisch generiertes Feld.
    /// Um dies zu ändern, verschieben Sie die Deklaration des Felds aus der Designerdatei in die Codedatei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label lblProjectname;

    /// <summary>
    /// imgSearchCustomer-Steuerelement.
    /// </summary>
    /// <remarks>
    /// Automatisch generiertes Feld.
    /// Um dies zu ändern, verschieben Sie die Deklaration des Felds aus der Designerdatei in die Codedatei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Image imgSearchCustomer;

    /// <summary>
    /// tbCustomername-Steuerelement.
    /// </summary>
    /// <remarks>
    /// Automatisch generiertes Feld.
    /// Um dies zu ändern, verschieben Sie die Deklaration des Felds aus der Designerdatei in die Codedatei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.TextBox tbCustomername;

    /// <summary>
    /// lblCustomername-Steuerelement.
    /// </summary>
    /// <remarks>
    /// Automatisch generiertes Feld.
    /// Um dies zu ändern, verschieben Sie die Deklaration des Felds aus der Designerdatei in die Codedatei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label lblCustomername;

    /// <summary>
    /// tbStartDate-Steuerelement.
    /// </summary>
    /// <remarks>
    /// Automatisch generiertes Feld.
    /// Um dies zu ändern, verschieben Sie die Deklaration des Felds aus der Designerdatei in die Codedatei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.TextBox tbStartDate;

    /// <summary>
    /// calStartDate-Steuerelement.
    /// </summary>
    /// <remarks>
    /// Automatisch generiertes Feld.
    /// Um dies zu ändern, verschieben Sie die Deklaration des Felds aus der Designerdatei in die Codedatei.
    /// </remarks>
    protected global::AjaxControlToolkit.CalendarExtender calStartDate;

    /// <summary>
    /// lblStartDate-Steuerelement.
    /// </summary>
    /// <remarks>
    /// Automatisch generiertes Feld.
    /// Um dies zu ändern, verschieben Sie die Deklaration des Felds aus der Designerdatei in die Codedatei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label lblStartDate;

    /// <summary>
    /// tbEntrykey-Steuerelement.
    /// </summary>
    /// <remarks>
    /// Automatisch generiertes Feld.
    /// Um dies zu ändern, verschieben Sie die Deklaration des Felds aus der Designerdatei in die Codedatei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.TextBox tbEntrykey;

    /// <summary>
    /// lblEntrykey-Steuerelement.
    /// </summary>
    /// <remarks>
    /// Automatisch generiertes Feld.
    /// Um dies zu ändern, verschieben Sie die Deklaration des Felds aus der Designerdatei in die Codedatei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label lblEntrykey;

    /// <summary>
    /// imgSearchReseller-Steuerelement.
    /// </summary>
    /// <remarks>
    /// Automatisch generiertes Feld.
    /// Um dies zu ändern, verschieben Sie die Deklaration des Felds aus der Designerdatei in die Codedatei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Image imgSearchReseller;

    /// <summary>
    /// tbReseller-Steuerelement.
    /// </summary>
    /// <remarks>
    /// Automatisch generiertes Feld.
    /// Um dies zu ändern, verschieben Sie die Deklaration des Felds aus der Designerdatei in die Codedatei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.TextBox tbReseller;

    /// <summary>
    /// lblReseller-Steuerelement.
    /// </summary>
    /// <remarks>
    /// Automatisch generiertes Feld.
    /// Um dies zu ändern, verschieben Sie die Deklaration des Felds aus der Designerdatei in die Codedatei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label lblReseller;

    /// <summary>
    /// tbEndDate-Steuerelement.
    /// </summary>
    /// <remarks>
    /// Automatisch generiertes Feld.
    /// Um dies zu ändern, verschieben Sie die Deklaration des Felds aus der Designerdatei in die Codedatei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.TextBox tbEndDate;

    /// <summary>
    /// calEndDate-Steuerelement.
    /// </summary>
    /// <remarks>
    /// Automatisch generiertes Feld.
    /// Um dies zu ändern, verschieben Sie die Deklaration des Felds aus der Designerdatei in die Codedatei.
    /// </remarks>
    protected global::AjaxControlToolkit.CalendarExtender calEndDate;

    /// <summary>
    /// lblEndDate-Steuerelement.
    /// </summary>
    /// <remarks>
    /// Automatisch generiertes Feld.
    /// Um dies zu ändern, verschieben Sie die Deklaration des Felds aus der Designerdatei in die Codedatei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label lblEndDate;

    /// <summary>
    /// rblKeys-Steuerelement.
    /// </summary>
    /// <remarks>
    /// Automatisch generiertes Feld.
    /// Um dies zu ändern, verschieben Sie die Deklaration des Felds aus der Designerdatei in die Codedatei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.RadioButtonList rblKeys;

    /// <summary>
    /// ddlSearchField-Steuerelement.
    /// </summary>
    /// <remarks>
    /// Automatisch generiertes Feld.
    /// Um dies zu ändern, verschieben Sie die Deklaration des Felds aus der Designerdatei in die Codedatei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.DropDownList ddlSearchField;

    /// <summary>
    /// lblSearchField-Steuerelement.
    /// </summary>
    /// <remarks>
    /// Automatisch generiertes Feld.
    /// Um dies zu ändern, verschieben Sie die Deklaration des Felds aus der Designerdatei in die Codedatei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label lblSearchField;

    /// <summary>
    /// ddlSearchCondition-Steuerelement.
    /// </summary>
    /// <remarks>
    /// Automatisch generiertes Feld.
    /// Um dies zu ändern, verschieben Sie die Deklaration des Felds aus der Designerdatei in die Codedatei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.DropDownList ddlSearchCondition;

    /// <summary>
    /// lblSearchCreteria-Steuerelement.
    /// </summary>
    /// <remarks>
    /// Automatisch generiertes Feld.
    /// Um dies zu ändern, verschieben Sie die Deklaration des Felds aus der Designerdatei in die Codedatei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label lblSearchCreteria;

    /// <summary>
    /// tbSearchvalue-Steuerelement.
    /// </summary>
    /// <remarks>
    /// Automatisch generiertes Feld.
    /// Um dies zu ändern, verschieben Sie die Deklaration des Felds aus der Designerdatei in die Codedatei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.TextBox tbSearchvalue;

    /// <summary>
    /// ddlSearchvalue-Steuerelement.
    /// </summary>
    /// <remarks>
    /// Automatisch generiertes Feld.
    /// Um dies zu ändern, verschieben Sie die Deklaration des Felds aus der Designerdatei in die Codedatei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.DropDownList ddlSearchvalue;

    /// <summary>
    /// tbCalendarvalue-Steuerelement.
    /// </summary>
    /// <remarks>
    /// Automatisch generiertes Feld.
    /// Um dies zu ändern, verschieben Sie die Deklaration des Felds aus der Designerdatei in die Codedatei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.TextBox tbCalendarvalue;

    /// <summary>
    /// defaultCalendarExtender-Steuerelement.
    /// </summary>
    /// <remarks>
    /// Automatisch generiertes Feld.
    /// Um dies zu ändern, verschieben Sie die Deklaration des Felds aus der Designerdatei in die Codedatei.
    /// </remarks>
    protected global::AjaxControlToolkit.CalendarExtender defaultCalendarExtender;

    /// <summary>
    /// chkSearchvalue-Steuerelement.
    /// </summary>
    /// <remarks>
    /// Automatisch generiertes Feld.
    /// Um dies zu ändern, verschieben Sie die Deklaration des Felds aus der Designerdatei in die Codedatei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.CheckBox chkSearchvalue;

    /// <summary>
    /// tbSearchType-Steuerelement.
    /// </summary>
    /// <remarks>
    /// Automatisch generiertes Feld.
    /// Um dies zu ändern, verschieben Sie die Deklaration des Felds aus der Designerdatei in die Codedatei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.HiddenField tbSearchType;

    /// <summary>
    /// lblSearchValue-Steuerelement.
    /// </summary>
    /// <remarks>
    /// Automatisch generiertes Feld.
    /// Um dies zu ändern, verschieben Sie die Deklaration des Felds aus der Designerdatei in die Codedatei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label lblSearchValue;

    /// <summary>
    /// divSearchFields-Steuerelement.
    /// </summary>
    /// <remarks>
    /// Automatisch generiertes Feld.
    /// Um dies zu ändern, verschieben Sie die Deklaration des Felds aus der Designerdatei in die Codedatei.
    /// </remarks>
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divSearchFields;

    /// <summary>
    /// lblSearch-Steuerelement.
    /// </summary>
    /// <remarks>
    /// Automatisch generiertes Feld.
    /// Um dies zu ändern, verschieben Sie die Deklaration des Felds aus der Designerdatei in die Codedatei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label lblSearch;

    /// <summary>
    /// lblGenExport-Steuerelement.
    /// </summary>
    /// <remarks>
    /// Automatisch generiertes Feld.
    /// Um dies zu ändern, verschieben Sie die Deklaration des Felds aus der Designerdatei in die Codedatei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label lblGenExport;

    /// <summary>
    /// lblGenerateReport-Steuerelement.
    /// </summary>
    /// <remarks>
    /// Automatisch generiertes Feld.
    /// Um dies zu ändern, verschieben Sie die Deklaration des Felds aus der Designerdatei in die Codedatei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label lblGenerateReport;

    /// <summary>
    /// lblGridHeader-Steuerelement.
    /// </summary>
    /// <remarks>
    /// Automatisch generiertes Feld.
    /// Um dies zu ändern, verschieben Sie die Deklaration des Felds aus der Designerdatei in die Codedatei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label lblGridHeader;

    /// <summary>
    /// chkPreView-Steuerelement.
    /// </summary>
    /// <remarks>
    /// Automatisch generiertes Feld.
    /// Um dies zu ändern, verschieben Sie die Deklaration des Felds aus der Designerdatei in die Codedatei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.CheckBox chkPreView;

    /// <summary>
    /// gvActivations-Steuerelement.
    /// </summary>
    /// <remarks>
    /// Automatisch generiertes Feld.
    /// Um dies zu ändern, verschieben Sie die Deklaration des Felds aus der Designerdatei in die Codedatei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.GridView gvActivations;

    /// <summary>
    /// gvRequests-Steuerelement.
    /// </summary>
    /// <remarks>
    /// Automatisch generiertes Feld.
    /// Um dies zu ändern, verschieben Sie die Deklaration des Felds aus der Designerdatei in die Codedatei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.GridView gvRequests;

    /// <summary>
    /// hfShowGrid-Steuerelement.
    /// </summary>
    /// <remarks>
    /// Automatisch generiertes Feld.
    /// Um dies zu ändern, verschieben Sie die Deklaration des Felds aus der Designerdatei in die Codedatei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.HiddenField hfShowGrid;

    /// <summary>
    /// hfCurrentViewAndModifyName-Steuerelement.
    /// </summary>
    /// <remarks>
    /// Automatisch generiertes Feld.
    /// Um dies zu ändern, verschieben Sie die Deklaration des Felds aus der Designerdatei in die Codedatei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.HiddenField hfCurrentViewAndModifyName;

    /// <summary>
    /// hfViewAndModify-Steuerelement.
    /// </summary>
    /// <remarks>
    /// Automatisch generiertes Feld.
    /// Um dies zu ändern, verschieben Sie die Deklaration des Felds aus der Designerdatei in die Codedatei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.HiddenField hfViewAndModify;

    /// <summary>
    /// hfSearchValue-Steuerelement.
    /// </summary>
    /// <remarks>
    /// Automatisch generiertes Feld.
    /// Um dies zu ändern, verschieben Sie die Deklaration des Felds aus der Designerdatei in die Codedatei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.HiddenField hfSearchValue;

    /// <summary>
    /// hfCustomerResult-Steuerelement.
    /// </summary>
    /// <remarks>
    /// Automatisch generiertes Feld.
    /// Um dies zu ändern, verschieben Sie die Deklaration des Felds aus der Designerdatei in die Codedatei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.HiddenField hfCustomerResult;

    /// <summary>
    /// hfResellerResult-Steuerelement.
    /// </summary>
    /// <remarks>
    /// Automatisch generiertes Feld.
    /// Um dies zu ändern, verschieben Sie die Deklaration des Felds aus der Designerdatei in die Codedatei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.HiddenField hfResellerResult;

    /// <summary>
    /// Master-Eigenschaft.
    /// </summary>
    /// <remarks>
    /// Automatisch generierte stark typisierte Eigenschaft der MasterType-Direktive.
    /// Um dies zu ändern, verschieben Sie die Deklaration der Eigenschaft aus der Designerdatei in die Codedatei.
    /// </remarks>
    public new ASMaster Master
    {
        get { return (ASMaster)base.Master; }
    }

}
