//------------------------------------------------------------------------------
// Designer fields for the controls of ManageCustomer.aspx (the markup declares the same IDs).
//------------------------------------------------------------------------------

public partial class ManageCustomer {
    protected global::System.Web.UI.HtmlControls.HtmlButton btnDelete;
    protected global::System.Web.UI.WebControls.CheckBox chkNewsletter1;
    protected global::System.Web.UI.WebControls.CheckBox chkNewsletter2;
    protected global::System.Web.UI.WebControls.CheckBox chkNewsletter3;
    protected global::System.Web.UI.WebControls.CheckBox chkNewsletter4;
    protected global::System.Web.UI.WebControls.DropDownList ddlCountries;
    protected global::System.Web.UI.WebControls.DropDownList ddlLanguages;
    protected global::System.Web.UI.WebControls.GridView gvActivations;
    protected global::System.Web.UI.WebControls.GridView gvLicenseFiles;
    protected global::System.Web.UI.WebControls.HiddenField hfCopyLicense;
    protected global::System.Web.UI.WebControls.HiddenField hfCustomerId;
    protected global::System.Web.UI.WebControls.HiddenField hfDeleteQuestion;
    protected global::System.Web.UI.WebControls.HiddenField hfDelId;
    protected global::System.Web.UI.WebControls.HiddenField hfDelQ;
    protected global::System.Web.UI.WebControls.HiddenField hfDoDelete;
    protected global::System.Web.UI.WebControls.HiddenField hfMode;
    protected global::System.Web.UI.WebControls.HiddenField hfOrigin;
    protected global::System.Web.UI.WebControls.HiddenField hfOriginId;
    protected global::System.Web.UI.WebControls.HiddenField hfPageCount;
    protected global::System.Web.UI.WebControls.HiddenField hfRefAlreadyExist;
    protected global::System.Web.UI.WebControls.HiddenField hfReferencedIds;
    protected global::System.Web.UI.WebControls.HyperLink hlAddKey;
    protected global::System.Web.UI.WebControls.HyperLink hlCreateAK;
    protected global::System.Web.UI.WebControls.HyperLink hlCreateSN;
    protected global::System.Web.UI.HtmlControls.HtmlImage imgDelete;
    protected global::System.Web.UI.WebControls.Label lblAcademicTitle;
    protected global::System.Web.UI.WebControls.Label lblActivationHeader;
    protected global::System.Web.UI.WebControls.Label lblCancel;
    protected global::System.Web.UI.WebControls.Label lblCancelCopy;
    protected global::System.Web.UI.WebControls.Label lblCity;
    protected global::System.Web.UI.WebControls.Label lblCompanyId;
    protected global::System.Web.UI.WebControls.Label lblCompanyname;
    protected global::System.Web.UI.WebControls.Label lblCopyInfo;
    protected global::System.Web.UI.WebControls.Label lblCopyLicense;
    protected global::System.Web.UI.WebControls.Label lblCopyLicenseKey;
    protected global::System.Web.UI.WebControls.Label lblCountry;
    protected global::System.Web.UI.WebControls.Label lblCreated;
    protected global::System.Web.UI.WebControls.Label lblCreatedBy;
    protected global::System.Web.UI.WebControls.Label lblCreatedByTxt;
    protected global::System.Web.UI.WebControls.Label lblCreatedTxt;
    protected global::System.Web.UI.WebControls.Label lblCustomer1;
    protected global::System.Web.UI.WebControls.Label lblCustomer2;
    protected global::System.Web.UI.WebControls.Label lblCustomerNumber;
    protected global::System.Web.UI.WebControls.Label lblDelete;
    protected global::System.Web.UI.WebControls.Label lblDoCopyLicense;
    protected global::System.Web.UI.WebControls.Label lblEmail;
    protected global::System.Web.UI.WebControls.Label lblError;
    protected global::System.Web.UI.WebControls.Label lblFirstname;
    protected global::System.Web.UI.WebControls.Label lblHeader;
    protected global::System.Web.UI.WebControls.Label lblInfo;
    protected global::System.Web.UI.WebControls.Label lblInformation;
    protected global::System.Web.UI.WebControls.Label lblJobTitle;
    protected global::System.Web.UI.WebControls.Label lblLanguage;
    protected global::System.Web.UI.WebControls.Label lblLastname;
    protected global::System.Web.UI.WebControls.Label lblLicenceFileHEader;
    protected global::System.Web.UI.WebControls.Label lblModified;
    protected global::System.Web.UI.WebControls.Label lblModifiedBy;
    protected global::System.Web.UI.WebControls.Label lblModifiedByTxt;
    protected global::System.Web.UI.WebControls.Label lblModifiedTxt;
    protected global::System.Web.UI.WebControls.Label lblNewsletter1;
    protected global::System.Web.UI.WebControls.Label lblPhone1;
    protected global::System.Web.UI.WebControls.Label lblPhone2;
    protected global::System.Web.UI.WebControls.Label lblProjectname;
    protected global::System.Web.UI.WebControls.Label lblResourceIdHeader;
    protected global::System.Web.UI.WebControls.Label lblSave;
    protected global::System.Web.UI.WebControls.Label lblSearchKey;
    protected global::System.Web.UI.WebControls.Label lblSearchLicFile;
    protected global::System.Web.UI.WebControls.Label lblState;
    protected global::System.Web.UI.WebControls.Label lblStreetAddress1;
    protected global::System.Web.UI.WebControls.Label lblStreetAddress2;
    protected global::System.Web.UI.WebControls.Label lblSubHeader;
    protected global::System.Web.UI.WebControls.Label lblWebAddress;
    protected global::System.Web.UI.WebControls.Label lblZip;
    protected global::System.Web.UI.WebControls.TextBox tbAcademicTitle;
    protected global::System.Web.UI.WebControls.TextBox tbCity;
    protected global::System.Web.UI.WebControls.TextBox tbCompanyname;
    protected global::System.Web.UI.WebControls.TextBox tbCopyLicense;
    protected global::System.Web.UI.WebControls.TextBox tbCopyLicenseKey;
    protected global::System.Web.UI.WebControls.TextBox tbCustomer1;
    protected global::System.Web.UI.WebControls.TextBox tbCustomer2;
    protected global::System.Web.UI.WebControls.TextBox tbCustomerNumber;
    protected global::System.Web.UI.WebControls.TextBox tbEmail;
    protected global::System.Web.UI.WebControls.TextBox tbFirstname;
    protected global::System.Web.UI.WebControls.TextBox tbJobTitle;
    protected global::System.Web.UI.WebControls.HiddenField tbKey;
    protected global::System.Web.UI.WebControls.TextBox tbLastname;
    protected global::System.Web.UI.WebControls.TextBox tbPhone1;
    protected global::System.Web.UI.WebControls.TextBox tbPhone2;
    protected global::System.Web.UI.WebControls.TextBox tbProjectname;
    protected global::System.Web.UI.WebControls.TextBox tbSalutation;
    protected global::System.Web.UI.WebControls.TextBox tbState;
    protected global::System.Web.UI.WebControls.TextBox tbStreetAddress1;
    protected global::System.Web.UI.WebControls.TextBox tbStreetAddress2;
    protected global::System.Web.UI.WebControls.TextBox tbWebAddress;
    protected global::System.Web.UI.WebControls.TextBox tbZip;

    public new global::ASMaster Master {
        get {
            return ((global::ASMaster)(base.Master));
        }
    }
}
