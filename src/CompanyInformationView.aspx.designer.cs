//------------------------------------------------------------------------------
// Designer fields for the controls of CompanyInformationView.aspx (the markup declares the same IDs).
//------------------------------------------------------------------------------

public partial class CompanyInformationView {
    protected global::AjaxControlToolkit.CalendarExtender ceHostingValidFrom;
    protected global::AjaxControlToolkit.CalendarExtender ceHostingValidTo;
    protected global::System.Web.UI.WebControls.DropDownList ddlHostingPackage;
    protected global::System.Web.UI.WebControls.DropDownList ddlTimezone;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divExpiresMac;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divExpiresWin;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divHosting;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divImgLogo;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divUplLogo;
    protected global::System.Web.UI.WebControls.HyperLink hlHostingInfo;
    protected global::System.Web.UI.WebControls.ImageButton imgbtnApplyKey;
    protected global::System.Web.UI.WebControls.Image imgCompanyLogo;
    protected global::System.Web.UI.WebControls.Image imgHostingInfo;
    protected global::System.Web.UI.WebControls.Label lblActivationStateMac;
    protected global::System.Web.UI.WebControls.Label lblActivationStateTxtMac;
    protected global::System.Web.UI.WebControls.Label lblActivationStateTxtWin;
    protected global::System.Web.UI.WebControls.Label lblActivationStateWin;
    protected global::System.Web.UI.WebControls.Label lblApplyKey;
    protected global::System.Web.UI.WebControls.Label lblApplyKeyResult;
    protected global::System.Web.UI.WebControls.Label lblBasicHosting;
    protected global::System.Web.UI.WebControls.Label lblCancel;
    protected global::System.Web.UI.WebControls.Label lblCompanyName;
    protected global::System.Web.UI.WebControls.Label lblError;
    protected global::System.Web.UI.WebControls.Label lblErrorMac;
    protected global::System.Web.UI.WebControls.Label lblErrorWin;
    protected global::System.Web.UI.WebControls.Label lblExpiresMac;
    protected global::System.Web.UI.WebControls.Label lblExpiresTxtMac;
    protected global::System.Web.UI.WebControls.Label lblExpiresTxtWin;
    protected global::System.Web.UI.WebControls.Label lblExpiresWin;
    protected global::System.Web.UI.WebControls.Label lblHeader;
    protected global::System.Web.UI.WebControls.Label lblHostingID;
    protected global::System.Web.UI.WebControls.Label lblHostingIDTxt;
    protected global::System.Web.UI.WebControls.Label lblHostingInfo;
    protected global::System.Web.UI.WebControls.Label lblHostingPackage;
    protected global::System.Web.UI.WebControls.Label lblHostingValidFrom;
    protected global::System.Web.UI.WebControls.Label lblHostingValidFromTxt;
    protected global::System.Web.UI.WebControls.Label lblHostingValidTo;
    protected global::System.Web.UI.WebControls.Label lblHostingValidToTxt;
    protected global::System.Web.UI.WebControls.Label lblInfo;
    protected global::System.Web.UI.WebControls.Label lblInformation;
    protected global::System.Web.UI.WebControls.Label lblLogo;
    protected global::System.Web.UI.WebControls.Label lblSave;
    protected global::System.Web.UI.WebControls.Label lblSubHeader;
    protected global::System.Web.UI.WebControls.Label lblSubHeaderApplyKey;
    protected global::System.Web.UI.WebControls.Label lblSubHeaderMac;
    protected global::System.Web.UI.WebControls.Label lblSubHeaderWin;
    protected global::System.Web.UI.WebControls.Label lblTimezone;
    protected global::System.Web.UI.WebControls.TextBox tbApplyKey;
    protected global::System.Web.UI.WebControls.TextBox tbCompanyName;
    protected global::System.Web.UI.WebControls.TextBox tbHostingID;
    protected global::System.Web.UI.WebControls.TextBox tbHostingValidFrom;
    protected global::System.Web.UI.WebControls.TextBox tbHostingValidTo;
    protected global::System.Web.UI.HtmlControls.HtmlInputFile uploadLogo;
}
