//------------------------------------------------------------------------------
// Designer fields for the controls of DisplayFields.aspx (the markup declares the same IDs).
//------------------------------------------------------------------------------

public partial class DisplayFields {
    protected global::System.Web.UI.WebControls.CheckBox chkCallerType;
    protected global::System.Web.UI.WebControls.CheckBox chkCheckLicenceDays;
    protected global::System.Web.UI.WebControls.CheckBox chkCountry;
    protected global::System.Web.UI.WebControls.CheckBox chkCreated;
    protected global::System.Web.UI.WebControls.CheckBox chkCustomername;
    protected global::System.Web.UI.WebControls.CheckBox chkCustomerNameAct;
    protected global::System.Web.UI.WebControls.CheckBox chkEMail;
    protected global::System.Web.UI.WebControls.CheckBox chkEmailAct;
    protected global::System.Web.UI.WebControls.CheckBox chkEntrykey;
    protected global::System.Web.UI.WebControls.CheckBox chkExternalGroup;
    protected global::System.Web.UI.WebControls.CheckBox chkExternalID;
    protected global::System.Web.UI.WebControls.CheckBox chkFileDate;
    protected global::System.Web.UI.WebControls.CheckBox chkFileVersion;
    protected global::System.Web.UI.WebControls.CheckBox chkIPAddress;
    protected global::System.Web.UI.WebControls.CheckBox chkIsLocked;
    protected global::System.Web.UI.WebControls.CheckBox chkKeytype;
    protected global::System.Web.UI.WebControls.CheckBox chkLicenceID;
    protected global::System.Web.UI.WebControls.CheckBox chkLPVersion;
    protected global::System.Web.UI.WebControls.CheckBox chkMaxTries;
    protected global::System.Web.UI.WebControls.CheckBox chkModuleID;
    protected global::System.Web.UI.WebControls.CheckBox chkModuleIDAct;
    protected global::System.Web.UI.WebControls.CheckBox chkOEMname;
    protected global::System.Web.UI.WebControls.CheckBox chkProjectname;
    protected global::System.Web.UI.WebControls.CheckBox chkProjectnameAct;
    protected global::System.Web.UI.WebControls.CheckBox chkRequestTime;
    protected global::System.Web.UI.WebControls.CheckBox chkRequesttype;
    protected global::System.Web.UI.WebControls.CheckBox chkReseller;
    protected global::System.Web.UI.WebControls.CheckBox chkResellerAct;
    protected global::System.Web.UI.WebControls.CheckBox chkResult;
    protected global::System.Web.UI.WebControls.CheckBox chkRunNo;
    protected global::System.Web.UI.WebControls.CheckBox chkShowModulename;
    protected global::System.Web.UI.WebControls.CheckBox chkTheKey;
    protected global::System.Web.UI.WebControls.CheckBox chkTries;
    protected global::System.Web.UI.WebControls.CheckBox chkVersion;
    protected global::System.Web.UI.WebControls.DropDownList ddlUsers;
    protected global::System.Web.UI.WebControls.HyperLink hlChangePassword;
    protected global::System.Web.UI.WebControls.HyperLink hlUserSettings;
    protected global::System.Web.UI.WebControls.Label lblCancel;
    protected global::System.Web.UI.WebControls.Label lblError;
    protected global::System.Web.UI.WebControls.Label lblGeneralHeader;
    protected global::System.Web.UI.WebControls.Label lblHeader;
    protected global::System.Web.UI.WebControls.Label lblHeaderAct;
    protected global::System.Web.UI.WebControls.Label lblInfo;
    protected global::System.Web.UI.WebControls.Label lblInformation;
    protected global::System.Web.UI.WebControls.Label lblSave;
    protected global::System.Web.UI.WebControls.Label lblSubHeader;

    public new global::ASMaster Master {
        get {
            return ((global::ASMaster)(base.Master));
        }
    }
}
