#pragma warning disable 1591

using System;
using System.Collections;
using System.Globalization;
using System.Web.UI.WebControls;

/// <summary>
///ModuleView class.
///</summary>
public class ModuleView : ActivationServerPage, System.Web.SessionState.IRequiresSessionState {
    
    private static log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    
    /// <summary>
    ///imgHeader control.
    ///</summary>
    /// <remarks>
    /// Auto-generated field.
    /// To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Image imgHeader;
    
    /// <summary>
    ///lblHeader control.
    ///</summary>
    /// <remarks>
    /// Auto-generated field.
    /// To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label lblHeader;
    
    /// <summary>
    ///lblInformation control.
    ///</summary>
    /// <remarks>
    /// Auto-generated field.
    /// To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label lblInformation;
    
    /// <summary>
    ///lblError control.
    ///</summary>
    /// <remarks>
    /// Auto-generated field.
    /// To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label lblError;
    
    /// <summary>
    ///lblInfo control.
    ///</summary>
    /// <remarks>
    /// Auto-generated field.
    /// To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label lblInfo;
    
    /// <summary>
    ///lblSubHeader control.
    ///</summary>
    /// <remarks>
    /// Auto-generated field.
    /// To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label lblSubHeader;
    
    /// <summary>
    ///ddlModuleId control.
    ///</summary>
    /// <remarks>
    /// Auto-generated field.
    /// To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.DropDownList ddlModuleId;
    
    /// <summary>
    ///lblModuleId control.
    ///</summary>
    /// <remarks>
    /// Auto-generated field.
    /// To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label lblModuleId;
    
    /// <summary>
    ///tbModuleName control.
    ///</summary>
    /// <remarks>
    /// Auto-generated field.
    /// To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.TextBox tbModuleName;
    
    /// <summary>
    ///lblModuleName control.
    ///</summary>
    /// <remarks>
    /// Auto-generated field.
    /// To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label lblModuleName;
    
    /// <summary>
    ///tbNumberOfLicenses control.
    ///</summary>
    /// <remarks>
    /// Auto-generated field.
    /// To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.TextBox tbNumberOfLicenses;
    
    /// <summary>
    ///ddlValue control.
    ///</summary>
    /// <remarks>
    /// Auto-generated field.
    /// To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.DropDownList ddlValue;
    
    /// <summary>
    ///lblNumberOfLicenses control.
    ///</summary>
    /// <remarks>
    /// Auto-generated field.
    /// To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label lblNumberOfLicenses;
    
    /// <summary>
    ///tbModuleType control.
    ///</summary>
    /// <remarks>
    /// Auto-generated field.
    /// To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.TextBox tbModuleType;
    
    /// <summary>
    ///lblModuleType control.
    ///</summary>
    /// <remarks>
    /// Auto-generated field.
    /// To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label lblModuleType;
    
    /// <summary>
    ///tbValidUntilDay control.
    ///</summary>
    /// <remarks>
    /// Auto-generated field.
    /// To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.TextBox tbValidUntilDay;
    
    /// <summary>
    ///lblValidUntilDay control.
    ///</summary>
    /// <remarks>
    /// Auto-generated field.
    /// To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label lblValidUntilDay;
    
    /// <summary>
    ///tbValidUntil control.
    ///</summary>
    /// <remarks>
    /// Auto-generated field.
    /// To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.TextBox tbValidUntil;
    
    /// <summary>
    ///lblValidUntil control.
    ///</summary>
    /// <remarks>
    /// Auto-generated field.
    /// To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label lblValidUntil;
    
    /// <summary>
    ///chkDemo control.
    ///</summary>
    /// <remarks>
    /// Auto-generated field.
    /// To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.CheckBox chkDemo;
    
    /// <summary>
    ///tbInternalFlag control.
    ///</summary>
    /// <remarks>
    /// Auto-generated field.
    /// To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.TextBox tbInternalFlag;
    
    /// <summary>
    ///lblInternalFlag control.
    ///</summary>
    /// <remarks>
    /// Auto-generated field.
    /// To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label lblInternalFlag;
    
    /// <summary>
    ///ddlActivationState control.
    ///</summary>
    /// <remarks>
    /// Auto-generated field.
    /// To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.DropDownList ddlActivationState;
    
