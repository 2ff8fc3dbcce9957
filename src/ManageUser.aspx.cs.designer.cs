#pragma warning disable 1591

[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Compilation.PageCodeDomTreeGenerator", "16.0.0.0")]
[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
[global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
public partial class ManageUser {
    
    /// <summary>
    /// Steuerelement imgHeader.
    /// </summary>
    /// <remarks>
    /// Automanagefeld. 
    /// Um es zu ändern, verschieben Sie die Feldanmeldung aus der Designerdatei in eine Codebehind-Datei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Image imgHeader;
    
    /// <summary>
    /// Steuerelement lblHeader.
    /// </summary>
    /// <remarks>
    /// Automanagefeld. 
    /// Um es zu ändern, verschieben Sie die Feldanmeldung aus der Designerdatei in eine Codebehind-Datei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label lblHeader;
    
    /// <summary>
    /// Steuerelement lblReqInfo.
    /// </summary>
    /// <remarks>
    /// Automanagefeld. 
    /// Um es zu ändern, verschieben Sie die Feldanmeldung aus der Designerdatei in eine Codebehind-Datei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label lblReqInfo;
    
    /// <summary>
    /// Steuerelement lblNoProjectsAssigned.
    /// </summary>
    /// <remarks>
    /// Automanagefeld. 
    /// Um es zu ändern, verschieben Sie die Feldanmeldung aus der Designerdatei in eine Codebehind-Datei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label lblNoProjectsAssigned;
    
    /// <summary>
    /// Steuerelement lblSubHeader.
    /// </summary>
    /// <remarks>
    /// Automanagefeld. 
    /// Um es zu ändern, verschieben Sie die Feldanmeldung aus der Designerdatei in eine Codebehind-Datei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label lblSubHeader;
    
    /// <summary>
    /// Steuerelement btnUS.
    /// </summary>
    /// <remarks>
    /// Automanagefeld. 
    /// Um es zu ändern, verschieben Sie die Feldanmeldung aus der Designerdatei in eine Codebehind-Datei.
    /// </remarks>
    protected global::System.Web.UI.HtmlControls.HtmlButton btnUS;
    
    /// <summary>
    /// Steuerelement hlUserSettings2.
    /// </summary>
    /// <remarks>
    /// Automanagefeld. 
    /// Um es zu ändern, verschieben Sie die Feldanmeldung aus der Designerdatei in eine Codebehind-Datei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.HyperLink hlUserSettings2;
    
    /// <summary>
    /// Steuerelement btnCP.
    /// </summary>
    /// <remarks>
    /// Automanagefeld. 
    /// Um es zu ändern, verschieben Sie die Feldanmeldung aus der Designerdatei in eine Codebehind-Datei.
    /// </remarks>
    protected global::System.Web.UI.HtmlControls.HtmlButton btnCP;
    
    /// <summary>
    /// Steuerelement hlChangePassword.
    /// </summary>
    /// <remarks>
    /// Automanagefeld. 
    /// Um es zu ändern, verschieben Sie die Feldanmeldung aus der Designerdatei in eine Codebehind-Datei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.HyperLink hlChangePassword;
    
    /// <summary>
    /// Steuerelement btnCVMS.
    /// </summary>
    /// <remarks>
    /// Automanagefeld. 
    /// Um es zu ändern, verschieben Sie die Feldanmeldung aus der Designerdatei in eine Codebehind-Datei.
    /// </remarks>
    protected global::System.Web.UI.HtmlControls.HtmlButton btnCVMS;
    
    /// <summary>
    /// Steuerelement hlCustomizeViewAndModifyScreen.
    /// </summary>
    /// <remarks>
    /// Automanagefeld. 
    /// Um es zu ändern, verschieben Sie die Feldanmeldung aus der Designerdatei in eine Codebehind-Datei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.HyperLink hlCustomizeViewAndModifyScreen;
    
    /// <summary>
    /// Steuerelement lblInformation.
    /// </summary>
    /// <remarks>
    /// Automanagefeld. 
    /// Um es zu ändern, verschieben Sie die Feldanmeldung aus der Designerdatei in eine Codebehind-Datei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label lblInformation;
    
    /// <summary>
    /// Steuerelement lblError.
    /// </summary>
    /// <remarks>
    /// Automanagefeld. 
    /// Um es zu ändern, verschieben Sie die Feldanmeldung aus der Designerdatei in eine Codebehind-Datei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label lblError;
    
    /// <summary>
    /// Steuerelement lblInfo.
    /// </summary>
    /// <remarks>
    /// Automanagefeld. 
    /// Um es zu ändern, verschieben Sie die Feldanmeldung aus der Designerdatei in eine Codebehind-Datei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label lblInfo;
    
    /// <summary>
    /// Steuerelement lblLoginData.
    /// </summary>
    /// <remarks>
    /// Automanagefeld. 
    /// Um es zu ändern, verschieben Sie die Feldanmeldung aus der Designerdatei in eine Codebehind-Datei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label lblLoginData;
    
    /// <summary>
    /// Steuerelement tbLastName.
    /// </summary>
    /// <remarks>
    /// Automanagefeld. 
    /// Um es zu ändern, verschieben Sie die Feldanmeldung aus der Designerdatei in eine Codebehind-Datei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.TextBox tbLastName;
    
    /// <summary>
    /// Steuerelement lblLastName.
    /// </summary>
    /// <remarks>
    /// Automanagefeld. 
    /// Um es zu ändern, verschieben Sie die Feldanmeldung aus der Designerdatei in eine Codebehind-Datei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label lblLastName;
    
    /// <summary>
    /// Steuerelement tbFirstName.
    /// </summary>
    /// <remarks>
    /// Automanagefeld. 
    /// Um es zu ändern, verschieben Sie die Feldanmeldung aus der Designerdatei in eine Codebehind-Datei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.TextBox tbFirstName;
    
    /// <summary>
    /// Steuerelement lblFirstName.
    /// </summary>
    /// <remarks>
    /// Automanagefeld. 
    /// Um es zu ändern, verschieben Sie die Feldanmeldung aus der Designerdatei in eine Codebehind-Datei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label lblFirstName;
    
    /// <summary>
    /// Steuerelement tbAlias.
    /// </summary>
    /// <remarks>
    /// Automanagefeld. 
    /// Um es zu ändern, verschieben Sie die Feldanmeldung aus der Designerdatei in eine Codebehind-Datei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.TextBox tbAlias;
    
    /// <summary>
    /// Steuerelement lblAlias.
    /// </summary>
    /// <remarks>
    /// Automanagefeld. 
    /// Um es zu ändern, verschieben Sie die Feldanmeldung aus der Designerdatei in eine Codebehind-Datei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label lblAlias;
    
    /// <summary>
    /// Steuerelement tbUsername.
    /// </summary>
    /// <remarks>
    /// Automanagefeld. 
    /// Um es zu ändern, verschieben Sie die Feldanmeldung aus der Designerdatei in eine Codebehind-Datei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.TextBox tbUsername;
    
    /// <summary>
    /// Steuerelement lblUsername.
    /// </summary>
    /// <remarks>
    /// Automanagefeld. 
    /// Um es zu ändern, verschieben Sie die Feldanmeldung aus der Designerdatei in eine Codebehind-Datei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label lblUsername;
    
    /// <summary>
    /// Steuerelement lblOtherData.
    /// </summary>
    /// <remarks>
    /// Automanagefeld. 
    /// Um es zu ändern, verschieben Sie die Feldanmeldung aus der Designerdatei in eine Codebehind-Datei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label lblOtherData;
    
    /// <summary>
    /// Steuerelement tbEmail.
    /// </summary>
    /// <remarks>
    /// Automanagefeld. 
    /// Um es zu ändern, verschieben Sie die Feldanmeldung aus der Designerdatei in eine Codebehind-Datei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.TextBox tbEmail;
    
    /// <summary>
    /// Steuerelement lblEMail.
    /// </summary>
    /// <remarks>
    /// Automanagefeld. 
    /// Um es zu ändern, verschieben Sie die Feldanmeldung aus der Designerdatei in eine Codebehind-Datei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label lblEMail;
    
    /// <summary>
    /// Steuerelement tbIPAddress.
    /// </summary>
    /// <remarks>
    /// Automanagefeld. 
    /// Um es zu ändern, verschieben Sie die Feldanmeldung aus der Designerdatei in eine Codebehind-Datei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.TextBox tbIPAddress;
    
    /// <summary>
    /// Steuerelement lblIPAddress.
    /// </summary>
    /// <remarks>
    /// Automanagefeld. 
    /// Um es zu ändern, verschieben Sie die Feldanmeldung aus der Designerdatei in eine Codebehind-Datei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label lblIPAddress;
    
    /// <summary>
    /// Steuerelement tbSessionTimeout.
    /// </summary>
    /// <remarks>
    /// Automanagefeld. 
    /// Um es zu ändern, verschieben Sie die Feldanmeldung aus der Designerdatei in eine Codebehind-Datei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.TextBox tbSessionTimeout;
    
    /// <summary>
    /// Steuerelement fteSessionTimeout.
    /// </summary>
    /// <remarks>
    /// Automanagefeld. 
    /// Um es zu ändern, verschieben Sie die Feldanmeldung aus der Designerdatei in eine Codebehind-Datei.
    /// </remarks>
    protected global::AjaxControlToolkit.FilteredTextBoxExtender fteSessionTimeout;
    
    /// <summary>
    /// Steuerelement lblSessionTimeout.
    /// </summary>
    /// <remarks>
    /// Automanagefeld. 
    /// Um es zu ändern, verschieben Sie die Feldanmeldung aus der Designerdatei in eine Codebehind-Datei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label lblSessionTimeout;
    
    /// <summary>
    /// Steuerelement lblLastLoginTxt.
    /// </summary>
    /// <remarks>
    /// Automanagefeld. 
    /// Um es zu ändern, verschieben Sie die Feldanmeldung aus der Designerdatei in eine Codebehind-Datei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label lblLastLoginTxt;
    
    /// <summary>
    /// Steuerelement lblLastLogin.
    /// </summary>
    /// <remarks>
    /// Automanagefeld. 
    /// Um es zu ändern, verschieben Sie die Feldanmeldung aus der Designerdatei in eine Codebehind-Datei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label lblLastLogin;
    
    /// <summary>
    /// Steuerelement ddlLanguages.
    /// </summary>
    /// <remarks>
    /// Automanagefeld. 
    /// Um es zu ändern, verschieben Sie die Feldanmeldung aus der Designerdatei in eine Codebehind-Datei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.DropDownList ddlLanguages;
    
    /// <summary>
    /// Steuerelement lblLanguage.
    /// </summary>
    /// <remarks>
    /// Automanagefeld. 
    /// Um es zu ändern, verschieben Sie die Feldanmeldung aus der Designerdatei in eine Codebehind-Datei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label lblLanguage;
    
    /// <summary>
    /// Steuerelement ddlDefaultProject.
    /// </summary>
    /// <remarks>
    /// Automanagefeld. 
    /// Um es zu ändern, verschieben Sie die Feldanmeldung aus der Designerdatei in eine Codebehind-Datei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.DropDownList ddlDefaultProject;
    
    /// <summary>
    /// Steuerelement lblDefaultProject.
    /// </summary>
    /// <remarks>
    /// Automanagefeld. 
    /// Um es zu ändern, verschieben Sie die Feldanmeldung aus der Designerdatei in eine Codebehind-Datei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label lblDefaultProject;
    
    /// <summary>
    /// Steuerelement lblRights.
    /// </summary>
    /// <remarks>
    /// Automanagefeld. 
    /// Um es zu ändern, verschieben Sie die Feldanmeldung aus der Designerdatei in eine Codebehind-Datei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label lblRights;
    
    /// <summary>
    /// Steuerelement chkAdminUser.
    /// </summary>
    /// <remarks>
    /// Automanagefeld. 
    /// Um es zu ändern, verschieben Sie die Feldanmeldung aus der Designerdatei in eine Codebehind-Datei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.CheckBox chkAdminUser;
    
    /// <summary>
    /// Steuerelement chkViewAndModify.
    /// </summary>
    /// <remarks>
    /// Automanagefeld. 
    /// Um es zu ändern, verschieben Sie die Feldanmeldung aus der Designerdatei in eine Codebehind-Datei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.CheckBox chkViewAndModify;
    
    /// <summary>
    /// Steuerelement chkCanTools.
    /// </summary>
    /// <remarks>
    /// Automanagefeld. 
    /// Um es zu ändern, verschieben Sie die Feldanmeldung aus der Designerdatei in eine Codebehind-Datei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.CheckBox chkCanTools;
    
    /// <summary>
    /// Steuerelement chkCreateKeys.
    /// </summary>
    /// <remarks>
    /// Automanagefeld. 
    /// Um es zu ändern, verschieben Sie die Feldanmeldung aus der Designerdatei in eine Codebehind-Datei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.CheckBox chkCreateKeys;
    
    /// <summary>
    /// Steuerelement chkReports.
    /// </summary>
    /// <remarks>
    /// Automanagefeld. 
    /// Um es zu ändern, verschieben Sie die Feldanmeldung aus der Designerdatei in eine Codebehind-Datei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.CheckBox chkReports;
    
    /// <summary>
    /// Steuerelement chkActive.
    /// </summary>
    /// <remarks>
    /// Automanagefeld. 
    /// Um es zu ändern, verschieben Sie die Feldanmeldung aus der Designerdatei in eine Codebehind-Datei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.CheckBox chkActive;
    
    /// <summary>
    /// Steuerelement lblProjects.
    /// </summary>
    /// <remarks>
    /// Automanagefeld. 
    /// Um es zu ändern, verschieben Sie die Feldanmeldung aus der Designerdatei in eine Codebehind-Datei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label lblProjects;
    
    /// <summary>
    /// Steuerelement chkAllProjects.
    /// </summary>
    /// <remarks>
    /// Automanagefeld. 
    /// Um es zu ändern, verschieben Sie die Feldanmeldung aus der Designerdatei in eine Codebehind-Datei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.CheckBox chkAllProjects;
    
    /// <summary>
    /// Steuerelement lbProjects.
    /// </summary>
    /// <remarks>
    /// Automanagefeld. 
    /// Um es zu ändern, verschieben Sie die Feldanmeldung aus der Designerdatei in eine Codebehind-Datei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.LinkButton lbProjects;
    
    /// <summary>
    /// Steuerelement lblSave.
    /// </summary>
    /// <remarks>
    /// Automanagefeld. 
    /// Um es zu ändern, verschieben Sie die Feldanmeldung aus der Designerdatei in eine Codebehind-Datei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label lblSave;
    
    /// <summary>
    /// Steuerelement lblCancel.
    /// </summary>
    /// <remarks>
    /// Automanagefeld. 
    /// Um es zu ändern, verschieben Sie die Feldanmeldung aus der Designerdatei in eine Codebehind-Datei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label lblCancel;
    
    /// <summary>
    /// Steuerelement lblDelete.
    /// </summary>
    /// <remarks>
    /// Automanagefeld. 
    /// Um es zu ändern, verschieben Sie die Feldanmeldung aus der Designerdatei in eine Codebehind-Datei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label lblDelete;
    
    /// <summary>
    /// Steuerelement btnDelete.
    /// </summary>
    /// <remarks>
    /// Automanagefeld. 
    /// Um es zu ändern, verschieben Sie die Feldanmeldung aus der Designerdatei in eine Codebehind-Datei.
    /// </remarks>
    protected global::System.Web.UI.HtmlControls.HtmlButton btnDelete;
    
    /// <summary>
    /// Steuerelement imgResetPassword.
    /// </summary>
    /// <remarks>
    /// Automanagefeld. 
    /// Um es zu ändern, verschieben Sie die Feldanmeldung aus der Designerdatei in eine Codebehind-Datei.
    /// </remarks>
    protected global::System.Web.UI.HtmlControls.HtmlImage imgResetPassword;
    
    /// <summary>
    /// Steuerelement lblResetPassword.
    /// </summary>
    /// <remarks>
    /// Automanagefeld. 
    /// Um es zu ändern, verschieben Sie die Feldanmeldung aus der Designerdatei in eine Codebehind-Datei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label lblResetPassword;
    
    /// <summary>
    /// Steuerelement btnResetPassword.
    /// </summary>
    /// <remarks>
    /// Automanagefeld. 
    /// Um es zu ändern, verschieben Sie die Feldanmeldung aus der Designerdatei in eine Codebehind-Datei.
    /// </remarks>
    protected global::System.Web.UI.HtmlControls.HtmlButton btnResetPassword;
    
    /// <summary>
    /// Steuerelement hfDeleteQuestion.
    /// </summary>
    /// <remarks>
    /// Automanagefeld. 
    /// Um es zu ändern, verschieben Sie die Feldanmeldung aus der Designerdatei in eine Codebehind-Datei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.HiddenField hfDeleteQuestion;
    
    /// <summary>
    /// Steuerelement hfResetQuestion.
    /// </summary>
    /// <remarks>
    /// Automanagefeld. 
    /// Um es zu ändern, verschieben Sie die Feldanmeldung aus der Designerdatei in eine Codebehind-Datei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.HiddenField hfResetQuestion;
    
    /// <summary>
    /// Steuerelement hfPageCount.
    /// </summary>
    /// <remarks>
    /// Automanagefeld. 
    /// Um es zu ändern, verschieben Sie die Feldanmeldung aus der Designerdatei in eine Codebehind-Datei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.HiddenField hfPageCount;
    
    /// <summary>
    /// Steuerelement hfUserId.
    /// </summary>
    /// <remarks>
    /// Automanagefeld. 
    /// Um es zu ändern, verschieben Sie die Feldanmeldung aus der Designerdatei in eine Codebehind-Datei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.HiddenField hfUserId;
    
    /// <summary>
    /// Steuerelement hfProjects.
    /// </summary>
    /// <remarks>
    /// Automanagefeld. 
    /// Um es zu ändern, verschieben Sie die Feldanmeldung aus der Designerdatei in eine Codebehind-Datei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.HiddenField hfProjects;
    
    /// <summary>
    /// Steuerelement hfProjectError.
    /// </summary>
    /// <remarks>
    /// Automanagefeld. 
    /// Um es zu ändern, verschieben Sie die Feldanmeldung aus der Designerdatei in eine Codebehind-Datei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.HiddenField hfProjectError;
    
    /// <summary>
    /// Steuerelement hfReloadProjects.
    /// </summary>
    /// <remarks>
    /// Automanagefeld. 
    /// Um es zu ändern, verschieben Sie die Feldanmeldung aus der Designerdatei in eine Codebehind-Datei.
    /// </remarks>
    protected global::System.Web.UI.WebControls.HiddenField hfReloadProjects;
    
    /// <summary>
    /// Master-Eigenschaft.
    /// </summary>
    /// <remarks>
    /// Automatisch generierte Eigenschaft.
    /// </remarks>
    public new global::ASMaster Master {
        get {
            return ((global::ASMaster)(base.Master));
        }
    }
}
