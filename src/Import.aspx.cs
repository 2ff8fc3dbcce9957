/*
 * Imports licence keys from an uploaded semicolon-separated file into tblWASActivation for the
 * project and import type picked in the dropdowns. Page_Load checks access and fills labels and
 * combos on the first request. On a postback it runs DoImport when the master page reports the
 * start action. DoImport saves the upload under the user directory and reads the first line as the
 * header. It validates each later line into a WASActivation, fills unset fields from the default
 * controls and the project, and stores new keys, with a reseller link in a transaction when the
 * hidden reseller field holds a value.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.IO;
using System.Reflection;
using System.Data.SqlTypes;
using System.Text;
using AjaxPro;
using DraleLia;
using MelriRa;
using MKLanguageCollection;
using PelteLin.NET;
using log4net;

public partial class Import : ActivationServerPage, System.Web.SessionState.IRequiresSessionState
{
    private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    // Header name for a Projectname or KeyType column of the file; no file header holds it, as
    // the header is split at ';'.
    private const string IgnoredColumn = ";";
    /// <summary>
    /// Set from the session at the start of each Page_Load; every caption, combo and message uses
    /// its Language, so no other method may run before Page_Load has set it.
    /// </summary>
    private DraleLiaFrontend lpwebfrontend = null;

    /// <summary>
    /// Shows or hides the summary block and its separator line together; the getter reports only
    /// divSum.
    /// </summary>
    private bool SumVisibility {
        get { return this.divSum.Visible; }
        set { divSum.Visible = value; pSumLine.Visible = value; }
    }

    //Hilfsfunktion um die globalen Textkonstanten zu belegen
    private void FillLabels()
    {
        // Sets each localized caption and validator message from numeric text ids in the frontend
        // language; Page_Load calls it only on the first, non-postback request, and the import
        // type handler later replaces lblInformation.
        log.Debug("Import.FillLabels called");

        this.lblHeader.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 28);
        this.lblSubHeader.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 161);//Import Licence Keys

        this.lblStart.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 13);//Start
        this.lblCancel.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 34);//Cancel

        this.lblSelect.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 14); //Select

        this.lblSummaryHead.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 162);
        this.lblInformation.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 163);

        //Dropdowns
        this.LabelProject.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 85) + ":";
        this.LabelImporttype.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 243) + ":";

        //Validators
        this.RequiredFieldValidatorProject.ErrorMessage = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "specify.field", LanguageCollection.getTextForID(lpwebfrontend.Language, 85));
        this.RequiredFieldValidatorImportType.ErrorMessage = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "specify.field", LanguageCollection.getTextForID(lpwebfrontend.Language, 243));

        this.lblSameValues.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 532);
        this.lblSVModule.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 46) + ":";
        this.lblSVIsLocked.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 35) + ":";
        this.lblSVMaxTries.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 36) + ":";
        this.lblSVCheckLicenceDays.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 71) + ":";
        this.lblSVExternalGroup.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 87) + ":";
        this.lblSVExternalID.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 88) + ":";
        this.lblSVNotice.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 252) + ":";
        this.lblSVReseller.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 492) + ":";

        //Validators
        //SVMaxTries
        this.revSVMaxTries.ErrorMessage = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "invalid.range", LanguageCollection.getTextForID(lpwebfrontend.Language, 36), "0", "9999");
        // Both messages state the range 0 to 9999 for the default MaxTries and CheckLicenceDays
        // boxes, in line with the four-character limit DoImport applies to those file columns.
        this.revSVCheckLicenceDays.ErrorMessage = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "invalid.range", LanguageCollection.getTextForID(lpwebfrontend.Language, 71), "0", "9999");
    }

    //Füllen der Combos
    private void FillCombos()
    {
        // Fills the project, import type and IsLocked dropdowns and then the module dropdown;
        // FillModuleCombo must run last because it reads the selected project.
        log.Debug("Import.FillCombos called");

        //Projektcombo ohne die Standardprojekte
        lpwebfrontend.FillProjectCombo(this.ddlProjects, true, false, true, false);

        // DoImport compares these values as strings: "1" lets ModuleID be empty and takes the key
        // occurrence default for MaxTries, any other value requires ModuleID and takes the entry
        // occurrence default. The value is also stored as KeyType.
        ddlImporttype.Items.Clear();
        ListItem item = new ListItem();
        item.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 2039);
        item.Value = "1";
        ddlImporttype.Items.Add(item);

        item = new ListItem();
        item.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 2008);
        item.Value = "2";
        ddlImporttype.Items.Add(item);

        // The empty first item means not set, so DoImport leaves IsLocked alone unless the user
        // picks "1" or "0".
        ddlSVIsLocked.Items.Clear();
        ddlSVIsLocked.Items.Add("");
        ddlSVIsLocked.Items.Add(new ListItem(LanguageCollection.getTextForID(lpwebfrontend.Language, 533), "1"));
        ddlSVIsLocked.Items.Add(new ListItem(LanguageCollection.getTextForID(lpwebfrontend.Language, 534), "0"));

        this.FillModuleCombo();
    }

    /// <summary>
    /// With no project selected the module list is left as it is; otherwise it is refilled and an
    /// empty item is put first, so no module is preselected and a default module is applied only
    /// when the user picks one.
    /// </summary>
    private void FillModuleCombo()
    {
        if (!String.IsNullOrEmpty(ddlProjects.SelectedValue))
        {
            WebProject project = ASConfiguration.Projects.getProjectByIdOrDesc(this.ddlProjects.SelectedValue);

            this.lpwebfrontend.FillModuleCombo(ddlSVModules, project, false, false, true);

            this.ddlSVModules.Items.Insert(0, "");
        }
    }

    //Serverseitiger Import
    private void DoImport()
    {
        // Declared outside the try so the finally block can dispose the reader whichever step
        // fails.
        CSVReader cReader = null;

        // Created before the try but opened later; the finally block closes it only if Open
        // reports it open.
        SJDBProperty sDBCtrl = new SJDBProperty("", MelriRa.ASConfiguration.ConnectionString);

        try
        {
            // Without both a project and an import type the method does nothing visible.
            if (!String.IsNullOrEmpty(ddlProjects.SelectedValue) && !String.IsNullOrEmpty(ddlImporttype.SelectedValue))
            {
                WebProject project = ASConfiguration.Projects.getProjectByIdOrDesc(ddlProjects.SelectedValue);

                // An empty upload control shows the select label instead of importing.
                if (!string.IsNullOrEmpty(this.uploadCSV.Value))
                {
                    String serverInputPath = SWUtil.fitPath(this.Session["UserDirectory"].ToString()) + "import.csv";
                    String serverErrorPath = SWUtil.fitPath(this.Session["UserDirectory"].ToString()) + "errors.csv";

                    // The link to the error file is the part of the path from "pagecontent"
                    // onward. A user directory without that text makes IndexOf return -1 and
                    // Substring throw, and the outer catch reports it before anything is read.
                    String serverErrorPathShort = serverErrorPath.Substring(serverErrorPath.IndexOf("pagecontent"));

                    WASActivations activations = new WASActivations();
    
                    // columns holds each raw line in order, with the header at index 0; errors
                    // holds each rejected line with its reason appended after a ';'.
                    ArrayList columns = new ArrayList();
                    ArrayList errors = new ArrayList();
    
                    HttpPostedFile file = this.uploadCSV.PostedFile;

                    //Wenn File exisitiert überschreiben
                    if (File.Exists(serverInputPath))
                    {
                        // An earlier import.csv of this user is removed so the new upload replaces
                        // it.
                        File.Delete(serverInputPath);
                    }

                    if (file.InputStream.CanRead)
                    {
                        file.SaveAs(serverInputPath);
                    }
                    else
                    {
                        this.lblError.Text += LanguageCollection.getTextForID(lpwebfrontend.Language, 17);
                        this.lblError.Visible = true;
                    }

                    // One connection serves every row: each row's duplicate check, insert and
                    // optional reseller link run on it.
                    sDBCtrl.open("","");

                    cReader = new CSVReader(serverInputPath);
                    
                    String[] aLine;
                    
                    log.Debug("Read lines...");

                    ArrayList aCSVHeader = new ArrayList();
                    // Every line, the header included, is added to columns first, so columns.Count
                    // is 1 while the header is handled and greater than 1 for each data line.
                    while ((aLine = cReader.GetCSVLine()) != null)
                    {
                        // Only element 0 of the record from the reader is kept; it is split at ';'
                        // below.
                        columns.Add(aLine.GetValue(0).ToString());
                        
                        //Daten zu WASActivation
                        WASActivation entry = new WASActivation();
                        // Each line gets a fresh entry. Fields without a header column keep what
                        // initObject gives them unless the default controls or the project fill
                        // them below.
                        entry.initObject(activations);

                        // Collects every validation message for this line; any text in it rejects
                        // the line without touching the database.
                        string cErrorHelper = string.Empty;
                    
                        //CSV-Line auf Semikolon spliten
                        String[] csvLineValues = aLine.GetValue(0).ToString().Split(';');
                        if (columns.Count > 1)
                        {
                            //Copy values
                            for(int i = 0; i < csvLineValues.GetLength(0); i++)
                            {
                                // Values map to header names by position, and a shorter line
                                // leaves the remaining fields unset. aCSVHeader has two more
                                // entries than the file header, so up to two extra values land on
                                // the appended Projectname and KeyType and reach the default case.
                                // More values than that make aCSVHeader[i] throw. The outer catch
                                // then ends the whole import, and rows already stored stay stored.
                                switch (aCSVHeader[i].ToString().ToLower())
                                {
                                    // Values in a Projectname or KeyType position of the file are
                                    // dropped without an error, since both fields are set from the
                                    // page later.
                                    case IgnoredColumn:
                                        break;

                                    // Entrykey is required and may have at most 255 characters. An
                                    // invalid value is still assigned, but the collected message
                                    // keeps the entry from being saved.
                                    case "entrykey":
                                        if (string.IsNullOrEmpty(csvLineValues.GetValue(i).ToString()))
                                        {
                                            cErrorHelper += LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "specify.field", aCSVHeader[i].ToString()) + " ";
                                        }

                                        //Check length and do not accept more than 255 characters
                                        if (csvLineValues.GetValue(i).ToString().Length > 255)
                                        {
                                            cErrorHelper += LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "too.long", aCSVHeader[i].ToString(), "255") + " ";
                                        }

                                        entry.getFieldByName(aCSVHeader[i].ToString()).AsString = csvLineValues.GetValue(i).ToString();
                                        break;

                                    // ModuleID may be empty only for import type "1"; for any
                                    // other type an empty value is an error. The 50-character
                                    // limit holds for both types.
                                    case "moduleid":
                                        if (string.IsNullOrEmpty(csvLineValues.GetValue(i).ToString()))
                                        {
                                            if (this.ddlImporttype.SelectedValue != "1")
                                            {
                                                cErrorHelper += LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "specify.field", aCSVHeader[i].ToString()) + " ";
                                            }
                                        }
                                    
                                        //Check length and do not accept more than 50 characters
                                        if (csvLineValues.GetValue(i).ToString().Length > 50)
                                        {
                                            cErrorHelper += LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "too.long", aCSVHeader[i].ToString(), "50") + " ";
                                        }
                                        entry.getFieldByName(aCSVHeader[i].ToString()).AsString = csvLineValues.GetValue(i).ToString();
                                        break;

                                    // Both are optional and limited to 50 characters.
                                    case "externalgroup":
                                    case "externalid":
                                        //Check length and do not accept more than 50 characters
                                        if (csvLineValues.GetValue(i).ToString().Length > 50)
                                        {
                                            cErrorHelper += LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "too.long", aCSVHeader[i].ToString(), "50") + " ";
                                        }
                                        entry.getFieldByName(aCSVHeader[i].ToString()).AsString = csvLineValues.GetValue(i).ToString();
                                        break;

                                    // Any value isStrYes accepts stores 1, and every other value,
                                    // empty included, stores 0. A present IsLocked column
                                    // therefore always sets the field, and the default dropdown is
                                    // skipped because the header names it.
                                    case "islocked":
                                        SWDataField field = entry.getFieldByName(aCSVHeader[i].ToString());
                                        if (SWUtil.isStrYes(csvLineValues.GetValue(i).ToString()))
                                        {
                                            field.AsInteger = 1;
                                        }
                                        else
                                        {
                                            field.AsInteger = 0;
                                        }
                                        break;

                                    // An empty MaxTries takes the project default chosen by import
                                    // type and breaks out before the length check: type "1" uses
                                    // NoOfAllowedKeyOccur, any other type NoOfAllowedEntryOccur.
                                    case "maxtries":
                                        if (string.IsNullOrEmpty(csvLineValues.GetValue(i).ToString()))
                                        {
                                            if (this.ddlImporttype.SelectedValue == "1")
                                            {
                                                entry.getFieldByName(aCSVHeader[i].ToString()).AsString = project.NoOfAllowedKeyOccur.ToString();
                                            }
                                            else
                                            {
                                                entry.getFieldByName(aCSVHeader[i].ToString()).AsString = project.NoOfAllowedEntryOccur.ToString();
                                            }
                                            break;
                                        }
                                        //Check length and do not accept more than 4 characters
                                        if (csvLineValues.GetValue(i).ToString().Length > 4)
                                        {
                                            cErrorHelper += LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "too.long", aCSVHeader[i].ToString(), "4") + " ";
                                        }
                                        // Only the length was checked: "12345" is rejected, while
                                        // any value of up to four characters is passed on as text.
                                        entry.getFieldByName(aCSVHeader[i].ToString()).AsString = csvLineValues.GetValue(i).ToString();
                                        break;

                                    // CheckLicenceDays is optional: an empty value is stored as
                                    // "0", and more than four characters rejects the line.
                                    case "checklicencedays":
                                        //Check length and do not accept more than 4 characters
                                        if (csvLineValues.GetValue(i).ToString().Length > 4)
                                        {
                                            cErrorHelper += LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "too.long", aCSVHeader[i].ToString(), "4") + " ";
                                        }
                                        entry.getFieldByName(aCSVHeader[i].ToString()).AsString = string.IsNullOrEmpty(csvLineValues.GetValue(i).ToString()) ? "0" : csvLineValues.GetValue(i).ToString();
                                        break;

                                    // Notice accepts up to 8000 characters.
                                    case "notice":
                                        //Check length and do not accept more than 8000 characters
                                        if (csvLineValues.GetValue(i).ToString().Length > 8000)
                                        {
                                            cErrorHelper += LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "too.long", aCSVHeader[i].ToString(), "8000") + " ";
                                        }
                                        entry.getFieldByName(aCSVHeader[i].ToString()).AsString = csvLineValues.GetValue(i).ToString();
                                        break;

                                    // Any other header, including the appended Projectname and
                                    // KeyType, accepts only an empty value. A non-empty one
                                    // rejects the line and also puts text 153 in the page's error
                                    // label.
                                    default:
                                        if (csvLineValues.GetValue(i).ToString() != "")
                                        {
                                            cErrorHelper += LanguageCollection.getTextForID(lpwebfrontend.Language, 153) + " ";
                                            this.lblError.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 153);
                                            this.lblError.Visible = true;
                                        }
                                        break;
                                }
                            }

                            // A line without validation messages is completed and stored. Each
                            // default control applies only if the lowered raw header line lacks
                            // that field name as a substring. With header "Entrykey;MaxTries" and
                            // 5 in the MaxTries box, the file's MaxTries wins, and an empty one
                            // falls back to the project default; without that column every entry
                            // gets 5. A header name that merely contains a field name also counts
                            // as present.
                            if (string.IsNullOrEmpty(cErrorHelper))
                            {
                                //Only take "same" values if no other value is available.
                                if (columns[0].ToString().ToLower().IndexOf("moduleid") == -1 && !String.IsNullOrEmpty(this.ddlSVModules.SelectedValue))
                                {
                                    entry.getFieldByName("moduleid").AsString = this.ddlSVModules.SelectedValue;
                                }

                                if (columns[0].ToString().ToLower().IndexOf("islocked") == -1 && !String.IsNullOrEmpty(this.ddlSVIsLocked.SelectedValue))
                                {
                                    // The dropdown's "1" or "0" is written as text to the same
                                    // field that a file column fills as an integer.
                                    entry.getFieldByName("islocked").AsString = this.ddlSVIsLocked.SelectedValue;
                                }

                                if (columns[0].ToString().ToLower().IndexOf("externalgroup") == -1 && !String.IsNullOrEmpty(this.tbSVExternalGroup.Text))
                                {
                                    entry.getFieldByName("externalgroup").AsString = this.tbSVExternalGroup.Text;
                                }

                                if (columns[0].ToString().ToLower().IndexOf("externalid") == -1 && !String.IsNullOrEmpty(this.tbSVExternalID.Text))
                                {
                                    entry.getFieldByName("externalid").AsString = this.tbSVExternalID.Text;
                                }

                                if (columns[0].ToString().ToLower().IndexOf("maxtries") == -1 && !String.IsNullOrEmpty(this.tbSVMaxTries.Text))
                                {
                                    entry.getFieldByName("maxtries").AsString = this.tbSVMaxTries.Text;
                                }

                                if (columns[0].ToString().ToLower().IndexOf("checklicencedays") == -1 && !String.IsNullOrEmpty(this.tbSVCheckLicenceDays.Text))
                                {
                                    entry.getFieldByName("checklicencedays").AsString = this.tbSVCheckLicenceDays.Text;
                                }

                                if (columns[0].ToString().ToLower().IndexOf("notice") == -1 && !String.IsNullOrEmpty(this.tbSVNotice.Text))
                                {
                                    entry.getFieldByName("notice").AsString = this.tbSVNotice.Text;
                                }

                                // These fields are always set from the selected project and import
                                // type, whatever columns the file has.
                                entry.getFieldByName("LicenceInfo").AsString = project.DefaultLicenceInfo;
                                entry.getFieldByName("ExpiresAfterDays").AsInteger = project.ExpiresAfterDay;
                                entry.getFieldByName("MaxVersion").AsString = project.DefaultMaxVersion;
                                entry.getFieldByName("Projectname").AsString = project.ProjectID;
                                entry.getFieldByName("KeyType").AsString = this.ddlImporttype.SelectedValue;

                                string cSql = string.Empty;

                                try
                                {
                                    // Duplicate check by key. Single quotes are doubled, so a key
                                    // like ab'c stays inside the SQL literal, and a null key is
                                    // treated as empty.
                                    cSql = "select * from tblWASActivation where Entrykey = '" + (entry.getFieldByName("Entrykey").AsString ?? string.Empty).Replace("'", "''") + "'";
                                    // An existing key is never overwritten; the else branch throws
                                    // text 20 so the line lands in the error file.
                                    if (!sDBCtrl.existsRecord(cSql))
                                    {
                                        //Transaction if reseller is selected
                                        if (!string.IsNullOrEmpty(this.hfResellerResult.Value))
                                        {
                                            log.Debug("Start transaction for key: " + entry.getFieldByName("Entrykey").AsString);
                                            // The transaction covers both the key and its reseller
                                            // link, so a failed link also rolls back the key.
                                            // Without a reseller the key is stored on its own,
                                            // outside any transaction.
                                            sDBCtrl.startTransaction();
                                        }

                                        log.Debug("Store key in tblWASActivation: " + entry.getFieldByName("Entrykey").AsString);
                                    
                                        //Save key in tblWASActivation
                                        if (!entry.storeInRecord(sDBCtrl))
                                        {
                                            throw new Exception(LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "save.failed"));
                                        }

                                        if (!string.IsNullOrEmpty(this.hfResellerResult.Value))
                                        {
                                            // long.Parse throws on a non-numeric reseller value;
                                            // the catch below records it and rolls back the stored
                                            // key. The new row's idWASActivation is read from the
                                            // entry after storeInRecord.
                                            cSql = "insert into tblCustomerInfoWASActivation (idxCustomerInfo, idxWASActivation) values (" + long.Parse(this.hfResellerResult.Value).ToString() + ", " + entry.getFieldByName("idWASActivation").AsString + ")";

                                            log.Debug("Store reseller link in tblCustomerInfoWASActivation: " + entry.getFieldByName("Entrykey").AsString);
                                            //Save reseller link in tblCustomerInfoWASActivation
                                            if (!sDBCtrl.execQuery(cSql))
                                            {
                                                throw new Exception(LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "save.failed"));
                                            }

                                            log.Debug("Commit transaction for key: " + entry.getFieldByName("Entrykey").AsString);
                                            sDBCtrl.commit();
                                        }
                                    }
                                    else
                                    {
                                        throw new Exception(LanguageCollection.getTextForID(lpwebfrontend.Language, 20));
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // A failure for this row is recorded with its message, and the
                                    // loop goes on with the next line. An open transaction is
                                    // rolled back so the next row does not start inside it.
                                    errors.Add(aLine.GetValue(0).ToString() + ";" + ex.Message);

                                    log.Error("Import: unable to store key " + entry.getFieldByName("Entrykey").AsString, ex);
                                    if (sDBCtrl.inTransactionMode)
                                    {
                                        sDBCtrl.rollback();
                                    }
                                }
                            }
                            else
                            {
                                // The validation messages become the error column of the rejected
                                // line.
                                errors.Add(aLine.GetValue(0).ToString() + ";" + cErrorHelper);
                            }
                        }
                        else
                        {
                            // Projectname and KeyType keep their place in the file header, where
                            // their values are ignored, and are appended at the end, because both
                            // are always set from the selected project and import type. A header
                            // "Entrykey;MaxTries" becomes Entrykey, MaxTries, Projectname, KeyType.
                            for (int i = 0; i < csvLineValues.GetLength(0); i++)
                            {
                                if (csvLineValues[i].ToString().ToLower() != "projectname" && csvLineValues[i].ToString().ToLower() != "keytype")
                                {
                                    aCSVHeader.Add(csvLineValues.GetValue(i).ToString());
                                }
                                else
                                {
                                    // Keep the position so later values stay on their own fields.
                                    aCSVHeader.Add(IgnoredColumn);
                                }
                            }

                            aCSVHeader.Add("Projectname");
                            aCSVHeader.Add("KeyType");
                        }
                    }

                    // The error file starts with the file's original header plus an Errors column,
                    // followed by each rejected line with its reason.
                    if (errors.Count > 0)
                    {
                        //Errors in file schreiben
                        String cContent = string.Empty;
                        for (int i = 0; i < errors.Count; i++)
                        {
                            if (i == 0)
                            {
                                cContent += columns[0].ToString() + ";Errors\n";
                            }
                            cContent += errors[i].ToString() + "\n";
                        }

                        // File.Create replaces an errors.csv left by an earlier import; the link
                        // is shown only when this import had errors.
                        FileStream fs = File.Create(serverErrorPath);
                        try
                        {
                            byte[] aContent = new UTF8Encoding(true).GetBytes(cContent);

                            fs.Write(aContent, 0, aContent.Length);
                            fs.Close();

                            this.hlErrors.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 159);

                            this.hlErrors.NavigateUrl = serverErrorPathShort;
                            this.hlErrors.Visible = true;
                        }
                        finally
                        {
                            if (fs != null)
                                ((IDisposable)fs).Dispose();
                        }
                    }
                    //Szusammenfassung schreiben
                    this.lblSummary.Text = (columns.Count - 1 - errors.Count) + " " + LanguageCollection.getTextForID(lpwebfrontend.Language, 157) + "<br />";
                    // The stored count above is columns.Count minus the header line minus the
                    // errors. A header and 10 data lines with 3 rejected give 7 stored and 3
                    // failed.
                    this.lblSummary.Text += errors.Count + " " + LanguageCollection.getTextForID(lpwebfrontend.Language, 158);
                    this.SumVisibility = true;                    
                }
                else
                {
                    // Shows the select label when no file was chosen.
                    this.lblSelect.Visible = true;
                }
            }
        }
        catch (Exception e)
        {
            // An exception outside the per-row handling, such as a failed open or an overlong
            // line, ends the import. Rows stored before stay in the database, and the message is
            // shown after text 21.
            log.Error("Error during import: ", e);

            this.lblError.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 21) + " " + e.Message;
            this.lblError.Visible = true;
        }
        finally
        {
            // Runs on every outcome, so the reader and the connection are released even after an
            // exception.
            if(cReader != null)
            {
                cReader.Dispose();
            }
            if (sDBCtrl.Open)
            {
                sDBCtrl.close();
            }
        }
    }

    //Page Load Handler
    protected void Page_Load(object sender, EventArgs e)
    {
        // Registered on every request so that script can call the AjaxPro methods below.
        Utility.RegisterTypeForAjax(typeof(Import));

        // Read first because every later step uses the frontend's language.
        lpwebfrontend = (DraleLiaFrontend)this.Session["DraleLiaFrontend"];

        // The error label, select label and summary are reset on each request, so they show only
        // what this request produced.
        this.lblError.Visible = false;
        this.lblError.Text = "";

        bool cUserValid = true;

        lblSelect.Visible = false;
        this.SumVisibility = false;
        // Access is checked with "tls"; a failed check redirects to Start.aspx with access=denied.
        cUserValid = this.IsUserValid(this.lpwebfrontend, "tls");

        log.Info("Import.aspx");

        this.Master.Theme = 2;

        this.Session["ShowLPWASSidebar"] = "true";

        if (cUserValid)
        {
            if (!IsPostBack)
            {
                //Labeltexte belegen
                this.FillLabels();

                //Projektcombo ohne die Standardprojekte + Combos für Prüfungscodes und Schlüssel-TAN
                this.FillCombos();
            }
            else
            {
                // On postbacks the master page's button action chooses the step: "start" runs the
                // import and "cancel" leaves the page. The action is cleared so it is handled
                // once.
                switch (Master.BtnAction)
                {
                    case "start":
                        this.lbStart_Click(sender, e);
                        break;
                    case "cancel":
                        lbCancel_Click(sender, e);
                        break;
                }
                Master.BtnAction = String.Empty;
            }
        }
        else
        {
            log.Debug("Access Denied!");
            this.Response.Redirect("Start.aspx?access=denied");
        }
    }

    /// <summary>
    /// For import type "2" the information text marks ModuleID with an asterisk, in line with
    /// DoImport accepting an empty ModuleID only for type "1".
    /// </summary>
    protected void ddlImporttype_SelectedIndexChanged(object sender, EventArgs e)
    {
        log.Debug("Import.SelectedIndexChanged called");

        if (this.ddlImporttype.SelectedValue == "2")
        {
            this.lblInformation.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 163).Replace("ModuleID", "ModuleID*");
        }
        else
        {
            this.lblInformation.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 163);
        }
    }

    /// <summary>
    /// Reached from Page_Load's start action; the whole import runs within this request.
    /// </summary>
    protected void lbStart_Click(Object sender, EventArgs e)
    {
        log.Debug("Import.Import called");

        this.DoImport();
    }

    protected void lbCancel_Click(Object sender, EventArgs e)
    {
        log.Debug("Import.Cancel called");
        this.Response.Redirect("Start.aspx");
    }

    protected void lbLogout_Click(Object sender, EventArgs e)
    {
        log.Debug("Import.Logout called");
        // Abandoning the session drops the frontend and any lookup settings before the redirect to
        // the login page.
        this.Session.Abandon();
        this.Response.Redirect("Login.aspx");
    }

    protected void ddlProjects_SelectedIndexChanged(object sender, EventArgs e)
    {
        // The module list depends on the project, so it is rebuilt on every project change.
        this.FillModuleCombo();
    }

    /// <summary>
    /// Needs read-write session access because the session is handed to clLookup.PrepareLookup, and
    /// GetLookupResult later reads "LookupSettings" from it.
    /// </summary>
    [AjaxMethod(HttpSessionStateRequirement.ReadWrite)]
    public void PrepareLookup(string field)
    {
        clLookup.PrepareLookup(field, string.Empty, string.Empty, Session, (int)LookupModes.WITH_RESELLER);
    }

    [AjaxMethod(HttpSessionStateRequirement.Read)]
    public string GetLookupResult(string field)
    {
        // PrepareLookup must have run in this session first; without a "LookupSettings" entry cl
        // is null and the call throws. The result and its display text are joined by "#_#".
        clLookup cl = Session["LookupSettings"] as clLookup;

        return cl.Result + "#_#" + cl.DisplayResult;
    }
}