    /// <summary>
    ///lblActivationState control.
    ///</summary>
    /// <remarks>
    /// Auto-generated field.
    /// To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label lblActivationState;
    
    /// <summary>
    ///ceValidUntilDay control.
    ///</summary>
    /// <remarks>
    /// Auto-generated field.
    /// To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::AjaxControlToolkit.CalendarExtender ceValidUntilDay;
    
    /// <summary>
    ///lblSave control.
    ///</summary>
    /// <remarks>
    /// Auto-generated field.
    /// To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label lblSave;
    
    /// <summary>
    ///lblSaveAndActivate control.
    ///</summary>
    /// <remarks>
    /// Auto-generated field.
    /// To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label lblSaveAndActivate;
    
    /// <summary>
    ///lblCancel control.
    ///</summary>
    /// <remarks>
    /// Auto-generated field.
    /// To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.Label lblCancel;
    
    /// <summary>
    ///hfIdLicValueGroup control.
    ///</summary>
    /// <remarks>
    /// Auto-generated field.
    /// To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.HiddenField hfIdLicValueGroup;
    
    /// <summary>
    ///hfIdLicValueSet control.
    ///</summary>
    /// <remarks>
    /// Auto-generated field.
    /// To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.HiddenField hfIdLicValueSet;
    
    /// <summary>
    ///hfProjectname control.
    ///</summary>
    /// <remarks>
    /// Auto-generated field.
    /// To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.HiddenField hfProjectname;
    
    /// <summary>
    ///hfModuleType control.
    ///</summary>
    /// <remarks>
    /// Auto-generated field.
    /// To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::System.Web.UI.WebControls.HiddenField hfModuleType;
    
    private MelriRa.DraleLiaFrontend lpwebfrontend;
    
    private PelteLin.NET.SJDBProperty dbp;
    
    private DraleLia.LicValues modValues = new DraleLia.LicValues();
    
    public ModuleView() {
    }
    
    /// <summary>
    ///Master property.
    ///</summary>
    /// <remarks>
    /// Auto-generated property.
    /// </remarks>
    public new ASMaster Master {
        get {
            return ((ASMaster)(base.Master));
        }
    }
    
    /// <summary>
    ///Profile property.
    ///</summary>
    /// <remarks>
    /// Auto-generated property.
    /// </remarks>
    protected new global::System.Web.Profile.DefaultProfile Profile {
        get {
            return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
        }
    }
    
    /// <summary>
    ///ApplicationInstance property.
    ///</summary>
    /// <remarks>
    /// Auto-generated property.
    /// </remarks>
    protected global::ASP.global_asax ApplicationInstance {
        get {
            return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
        }
    }
    
