//------------------------------------------------------------------------------
// Designer fields for the controls of EditActivationRequest.aspx (the markup declares the same IDs).
//------------------------------------------------------------------------------

public partial class EditActivationRequest {
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divAnswers;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divInstCodes;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divKeyDetails;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divKeyDetailsHead;
    protected global::MelriRa.LPWASEditKey ekcObject;
    protected global::System.Web.UI.WebControls.GridView gvAnswers;
    protected global::System.Web.UI.WebControls.GridView gvInstCodes;
    protected global::System.Web.UI.WebControls.HiddenField hfIdWASActivation;
    protected global::System.Web.UI.WebControls.HiddenField hfIdWASRequest;
    protected global::System.Web.UI.WebControls.HiddenField hfPageCount;
    protected global::System.Web.UI.WebControls.HyperLink hlEmail;
    protected global::System.Web.UI.WebControls.HyperLink hlTheKey;
    protected global::System.Web.UI.WebControls.Label lblActivationHeader;
    protected global::System.Web.UI.WebControls.Label lblCallerType;
    protected global::System.Web.UI.WebControls.Label lblCallerTypeTxt;
    protected global::System.Web.UI.WebControls.Label lblCustomername;
    protected global::System.Web.UI.WebControls.Label lblCustomernameTxt;
    protected global::System.Web.UI.WebControls.Label lblEmail;
    protected global::System.Web.UI.WebControls.Label lblError;
    protected global::System.Web.UI.WebControls.Label lblHeader;
    protected global::System.Web.UI.WebControls.Label lblHostname;
    protected global::System.Web.UI.WebControls.Label lblHostnameTxt;
    protected global::System.Web.UI.WebControls.Label lblInformation;
    protected global::System.Web.UI.WebControls.Label lblIPAddresse;
    protected global::System.Web.UI.WebControls.Label lblIPAddresseTxt;
    protected global::System.Web.UI.WebControls.Label lblLicenceId;
    protected global::System.Web.UI.WebControls.Label lblLicenceIdTxt;
    protected global::System.Web.UI.WebControls.Label lblModuleId;
    protected global::System.Web.UI.WebControls.Label lblModuleIdTxt;
    protected global::System.Web.UI.WebControls.Label lblNextLicCheck;
    protected global::System.Web.UI.WebControls.Label lblNextLicCheckTxt;
    protected global::System.Web.UI.WebControls.Label lblNotice;
    protected global::System.Web.UI.WebControls.Label lblProjectname;
    protected global::System.Web.UI.WebControls.Label lblProjectnameTxt;
    protected global::System.Web.UI.WebControls.Label lblRequestTime;
    protected global::System.Web.UI.WebControls.Label lblRequestTimeTxt;
    protected global::System.Web.UI.WebControls.Label lblRequesttype;
    protected global::System.Web.UI.WebControls.Label lblRequesttypeTxt;
    protected global::System.Web.UI.WebControls.Label lblReseller;
    protected global::System.Web.UI.WebControls.Label lblResellerTxt;
    protected global::System.Web.UI.WebControls.Label lblResult;
    protected global::System.Web.UI.WebControls.Label lblResultTxt;
    protected global::System.Web.UI.WebControls.Label lblStatusAnswers;
    protected global::System.Web.UI.WebControls.Label lblStatusInstCodes;
    protected global::System.Web.UI.WebControls.Label lblTheKey;
    protected global::System.Web.UI.WebControls.Label lblTheKeyTxt;
    protected global::System.Web.UI.WebControls.Label lblUsedInstCodeInfo;
    protected global::System.Web.UI.WebControls.Label lblVersion;
    protected global::System.Web.UI.WebControls.Label lblVersionTxt;
    protected global::System.Web.UI.WebControls.TextBox tbNotice;

    public new global::ASMaster Master {
        get {
            return ((global::ASMaster)(base.Master));
        }
    }
}
