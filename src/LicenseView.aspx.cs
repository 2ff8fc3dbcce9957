/*
 * Shows and edits one license file. The file is identified by the BrimeVikRF_idLicValueSet query
 * parameter, and its id is kept in hfIdLicValueSet across postbacks. On first load Page_Load fills
 * the labels, the drop-downs, the header license values (part and group type 0) and two grids:
 * modules (type 1), folded from one row per token into one row per group, and data entries (type
 * 2), shown one per part. On postback it restores the license values from the session, runs any
 * pending deletions posted in hidden fields, links a picked customer or reseller, and dispatches
 * the master page's button action to save, cancel, delete or copy. Most database work goes through
 * a session-wide SJDBProperty, while the grids and the copy open their own SqlConnection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.Profile;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using log4net;
using AjaxPro;
using AjaxControlToolkit;
using MelriRa;
using BrimeVik;
using MKLanguageCollection;
using PelteLin.NET;
using DraleLia;

/// <summary>
/// codebehind LicenseView.aspx
/// </summary>
public partial class LicenseView : ActivationServerPage
{
    /// <summary>
    /// Logger named after this class; the methods log debug traces, warnings from the input checks
    /// and errors from most caught exceptions.
    /// </summary>
    private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

    // Error Codes
    private const int UNEXPECTED_ERROR = -100;
    private const int SAVE_LICENCE_VALUE_FAILED = -101;
    private const int SAVE_LICENCE_KEY_VISIBILITY_FAILED = -102;
    private const int SAVE_MODULE_VALUE_FAILED = -103;
    private const int SAVE_MODULE_KEY_VISIBILITY_FAILED = -104;
    private const int SAVE_MODULE_USER_VISIBILITY_FAILED = -105;
    private const int SAVE_CONFIG_VALUE_FAILED = -106;
    private const int SAVE_CONFIG_VISIBILITY_FAILED = -107;
    private const int NEW_CONFIG_EMPTY = -108;
    private const int NEW_CONFIG_EXISTS = -109;

    // columns/positions of modules grid       
    private const int POS_MODULE_idLicValueGroup = 0;
    /// <summary>
    /// Indexes into the rowValue array built in FillModules; they follow the order in which
    /// FillModules adds columns to ordersTable, so a new column has to go in at the same position
    /// in both places or values land under the wrong header.
    /// </summary>
    private const int POS_MODULE_ModuleId = 1;
    private const int POS_MODULE_Desciption = 2;
    private const int POS_MODULE_NumberOfLicenses = 3;
    private const int POS_MODULE_ModuleType = 4;
    private const int POS_MODULE_ValidUntilDay = 5;
    private const int POS_MODULE_ValidDays = 6;
    private const int POS_MODULE_Demo = 7;
    private const int POS_MODULE_InternalFlag = 8;
    private const int POS_MODULE_ActivationState = 9;
    private const int POS_MODULE_Image = 10;
    private const int POS_MODULE_delete = 11;
    private const int POS_MODULE_idLicValueSet = 12;

    #region PROPERTIES

    /// <summary>
    /// Typed view of the request's profile; the cast throws an InvalidCastException if the profile
    /// is of another type.
    /// </summary>
    protected DefaultProfile Profile
    {
        get { return (DefaultProfile)Context.Profile; }
    }

    /// <summary>
    /// Typed view of the application instance, cast the same way as Profile.
    /// </summary>
    protected ASP.global_asax ApplicationInstance
    {
        get { return (ASP.global_asax)Context.ApplicationInstance; }
    }

    /// <summary>
    /// Hides Page.Master with the typed ASMaster so Page_Load can set Theme and read and reset
    /// BtnAction; under another master type the cast throws.
    /// </summary>
    public new ASMaster Master
    {
        get { return (ASMaster)base.Master; }
    }

    #endregion PROPERTIES

    #region FIELDS
    protected Image imgHeader;
    protected Label lblHeader;
    protected Label lblInformation;
    protected HtmlGenericControl divActCustHead;
    protected Label lblInfo;
    protected Label lblError;
    protected Label lblProjectnameHeadTxt;
    protected Label lblProjectnameHead;
    protected Image imgLicenseLocked;
    protected HyperLink hlKey;
    protected Label lblKey;
    protected Label lblLastUploadTxt;
    protected Label lblLastUpload;
    protected Label lblFileDescriptionTxt;
    protected Label lblFileDescription;
    protected Image imgSearch;
    protected ImageButton imgbtnClearCustomer;
    protected HyperLink hlLicCustomer;
    protected Label lblLicCustomerTxt;
    protected Label lblLicCustomer;
    protected Label lblLastDownloadTxt;
    protected Label lblLastDownload;
    protected HtmlGenericControl divActCust;
    protected Label lblSecurityLevel;
    protected TextBox tbSecurityLevel;
    /// <summary>
    /// The license file id is shown here in decimal but stored as 8-place hex; Save and
    /// FillTextboxes convert between the two.
    /// </summary>
    protected Label lblLicenseFileId;
    protected TextBox tbLicenseFileId;
    protected Label lblLicenseFileVersion;
    protected TextBox tbLicenseFileVersion;
    protected Label lblLicenseFileDate;
    protected TextBox tbLicenseFileDate;
    protected Image imgHeaderBasicInfo;
    protected Label lblHeaderBasicInfo;
    protected TextBox tbProjectname;
    protected Label lblProjectname;
    protected TextBox tbCustomer;
    protected Label lblCustomer;
    /// <summary>
    /// Its value "0" makes CheckInput clear tbInstCode instead of requiring it.
    /// </summary>
    protected DropDownList ddlCopyProtection;
    protected Label lblCopyProtection;
    protected TextBox tbManufacturer;
    protected Label lblManufacturer;
    protected TextBox tbVersion;
    protected Label lblVersion;
    protected TextBox tbInstCode;
    protected Label lblInstCode;
    protected Image imgResSearch;
    protected ImageButton imgbtnClearReseller;
    protected TextBox tbReseller;
    protected Label lblReseller;
    protected AccordionPane accPnlBasicInfo;
    protected Image imgHeaderAdditionalInfo;
    protected Label lblHeaderAdditionalInfo;
    protected CheckBox chkManipulationRecognition;
    protected TextBox tbInternalFlagLicenseFile;
    protected Label lblInternalFlagLicenseFile;
    protected TextBox tbActivationServerURL;
    protected Label lblActivationServerURL;
    protected DropDownList ddlLicenseControlMode;
    protected Label lblLicenseControlMode;
    protected TextBox tbLicenseControlEnds;
    protected Label lblLicenseControlEnds;
    protected DropDownList ddlConcurrentUserStep;
    protected Label lblConcurrentUserStep;
    protected TextBox tbCheckIntervall;
    protected Label lblCheckIntervall;
    protected DropDownList ddlModeOfManipulationRecognition;
    protected Label lblModeOfManipulationRecognition;
    protected CheckBox chkAllowSetVal;
    protected CheckBox chkAllowURLChangings;
    protected TextBox tbNextLicenseControl;
    protected Label lblNextLicenseControl;
    protected TextBox tbTolerancePercentage;
    protected Label lblTolerancePercentage;
    protected CalendarExtender ceLicenseControlEnds;
    protected CalendarExtender ceNextLicenseControl;
    protected AccordionPane accPnlAdditionalInfo;
    protected Image imgHeaderModules;
    protected Label lblHeaderModules;
    protected ImageButton imgBtnAddModule;
    protected GridView gvModules;
    protected AccordionPane accPnlModules;
    protected Image imgHeaderData;
    protected Label lblHeaderData;
    protected ImageButton imgBtnAddData;
    protected GridView gvData;
    protected AccordionPane accPnlData;
    protected Accordion accLicenseFile;
    protected Label lblSave;
    protected Label lblCancel;
    protected Label lblCopyLicense;
    protected HtmlImage imgDelete;
    protected Label lblDeleteLicense;
    protected Label lblCopyInfo;
    protected Label lblCopyLicenseDesc;
    protected TextBox tbCopyLicenseKey;
    protected Image imgKey;
    protected Label lblDoCopyLicense;
    protected Label lblCancelCopy;
    /// <summary>
    /// Id of the license value set; every query and the licValues session key on this page are
    /// built from it, and as a hidden field it survives postbacks.
    /// </summary>
    protected HiddenField hfIdLicValueSet;
    /// <summary>
    /// When a postback arrives with a value here, Page_Load deletes that module group and clears
    /// the field.
    /// </summary>
    protected HiddenField hfIdModule;
    protected HiddenField hfDeleteModuleQuestion;
    /// <summary>
    /// When a postback arrives with a value here, Page_Load deletes that data part and clears the
    /// field.
    /// </summary>
    protected HiddenField hfIdData;
    protected HiddenField hfDeleteDataQuestion;
    /// <summary>
    /// Id of the linked customer: FillTextboxes fills it from the database, Page_Load links
    /// whatever id it holds on postback through SaveCustomer, and ClearCustomer deletes the link
    /// for it.
    /// </summary>
    protected HiddenField hfCustomerResult;
    protected HiddenField hfDeleteLicenseFileQuestion;
    /// <summary>
    /// Module id read from the header values by FillTextboxes; FillModules compares deleted modules
    /// with it to show the lock image, so FillTextboxes has to run first.
    /// </summary>
    protected HiddenField hfMainModuleId;
    /// <summary>
    /// Id of the linked reseller, handled like hfCustomerResult but through SaveReseller and
    /// ClearReseller.
    /// </summary>
    protected HiddenField hfResellerResult;
    #endregion FIELDS

    /// <summary>
    /// Checked in Page_Load: the customer and reseller linking block runs only while it is 0 and
    /// raises it to 1, so within one page instance that block runs at most once.
    /// </summary>
    int iReqCount;    // number of requests- to avoid repeated execution of code after delete request
    /// <summary>
    /// Per-session frontend taken from Session["DraleLiaFrontend"] at the start of Page_Load; it
    /// supplies the language, the logged-in user and the display converters, so no method here can
    /// run before Page_Load has set it.
    /// </summary>
    DraleLiaFrontend lpwebfrontend;
    /// <summary>
    /// Rebuilt on every FillModules and FillData call around the GridView controls gvModules and
    /// gvData.
    /// </summary>
    GridViewFrame gvfModules;
    GridViewFrame gvfData;
    /// <summary>
    /// Database helper shared by the whole session through Session["dbp"]; methods either open and
    /// close it themselves or use it as the caller left it.
    /// </summary>
    PelteLin.NET.SJDBProperty dbp;
    /// <summary>
    /// Header license values: read by FillTextboxes, written back by Save, and carried between
    /// postbacks in the session under "licValues" plus the set id; this empty collection is
    /// replaced on postback.
    /// </summary>
    LicValues licValues = new LicValues();

    #region METHODS

    /// <summary>
    /// returns the given id as a plain number for use in sql statements
    /// </summary>
    private static string SqlId(string value)
    {
        // Only text that long.TryParse accepts reaches the SQL, rewritten as plain digits;
        // anything else, including null and empty, becomes the SQL keyword NULL. Example: "42"
        // gives "42", " 7 " gives "7", "abc" gives "NULL", so a comparison "= NULL" then matches
        // no row.
        long id;
        if (long.TryParse(value, out id)) return id.ToString();
        return "NULL";
    }

    /// <summary>
    /// method to delete a module by deleting the relevant data in the database
    /// </summary>
    /// <param name="idLicValueGroup">id of the module the will be deleted</param>
    private void DeleteModule(string idLicValueGroup)
    {
        // retVal chains the deletes: each later step runs only if the one before succeeded.
        bool retVal = true;
        try
        {
            // Opens the session connection and starts a transaction so the three deletes commit or
            // roll back together.
            dbp.open("", "");
            dbp.startTransaction();

            // delte tblLicValue
            string sQuery = "delete from tblLicValue where idxLicValuePart in (select idLicValuePart from tblLicValuePart where idxLicValueGroup = " + SqlId(idLicValueGroup) + ")";
            // Values go first, then their parts, then the group, children before the rows they
            // point to; deleting parents first would leave values and parts referring to rows that
            // no longer exist.
            retVal = dbp.execQuery(sQuery);

            // delete tblLicValuePart values
            if (retVal)
            {
                sQuery = "delete from tblLicValuePart where idxLicValueGroup = " + SqlId(idLicValueGroup);
                retVal = dbp.execQuery(sQuery);
            }

            // delete licence values
            if (retVal)
            {
                sQuery = "delete from tblLicValueGroup where idLicValueGroup = " + SqlId(idLicValueGroup);
                retVal = dbp.execQuery(sQuery);
            }

            if (retVal)
            {
                lblInfo.Text = LanguageCollection.getTextForID(lpwebfrontend.userloggedin.getFieldByName("Language").AsString, 473);
                lblInfo.Visible = true;
            }
            else
            {
                // A failed step becomes an exception, so the catch rolls back the whole
                // transaction and shows error text 474.
                throw new Exception("Unable to delete module!");
            }
            dbp.commit();

            // SaveModifiedDate runs after the commit but before the finally closes dbp, because it
            // reads and writes through the same open connection; it is outside the transaction and
            // catches its own errors, so a failure there doesn't undo the delete.
            SaveModifiedDate();
        }
        catch (Exception e)
        {
            dbp.rollback();
            log.Error("LicenseView.DeleteModule causes an exception: ", e);

            lblError.Text = LanguageCollection.getTextForID(lpwebfrontend.userloggedin.getFieldByName("Language").AsString, 474);
            lblError.Visible = true;
        }
        finally
        {
            // Closes only when open, so the finally also works when open itself threw.
            if (dbp.Open) dbp.close();
        }
    }

    /// <summary>
    /// method to delete a data by deleting the relevant data in the database
    /// </summary>
    /// <param name="idLicValuePart">id of the data the will be deleted</param>
    private void DeleteData(string idLicValuePart)
    {
        bool retVal = true;
        try
        {
            dbp.open("", "");
            dbp.startTransaction();

            // delte tblLicValue
            string sQuery = "delete from tblLicValue where idxLicValuePart = " + SqlId(idLicValuePart);
            // Removes the part's values before the part row itself; unlike DeleteModule, the group
            // is kept.
            retVal = dbp.execQuery(sQuery);

            // delete licence values
            if (retVal)
            {
                sQuery = "delete from tblLicValuePart where idLicValuePart = " + SqlId(idLicValuePart);
                retVal = dbp.execQuery(sQuery);
            }

            if (retVal)
            {
                lblInfo.Text = LanguageCollection.getTextForID(lpwebfrontend.userloggedin.getFieldByName("Language").AsString, 475);
                lblInfo.Visible = true;
            }
            else
            {
                throw new Exception("Unable to delete data!");
            }
            // Same pattern as DeleteModule: commit on success, rollback plus error text 476 on any
            // failure, then the modified date is touched.
            dbp.commit();

            SaveModifiedDate();
        }
        catch (Exception e)
        {
            dbp.rollback();
            log.Error("LicenseView.DeleteData causes an exception: ", e);

            lblError.Text = LanguageCollection.getTextForID(lpwebfrontend.userloggedin.getFieldByName("Language").AsString, 476);
            lblError.Visible = true;
        }
        finally
        {
            if (dbp.Open) dbp.close();
        }
    }

    /// <summary>
    /// check the input of the license file information
    /// </summary>
    private bool CheckInput()
    {
        // bReturn turns false on any rule failure, but checking goes on so every message is
        // collected in inputErrors and shown together.
        bool bReturn = true;
        ArrayList inputErrors = new ArrayList();

        try
        {
            log.Debug("LicenseView.CheckInput called...");

            // Each free-text box is passed through DraleLiaFrontend.ValidateString and written
            // back, so Save later stores the returned text, not the raw input.
            tbActivationServerURL.Text = DraleLiaFrontend.ValidateString(tbActivationServerURL.Text);
            tbCheckIntervall.Text = DraleLiaFrontend.ValidateString(tbCheckIntervall.Text);
            tbCustomer.Text = DraleLiaFrontend.ValidateString(tbCustomer.Text);
            tbInternalFlagLicenseFile.Text = DraleLiaFrontend.ValidateString(tbInternalFlagLicenseFile.Text);
            tbManufacturer.Text = DraleLiaFrontend.ValidateString(tbManufacturer.Text);
            tbTolerancePercentage.Text = DraleLiaFrontend.ValidateString(tbTolerancePercentage.Text);

            // The installation code is required only when copy protection is anything but "0". It
            // must then be non-empty and pass IsValidInstCode, checked in that order, so an empty
            // box yields only the "specify.field" message.
            if (ddlCopyProtection.SelectedValue != "0")
            {
                if (String.IsNullOrEmpty(tbInstCode.Text))
                {
                    // Fill the inputErrors-List...
                    inputErrors.Add(LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "specify.field", lblInstCode.Text.Replace(":", "")));
                    bReturn = false;
                    log.Warn("InstCode mustn't be empty!");

                }
                else if (!DraleLiaFrontend.IsValidInstCode(tbInstCode.Text))
                {
                    inputErrors.Add(LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "wrong.type", lblInstCode.Text.Replace(":", ""), LanguageCollection.getTextForID(lpwebfrontend.Language, 258)));
                    bReturn = false;
                    log.Warn("InstCode must be from type hex!");
                }
            }
            else
            {
                // With copy protection "0" the box is emptied, so Save stores an empty
                // installation code.
                tbInstCode.Text = "";
            }

            // Dates are optional. A non-empty value must be accepted by Convert.ToDateTime under
            // the server's current culture, or a "wrong.type" message is added. The parsed value
            // is thrown away, and Save stores the text as typed.
            if (!String.IsNullOrEmpty(tbNextLicenseControl.Text))
            {
                try
                {
                    System.Convert.ToDateTime(tbNextLicenseControl.Text);
                }
                catch (Exception)
                {
                    inputErrors.Add(LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "wrong.type", lblNextLicenseControl.Text.Replace(":", ""), LanguageCollection.getTextForID(lpwebfrontend.Language, 59)));
                    bReturn = false;
                    log.Warn("next license control must be from type date!");
                }
            }

            // Same optional date rule for the end of license control.
            if (!String.IsNullOrEmpty(tbLicenseControlEnds.Text))
            {
                try
                {
                    System.Convert.ToDateTime(tbLicenseControlEnds.Text);
                }
                catch (Exception)
                {
                    inputErrors.Add(LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "wrong.type", lblLicenseControlEnds.Text.Replace(":", ""), LanguageCollection.getTextForID(lpwebfrontend.Language, 59)));
                    bReturn = false;
                    log.Warn("license control ends must be from type date!");
                }
            }
        }
        catch (Exception e)
        {
            // An unexpected exception is reported by its message and fails the check.
            log.Error("LicenseView.CheckInput causes an exception: ", e);
            inputErrors.Add(e.Message);
            bReturn = false;
        }

        // Messages are appended to whatever lblError already holds, separated by "<br />", so an
        // earlier error of the same request stays visible above them.
        if (inputErrors.Count > 0)
        {
            lblError.Visible = true;
            for (int i = 0; i < inputErrors.Count; i++)
            {
                if (!string.IsNullOrEmpty(lblError.Text)) lblError.Text += "<br />";
                lblError.Text += inputErrors[i].ToString();
            }
        }

        return bReturn;
    }

    /// <summary>
    /// store the changed values of the license file information
    /// </summary>
    private void Save()
    {
        log.Debug("Store License File information.");
        // Records whether any value changed, so the modification date is touched only then.
        bool bDateWasChanged = false;
        try
        {
            // Nothing is written when CheckInput fails; its messages are already on lblError.
            if (CheckInput())
            {
                // write values of copy protection...
                licValues.getValue((int)LicParameters.COPYPROTECTION, true).setValue(ddlCopyProtection.SelectedValue);
                licValues.getValue((int)LicParameters.INSTCODE, true).setValue(tbInstCode.Text);
                licValues.getValue((int)LicParameters.MANUFACTURERNAME, true).setValue(tbManufacturer.Text);
                licValues.getValue((int)LicParameters.CUSTOMERNAME, true).setValue(tbCustomer.Text);
                licValues.getValue((int)LicParameters.LICENSEFILEVERSION, true).setValue(tbLicenseFileVersion.Text);

                // license id is shown in hex format but stored as dec format
                string sHex = System.Convert.ToString(System.Convert.ToInt32(tbLicenseFileId.Text, 10), 16);
                sHex = SWUtil.fillString(sHex, '0', 8, true);
                licValues.getValue((int)LicParameters.LICENSEFILEID, true).setValue(sHex);

                licValues.getValue((int)LicParameters.INTERNALFLAGLICENSEFILE, true).setValue(tbInternalFlagLicenseFile.Text);

                // save projectname as description, if available
                string projectname = tbProjectname.Text;
                // if a description is availabe use the id instead
                WebProject project = ASConfiguration.Projects.getProjectByIdOrDesc(projectname);
                // getProjectByIdOrDesc matches either form. When a project is found its ProjectID
                // is stored; otherwise the typed text is stored unchanged. FillTextboxes turns the
                // stored id back into ProjectDescription for display.
                if (project != null) projectname = project.ProjectID;
                licValues.getValue((int)LicParameters.LICENSETYPE, true).setValue(projectname);
                licValues.getValue((int)LicParameters.ACTIVATIONSERVERURL, true).setValue(tbActivationServerURL.Text);

                // licence control information
                licValues.getValue((int)LicParameters.MODEOFLICCONTROL, true).setValue(ddlLicenseControlMode.SelectedValue);
                licValues.getValue((int)LicParameters.NEXTLICENSECONTROL, true).setValue(tbNextLicenseControl.Text);
                // Converts the security level from its display form to the database form, the
                // inverse of the DB2DisplayValue call used when loading.
                licValues.getValue((int)LicParameters.SECURITYLEVEL, true).setValue(lpwebfrontend.DataManipulation.SecurityLevel.Display2DBValue(tbSecurityLevel.Text));
                licValues.getValue((int)LicParameters.MODEOFMANIPULATIONRECOGNITION, true).setValue(ddlModeOfManipulationRecognition.SelectedValue);
                licValues.getValue((int)LicParameters.LICENSECONTROLENDS, true).setValue(tbLicenseControlEnds.Text);

                // we use true/false instead of 1/0
                if (chkManipulationRecognition.Checked)
                {
                    // The three check boxes are stored as the strings "true" or "false", and
                    // loading reads them back with SWUtil.isStrYes.
                    licValues.getValue((int)LicParameters.ENABLEMANIPULATIONRECOGNITION, true).setValue("true");
                }
                else
                {
                    licValues.getValue((int)LicParameters.ENABLEMANIPULATIONRECOGNITION, true).setValue("false");
                }

                if (chkAllowSetVal.Checked)
                {
                    licValues.getValue((int)LicParameters.ALLOWSETVALADDRESS, true).setValue("true");
                }
                else
                {
                    licValues.getValue((int)LicParameters.ALLOWSETVALADDRESS, true).setValue("false");
                }

                if (chkAllowURLChangings.Checked)
                {
                    licValues.getValue((int)LicParameters.ALLOWLOCATIONURLSCHANGINGS, true).setValue("true");
                }
                else
                {
                    licValues.getValue((int)LicParameters.ALLOWLOCATIONURLSCHANGINGS, true).setValue("false");
                }

                // Drop-down selections are stored as their item values, the same strings
                // FillCombos assigns.
                licValues.getValue((int)LicParameters.CONCURRENTUSERSTEP, true).setValue(ddlConcurrentUserStep.SelectedValue);
                licValues.getValue((int)LicParameters.CHECKINTERVALL, true).setValue(tbCheckIntervall.Text);
                licValues.getValue((int)LicParameters.TOLERANCEPERCENTAGE, true).setValue(tbTolerancePercentage.Text);
                licValues.getValue((int)LicParameters.RESELLERNAME, true).setValue(tbReseller.Text);
                licValues.getValue((int)LicParameters.PROJECTVERSION, true).setValue(tbVersion.Text);

                // now we have to search for the id and write it to all values...
                foreach(LicValue lv in licValues)
                {
                    // The first value with a non-empty idxLicValuePart supplies the id that
                    // integrateToFamily receives for the whole collection. The break stops after
                    // that one, and if no value has it the call is skipped.
                    if (!String.IsNullOrEmpty(lv.getFieldByName("idxLicValuePart").AsString))
                    {
                        licValues.integrateToFamily("idxLicValuePart", lv.getFieldByName("idxLicValuePart").AsString);
                        break;
                    }
                }

                // time to check if the date was modified
                foreach (LicValue lv in licValues)
                {
                    // Checked before storing, over the values just set; a single changed value is
                    // enough.
                    if (lv.isChanged())
                    {
                        bDateWasChanged = true;
                        break;
                    }
                }
                
                // time to store the data
                if (licValues.storeCollInDB(dbp))
                {
                    lblInfo.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 457);
                    lblInfo.Visible = true;

                    // Mode "2" shows the lock image right away, as FillTextboxes does on load; any
                    // other mode hides it.
                    if (ddlLicenseControlMode.SelectedValue == "2")
                    {
                        imgLicenseLocked.Visible = true;
                    }
                    else
                    {
                        imgLicenseLocked.Visible = false;
                    }
                }
                else
                {
                    // A failed store becomes an exception so the catch shows error text 456, and
                    // SaveModifiedDate is skipped.
                    throw new Exception("Unable to store license data!");
                }

                if (bDateWasChanged)
                {
                    // Runs only after a successful store and only if something changed.
                    SaveModifiedDate();
                }
            }
        }
        catch (Exception e)
        {
            // Every failure in Save, including the license id conversion, ends here with one
            // generic message; the details go only to the log.
            lblError.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 456);
            lblError.Visible = true;
            log.Error("Unable to store the licence file due to errors:", e);
        }
    }

    /// <summary>
    /// Links the customer in hfCustomerResult to this set's activation by inserting into
    /// tblCustomerInfoWASActivation, taking idxWASActivation from tblLVSActivation. The
    /// existsRecord check keeps repeated calls from inserting twice, which matters because
    /// Page_Load calls this on every postback where hfCustomerResult holds an id, including the one
    /// FillTextboxes put there. It returns false only when an exception is thrown.
    /// </summary>
    private bool SaveCustomer()
    {
        bool bReturn = true;

        try
        {
            log.Debug("Create mapping to customer: " + hlLicCustomer.Text);

            string sQuery;
            if (!dbp.existsRecord("select * from tblCustomerInfoWASActivation where idxCustomerInfo = " + SqlId(hfCustomerResult.Value) + " and idxWASActivation = (select idxWASActivation from tblLVSActivation where idxLicValueSet = " + SqlId(hfIdLicValueSet.Value) + ")"))
            {
                sQuery = "insert into tblCustomerInfoWASActivation (idxCustomerInfo, idxWASActivation) (select " + SqlId(hfCustomerResult.Value) + ", idxWASActivation from tblLVSActivation where idxLicValueSet = " + SqlId(hfIdLicValueSet.Value) + ")";
                dbp.execQuery(sQuery);
            }
        }
        catch (Exception e)
        {
            log.Error("Error while saving changes: ", e);
            bReturn = false;
        }
        return bReturn;
    }
    /// <summary>
    /// Same as SaveCustomer for the id in hfResellerResult. Both write to the same link table;
    /// FillTextboxes tells the two apart only by the customer's AddressType, 1 or empty for
    /// customers and 2 for resellers.
    /// </summary>
    private bool SaveReseller()
    {
        bool bReturn = true;

        try
        {
            log.Debug("Create mapping to reseller: " + tbReseller.Text);

            string sQuery;
            if (!dbp.existsRecord("select * from tblCustomerInfoWASActivation where idxCustomerInfo = " + SqlId(hfResellerResult.Value) + " and idxWASActivation = (select idxWASActivation from tblLVSActivation where idxLicValueSet = " + SqlId(hfIdLicValueSet.Value) + ")"))
            {
                sQuery = "insert into tblCustomerInfoWASActivation (idxCustomerInfo, idxWASActivation) (select " + SqlId(hfResellerResult.Value) + ", idxWASActivation from tblLVSActivation where idxLicValueSet = " + SqlId(hfIdLicValueSet.Value) + ")";
                dbp.execQuery(sQuery);
            }
        }
        catch (Exception e)
        {
            log.Error("Error while saving changes: ", e);
            bReturn = false;
        }
        return bReturn;
    }
    
    /// <summary>
    /// Removes the link between the customer in hfCustomerResult and this set's activation. With an
    /// empty hidden field nothing is deleted and true is returned, and false comes only from an
    /// exception. The click handler clears the controls after success.
    /// </summary>
    private bool ClearCustomer()
    {
        bool bReturn = true;
        String sQuery = "";

        try
        {
            if (!String.IsNullOrEmpty(hfCustomerResult.Value))
            {
                sQuery = "delete from tblCustomerInfoWASActivation where idxCustomerInfo = " + SqlId(hfCustomerResult.Value) + " and idxWASActivation = (select idxWASActivation from tblLVSActivation where idxLicValueSet = " + SqlId(hfIdLicValueSet.Value) + ")";
                dbp.execQuery(sQuery);
            }
        }
        catch (Exception e)
        {
            log.Error("LicenseView.ClearCustomer causes an exception: ", e);
            bReturn = false;
        }
        return bReturn;
    }

    /// <summary>
    /// Same as ClearCustomer for the reseller in hfResellerResult.
    /// </summary>
    private bool ClearReseller()
    {
        bool bReturn = true;
        String sQuery = "";

        try
        {
            if (!String.IsNullOrEmpty(hfResellerResult.Value))
            {
                sQuery = "delete from tblCustomerInfoWASActivation where idxCustomerInfo = " + SqlId(hfResellerResult.Value) + " and idxWASActivation = (select idxWASActivation from tblLVSActivation where idxLicValueSet = " + SqlId(hfIdLicValueSet.Value) + ")";
                dbp.execQuery(sQuery);
            }
        }
        catch (Exception e)
        {
            log.Error("LicenseView.ClearReseller causes an exception: ", e);
            bReturn = false;
        }
        return bReturn;
    }

    /// <summary>
    /// call stored procedure in database
    /// </summary>
    /// <returns></returns>
    private bool CopyLicenseFile()
    {
        // Runs the stored procedure lpCopyLicenseFile on its own SqlConnection with this set's id
        // and the key typed in tbCopyLicenseKey. A scalar result above 0 is taken as the id of the
        // new set, and the browser is redirected to this page for it with cp=true. A null, zero or
        // negative result, or any exception, returns false.
        bool bReturn = true;
        SqlConnection sqlConnection = null;
        try
        {
            // get values of textboxes
            sqlConnection = new SqlConnection(ASConfiguration.ConnectionString);

            SqlCommand cmd = new SqlCommand("lpCopyLicenseFile", sqlConnection);
            cmd.CommandType = CommandType.StoredProcedure;
            // With an empty hidden field the parameter is left out entirely rather than sent as an
            // empty string.
            if (!string.IsNullOrEmpty(hfIdLicValueSet.Value))
                cmd.Parameters.AddWithValue("idLicValueSet", hfIdLicValueSet.Value);
            cmd.Parameters.AddWithValue("Entrykey", tbCopyLicenseKey.Text);

            sqlConnection.Open();

            // execute command and check result
            Object oResult = cmd.ExecuteScalar();
            if (oResult != null)
            {
                int id = System.Convert.ToInt32(oResult);
                if (id > 0)
                {
                    Response.Redirect("LicenseView.aspx?BrimeVikRF_idLicValueSet=" +
                        id + "&cp=true");
                }
                else
                {
                    bReturn = false;
                }
            }
            else
            {
                bReturn = false;
            }
        }
        catch (Exception e)
        {
            log.Error("LicenseView.CopyLicenseFile causes an exception: ", e);
            bReturn = false;
        }
        finally 
        {
            if (sqlConnection != null)
            {
                // The connection is closed in finally on every path, including the redirect.
                sqlConnection.Close();
            }
        }

        return bReturn;
    }

    /// <summary>
    /// delete license file
    /// </summary>
    /// <returns></returns>
    private bool DeleteLicense()
    {
        // Deletes the whole license set in one transaction on the session dbp, from the leaves up:
        // the values of all parts of all groups, then the parts, the groups, the activation links
        // in tblLVSActivation and finally the tblLicValueSet row. Each subquery finds its rows
        // through the groups' idxLicValueSet, so the order matters: once the groups are gone, the
        // values and parts could no longer be found. Only an exception causes the rollback and a
        // false result.
        bool bRet = true;
        DraleLia.LicValueSets hLicValueSets = new DraleLia.LicValueSets();
        try
        {
            dbp.startTransaction();

            // delete license file data
            string sQuery = "delete from tblLicValue where idxLicValuePart in (select P.idLicValuePart from tblLicValuePart P inner join tblLicValueGroup G on P.idxLicValueGroup = G.idLicValueGroup where G.idxLicValueSet = " + SqlId(hfIdLicValueSet.Value) + ")";
            dbp.execQuery(sQuery);

            // delete modules
            sQuery = "delete from tblLicValuePart where idxLicValueGroup in (select G.idLicValueGroup from tblLicValueGroup G where G.idxLicValueSet = " + SqlId(hfIdLicValueSet.Value) + ")";
            dbp.execQuery(sQuery);

            // delete modules
            sQuery = "delete from tblLicValueGroup where idxLicValueSet = " + SqlId(hfIdLicValueSet.Value);
            dbp.execQuery(sQuery);

            // delete WAS activation
            sQuery = "delete from tblLVSActivation where idxLicValueSet = " + SqlId(hfIdLicValueSet.Value);
            dbp.execQuery(sQuery);

            // delete license file
            sQuery = "delete from tblLicValueSet where idLicValueSet = " + SqlId(hfIdLicValueSet.Value);
            dbp.execQuery(sQuery);

            dbp.commit();
        }
        catch (Exception e)
        {
            dbp.rollback();
            bRet = false;
            log.Error("LicenseView.DeleteLicense causes an esception: ", e);
        }
        return bRet;
    }

    /// <summary>
    /// change the stored date of a modification
    /// </summary>
    private void SaveModifiedDate()
    {
        // Re-reads the single tblLicValueSet row of this page and stores it again after marking it
        // changed. No column is set here; whatever storeInRecord writes for a changed record is
        // what updates the row. It uses dbp as it finds it, and DeleteModule and DeleteData call
        // it while their connection is still open. A missing id, a failed read, a count other than
        // one or a failed store each raise an exception that is only logged, so callers never see
        // the failure.
        try
        {
            // read license value set
            string sQuery = "select LVS.* from tblLicValueSet LVS";
            if (!string.IsNullOrEmpty(hfIdLicValueSet.Value))
            {
                sQuery += " where LVS.idLicValueSet = " + SqlId(hfIdLicValueSet.Value);
            }
            else
            {
                throw new Exception("No idLicValueSet found!");
            }

            DraleLia.LicValueSets hLicValueSets = new DraleLia.LicValueSets();
            if (hLicValueSets.readCollFromDB(dbp, sQuery))
            {
                if (hLicValueSets.Count == 1)
                {
                    DraleLia.LicValueSet lvs = hLicValueSets[0] as DraleLia.LicValueSet;
                    lvs.setChanged(true);
                    if (!lvs.storeInRecord(dbp))
                        throw new Exception("Unable to store LicValueSet!");
                }
                else
                {
                    throw new Exception("Read not just one LicValueSet!");
                }
            }
            else
            {
                throw new Exception("Unable to read LicValueSet!");
            }
        }
        catch (Exception e)
        {
            log.Error("Unable to store the modified date due to errors:", e);
        }
    }

    /// <summary>
    /// convert a dos date value to .NET DateTime
    /// </summary>
    public DateTime DosDateToDateTime(long DosDate)
    {
        //extract high and low values
        short hiDos = (short)((DosDate & 0xFFFF0000L) >> 16);
        // hiDos takes bits 16 to 31, the date word, and loDos bits 0 to 15, the time word. The
        // cast to short can make the date word negative for year fields of 64 and above, but the
        // masks below keep only the wanted bits.
        short loDos = (short)(DosDate & 0xFFFFL);

        //extract individual date and time values
        int year = ((hiDos & 0xFE00) >> 9) + 1980;
        // Date word: bits 9 to 15 are years since 1980, bits 5 to 8 the month and bits 0 to 4 the
        // day. Time word: bits 11 to 15 are the hour, 5 to 10 the minute, and 0 to 4 the seconds
        // halved. Example: 0x14C1400F has date word 0x14C1 (year field 10 gives 1990, month 6, day
        // 1) and time word 0x400F (hour 8, minute 0, 15*2 = 30 seconds).
        int month = (hiDos & 0x1E0) >> 5;
        int day = hiDos & 0x01F;
        int hour = (loDos & 0xF800) >> 11;
        int min = (loDos & 0x7E0) >> 5;
        // The doubling means only even seconds can be represented. A zero month or day, or any
        // field out of range, makes the DateTime constructor throw ArgumentOutOfRangeException,
        // which this method doesn't catch.
        int sec = (loDos & 0x001F) * 2;

        //build and return the date object
        return new DateTime(year, month, day, hour, min, sec);
    }

    /// <summary>
    /// fails all labels with the correct texts...
    /// </summary>
    private void FillLabels()
    {
        // Sets every caption from LanguageCollection by numeric text id in lpwebfrontend.Language;
        // the ids are only keys into that collection. CheckInput builds its messages from the
        // texts of lblInstCode and the date labels, so those captions must be set.
        log.Debug("LicenseView.FillLabels called");

        lblHeader.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 490);
        lblInformation.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 372);
        lblHeaderBasicInfo.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 430);
        lblHeaderAdditionalInfo.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 431);
        lblHeaderModules.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 432);
        lblHeaderData.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 433);
        lblProjectname.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 85);
        // The header repeats the project caption.
        lblProjectnameHead.Text = lblProjectname.Text;
        lblCustomer.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 38);
        lblCopyProtection.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 395);
        lblInstCode.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 290);
        lblManufacturer.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 446);
        chkManipulationRecognition.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 434);
        lblModeOfManipulationRecognition.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 435);
        lblInternalFlagLicenseFile.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 436);
        chkAllowSetVal.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 437);
        lblActivationServerURL.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 438);
        chkAllowURLChangings.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 439);
        lblLicenseControlMode.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 440);
        lblLicenseControlEnds.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 441);
        lblNextLicenseControl.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 442);
        lblConcurrentUserStep.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 443);
        lblCheckIntervall.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 444);
        lblTolerancePercentage.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 445);
        lblSecurityLevel.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 451);
        lblLicenseFileId.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 452);
        lblLicenseFileVersion.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 453);
        lblLicenseFileDate.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 454);
        lblVersion.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 493);
        lblReseller.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 492);
        lblFileDescription.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 400);

        imgBtnAddModule.AlternateText = LanguageCollection.getTextForID(lpwebfrontend.Language, 447);
        imgBtnAddData.AlternateText = LanguageCollection.getTextForID(lpwebfrontend.Language, 449);

        imgBtnAddModule.ToolTip = LanguageCollection.getTextForID(lpwebfrontend.Language, 447);
        imgBtnAddData.ToolTip = LanguageCollection.getTextForID(lpwebfrontend.Language, 449);

        // The same text 234 serves several confirmation prompts. Here "(1)" is removed for
        // modules, and " ((3))" is also removed for data; FillTextboxes fills the license file
        // version, which also replaces "(2)" with the file description.
        hfDeleteModuleQuestion.Value = LanguageCollection.getTextForID(lpwebfrontend.Language, 234).Replace("(1)", "");
        hfDeleteDataQuestion.Value = LanguageCollection.getTextForID(lpwebfrontend.Language, 234).Replace("(1)", "").Replace(" ((3))", "");

        // Text ids 72 and 34 are each used twice, once on the main actions and once in the copy
        // section.
        lblSave.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 72);
        lblDoCopyLicense.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 72);
        lblCancel.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 34);
        lblCancelCopy.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 34);
        lblCopyLicense.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 491);
        // "(1)" in text 499 is replaced by an inline magnifying-glass image, so this label holds
        // HTML.
        lblCopyInfo.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 499).Replace("(1)", "<img src=\"pagecontent/img/magnifying_glass_small.png\" alt=\"select a key\" border=\"0\" />");
        lblKey.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 39);
        lblLicCustomer.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 38);
        // These two captions are padded with a space on both sides.
        lblDeleteLicense.Text = " " + LanguageCollection.getTextForID(lpwebfrontend.Language, 236) + " ";
        lblCopyLicenseDesc.Text = " " + LanguageCollection.getTextForID(lpwebfrontend.Language, 39) + " ";
        // These labels get the captions; the matching ...Txt labels receive the dates in
        // FillTextboxes.
        lblLastUpload.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 617);
        lblLastDownload.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 618);
    }

    /// <summary>
    /// fills all grids 
    /// </summary>
    private void FillGrids(int pageIndexModules, string sortExpressionModules, int pageIndexData, string sortExpressionData)
    {
        // Modules are filled before data. Each call reads its own rows, binds its own grid and
        // catches its own errors, so a failure in one leaves only that grid without new data.
        FillModules(pageIndexModules, sortExpressionModules);
        FillData(pageIndexData, sortExpressionData);
    }

    /// <summary>
    /// fills the modules grid
    /// </summary>
    private void FillModules(int pageIndexModules, string sortExpressionModules)
    {
        // Builds the modules grid for this set. The query returns one row per license value of
        // every module, ordered by group. The loop folds consecutive rows of the same
        // idLicValueGroup into one grid row, placing each value by its LVToken at a POS_MODULE
        // index, and adds the finished row when the group id changes and once more after the loop.
        // Any exception is logged and leaves the grid without new data.
        string sQuerry;
        string sIdLicValueSet, strmodifier;
        object[] rowValue = null;
        // Mark whether token 1 (licence count) and token 4 (module type) have been seen for the
        // current group, so the rule joining them runs once both are present, in whichever order
        // they arrive.
        bool bDataFilled = false;
        bool bSystemFilled = false;

        string _id = "";
        System.Data.DataTable productsTable, ordersTable;
        SqlConnection sqlConnection = null;
        log.Debug("LicenseView.FillModules called");
        try
        {
            // read idlicencevalueset
            if (!string.IsNullOrEmpty(hfIdLicValueSet.Value))
            {
                sIdLicValueSet = hfIdLicValueSet.Value;
            }
            else
            {
                // Without an id nothing can be shown; the exception goes to the catch and the grid
                // stays unbound.
                throw new Exception("No idLicValueSet found!");
            }

            gvfModules = new BrimeVik.GridViewFrame(gvModules);
            gvfModules.Grid.AllowPaging = true;
            // The user's GridRowCount sets the page size when it is positive; otherwise the grid
            // shows 25 rows.
            if (lpwebfrontend.userloggedin.getFieldByName("GridRowCount").AsInteger > 0)
                gvfModules.Grid.PageSize = lpwebfrontend.userloggedin.getFieldByName("GridRowCount").AsInteger;
            else
                gvfModules.Grid.PageSize = 25;

            SqlDataAdapter sqlOrders;

            // Define ALL for Query above Created Columns
            DataField df = new DataField("idLicValueSet", "idLicValueSet", (int)ColumnType.TYPE_COL_DATA, System.TypeCode.Int32, false, true, false);
            // DataFields describe the grid columns for GridViewFrame: caption, source column, type
            // and flags. ModuleId is a link to ModuleView.aspx, and ModuleType, ValidUntilDay,
            // Demo, ActivationState, Image and delete get DataManipulation converters for display.
            gvfModules.DataFields.Add(df);
            df = new DataField("idLicValueGroup", "idLicValueGroup", (int)ColumnType.TYPE_COL_DATA, System.TypeCode.Int32, false, true, false);
            gvfModules.DataFields.Add(df);
            df = new DataField(LanguageCollection.getTextForID(lpwebfrontend.Language, 458), "ModuleId", (int)ColumnType.TYPE_COL_LINK, System.TypeCode.String, true, true, "", "ModuleView.aspx", false, true);
            gvfModules.DataFields.Add(df);
            df = new DataField(LanguageCollection.getTextForID(lpwebfrontend.Language, 459), "Desciption", (int)ColumnType.TYPE_COL_DATA, System.TypeCode.String, true, true, true);
            gvfModules.DataFields.Add(df);
            df = new DataField(LanguageCollection.getTextForID(lpwebfrontend.Language, 460), "NumberOfLicenses", (int)ColumnType.TYPE_COL_DATA, System.TypeCode.String, true);
            gvfModules.DataFields.Add(df);
            df = new DataField(LanguageCollection.getTextForID(lpwebfrontend.Language, 461), "ModuleType", (int)ColumnType.TYPE_COL_DATA, System.TypeCode.String, false);
            df.ManipulationData = lpwebfrontend.DataManipulation.ModuleType;
            gvfModules.DataFields.Add(df);
            df = new DataField(LanguageCollection.getTextForID(lpwebfrontend.Language, 462), "ValidUntilDay", (int)ColumnType.TYPE_COL_DATA, System.TypeCode.DateTime, true);
            df.ManipulationData = lpwebfrontend.DataManipulation.Date;
            gvfModules.DataFields.Add(df);
            df = new DataField(LanguageCollection.getTextForID(lpwebfrontend.Language, 463), "ValidDays", (int)ColumnType.TYPE_COL_DATA, System.TypeCode.String, true);
            gvfModules.DataFields.Add(df);
            df = new DataField(LanguageCollection.getTextForID(lpwebfrontend.Language, 464), "Demo", "pagecontent/img/grid_column/", lpwebfrontend.DataManipulation.YesOnly, true);
            gvfModules.DataFields.Add(df);
            df = new DataField(LanguageCollection.getTextForID(lpwebfrontend.Language, 465), "InternalFlag", (int)ColumnType.TYPE_COL_DATA, System.TypeCode.String, true);
            gvfModules.DataFields.Add(df);
            df = new DataField(LanguageCollection.getTextForID(lpwebfrontend.Language, 466), "ActivationState", (int)ColumnType.TYPE_COL_DATA, System.TypeCode.String, false);
            df.ManipulationData = lpwebfrontend.DataManipulation.ActivationState;
            gvfModules.DataFields.Add(df);
            df = new DataField("", "Image", "pagecontent/img/grid_column/", lpwebfrontend.DataManipulation.Image, false);
            gvfModules.DataFields.Add(df);
            // The delete column reads the row's "delete" value, which the loop sets to "1" for
            // every module and empties for modules flagged deleted.
            df = new DataField("", "delete", "pagecontent/img/grid_column/", lpwebfrontend.DataManipulation.DeleteItemImage, "deleteModule", false);
            gvfModules.DataFields.Add(df);

            // Selects values of type-1 parts in type-1 groups of this set, joined through the
            // activation to pick control rows from tblLVSCtrl: the rows for the activation's
            // project when any exist, otherwise the '*' rows. Only values with a visible control
            // row are kept, plus token 11 in every case, so the deleted flag always reaches the
            // loop.
            sQuerry =  "select LVS.idLicValueSet, LVG.idLicValueGroup, LVG.ModuleId, LV.LVToken, LV.LVValue, LV.LVChangeValue, LV.Modifier, LV.IsVisible, LV.IsSystem, LVSC.IsVisible as ContrIsVisible, LVSC.IsInternal, LVSC.IsReadOnly, LVSC.Datatype, LVSC.Caption ";
            sQuerry += "from tblLicValue LV ";
            sQuerry += "inner join tblLicValuePart LVP on LV.idxLicValuePart = LVP.idLicValuePart and LVP.Parttype = @Parttype ";
            sQuerry += "inner join tblLicValueGroup LVG on LVP.idxLicValueGroup = LVG.idLicValueGroup and LVG.Grouptype = @Grouptype ";
            sQuerry += "inner join tblLicValueSet LVS on LVG.idxLicValueSet = LVS.idLicValueSet ";
            // This branch always runs here, since an empty id was rejected above, and the
            // tblLVSCtrl join needs the Act alias it adds.
            if (!string.IsNullOrEmpty(hfIdLicValueSet.Value))
            {
                sQuerry += "inner join tblLVSActivation LVA on LVA.idxLicValueSet = LVS.idLicValueSet and LVS.idLicValueSet = @Id ";
                sQuerry += "inner join tblWASActivation Act on Act.idWASActivation = LVA.idxWASActivation ";
            }
            sQuerry += "left join tblLVSCtrl LVSC on LVSC.Grouptype = LVG.Grouptype ";
	        sQuerry += "and LVSC.Projectname = IsNull((select distinct(Projectname) from tblLVSCtrl where Projectname = Act.Projectname), '*') ";
	        sQuerry += "and LVSC.Parttype = LVP.Parttype and LVSC.Token = LV.LVToken ";
            sQuerry += "where (ISNULL(LVSC.IsVisible, 0) = 1 or LV.LVToken in (11))";
            // Ordering by idLicValueGroup keeps each module's values together, which the folding
            // loop depends on; Sortorder orders the values within a module.
            sQuerry += "order by LVG.idLicValueGroup, LVSC.Sortorder";
           
            sqlConnection = new SqlConnection(ASConfiguration.ConnectionString);
            sqlConnection.Open();
            // IntegrateSearchNSortInSQL is given the sort expression and the key "lv_m"; its
            // fourth argument is true only when the requested page differs from the grid's current
            // one.
            sqlOrders = new SqlDataAdapter(lpwebfrontend.IntegrateSearchNSortInSQL(sQuerry, "", sortExpressionModules, (pageIndexModules == gvModules.PageIndex ? false : true), "lv_m", ""), sqlConnection);
            sqlOrders.SelectCommand.Parameters.Clear();
            // Values are bound as parameters: @Id is the set id, and part and group type "1"
            // select modules.
            sqlOrders.SelectCommand.Parameters.AddWithValue("Id", sIdLicValueSet);
            sqlOrders.SelectCommand.Parameters.AddWithValue("Parttype", "1");
            sqlOrders.SelectCommand.Parameters.AddWithValue("Grouptype", "1");

            productsTable = new System.Data.DataTable();
            sqlOrders.Fill(productsTable);

            // now we have to step through the data
            ordersTable = new System.Data.DataTable();
            ordersTable.Columns.Add(new DataColumn("idLicValueGroup"));
            ordersTable.Columns.Add(new DataColumn("ModuleId"));
            ordersTable.Columns.Add(new DataColumn("Desciption"));
            ordersTable.Columns.Add(new DataColumn("NumberOfLicenses"));
            ordersTable.Columns.Add(new DataColumn("ModuleType"));
            ordersTable.Columns.Add(new DataColumn("ValidUntilDay"));
            ordersTable.Columns.Add(new DataColumn("ValidDays"));
            ordersTable.Columns.Add(new DataColumn("Demo"));
            ordersTable.Columns.Add(new DataColumn("InternalFlag"));
            ordersTable.Columns.Add(new DataColumn("ActivationState"));
            ordersTable.Columns.Add(new DataColumn("Image"));
            ordersTable.Columns.Add(new DataColumn("delete"));
            ordersTable.Columns.Add(new DataColumn("idLicValueSet"));

            for (int i = 0; i < productsTable.Rows.Count; i++)
            {
                // The first row starts the first module; _id tracks the group currently being
                // filled.
                if (string.IsNullOrEmpty(_id))
                {
                    _id = productsTable.Rows[i]["idLicValueGroup"].ToString();
                    bDataFilled = false;
                    bSystemFilled = false;

                    // create first row...
                    rowValue = new object[ordersTable.Columns.Count];
                    // Every module row starts with its group id, module id, set id and delete set
                    // to "1"; token 11 may clear delete later.
                    rowValue[POS_MODULE_idLicValueGroup] = _id;
                    rowValue[POS_MODULE_ModuleId] = productsTable.Rows[i]["ModuleId"].ToString();
                    rowValue[POS_MODULE_delete] = "1";
                    rowValue[POS_MODULE_idLicValueSet] = hfIdLicValueSet.Value;
                }
                else
                {
                    // A changed group id closes the previous module: its row is added and a fresh
                    // one is started.
                    if (_id != productsTable.Rows[i]["idLicValueGroup"].ToString())
                    {
                        // attention - new row of order...
                        _id = productsTable.Rows[i]["idLicValueGroup"].ToString();

                        // add row to table...
                        ordersTable.Rows.Add(rowValue);

                        // create column according to database- line
                        bDataFilled = false;
                        bSystemFilled = false;
                        rowValue = new object[ordersTable.Columns.Count];
                        rowValue[POS_MODULE_idLicValueGroup] = _id;
                        rowValue[POS_MODULE_ModuleId] = productsTable.Rows[i]["ModuleId"].ToString();
                        rowValue[POS_MODULE_delete] = "1";
                        rowValue[POS_MODULE_idLicValueSet] = hfIdLicValueSet.Value;
                    }
                }


                // Each token fills one column. For most tokens a Modifier that is neither empty
                // nor "0" selects LVChangeValue, and otherwise LVValue is used. Tokens without a
                // case are ignored.
                switch (productsTable.Rows[i]["LVToken"].ToString())
                {
                    case "1": // number of licenses
                        {
                            if (productsTable.Rows[i]["Modifier"].ToString() != string.Empty && productsTable.Rows[i]["Modifier"].ToString() != "0")
                            {
                                rowValue[POS_MODULE_NumberOfLicenses] = productsTable.Rows[i]["LVChangeValue"];
                            }
                            else
                            {
                                rowValue[POS_MODULE_NumberOfLicenses] = productsTable.Rows[i]["LVValue"];
                            }
                            bDataFilled = true;

                            // string empty always if is system
                            if (bSystemFilled && (rowValue[POS_MODULE_ModuleType].ToString() == "4" || rowValue[POS_MODULE_ModuleType].ToString().ToLower() == "y"))
                            {
                                if (SWUtil.isStrYes(rowValue[POS_MODULE_NumberOfLicenses].ToString()))
                                {
                                    rowValue[POS_MODULE_NumberOfLicenses] = "";
                                    rowValue[POS_MODULE_ModuleType] = LanguageCollection.getTextForID(lpwebfrontend.Language, 231);
                                }
                                else
                                {
                                    rowValue[POS_MODULE_NumberOfLicenses] = "";
                                    rowValue[POS_MODULE_ModuleType] = LanguageCollection.getTextForID(lpwebfrontend.Language, 232);
                                }
                            }
                        }
                        break;
                    case "2": // valid until day
                        {
                            if (productsTable.Rows[i]["Modifier"].ToString() != string.Empty && productsTable.Rows[i]["Modifier"].ToString() != "0")
                            {
                                rowValue[POS_MODULE_ValidUntilDay] = productsTable.Rows[i]["LVChangeValue"];
                            }
                            else if (!string.IsNullOrEmpty(productsTable.Rows[i]["LVValue"].ToString()))
                            {
                                rowValue[POS_MODULE_ValidUntilDay] = productsTable.Rows[i]["LVValue"];
                            }
                            // Dates are cut to their first 10 characters. A non-empty value
                            // shorter than that makes Substring throw, which sends FillModules
                            // into its catch.
                            if (rowValue[POS_MODULE_ValidUntilDay] != null && !string.IsNullOrEmpty(rowValue[POS_MODULE_ValidUntilDay].ToString()))
                            {
                                rowValue[POS_MODULE_ValidUntilDay] = rowValue[POS_MODULE_ValidUntilDay].ToString().Substring(0, 10);
                            }
                        }
                        break;
                    case "3": // demo
                        {
                            if (productsTable.Rows[i]["Modifier"].ToString() != string.Empty && productsTable.Rows[i]["Modifier"].ToString() != "0")
                            {
                                rowValue[POS_MODULE_Demo] = productsTable.Rows[i]["LVChangeValue"];
                            }
                            else
                            {
                                rowValue[POS_MODULE_Demo] = productsTable.Rows[i]["LVValue"];
                            }
                        }
                        break;
                    case "4": // module type
                        {
                            if (productsTable.Rows[i]["Modifier"].ToString() != string.Empty && productsTable.Rows[i]["Modifier"].ToString() != "0")
                            {
                                rowValue[POS_MODULE_ModuleType] = productsTable.Rows[i]["LVChangeValue"];
                            }
                            else
                            {
                                rowValue[POS_MODULE_ModuleType] = productsTable.Rows[i]["LVValue"];
                            }
                            bSystemFilled = true;

                            // string empty always if is system
                            if (bDataFilled && (rowValue[POS_MODULE_ModuleType].ToString() == "4" || rowValue[POS_MODULE_ModuleType].ToString().ToLower() == "y"))
                            {
                                if (SWUtil.isStrYes(rowValue[POS_MODULE_NumberOfLicenses].ToString()))
                                {
                                    rowValue[POS_MODULE_NumberOfLicenses] = "";
                                    rowValue[POS_MODULE_ModuleType] = LanguageCollection.getTextForID(lpwebfrontend.Language, 231);
                                }
                                else
                                {
                                    rowValue[POS_MODULE_NumberOfLicenses] = "";
                                    rowValue[POS_MODULE_ModuleType] = LanguageCollection.getTextForID(lpwebfrontend.Language, 232);
                                }
                            }
                        }
                        break;
                    case "5": // valid days
                        {
                            if (productsTable.Rows[i]["Modifier"].ToString() != string.Empty && productsTable.Rows[i]["Modifier"].ToString() != "0")
                            {
                                rowValue[POS_MODULE_ValidDays] = productsTable.Rows[i]["LVChangeValue"];
                            }
                            else
                            {
                                rowValue[POS_MODULE_ValidDays] = productsTable.Rows[i]["LVValue"];
                            }
                        }
                        break;
                    case "6": // valid until day, used if not set yet
                        {
                            // Token 6 fills the date only if token 2 hasn't. Because a non-empty
                            // token 2 overwrites the column in either branch, token 2 wins
                            // whichever row comes first.
                            if (rowValue[POS_MODULE_ValidUntilDay] == null || string.IsNullOrEmpty(rowValue[POS_MODULE_ValidUntilDay].ToString()))
                            {
                                if (productsTable.Rows[i]["Modifier"].ToString() != string.Empty && productsTable.Rows[i]["Modifier"].ToString() != "0")
                                {
                                    rowValue[POS_MODULE_ValidUntilDay] = productsTable.Rows[i]["LVChangeValue"];
                                }
                                else
                                {
                                    rowValue[POS_MODULE_ValidUntilDay] = productsTable.Rows[i]["LVValue"];
                                }
                                if (!string.IsNullOrEmpty(rowValue[POS_MODULE_ValidUntilDay].ToString()))
                                {
                                    rowValue[POS_MODULE_ValidUntilDay] = rowValue[POS_MODULE_ValidUntilDay].ToString().Substring(0, 10);
                                }
                            }
                        }
                        break;
                    case "7": // description
                        {
                            if (productsTable.Rows[i]["Modifier"].ToString() != string.Empty && productsTable.Rows[i]["Modifier"].ToString() != "0")
                            {
                                rowValue[POS_MODULE_Desciption] = productsTable.Rows[i]["LVChangeValue"];
                            }
                            else
                            {
                                rowValue[POS_MODULE_Desciption] = productsTable.Rows[i]["LVValue"];
                            }
                        }
                        break;
                    case "9": // internal flag
                        {
                            if (productsTable.Rows[i]["Modifier"].ToString() != string.Empty && productsTable.Rows[i]["Modifier"].ToString() != "0")
                            {
                                rowValue[POS_MODULE_InternalFlag] = productsTable.Rows[i]["LVChangeValue"];
                            }
                            else
                            {
                                rowValue[POS_MODULE_InternalFlag] = productsTable.Rows[i]["LVValue"];
                            }
                            // Values of two or more characters lose their first and last
                            // character, so "xABCx" becomes "ABC" and "ab" becomes an empty
                            // string; shorter values are kept.
                            if (rowValue[POS_MODULE_InternalFlag].ToString().Length >= 2)
                            {
                                rowValue[POS_MODULE_InternalFlag] = rowValue[POS_MODULE_InternalFlag].ToString().Substring(1, rowValue[POS_MODULE_InternalFlag].ToString().Length - 2);
                            }
                        }
                        break;
                    case "10": // activation state
                        {
                            if (productsTable.Rows[i]["Modifier"].ToString() != string.Empty && productsTable.Rows[i]["Modifier"].ToString() != "0")
                            {
                                rowValue[POS_MODULE_ActivationState] = productsTable.Rows[i]["LVChangeValue"];
                            }
                            else
                            {
                                rowValue[POS_MODULE_ActivationState] = productsTable.Rows[i]["LVValue"];
                            }
                        }
                        break;
                    case "11": // module deleted
                        {
                            // Unlike the other tokens, the deleted flag defaults to LVChangeValue
                            // and takes LVValue when Modifier is set.
                            strmodifier = productsTable.Rows[i]["LVChangeValue"].ToString();
                            if (productsTable.Rows[i]["Modifier"].ToString() != string.Empty && productsTable.Rows[i]["Modifier"].ToString() != "0")
                            {
                                strmodifier = productsTable.Rows[i]["LVValue"].ToString();
                            }
                            // A flag of "1" shows the deleted image and removes the delete action.
                            // If the deleted module is the main one in hfMainModuleId, filled
                            // earlier by FillTextboxes, the lock image is shown too.
                            if (strmodifier == "1")
                            {
                                rowValue[POS_MODULE_Image] = "1";
                                rowValue[POS_MODULE_delete] = "";
                                if (rowValue[POS_MODULE_ModuleId].ToString() == hfMainModuleId.Value)
                                {
                                    imgLicenseLocked.Visible = true;
                                }
                            }
                            else
                            {
                                rowValue[POS_MODULE_Image] = "";
                            }
                        }
                        break;
                }
            }

            // create the last row...
            if (rowValue != null)
                ordersTable.Rows.Add(rowValue);

            // By now the last module has been added as well; an empty result leaves rowValue null
            // and ordersTable without rows.
            gvfModules.Grid.DataSource = ordersTable;

            // generate new columns
            gvfModules.GenerateColumns();
            // Columns are generated from DataFields after the data source is set, and the page
            // index is applied before DataBind so the requested page is rendered.
            gvfModules.Grid.PageIndex = pageIndexModules;
            gvfModules.Grid.DataBind();
            gvfModules.Grid.EditRowStyle.CssClass = "Basic_EditItem";
            gvfModules.Grid.RowStyle.CssClass = "Basic_Item";
            gvfModules.Grid.AlternatingRowStyle.CssClass = "Basic_AlternateItem";
            gvfModules.Grid.HeaderStyle.CssClass = "Basic_Header";
            gvfModules.Grid.FooterStyle.CssClass = "Basic_Footer";
            gvfModules.Grid.PagerStyle.CssClass = "Basic_Pager";
        }
        catch (Exception e)
        {
            log.Error("LicenseView.FillModules causes an exception: ", e);
        }
        finally
        {
            if (sqlConnection != null)
            {
                sqlConnection.Close();
            }
        }
    }

    /// <summary>
    /// fills the data grid
    /// </summary>
    private void FillData(int pageIndexData, string sortExpressionData)
    {
        // Builds the data grid: one row per license value of the set's type-2 parts in type-2
        // groups, with no folding. The Parameter column is the part's own Partname when non-empty,
        // else the control row's caption.
        string sQuerry, sIdLicValueSet;
        object[] rowValue = null;

        System.Data.DataTable productsTable, ordersTable;
        SqlConnection sqlConnection = null;
        log.Debug("LicenseView.FillData called");
        try
        {
            // read idlicencevalueset
            if (!string.IsNullOrEmpty(hfIdLicValueSet.Value))
            {
                sIdLicValueSet = hfIdLicValueSet.Value;
            }
            else
            {
                throw new Exception("No idLicValueSet found!");
            }

            gvfData = new BrimeVik.GridViewFrame(gvData);
            gvfData.Grid.AllowPaging = true;
            if (lpwebfrontend.userloggedin.getFieldByName("GridRowCount").AsInteger > 0)
                gvfData.Grid.PageSize = lpwebfrontend.userloggedin.getFieldByName("GridRowCount").AsInteger;
            else
                gvfData.Grid.PageSize = 25;

            SqlDataAdapter sqlOrders;

            // Define ALL for Query above Created Columns
            DataField df = new DataField("idLicValueSet", "idLicValueSet", (int)ColumnType.TYPE_COL_DATA, System.TypeCode.Int32, false, true, true);
            gvfData.DataFields.Add(df);
            df = new DataField("idLicValueGroup", "idLicValueGroup", (int)ColumnType.TYPE_COL_DATA, System.TypeCode.Int32, false, true, true);
            gvfData.DataFields.Add(df);
            df = new DataField("idLicValuePart", "idLicValuePart", (int)ColumnType.TYPE_COL_DATA, System.TypeCode.Int32, false, true, true);
            gvfData.DataFields.Add(df);
            df = new DataField(LanguageCollection.getTextForID(lpwebfrontend.Language, 477), "Parameter", (int)ColumnType.TYPE_COL_LINK, System.TypeCode.String, true, true, "", "DataView.aspx", false, true);
            gvfData.DataFields.Add(df);
            df = new DataField(LanguageCollection.getTextForID(lpwebfrontend.Language, 478), "Value", (int)ColumnType.TYPE_COL_DATA, System.TypeCode.String, true);
            gvfData.DataFields.Add(df);
            df = new DataField(LanguageCollection.getTextForID(lpwebfrontend.Language, 479), "VisibleInLicenseViewer", "pagecontent/img/grid_column/", lpwebfrontend.DataManipulation.YesNo, true);
            gvfData.DataFields.Add(df);
            df = new DataField("", "delete", "pagecontent/img/grid_column/", lpwebfrontend.DataManipulation.DeleteItemImage, "deleteData", false);
            gvfData.DataFields.Add(df);

            sQuerry =  "select LVS.idLicValueSet, LVG.idLicValueGroup, LVP.idLicValuePart, LV.LVValue, LV.LVChangeValue, LV.isVisible, LV.Modifier, ";
            sQuerry += "Caption = case when IsNull(LVP.Partname, '') = N'' then LVSC.Caption else LVP.Partname end ";
            sQuerry += "from tblLicValue LV ";
            sQuerry += "inner join tblLicValuePart LVP on LV.idxLicValuePart = LVP.idLicValuePart and LVP.Parttype = @Parttype ";
            sQuerry += "inner join tblLicValueGroup LVG on LVP.idxLicValueGroup = LVG.idLicValueGroup and LVG.Grouptype = @Grouptype ";
            sQuerry += "inner join tblLicValueSet LVS on LVG.idxLicValueSet = LVS.idLicValueSet ";
            // Always true here, since an empty id was rejected above.
            if (hfIdLicValueSet.Value != "")
            {
                sQuerry += "inner join tblLVSActivation LVA on LVA.idxLicValueSet = LVS.idLicValueSet and LVS.idLicValueSet = @Id ";
                sQuerry += "inner join tblWASActivation Act on Act.idWASActivation = LVA.idxWASActivation ";
            }
            sQuerry += "left join tblLVSCtrl LVSC on LVSC.Grouptype = LVG.Grouptype ";
	        sQuerry += "and LVSC.Projectname = IsNull((select distinct(Projectname) from tblLVSCtrl where Projectname = Act.Projectname), '*')";
	        sQuerry += "and LVSC.Parttype = LVP.Parttype and LVSC.Token = LV.LVToken ";
            // Here the visibility test is part of the left join, not a WHERE clause. Values
            // without a visible control row still appear with the control columns null, so their
            // caption comes only from Partname and may be empty.
            sQuerry += "and ISNULL(LVSC.IsVisible, 0) = 1 ";
            sQuerry += "order by LVG.idLicValueGroup, LVSC.Sortorder";

            sqlConnection = new SqlConnection(ASConfiguration.ConnectionString);
            sqlConnection.Open();
            sqlOrders = new SqlDataAdapter(lpwebfrontend.IntegrateSearchNSortInSQL(sQuerry, "", sortExpressionData, (pageIndexData == gvData.PageIndex ? false : true), "lv_d", ""), sqlConnection);

            sqlOrders.SelectCommand.Parameters.Clear();
            sqlOrders.SelectCommand.Parameters.AddWithValue("Id", sIdLicValueSet);
            // Part and group type "2" select data entries.
            sqlOrders.SelectCommand.Parameters.AddWithValue("Parttype", "2");
            sqlOrders.SelectCommand.Parameters.AddWithValue("Grouptype", "2");
            
            productsTable = new System.Data.DataTable();

            sqlOrders.Fill(productsTable);

            // now we have to step through the data
            ordersTable = new System.Data.DataTable();
            // The column order fixes the rowValue indexes below: 0 part id, 1 Parameter, 2 Value,
            // 3 visibility, 4 delete, 5 set id, 6 group id.
            ordersTable.Columns.Add(new DataColumn("idLicValuePart"));
            ordersTable.Columns.Add(new DataColumn("Parameter"));
            ordersTable.Columns["Parameter"].Caption = LanguageCollection.getTextForID(lpwebfrontend.Language, 477);
            ordersTable.Columns.Add(new DataColumn("Value"));
            ordersTable.Columns["Value"].Caption = LanguageCollection.getTextForID(lpwebfrontend.Language, 478);
            ordersTable.Columns.Add(new DataColumn("VisibleInLicenseViewer"));
            ordersTable.Columns["VisibleInLicenseViewer"].Caption = LanguageCollection.getTextForID(lpwebfrontend.Language, 479);
            ordersTable.Columns.Add(new DataColumn("delete"));
            ordersTable.Columns.Add(new DataColumn("idLicValueSet"));
            ordersTable.Columns.Add(new DataColumn("idLicValueGroup"));

            for (int i = 0; i < productsTable.Rows.Count; i++)
            {
                // create new row
                rowValue = new object[ordersTable.Columns.Count];
                rowValue[0] = productsTable.Rows[i]["idLicValuePart"].ToString();
                rowValue[1] = productsTable.Rows[i]["Caption"].ToString();

                // not seldomly empty?
                if (productsTable.Rows[i]["Modifier"].ToString() != string.Empty && productsTable.Rows[i]["Modifier"].ToString() != "0")
                {
                    // Same Modifier rule as the modules grid: a Modifier other than empty or "0"
                    // shows LVChangeValue.
                    rowValue[2] = productsTable.Rows[i]["LVChangeValue"];
                }
                else
                {
                    rowValue[2] = productsTable.Rows[i]["LVValue"];
                }

                rowValue[3] = productsTable.Rows[i]["isVisible"].ToString();
                // if value is not set, we want an 0
                if (String.IsNullOrEmpty(rowValue[3].ToString()))
                {
                    rowValue[3] = "0";
                }
                // Every data row gets the delete action, and the set and group ids are carried for
                // the row.
                rowValue[4] = "1";
                rowValue[5] = hfIdLicValueSet.Value;
                rowValue[6] = productsTable.Rows[i]["idLicValueGroup"].ToString();
                ordersTable.Rows.Add(rowValue);
            }

            gvfData.Grid.DataSource = ordersTable;

            // generate new columns
            gvfData.GenerateColumns();
            gvfData.Grid.PageIndex = pageIndexData;
            gvfData.Grid.DataBind();
            gvfData.Grid.EditRowStyle.CssClass = "Basic_EditItem";
            gvfData.Grid.RowStyle.CssClass = "Basic_Item";
            gvfData.Grid.AlternatingRowStyle.CssClass = "Basic_AlternateItem";
            gvfData.Grid.HeaderStyle.CssClass = "Basic_Header";
            gvfData.Grid.FooterStyle.CssClass = "Basic_Footer";
            gvfData.Grid.PagerStyle.CssClass = "Basic_Pager";
        }
        catch (Exception e)
        {
            log.Error("LicenseView.FillData causes an exception: ", e);
        }
        finally
        {
            if (sqlConnection != null)
            {
                sqlConnection.Close();
            }
        }
    }

    /// <summary>
    /// fills the comboboxes with the correct values...
    /// </summary>
    private void FillCombos()
    {
        // Concurrent User Step
        ddlConcurrentUserStep.Items.Clear();
        // Each list is cleared first, so a repeated call doesn't duplicate items. Item values are
        // the strings stored in the license values, and FillTextboxes selects by them, so this
        // method has to run before it.
        ddlConcurrentUserStep.Items.Add(new ListItem(LanguageCollection.getTextForID(lpwebfrontend.Language, 2590), "0"));
        ddlConcurrentUserStep.Items.Add(new ListItem(LanguageCollection.getTextForID(lpwebfrontend.Language, 2591), "1"));

        // Copy Protection
        ddlCopyProtection.Items.Clear();
        // The number of copy-protection entries comes from the app setting NumberOfInstCodes, with
        // 13 passed as the default. The loop is inclusive, so 13 gives 14 items with values "0" to
        // "13" and captions from text ids 2550 to 2563.
        int maxInstCode = SWUtil.getAppConfig("NumberOfInstCodes", 13);
        for (int i = 0; i <= maxInstCode; i++)
        {
            ddlCopyProtection.Items.Add(new ListItem(LanguageCollection.getTextForID(lpwebfrontend.Language, 2550 + i), i.ToString()));
        }

        // mode of license control
        ddlLicenseControlMode.Items.Clear();
        // Values "0" to "3"; "2" is the mode for which Save and FillTextboxes show the lock image.
        ddlLicenseControlMode.Items.Add(new ListItem(LanguageCollection.getTextForID(lpwebfrontend.Language, 2570), "0"));
        ddlLicenseControlMode.Items.Add(new ListItem(LanguageCollection.getTextForID(lpwebfrontend.Language, 2571), "1"));
        ddlLicenseControlMode.Items.Add(new ListItem(LanguageCollection.getTextForID(lpwebfrontend.Language, 2572), "2"));
        ddlLicenseControlMode.Items.Add(new ListItem(LanguageCollection.getTextForID(lpwebfrontend.Language, 2573), "3"));

        // mode of manipulation reaction
        ddlModeOfManipulationRecognition.Items.Clear();
        ddlModeOfManipulationRecognition.Items.Add(new ListItem(LanguageCollection.getTextForID(lpwebfrontend.Language, 2580), "0"));
        ddlModeOfManipulationRecognition.Items.Add(new ListItem(LanguageCollection.getTextForID(lpwebfrontend.Language, 2581), "1"));
        ddlModeOfManipulationRecognition.Items.Add(new ListItem(LanguageCollection.getTextForID(lpwebfrontend.Language, 2582), "2"));
    }

    /// <summary>
    /// fills the textboxes with the correct values
    /// </summary>
    /// <param name="copied">license file was copied or not</param>
    private void FillTextboxes(bool copied)
    {
		// Loads the page state for the set in hfIdLicValueSet: file description, linked customer
		// and reseller, activation key, the header values into licValues and the controls, and the
		// last upload and download times. FillCombos must have filled the drop-downs first,
		// because setting SelectedValue to a value not in the list throws. That exception, like
		// any other, is logged and stops the remaining steps. With copied set, a stored customer
		// name that differs from the linked customer is replaced and saved at once through Save.
		string sQuerry;
		string sIdLicValueSet;
		string sDate;

        DraleLia.LicValue hLicValue;
        DraleLia.CustomerInfos hCustomerInfos = new DraleLia.CustomerInfos();
        DraleLia.CustomerInfo hCustomerInfo;
        DraleLia.WASActivations hWASActivations = new DraleLia.WASActivations();
        DraleLia.WASActivation hWASActivation;

        log.Debug("LicenseView.FillTextboxes called");
        try
        {
            // read idlicensevalueset
            if (!string.IsNullOrEmpty(hfIdLicValueSet.Value))
            {
                // The id is normalized through SqlId once and concatenated into all queries below.
                sIdLicValueSet = SqlId(hfIdLicValueSet.Value);
            }
            else
            {
                throw new Exception("No idLicValueSet found!");
            }

            // fill file description
            if (!string.IsNullOrEmpty(hfIdLicValueSet.Value))
            {
                sQuerry = "select LVSName from tblLicValueSet where idLicValueSet = " + sIdLicValueSet;
                // getStr reads the set's LVSName into the description label.
                lblFileDescriptionTxt.Text = dbp.getStr(sQuerry, "LVSName");
            }

            // read customer
            if (!string.IsNullOrEmpty(hfIdLicValueSet.Value))
            {
                // Customers are customer-info rows linked to this set's activation whose
                // AddressType is 1 or null; AddressType 2 is read later as the reseller.
                sQuerry = "select CI.* from tblCustomerInfo CI inner join tblCustomerInfoWASActivation CIA on CIA.idxCustomerInfo = CI.idCustomerInfo inner join tblLVSActivation LVSA on LVSA.idxWASActivation = CIA.idxWASActivation where LVSA.idxLicValueSet = " + sIdLicValueSet + " and isnull(CI.AddressType, 1) = 1";
            }
            else
            {
                throw new Exception("No idLicValueSet found!");
            }

            if (hCustomerInfos.readCollFromDB(dbp, sQuerry))
            {
                // Only the first customer found is shown. Its link goes to ManageCustomer.aspx
                // with origin=lv and the set id, and the plain label is hidden while the link is
                // shown.
                if (hCustomerInfos.Count > 0)
                {
                    hCustomerInfo = hCustomerInfos[0] as CustomerInfo;
                    hlLicCustomer.Text = hCustomerInfo.getFieldByName("CompanyName").AsString;
                    hlLicCustomer.NavigateUrl = "ManageCustomer.aspx?Mode=1&BrimeVikRF_idCustomerInfo=" + hCustomerInfo.getFieldByName("idCustomerInfo").AsString + "&PI=0&origin=lv&originId=" + hfIdLicValueSet.Value;
                    lblLicCustomerTxt.Text = "";
                    lblLicCustomerTxt.Style.Add(HtmlTextWriterStyle.Display, "none");
                    hlLicCustomer.Style.Remove(HtmlTextWriterStyle.Display);
                    // With the id stored here, every later postback calls SaveCustomer for it, and
                    // the existence check there prevents a second insert.
                    hfCustomerResult.Value = hCustomerInfo.getFieldByName("idCustomerInfo").AsString;
                }
                else
                {
                    // Without a customer the link is hidden and the plain label shown; the
                    // CUSTOMERNAME value below may then fill that label.
                    hlLicCustomer.Text = "";
                    lblLicCustomerTxt.Style.Remove(HtmlTextWriterStyle.Display);
                    hlLicCustomer.Style.Add(HtmlTextWriterStyle.Display, "none");
                }
            }
            else
            {
                hlLicCustomer.Text = "";
                lblLicCustomerTxt.Style.Remove(HtmlTextWriterStyle.Display);
                hlLicCustomer.Style.Add(HtmlTextWriterStyle.Display, "none");
            }

            // read wasactivation
            if (!string.IsNullOrEmpty(hfIdLicValueSet.Value))
            {
                // Reads the set's activation; only the first one is shown, as its Entrykey linking
                // to EditKey.aspx.
                sQuerry = "select A.* from tblWASActivation A inner join tblLVSActivation LVSA on LVSA.idxWASActivation = A.idWASActivation where LVSA.idxLicValueSet = " + sIdLicValueSet;
            }
            
            if (hWASActivations.readCollFromDB(dbp, sQuerry))
            {
                if (hWASActivations.Count > 0)
                {
                    hWASActivation = hWASActivations[0] as WASActivation;
                    hlKey.Text = hWASActivation.getFieldByName("Entrykey").AsString;
                    hlKey.NavigateUrl = "EditKey.aspx?BrimeVikRF_idWASActivation=" + hWASActivation.getFieldByName("idWASActivation").AsString + "&PI=0";
                }
                else
                {
                    hlKey.Text = "";
                }
            }
            else
            {
                hlKey.Text = "";
            }

            // hide / show division with customer and key
            if (string.IsNullOrEmpty(hlLicCustomer.Text) && string.IsNullOrEmpty(hlKey.Text))
            {
                // The customer and key block and its heading are hidden only when neither a
                // customer nor a key was found.
                divActCust.Style.Add("display", "none");
                divActCustHead.Style.Add("display", "none");
            }
            else
            {
                divActCust.Style.Remove("display");
                divActCustHead.Style.Remove("display");
            }

            // read license value set
            sQuerry = "select LVS.* from tblLicValueSet LVS";
            if (!string.IsNullOrEmpty(hfIdLicValueSet.Value))
            {
                sQuerry += " where LVS.idLicValueSet = " + sIdLicValueSet;
            }

            // Holds the upload and download times read at the end; DateTime.MinValue stands for
            // none.
            DateTime dLastChanged = DateTime.MinValue;

            // read license value
            sQuerry = "select LV.* ";
            // Header values: type-0 parts in type-0 groups of this set, with the same
            // project-or-'*' control lookup as the grids. Tokens 8, 38, 39 and 41 are read even
            // without a visible control row, and the rows are ordered by control Sortorder.
            sQuerry += "from tblLicValue LV ";
            sQuerry += "inner join tblLicValuePart LVP on LV.idxLicValuePart = LVP.idLicValuePart and LVP.Parttype = 0 ";
            sQuerry += "inner join tblLicValueGroup LVG on LVP.idxLicValueGroup = LVG.idLicValueGroup and LVG.Grouptype = 0 ";
            sQuerry += "inner join tblLicValueSet LVS on LVG.idxLicValueSet = LVS.idLicValueSet ";
            if (!string.IsNullOrEmpty(hfIdLicValueSet.Value))
            {
                sQuerry += "inner join tblLVSActivation LVA on LVA.idxLicValueSet = LVS.idLicValueSet and LVS.idLicValueSet = " + sIdLicValueSet + " ";
                sQuerry += "inner join tblWASActivation Act on Act.idWASActivation = LVA.idxWASActivation ";
            }
            sQuerry += "left join tblLVSCtrl LVSC on LVSC.Grouptype = LVG.Grouptype and LVSC.Projectname = IsNull((select distinct(Projectname) from tblLVSCtrl where Projectname = Act.Projectname), '*') ";
            sQuerry += "and LVSC.Parttype = LVP.Parttype and LVSC.Token = LV.LVToken ";
            sQuerry += "where (ISNULL(LVSC.IsVisible, 0) = 1 or LV.LVToken in (8, 38, 39, 41))";
            sQuerry += "order by LVSC.Sortorder";

        // The session connection is opened here for reading licValues and closed in the finally.
        dbp.open("", "");
        if (licValues.readCollFromDB(dbp, sQuerry))
        {
            bool bCustomerChanged = false;
            for (int i = 0; i < licValues.Count; i++)
            {
                hLicValue = licValues[i] as DraleLia.LicValue;
                // Each header value goes to its control by LVToken; tokens without a case stay in
                // licValues only.
                switch (hLicValue.getFieldByName("LVToken").AsInteger)
                {
                    case (int)LicParameters.COPYPROTECTION:
                        // An empty stored value selects "0"; the other drop-downs below follow the
                        // same rule.
                        if (String.IsNullOrEmpty(hLicValue.getValue()))
                        {
                            ddlCopyProtection.SelectedValue = "0";
                        }
                        else
                        {
                            ddlCopyProtection.SelectedValue = hLicValue.getValue();
                        }
                        break;

                    case (int)LicParameters.INSTCODE:
                        // One fixed stored value is displayed as an empty box rather than as
                        // itself.
                        if (hLicValue.getValue() != "B3F5AA23")
                        {
                            tbInstCode.Text = hLicValue.getValue();
                        }
                        else
                        {
                            tbInstCode.Text = "";
                        }
                        break;
                    case (int)LicParameters.MANUFACTURERNAME:
                        tbManufacturer.Text = hLicValue.getValue();
                        break;
                    case (int)LicParameters.CUSTOMERNAME:
                        // For a copied file, a linked customer whose company name differs from the
                        // stored name replaces it and sets bCustomerChanged, which calls Save once
                        // loading is done.
                        if (copied)
                        {
                            if (!string.IsNullOrEmpty(hlLicCustomer.Text))
                            {
                                if (hLicValue.getValue() != hlLicCustomer.Text)
                                {
                                    tbCustomer.Text = hlLicCustomer.Text;
                                    bCustomerChanged = true;
                                }
                            }
                        }

                        // The stored name fills the box only while it is empty, so text posted
                        // back or set just above isn't overwritten; with no linked customer the
                        // same name also goes to the plain label.
                        if (String.IsNullOrEmpty(tbCustomer.Text))
                        {
                            tbCustomer.Text = hLicValue.getValue();
                            if (string.IsNullOrEmpty(hlLicCustomer.Text))
                            {
                                lblLicCustomerTxt.Text = tbCustomer.Text;
                            }
                        }
                        break;
                    case (int)LicParameters.LICENSEFILEVERSION:
                        tbLicenseFileVersion.Text = hLicValue.getValue();
                        break;
                    case (int)LicParameters.LICENSEFILEID:
                        tbLicenseFileId.Text = hLicValue.getValue();
                        if (!String.IsNullOrEmpty(tbLicenseFileId.Text))
                        {
                            // Stored as hex, shown as decimal: "000000ff" becomes "255", and Save
                            // converts it back.
                            tbLicenseFileId.Text = System.Convert.ToInt32(tbLicenseFileId.Text, 16).ToString();
                        }
                        break;
                    case (int)LicParameters.CREATIONDATE:
                        try
                        {
                            log.Debug("LicenseFieleDate is in DB: " + hLicValue.getValue());
                            sDate = hLicValue.getValue();
                            double d = System.Convert.ToDouble(sDate.Substring(0, 5)) + System.Convert.ToDouble(sDate.Substring(5, sDate.Length - 5)) / 1000000;
                            DateTime dateTime = DateTime.FromOADate(d);
                            // Only the date part is formatted as yyyy-MM-dd and then converted by
                            // the Date display converter.
                            tbLicenseFileDate.Text = lpwebfrontend.DataManipulation.Date.DB2DisplayValue(dateTime.ToString("yyyy-MM-dd"), "");
                        }
                        catch (Exception)
                        {
                            tbLicenseFileDate.Text = "";
                        }

                        // Without a date, both the label and the box are hidden.
                        if (String.IsNullOrEmpty(tbLicenseFileDate.Text))
                        {
                            lblLicenseFileDate.Style.Add("display","none");
                            tbLicenseFileDate.Style.Add("display", "none");
                        }
                        else
                        {
                            lblLicenseFileDate.Style.Remove("display");
                            tbLicenseFileDate.Style.Remove("display");
                        }
                        break;
                    case (int)LicParameters.INTERNALFLAGLICENSEFILE:
                        tbInternalFlagLicenseFile.Text = hLicValue.getValue();
                        break;
                    case (int)LicParameters.LICENSETYPE:
                        // The stored project id is shown as its description when the project is
                        // known, else as stored; Save reverses this.
                        string projectname = hLicValue.getValue();
                        WebProject project = ASConfiguration.Projects.getProjectByIdOrDesc(projectname);
                        if (project != null) projectname = project.ProjectDescription;
                        tbProjectname.Text = projectname;
                        lblProjectnameHeadTxt.Text = tbProjectname.Text;
                        break;
                    case (int)LicParameters.ACTIVATIONSERVERURL:
                        tbActivationServerURL.Text = hLicValue.getValue();
                        break;
                    case (int)LicParameters.MODEOFLICCONTROL:
                        if (String.IsNullOrEmpty(hLicValue.getValue()))
                        {
                            ddlLicenseControlMode.SelectedValue = "0";
                        }
                        else
                        {
                            ddlLicenseControlMode.SelectedValue = hLicValue.getValue();
                        }

                        // Mode "2" shows the lock image; nothing here hides it, since Page_Load
                        // hides it before loading.
                        if (ddlLicenseControlMode.SelectedValue == "2")
                        {
                            imgLicenseLocked.Visible = true;
                        }
                        break;
                    case (int)LicParameters.NEXTLICENSECONTROL:
                        tbNextLicenseControl.Text = hLicValue.getValue();
                        break;
                    case (int)LicParameters.SECURITYLEVEL:
                        // Converted from database to display form; Save uses Display2DBValue for
                        // the reverse.
                        tbSecurityLevel.Text = lpwebfrontend.DataManipulation.SecurityLevel.DB2DisplayValue(hLicValue.getValue(), "");
                        break;
                    case (int)LicParameters.MODEOFMANIPULATIONRECOGNITION:
                        if (String.IsNullOrEmpty(hLicValue.getValue()))
                        {
                            ddlModeOfManipulationRecognition.SelectedValue = "0";
                        }
                        else
                        {
                            ddlModeOfManipulationRecognition.SelectedValue = hLicValue.getValue();
                        }
                        break;
                    case (int)LicParameters.LICENSECONTROLENDS:
                        tbLicenseControlEnds.Text = hLicValue.getValue();
                        break;
                    case (int)LicParameters.ENABLEMANIPULATIONRECOGNITION:
                        // Each check box is on when SWUtil.isStrYes accepts the stored string;
                        // Save writes "true" or "false".
                        chkManipulationRecognition.Checked = SWUtil.isStrYes(hLicValue.getValue());
                        break;
                    case (int)LicParameters.ALLOWSETVALADDRESS:
                        chkAllowSetVal.Checked = SWUtil.isStrYes(hLicValue.getValue());
                        break;
                    case (int)LicParameters.ALLOWLOCATIONURLSCHANGINGS:
                        chkAllowURLChangings.Checked = SWUtil.isStrYes(hLicValue.getValue());
                        break;
                    case (int)LicParameters.CONCURRENTUSERSTEP:
                        if (String.IsNullOrEmpty(hLicValue.getValue()))
                        {
                            ddlConcurrentUserStep.SelectedValue = "0";
                        }
                        else
                        {
                            ddlConcurrentUserStep.SelectedValue = hLicValue.getValue();
                        }
                        break;
                    case (int)LicParameters.CHECKINTERVALL:
                        tbCheckIntervall.Text = hLicValue.getValue();
                        break;
                    case (int)LicParameters.TOLERANCEPERCENTAGE:
                        tbTolerancePercentage.Text = hLicValue.getValue();
                        break;
                    case (int)LicParameters.MODULEID:
                        // idmodule is stored for possible deletion..
                        hfMainModuleId.Value = hLicValue.getValue();
                        break;
                    case (int)LicParameters.PROJECTVERSION:
                        tbVersion.Text = hLicValue.getValue();
                        break;
                }
            }

            // read customer 2
            if (!string.IsNullOrEmpty(hfIdLicValueSet.Value))
            {
                // Reseller: the first customer-info row with AddressType 2 linked to this set's
                // activation; its name and id go to tbReseller and hfResellerResult.
                sQuerry = "select CI.* from tblCustomerInfo CI inner join tblCustomerInfoWASActivation CIA on CIA.idxCustomerInfo = CI.idCustomerInfo inner join tblLVSActivation LVSA on LVSA.idxWASActivation = CIA.idxWASActivation where LVSA.idxLicValueSet = " + sIdLicValueSet + " and isnull(CI.AddressType, 1) = 2";
            }
            else
            {
                throw new Exception("No idLicValueSet found!");
            }

            hCustomerInfos = new CustomerInfos();
            if (hCustomerInfos.readCollFromDB(dbp, sQuerry))
            {
                if (hCustomerInfos.Count > 0)
                {
                    hCustomerInfo = hCustomerInfos[0] as CustomerInfo;
                    tbReseller.Text = hCustomerInfo.getFieldByName("CompanyName").AsString;
                    hfResellerResult.Value = hCustomerInfo.getFieldByName("idCustomerInfo").AsString;
                }
            }
            else
            {
                hlLicCustomer.Text = "";
                lblLicCustomerTxt.Style.Remove(HtmlTextWriterStyle.Display);
                hlLicCustomer.Style.Add(HtmlTextWriterStyle.Display, "none");
            }

            // save license if customer was changed
            if (bCustomerChanged)
            {
                // Save runs with the controls just filled. It calls CheckInput, so loaded values
                // that fail the checks stop the save with messages.
                Save();
            }

            // get last upload
            sQuerry = "";
            try
            {
                sQuerry = "select LastUploaded from tblLicValueSet where idLicValueSet = " + sIdLicValueSet;
                // A result of DateTime.MinValue is treated as no time and leaves the label
                // unchanged; the download time below follows the same rule.
                dLastChanged = dbp.getDate(sQuerry, "LastUploaded");
                if (dLastChanged != DateTime.MinValue)
                {
                    lblLastUploadTxt.Text = lpwebfrontend.GetFormatedDateString(dLastChanged);
                }
            }
            catch (Exception e)
            {
                log.Error("Unable to determine the time of the last upload due to an exception:", e);
            }

            // get last download
            sQuerry = "";
            try
            {
                sQuerry = "select LastDownloaded from tblLicValueSet where idLicValueSet = " + sIdLicValueSet;
                dLastChanged = dbp.getDate(sQuerry, "LastDownloaded");
                if (dLastChanged != DateTime.MinValue)
                {
                    lblLastDownloadTxt.Text = lpwebfrontend.GetFormatedDateString(dLastChanged);
                }
            }
            catch (Exception e)
            {
                log.Error("Unable to determine the time of the last download due to an exception:", e);
            }
        }
        else
        {
            // Reading the header values failed: error text 455 is shown, and the reseller and
            // upload/download steps are skipped.
            lblError.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 455);
            lblError.Visible = true;
        }

            // fill js for delete license file question...
            hfDeleteLicenseFileQuestion.Value = LanguageCollection.getTextForID(lpwebfrontend.Language, 234).Replace("(1)", "").Replace("((3))", "").Replace("(2)", lblFileDescriptionTxt.Text);
        }
        catch (Exception e)
        {
            log.Error("LicenseView.FillTextboxes causes an exception: ", e);
        }
        finally
        {
            // Closes the connection opened for licValues, also after an exception.
            if (dbp.Open)
            {
                dbp.close();
            }
        }
    }

    /// <summary>
    /// initializes the calendar ectenders with correct formats
    /// </summary>
    private void InitAjaxCalendar()
    {
        // Turns the user's DateFormat into a .NET format string for both calendar extenders: 'D'
        // becomes 'd', 'Y' becomes 'y' and 'm' becomes 'M' for month. Example: "DD.mm.YYYY"
        // becomes "dd.MM.yyyy".
        ceLicenseControlEnds.Format = lpwebfrontend.userloggedin.getFieldByName("DateFormat").AsString.Replace('D', 'd').Replace('Y', 'y').Replace('m', 'M');
        ceNextLicenseControl.Format = lpwebfrontend.userloggedin.getFieldByName("DateFormat").AsString.Replace('D', 'd').Replace('Y', 'y').Replace('m', 'M');
    }

    /// <summary>
    /// ajaxmethod to look for a customer
    /// </summary>
    [AjaxPro.AjaxMethod(AjaxPro.HttpSessionStateRequirement.ReadWrite)]
    public void PrepareLookup(string field, string project)
    {
        // Called from the browser through AjaxPro with read-write session access; field and
        // project are passed on with the session, an empty second argument and 1 as the last.
        clLookup.PrepareLookup(field, "", project, this.Session, 1);
    }

    /// <summary>
    /// ajaxmethod to look for a customer
    /// </summary>
    [AjaxPro.AjaxMethod(AjaxPro.HttpSessionStateRequirement.Read)]
    public string GetLookupResult(string field)
    {
        // Returns what DraleLiaFrontend.HandleCustomerLookupResult finds in the session for the
        // field; read access to the session is enough here.
        return DraleLiaFrontend.HandleCustomerLookupResult(this.Session, field);
    }

    #endregion METHODS

    #region EVENT-SECTION

    /// <summary>
    /// Page_Load is called when page is loaded
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        // Runs on every request. On first load it fills labels, drop-downs, header values, grids
        // and calendars in that order and saves licValues in the session. On postback it restores
        // licValues, handles deletions from hidden fields, links a picked customer or reseller,
        // and dispatches Master.BtnAction.
        bool bPageRight = true;
        // Registers this page type with AjaxPro so PrepareLookup and GetLookupResult can be called
        // from the browser.
        AjaxPro.Utility.RegisterTypeForAjax(typeof(LicenseView));
        // lpwebfrontend has to be in the session already, as IsUserValid decides access with it.
        lpwebfrontend = (DraleLiaFrontend)this.Session["DraleLiaFrontend"];
        // Messages are hidden on every request; the methods below make them visible again as
        // needed.
        lblError.Visible = false;
        lblInfo.Visible = false;

        // verify that logged in user has access to this page
        bPageRight = IsUserValid(lpwebfrontend, "vam");
        log.Info("LicenseView.aspx");

        // can user access this page?
        if (bPageRight)
        {
            Master.Theme = 1;
            // dbp is created once per session and reused by later requests of that session.
            dbp = this.Session["dbp"] as PelteLin.NET.SJDBProperty;
            if (dbp == null)
            {
                dbp = new PelteLin.NET.SJDBProperty("", ASConfiguration.ConnectionString);
                this.Session["dbp"] = dbp;
            }

            if (!IsPostBack)
            {
                // get started...
                hfIdLicValueSet.Value = Request.Params["BrimeVikRF_idLicValueSet"];
                // cp=true marks a file just created by CopyLicenseFile, which redirects with it;
                // FillTextboxes then compares the customer name.
                bool bCopied = SWUtil.isStrYes(Request.Params["cp"]);

                // The lock image starts hidden; FillTextboxes or FillModules may show it.
                imgLicenseLocked.Visible = false;

                // Order matters: FillCombos must come before FillTextboxes because SelectedValue
                // needs the items, and FillTextboxes before FillGrids because FillModules reads
                // hfMainModuleId.
                FillLabels();
                FillCombos();
                FillTextboxes(bCopied);
                FillGrids(0, "", 0, "");
                InitAjaxCalendar();

                // AccIdx picks the open accordion pane, and a value that doesn't convert is
                // ignored; without AccIdx, pane 2 opens.
                string sIdxAcc = Request.Params["AccIdx"];
                if (!string.IsNullOrEmpty(sIdxAcc))
                {
                    try
                    {
                        accLicenseFile.SelectedIndex = System.Convert.ToInt32(sIdxAcc);
                    }
                    catch (Exception)
                    {
                    }
                }
                else
                {
                    accLicenseFile.SelectedIndex = 2;
                }

                // The session key includes the set id, so each license set has its own entry,
                // which postbacks of this page read back.
                this.Session["licValues" + hfIdLicValueSet.Value] = licValues;
            }
            else
            {
                // licValues should be there after postback
                licValues = this.Session["licValues" + hfIdLicValueSet.Value] as DraleLia.LicValues;

                // deleting:
                // licence... the clicked Module
                string idModule = hfIdModule.Value;
                // The field is cleared before deleting so the id isn't posted again and the
                // deletion doesn't repeat on the next postback.
                hfIdModule.Value = "";
                if (!string.IsNullOrEmpty(idModule))
                {
                    DeleteModule(idModule);
                    // Both grids are rebuilt at their current page and sort after the delete.
                    FillGrids(gvModules.PageIndex, gvModules.SortExpression, gvData.PageIndex, gvData.SortExpression);
                }

                // data... the clicked data
                string idData = hfIdData.Value;
                hfIdData.Value = "";
                if (!string.IsNullOrEmpty(idData))
                {
                    DeleteData(idData);
                    FillGrids(gvModules.PageIndex, gvModules.SortExpression, gvData.PageIndex, gvData.SortExpression);
                }

                // executed only the first time
                if (iReqCount == 0)
                {
                    iReqCount++;
                    // SaveCustomer and SaveReseller run whenever their hidden fields hold an id,
                    // including the ids FillTextboxes put there. After a successful link,
                    // FillTextboxes(false) reloads the page state; otherwise "save.failed" is
                    // shown.
                    if (!String.IsNullOrEmpty(hfCustomerResult.Value))
                    {
                        // transfer result to and save it to database
                        if (SaveCustomer())
                        {
                            FillTextboxes(false);
                        }
                        else
                        {
                            lblError.Text = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "save.failed");
                            lblError.Visible = true;
                        }
                    }

                    if (!String.IsNullOrEmpty(hfResellerResult.Value))
                    {
                        // transfer result to and save it to database
                        if (SaveReseller())
                        {
                            FillTextboxes(false);
                        }
                        else
                        {
                            lblError.Text = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "save.failed");
                            lblError.Visible = true;
                        }
                    }
                }
                // Master.BtnAction holds the name of the clicked master-page action; the matching
                // handler runs, and the value is reset to empty afterwards.
                switch (Master.BtnAction)
                {
                    case "save":
                        lbSave_Click(sender, e);
                        break;
                    case "cancel":
                        lbCancel_Click(sender, e);
                        break;
                    case "delete":
                        lbDeleteLicense_Click(sender, e);
                        break;
                    case "copy":
                        lbCopyLicense_Click(sender, e);
                        break;
                }
                Master.BtnAction = string.Empty;
            }
        }
        else
        {
            // access denied...
            log.Debug("Access Denied!");
            // Users without access are sent to Start.aspx with access=denied.
            Response.Redirect("Start.aspx?access=denied");
        }
    }

    /// <summary>
    /// Button Save clicked
    /// </summary>
    protected void lbSave_Click(object sender, EventArgs e)
    {
        log.Debug("LicenseView.Save called");
        // Save checks the input, stores the header values and shows the result; the grids aren't
        // refreshed.
        Save();
    }

    /// <summary>
    /// cancel the edit process
    /// </summary>
    protected void lbCancel_Click(object sender, EventArgs e)
    {
        log.Debug("LicenseView.Cancel called");
        // Leaves for the license-file list of ManageActivations.aspx without saving.
        Response.Redirect("ManageActivations.aspx?showgrid=licencefiles");
    }

    /// <summary>
    /// event executed when paging a grid
    /// </summary>
    protected void gvModules_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        // Paging the modules grid keeps the data grid's page and sort but drops the modules sort
        // expression.
        FillGrids(e.NewPageIndex, "", gvData.PageIndex, gvData.SortExpression);
    }

    /// <summary>
    /// event executed when sorting the modules grid
    /// </summary>
    protected void gvModules_Sorting(object sender, GridViewSortEventArgs e)
    {
        // A new sort restarts the modules grid at page 0.
        FillGrids(0, e.SortExpression, gvData.PageIndex, gvData.SortExpression);
    }

    /// <summary>
    /// event executed when paging a grid
    /// </summary>
    protected void gvData_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        // Paging the data grid keeps the modules grid's state but drops the data sort expression.
        FillGrids(gvModules.PageIndex, gvModules.SortExpression, e.NewPageIndex, "");
    }

    /// <summary>
    /// event executed when sorting the data grid
    /// </summary>
    protected void gvData_Sorting(object sender, GridViewSortEventArgs e)
    {
        // A new sort restarts the data grid at page 0.
        FillGrids(gvModules.PageIndex, gvModules.SortExpression, 0, e.SortExpression);
    }

    /// <summary>
    /// Add new module 
    /// </summary>
    protected void imgBtnAddModule_Click(object sender, ImageClickEventArgs e)
    {
        log.Debug("LicenseView.AddModule called");
        // Passes -1 as the group id together with this set's id.
        Response.Redirect("ModuleView.aspx?BrimeVikRF_idLicValueGroup=-1&BrimeVikRF_idLicValueSet=" + hfIdLicValueSet.Value);
    }

    /// <summary>
    /// Add new data
    /// </summary>
    protected void imgBtnAddData_Click(object sender, ImageClickEventArgs e)
    {
        log.Debug("LicenseView.AddData called");
        // Passes -1 as both part and group id together with this set's id.
        Response.Redirect("DataView.aspx?BrimeVikRF_idLicValuePart=-1&BrimeVikRF_idLicValueGroup=-1&BrimeVikRF_idLicValueSet=" + hfIdLicValueSet.Value);
    }

    /// <summary>
    /// Button Clear Customer clicked
    /// </summary>
    protected void imgbtnClearCustomer_Click(object sender, ImageClickEventArgs e)
    {
        // The controls are cleared only after the link was deleted; on failure they stay as they
        // are and "unexpected.error" is shown.
        if (!ClearCustomer())
        {
            lblError.Text = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "unexpected.error");
            lblError.Visible = true;
        }
        else
        {
            hlLicCustomer.Text = "";
            hlLicCustomer.NavigateUrl = "";
            hfCustomerResult.Value = "";
        }
    }

    /// <summary>
    /// Button Clear Reseller clicked
    /// </summary>
    protected void imgbtnClearReseller_Click(object sender, ImageClickEventArgs e)
    {
        // Same pattern for the reseller: the box and hidden field are cleared only after the link
        // was deleted.
        if (!ClearReseller())
        {
            lblError.Text = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "unexpected.error");
            lblError.Visible = true;
        }
        else
        {
            tbReseller.Text = "";
            hfResellerResult.Value = "";
        }
    }

    /// <summary>
    /// Button Copy Licence clicked
    /// </summary>
    protected void lbCopyLicense_Click(object sender, EventArgs e)
    {
        log.Debug("LicenseView.CopyLicense called");
        // A copy needs a target key; without one, a "specify.field" message naming the copy
        // caption is shown. A successful copy redirects inside CopyLicenseFile.
        if (!string.IsNullOrEmpty(tbCopyLicenseKey.Text))
        {
            if (CopyLicenseFile())
            {
                lblInfo.Text = LanguageCollection.getTextForID(lpwebfrontend.userloggedin.getFieldByName("Language").AsString, 497);
                lblInfo.Visible = true;
            }
            else
            {
                lblError.Text = LanguageCollection.getTextForID(lpwebfrontend.userloggedin.getFieldByName("Language").AsString, 473);
                lblError.Visible = true;
            }
        }
        else
        {
            lblError.Text = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "specify.field", lblCopyLicense.Text.Replace(":", ""));
            lblError.Visible = true;
        }
    }

    /// <summary>
    /// Button Delete Licence clicked
    /// </summary>
    protected void lbDeleteLicense_Click(object sender, EventArgs e)
    {
        log.Debug("LicenseView.DeleteLicense called");
        // After a successful delete the cancel handler redirects to the list; on failure error
        // text 502 is shown and the page stays.
        if (DeleteLicense())
        {
            lbCancel_Click(sender, e);
        }
        else
        {
            lblError.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 502);
            lblError.Visible = true;
        }
    }

    #endregion EVENT-SECTION
}