    /// <summary>
    /// Returns the id as a plain integer for use in a query, or NULL when it is no integer.
    /// </summary>
    private static string ToSqlId(string value) {
        int id;
        if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out id)) {
            return id.ToString(CultureInfo.InvariantCulture);
        }
        return "NULL";
    }
    
    private string GetText(int textId) {
        return MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, textId);
    }
    
    private void FillLabels() {
        log.Debug("LicenseView.FillLabels called");
        lblHeader.Text = GetText(26);
        lblInformation.Text = GetText(468);
        lblModuleId.Text = GetText(458);
        lblModuleName.Text = GetText(459);
        lblNumberOfLicenses.Text = GetText(460);
        lblModuleType.Text = GetText(461);
        lblValidUntilDay.Text = GetText(462);
        lblValidUntil.Text = GetText(463);
        chkDemo.Text = GetText(464);
        lblInternalFlag.Text = GetText(465);
        lblActivationState.Text = GetText(466);
        lblSave.Text = GetText(72);
        lblSaveAndActivate.Text = GetText(555);
        lblCancel.Text = GetText(34);
    }
    
    private void ShowValueControls(bool yesNoModule) {
        if (yesNoModule) {
            lblNumberOfLicenses.Text = GetText(379);
            ddlValue.Style.Remove("display");
            tbNumberOfLicenses.Style.Add("display", "none");
        } else {
            lblNumberOfLicenses.Text = GetText(460);
            ddlValue.Style.Add("display", "none");
            tbNumberOfLicenses.Style.Remove("display");
        }
    }
    
    private string ReadProjectname() {
        string projectname;
        if (string.IsNullOrEmpty(hfProjectname.Value)) {
            dbp.open("", "");
            string sql = "select A.Projectname from tblWASActivation A inner join tblLVSActivation LVSA on A.idWASActivation = LVSA.idxWASActivation where LVSA.idxLicValueSet = " + ToSqlId(hfIdLicValueSet.Value);
            projectname = dbp.getStr(sql, "Projectname");
            hfProjectname.Value = projectname;
        } else {
            projectname = hfProjectname.Value;
        }
        log.Debug("Projectname is: " + projectname);
        return projectname;
    }
    
    private void FillCombos() {
        log.Debug("ModuleView.FillCombos called...");
        ddlValue.Items.Clear();
        ddlValue.Items.Add(new ListItem(GetText(231), "1"));
        ddlValue.Items.Add(new ListItem(GetText(232), "0"));
        ddlValue.SelectedIndex = 0;
        ddlActivationState.Items.Clear();
        ddlActivationState.Items.Add(new ListItem(GetText(2521), "0"));
        ddlActivationState.Items.Add(new ListItem(GetText(2522), "1"));
        ddlActivationState.Items.Add(new ListItem(GetText(2523), "2"));
        ddlActivationState.SelectedIndex = 0;
        try {
            if (hfIdLicValueGroup.Value == "-1") {
                DraleLia.WebProject project = MelriRa.ASConfiguration.Projects.getProjectByIdOrDesc(ReadProjectname());
                if (project == null) {
                    throw new Exception(GetText(467));
                }
                lpwebfrontend.FillModuleCombo(ddlModuleId, project, false, false, false);
                if (ddlModuleId.Items.Count > 0) {
                    ddlModuleId.SelectedIndex = 0;
                    if (project.ProjectXMLFile == null) {
                        log.Info("The project " + project.ProjectID + " has no ProjectXMLFile information!");
                    } else {
                        DraleLia.LPModule firstModule = project.ProjectXMLFile[0];
                        tbModuleName.Text = firstModule.ModuleName;
                        tbModuleType.Text = lpwebfrontend.DataManipulation.ModuleType.DB2DisplayValue(firstModule.ModuleType.ToString(), "");
                        ShowValueControls(firstModule.ModuleType == 4);
                    }
                }
            }
        } catch (Exception ex) {
            log.Error("ModuleView.FillCombos causes an exception: ", ex);
            DisablePage();
            lblError.Text = ex.Message;
            lblError.Visible = true;
        } finally {
            if (dbp.Open) {
                dbp.close();
            }
        }
    }
    
    private string ToDisplayDay(string dbValue) {
        string day = lpwebfrontend.DataManipulation.DateTime.DB2DisplayValue(dbValue, "");
        if (!string.IsNullOrEmpty(day)) {
            day = day.Substring(0, 10);
        }
        return day;
    }
    
    private void FillTextboxes() {
        try {
            log.Debug("ModuleView.FillTextboxes called");
            if (hfIdLicValueGroup.Value != "-1") {
                string idLicValueGroup = ToSqlId(hfIdLicValueGroup.Value);
                string sql = "select LV.* from tblLicValue LV inner join tblLicValuePart LVP on LV.idxLicValuePart = LVP.idLicValuePart and LVP.Parttype = 1 inner join tblLicValueGroup LVG on LVP.idxLicValueGroup = LVG.idLicValueGroup and LVG.Grouptype = 1 inner join tblLicValueSet LVS on LVG.idxLicValueSet = LVS.idLicValueSet inner join tblLVSActivation LVA on LVA.idxLicValueSet = LVS.idLicValueSet inner join tblWASActivation Act on Act.idWASActivation = LVA.idxWASActivation inner join tblLVSCtrl LVSC on LVSC.Grouptype = LVG.Grouptype and LVSC.Projectname = IsNull((select distinct(Projectname) from tblLVSCtrl where Projectname = Act.Projectname), '*') and LVSC.Parttype = LVP.Parttype and LVSC.Token = LV.LVToken and ISNULL(LVSC.IsVisible, 0) = 1 where LVG.idLicValueGroup = " + idLicValueGroup + " order by LVG.idLicValueGroup, LVSC.Sortorder";
                dbp.open("", "");
                if (modValues.readCollFromDB(dbp, sql)) {
                    ddlModuleId.Items.Clear();
                    ddlModuleId.Items.Add(dbp.getStr("select ModuleId from tblLicValueGroup where idLicValueGroup = " + idLicValueGroup, "ModuleId"));
                    string yesNoDisplay = lpwebfrontend.DataManipulation.ModuleType.DB2DisplayValue("4", "");
                    for (int index = 0; index < modValues.Count; index++) {
                        DraleLia.LicValue licValue = modValues[index] as DraleLia.LicValue;
                        string value;
                        switch (licValue.getFieldByName("LVToken").AsInteger) {
                            case 1:
                                if (tbModuleType.Text == yesNoDisplay) {
                                    ddlValue.SelectedValue = licValue.getValue();
                                } else {
                                    tbNumberOfLicenses.Text = licValue.getValue();
                                }
                                break;
                            case 2:
                                tbValidUntilDay.Text = ToDisplayDay(licValue.getValue());
                                break;
                            case 3:
                                chkDemo.Checked = PelteLin.NET.SWUtil.isStrYes(licValue.getValue());
                                break;
                            case 4:
                                value = licValue.getValue();
                                tbModuleType.Text = lpwebfrontend.DataManipulation.ModuleType.DB2DisplayValue(value, "");
                                if ((value == "4" || value.ToLower() == "y") && !string.IsNullOrEmpty(tbNumberOfLicenses.Text)) {
                                    ddlValue.SelectedValue = tbNumberOfLicenses.Text;
                                    tbNumberOfLicenses.Text = "";
                                }
                                break;
                            case 5:
                                tbValidUntil.Text = licValue.getValue();
                                break;
                            case 6:
                                if (string.IsNullOrEmpty(tbValidUntilDay.Text)) {
                                    tbValidUntilDay.Text = ToDisplayDay(licValue.getValue());
                                }
                                break;
                            case 7:
                                tbModuleName.Text = licValue.getValue();
                                break;
                            case 9:
                                tbInternalFlag.Text = licValue.getValue();
                                if (tbInternalFlag.Text.Length >= 2) {
                                    tbInternalFlag.Text = tbInternalFlag.Text.Substring(1, tbInternalFlag.Text.Length - 2);
                                }
                                break;
                            case 10:
                                ddlActivationState.SelectedValue = licValue.getValue();
                                break;
                        }
                    }
                    ShowValueControls(tbModuleType.Text == yesNoDisplay);
                } else {
                    lblError.Text = GetText(455);
                    lblError.Visible = true;
                }
            }
        } catch (Exception ex) {
            log.Error("ModuleView.FillTextboxes causes an exception: ", ex);
        } finally {
            if (dbp.Open) {
                dbp.close();
            }
        }
    }
    
    private void InitAjaxCalendar() {
        ceValidUntilDay.Format = lpwebfrontend.userloggedin.getFieldByName("DateFormat").AsString.Replace('D', 'd').Replace('Y', 'y').Replace('m', 'M');
    }
    
    private void DisablePage() {
        tbInternalFlag.Enabled = false;
        tbModuleName.Enabled = false;
        tbModuleType.Enabled = false;
        tbNumberOfLicenses.Enabled = false;
        tbValidUntil.Enabled = false;
        tbValidUntilDay.Enabled = false;
        chkDemo.Enabled = false;
        ddlActivationState.Enabled = false;
        ddlModuleId.Enabled = false;
    }
    
    private string WrongTypeText(Label fieldLabel, int typeTextId) {
        return MelriRa.LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "wrong.type", fieldLabel.Text.Replace(":", ""), GetText(typeTextId));
    }
    
    private bool CheckInput() {
        bool valid = true;
        ArrayList errors = new ArrayList();
        try {
            log.Debug("ModuleView.CheckInput called...");
            tbInternalFlag.Text = MelriRa.DraleLiaFrontend.ValidateString(tbInternalFlag.Text);
            if (!string.IsNullOrEmpty(tbValidUntilDay.Text)) {
                if (lpwebfrontend.GetDateFromFormated(tbValidUntilDay.Text) == DateTime.MinValue) {
                    errors.Add(WrongTypeText(lblValidUntilDay, 59));
                    valid = false;
                    log.Warn("valid until day must be from type date!");
                }
            }
            if (!string.IsNullOrEmpty(tbNumberOfLicenses.Text)) {
                try {
                    Convert.ToInt32(tbNumberOfLicenses.Text, 10);
                } catch (Exception) {
                    errors.Add(WrongTypeText(lblNumberOfLicenses, 61));
                    valid = false;
                    log.Warn("number of licenses must be from type integer!");
                }
            }
            if (!string.IsNullOrEmpty(tbValidUntil.Text)) {
                try {
                    Convert.ToInt32(tbValidUntil.Text, 10);
                } catch (Exception) {
                    errors.Add(WrongTypeText(lblValidUntil, 61));
                    valid = false;
                    log.Warn("number of licenses must be from type integer!");
                }
            }
        } catch (Exception ex) {
            log.Error("ModuleView.CheckInput causes an exception: ", ex);
            errors.Add(ex.Message);
            valid = false;
        }
        if (errors.Count > 0) {
            lblError.Visible = true;
            foreach (object error in errors) {
                if (!string.IsNullOrEmpty(lblError.Text)) {
                    lblError.Text += "<br />";
                }
                lblError.Text += error.ToString();
            }
        }
        return valid;
    }
    
    private string ToDbDay(string displayDay) {
        return lpwebfrontend.GetDateFromFormated(displayDay).ToString("u").TrimEnd('Z');
    }
    
    private void AddNewValue(int idLicValuePart, string token, string value) {
        DraleLia.LicValue licValue = new DraleLia.LicValue();
        licValue.initObject(modValues);
        licValue.getFieldByName("idxLicValuePart").AsInteger = idLicValuePart;
        licValue.getFieldByName("LVToken").AsString = token;
        licValue.setValue(value);
        modValues.Add(licValue);
    }
    
    private void Save() {
        try {
            log.Debug("Store License File information.");
            if (CheckInput()) {
                dbp.open("", "");
                if (hfIdLicValueGroup.Value == "-1") {
                    log.Debug("Create new module.");
                    DraleLia.WebProject project = MelriRa.ASConfiguration.Projects.getProjectByIdOrDesc(ReadProjectname());
                    DraleLia.LPModule module = project.ProjectXMLFile != null ? project.ProjectXMLFile[ddlModuleId.SelectedValue] : null;
                    DraleLia.LicValueGroup group = new DraleLia.LicValueGroup();
                    group.initObject(new DraleLia.LicValueGroups());
                    DraleLia.LicValuePart part = new DraleLia.LicValuePart();
                    part.initObject(new DraleLia.LicValueParts());
                    group.getFieldByName("idxLicValueSet").AsString = hfIdLicValueSet.Value;
                    group.getFieldByName("Grouptype").AsString = "1";
                    group.getFieldByName("ModuleId").AsString = module != null ? module.ModuleID : "";
                    if (!group.storeInRecord(dbp)) {
                        throw new Exception("Unable to store LicValueGroup!");
                    }
                    part.getFieldByName("idxLicValueGroup").AsInteger = group.getFieldByName("idLicValueGroup").AsInteger;
                    part.getFieldByName("Parttype").AsString = "1";
                    if (!part.storeInRecord(dbp)) {
                        group.State = PelteLin.NET.PelteLinConstants.OS_DELETE;
                        group.storeInRecord(dbp);
                        throw new Exception("Unable to store LicValuePart!");
                    }
                    int idLicValuePart = part.getFieldByName("idLicValuePart").AsInteger;
                    AddNewValue(idLicValuePart, "1", hfModuleType.Value == "yn" ? ddlValue.SelectedValue : tbNumberOfLicenses.Text);
                    AddNewValue(idLicValuePart, "2", string.IsNullOrEmpty(tbValidUntilDay.Text) ? "" : ToDbDay(tbValidUntilDay.Text));
                    AddNewValue(idLicValuePart, "3", chkDemo.Checked ? "1" : "0");
                    if (module != null) {
                        AddNewValue(idLicValuePart, "4", module.ModuleTypeChar.ToUpper());
                    } else {
                        log.Info("The project " + project.ProjectID + " has no ProjectXMLFile information!");
                    }
                    AddNewValue(idLicValuePart, "5", string.IsNullOrEmpty(tbValidUntil.Text) ? "0" : tbValidUntil.Text);
                    if (module != null) {
                        AddNewValue(idLicValuePart, "7", module.ModuleName);
                    } else {
                        log.Info("The project " + project.ProjectID + " has no ProjectXMLFile information!");
                    }
                    AddNewValue(idLicValuePart, "9", "\"" + tbInternalFlag.Text + "\"");
                    AddNewValue(idLicValuePart, "10", ddlActivationState.SelectedValue);
                    if (!modValues.storeCollInDB(dbp)) {
                        group.State = PelteLin.NET.PelteLinConstants.OS_DELETE;
                        group.storeInRecord(dbp);
                        part.State = PelteLin.NET.PelteLinConstants.OS_DELETE;
                        part.storeInRecord(dbp);
                        throw new Exception("Unable to store license data!");
                    }
                    SaveModifiedDate();
                    base.Response.Redirect("LicenseView.aspx?BrimeVikRF_idLicValueSet=" + hfIdLicValueSet.Value + "&AccIdx=2");
                } else {
                    log.Debug("Store existing module.");
                    if (tbModuleType.Text == lpwebfrontend.DataManipulation.ModuleType.DB2DisplayValue("4", "")) {
                        modValues.getValue(1, false).setValue(ddlValue.SelectedValue);
                    } else {
                        modValues.getValue(1, false).setValue(tbNumberOfLicenses.Text);
                    }
                    if (!string.IsNullOrEmpty(tbValidUntilDay.Text)) {
                        modValues.getValue(2, false).setValue(ToDbDay(tbValidUntilDay.Text));
                    } else {
                        modValues.getValue(2, false).setValue("");
                        if (modValues.getValue(6, false) != null) {
                            modValues.getValue(6, false).setValue("");
                        }
                    }
                    modValues.getValue(3, false).setValue(chkDemo.Checked ? "1" : "0");
                    modValues.getValue(5, false).setValue(string.IsNullOrEmpty(tbValidUntil.Text) ? "0" : tbValidUntil.Text);
                    modValues.getValue(9, false).setValue("\"" + tbInternalFlag.Text + "\"");
                    modValues.getValue(10, false).setValue(ddlActivationState.SelectedValue);
                    bool changed = false;
                    foreach (DraleLia.LicValue licValue in modValues) {
                        if (licValue.isChanged()) {
                            changed = true;
                            break;
                        }
                    }
                    if (!modValues.storeCollInDB(dbp)) {
                        throw new Exception("Unable to store license data!");
                    }
                    if (changed) {
                        SaveModifiedDate();
                    }
                    base.Response.Redirect("LicenseView.aspx?BrimeVikRF_idLicValueSet=" + hfIdLicValueSet.Value + "&AccIdx=2");
                }
            }
        } catch (Exception ex) {
            log.Error("ModuleView.Save causes an exception: ", ex);
            lblError.Text = GetText(456);
            lblError.Visible = true;
        } finally {
            if (dbp.Open) {
                dbp.close();
            }
        }
    }
    
    private void SaveModifiedDate() {
        try {
            if (string.IsNullOrEmpty(hfIdLicValueSet.Value)) {
                throw new Exception("No idLicValueSet found!");
            }
            string sql = "select LVS.* from tblLicValueSet LVS where LVS.idLicValueSet = " + ToSqlId(hfIdLicValueSet.Value);
            DraleLia.LicValueSets valueSets = new DraleLia.LicValueSets();
            if (!valueSets.readCollFromDB(dbp, sql)) {
                throw new Exception("Unable to read LicValueSet!");
            }
            if (valueSets.Count != 1) {
                throw new Exception("Read not just one LicValueSet!");
            }
            DraleLia.LicValueSet valueSet = valueSets[0] as DraleLia.LicValueSet;
            valueSet.setChanged(true);
            if (!valueSet.storeInRecord(dbp)) {
                throw new Exception("Unable to store LicValueSet!");
            }
        } catch (Exception ex) {
            log.Error("Unable to store the modified date due to errors:", ex);
        }
    }
    
    [AjaxPro.AjaxMethod(AjaxPro.HttpSessionStateRequirement.ReadWrite)]
    public string ModuleChanged(string project, string moduleId) {
        string result = "";
        try {
            log.Debug("Module chaged. Projectname is " + project + " and module new is " + moduleId);
            lpwebfrontend = this.Session["DraleLiaFrontend"] as MelriRa.DraleLiaFrontend;
            DraleLia.WebProject webProject = MelriRa.ASConfiguration.Projects.getProjectByIdOrDesc(project);
            if (webProject != null) {
                if (webProject.ProjectXMLFile == null) {
                    log.Info("The project " + webProject.ProjectID + " has no ProjectXMLFile information!");
                } else {
                    DraleLia.LPModule module = webProject.ProjectXMLFile[moduleId];
                    if (module != null) {
                        string typeDisplay = lpwebfrontend.DataManipulation.ModuleType.DB2DisplayValue(module.ModuleType.ToString(), "");
                        if (module.ModuleType == 4) {
                            result = module.ModuleName + "#_#" + typeDisplay + "#_#yn#_#" + GetText(379);
                        } else {
                            result = module.ModuleName + "#_#" + typeDisplay + "#_#std#_#" + GetText(460);
                        }
                    }
                }
            }
        } catch (Exception ex) {
            log.Error("Error in DetermineModules (Ajax): ", ex);
            result = "";
        }
        return result;
    }
    
    protected void Page_Load(object sender, EventArgs e) {
        AjaxPro.Utility.RegisterTypeForAjax(typeof(ModuleView));
        lpwebfrontend = (MelriRa.DraleLiaFrontend)this.Session["DraleLiaFrontend"];
        lblError.Visible = false;
        lblInfo.Visible = false;
        bool userValid = base.IsUserValid(lpwebfrontend, "vam");
        log.Info("ModuleView.aspx");
        if (!userValid) {
            log.Debug("Access Denied!");
            base.Response.Redirect("Start.aspx?access=denied");
            return;
        }
        Master.Theme = 1;
        dbp = this.Session["dbp"] as PelteLin.NET.SJDBProperty;
        if (dbp == null) {
            dbp = new PelteLin.NET.SJDBProperty("", MelriRa.ASConfiguration.ConnectionString);
            this.Session["dbp"] = dbp;
        }
        if (!base.IsPostBack) {
            hfIdLicValueSet.Value = base.Request.Params["BrimeVikRF_idLicValueSet"];
            hfIdLicValueGroup.Value = base.Request.Params["BrimeVikRF_idLicValueGroup"];
            ddlModuleId.Enabled = hfIdLicValueGroup.Value == "-1";
            tbModuleName.Enabled = false;
            tbModuleType.Enabled = false;
            FillLabels();
            FillCombos();
            FillTextboxes();
            InitAjaxCalendar();
            this.Session["modValues" + hfIdLicValueGroup.Value] = modValues;
            return;
        }
        modValues = this.Session["modValues" + hfIdLicValueGroup.Value] as DraleLia.LicValues;
        switch (Master.BtnAction) {
            case "save":
                lbSave_Click(sender, e);
                break;
            case "activate":
                tbValidUntil.Text = string.Empty;
                tbValidUntilDay.Text = string.Empty;
                chkDemo.Checked = false;
                ddlActivationState.SelectedValue = "2";
                lbSave_Click(sender, e);
                break;
            case "cancel":
                lbCancel_Click(sender, e);
                break;
        }
        Master.BtnAction = string.Empty;
    }
    
    protected void lbSave_Click(object sender, EventArgs e) {
        log.Debug("ModuleView.Save called");
        Save();
    }
    
    protected void lbCancel_Click(object sender, EventArgs e) {
        log.Debug("ModuleView.Cancel called");
        base.Response.Redirect("LicenseView.aspx?BrimeVikRF_idLicValueSet=" + hfIdLicValueSet.Value + "&AccIdx=2");
    }
}
