/*
 * Runs a page on which a user deactivates a licence or a module for an entry key. On first load,
 * an activation id from the query string fills in the entry key, project, module, customer and
 * reseller from the database, and builds a table of installation-code inputs shaped by the
 * project's settings. On postback the same id, taken from a hidden field, rebuilds that table
 * before the posted codes are read. Saving checks the project, entry key, token and codes in turn,
 * records the request, runs the deactivation and stores its return code. Session state holds the
 * frontend object, the database property and the lookup settings that the Ajax lookup methods
 * share.
 */
using PelteLin;
using System;
using System.Web.Profile;
using System.Web.UI;
using System.Web.UI.WebControls;
using MKLanguageCollection;
using log4net;
using System.Reflection;
using AjaxPro;
using PelteLin.NET;
using MelriRa;
using DraleLia;

public class DeactivateModule : ActivationServerPage, System.Web.SessionState.IRequiresSessionState
{
    /// <summary>
    /// One logger per class, named from the declaring type through reflection and shared by all
    /// page instances.
    /// </summary>
    private static ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    /// <summary>
    /// Taken from the session in Page_Load. Every text lookup on the page reads its Language, so no
    /// label or check can run before it is set.
    /// </summary>
    private DraleLiaFrontend lpwebfrontend;
    /// <summary>
    /// Starts at 0 on each new page instance. lbSave_Click uses it so that Send runs at most once
    /// per instance.
    /// </summary>
    private int iRequestCount;
    /// <summary>
    /// Kept in the session under "dbp" and created from the configured connection string on first
    /// use. It is passed to every database read and to DataWorker.
    /// </summary>
    private SJDBProperty dbp;
    
    protected System.Web.UI.WebControls.Image imgHeader;
    protected System.Web.UI.WebControls.Label lblHeader;
    protected System.Web.UI.WebControls.Label lblInformation;
    protected System.Web.UI.WebControls.Label lblError;
    protected System.Web.UI.WebControls.Label lblInfo;
    protected System.Web.UI.WebControls.RequiredFieldValidator rfvEntrykey;
    protected System.Web.UI.WebControls.Label lblSubHeader;
    protected System.Web.UI.WebControls.Image imgSearchKey;
    protected System.Web.UI.WebControls.TextBox tbEntrykey;
    protected System.Web.UI.WebControls.Label lblEntrykey;
    protected System.Web.UI.WebControls.Label lblProjectTxt;
    protected System.Web.UI.WebControls.Label lblProjectname;
    protected System.Web.UI.WebControls.Label lblModuleIDTxt;
    protected System.Web.UI.WebControls.Label lblModuleID;
    protected System.Web.UI.WebControls.Label lblResellerTxt;
    protected System.Web.UI.WebControls.Label lblReseller;
    protected System.Web.UI.WebControls.Label lblCustomerTxt;
    protected System.Web.UI.WebControls.Label lblCustomer;
    protected System.Web.UI.WebControls.TextBox tbToken;
    protected System.Web.UI.WebControls.Label lblToken;
    protected System.Web.UI.WebControls.Label lblInstCode;
    protected System.Web.UI.WebControls.Label lblReactivationDescription;
    protected System.Web.UI.WebControls.Label lblInstCodeDescription;
    protected DropDownMultiBox ddmbInstCodes_DM;
    protected System.Web.UI.WebControls.Label lblSave;
    protected System.Web.UI.WebControls.Label lblCancel;
    protected System.Web.UI.WebControls.Label lblKeyHeader;
    protected System.Web.UI.WebControls.Label lblKeys;
    
    protected System.Web.UI.WebControls.HiddenField hfInstCodeInfo;
    protected System.Web.UI.WebControls.HiddenField hfInstCodeTypeInfo;
    protected System.Web.UI.WebControls.HiddenField hfInstCodes2Check;
    /// <summary>
    /// Carries the activation id across postbacks; Page_Load reloads the activation and rebuilds
    /// the code table from it.
    /// </summary>
    protected System.Web.UI.WebControls.HiddenField hfIdWASActivation;

    /// <summary>
    /// Runs only when CheckInput passes. If the project text matches no configured project, reading
    /// aProject.ProjectID throws, and the catch shows the generic error.
    /// </summary>
    private void Send()
    {
	    try
        {
            if (CheckInput())
            {
                DataWorker dw = new DataWorker(dbp, "");
                WSWorker ws = new WSWorker();
                WebProject aProject = ASConfiguration.Projects.getProjectByIdOrDesc(lblProjectTxt.Text);
                LPAdvResult adRes = null;

                // The deactivation's request, with the typed installation codes, is stored first: the
                // history and the acknowledgement point at it, and the codes find this computer's activation.
                LPAdvRequest req = new LPAdvRequest();
                req.Projectname = aProject.ProjectID;
                req.Modulename = DraleLiaFrontend.AcquireModuleID(lblModuleIDTxt.Text);
                req.EntryKey = tbEntrykey.Text;
                // The module id is compared without regard to case, so "Licence" or "LICENCE" also
                // yields a licence deactivation request; every other id is a module deactivation.
                req.Requesttype = req.Modulename.ToLower() == "licence" ? TRequestType.LPRT_DeactivateLicence : TRequestType.LPRT_DeactivateModule;
                req.InstCodes = GenerateInstCodeString();
                req.Code = tbToken.Text;
                dw.protocolAdvRequest(Request.UserHostAddress, req);
		
                // The request is protocolled before this check, so it is recorded even when
                // createObjects fails and no deactivation runs.
                if (dw.createObjects())
                {
                    string strModuleId = req.Modulename;

                    // adRes is only assigned inside this branch. If the module id is empty,
                    // nothing is called and nothing is stored.
                    if (!string.IsNullOrEmpty(strModuleId))
                    {
                        if (strModuleId.ToLower() == "licence")
                        {
                            log.Debug("module is'licence' -> DeactivateLicence");
                            adRes = ws.doDeactivateLicence(aProject.ProjectID, tbEntrykey.Text, dw, aProject);
                        }
                        else
                        {
                            log.Debug("module is'" + strModuleId + "' -> DeactivateModule");
                            adRes = ws.doDeactivateModule(aProject.ProjectID, strModuleId, tbEntrykey.Text, "", "", "", dw, aProject);
                        }

                        // A failing return code is only logged; storeAll below still runs with
                        // that code, so failed attempts are stored too.
                        if (adRes.Returncode != lpConnConst.lpcNoError)
                        {
                            log.Error("deactivate failed with " + adRes.Returncode + ": " + adRes.Errormessage);
                        }
                        // storeAll takes ackId by ref and may set it; the starting value -1 is
                        // what it holds if storeAll leaves it unchanged.
                        int ackId = -1;
                        dw.storeAll(adRes.Returncode, ref ackId);
                    }
                }
                else
                {
                    log.Error("Objects in DataWorker could not be created");
                }    
            }
        }
	    catch (Exception ex)
        {
            log.Error("DeactivateModule.Send failed with: ", ex);
            lblError.Text = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "unexpected.error");
            lblError.Visible = true;
        }
    }

    /// <summary>
    /// Joins the fifth column ("code", index 4) of every table row with semicolons, empty entries
    /// included. For example, rows holding "AB12", "", "CD34" give "AB12;;CD34".
    /// </summary>
    private string GenerateInstCodeString()
    {
        string strInstCodes = "";

        try
        {
            for (int i = 0; i < ddmbInstCodes_DM.Rows.Count; i++)
            {
                strInstCodes += (ddmbInstCodes_DM.Rows[i] as ddmbRow).Values[4].Value;
                strInstCodes += ";";
            }

            // Drops the trailing semicolon. With no rows the string is empty, Remove(-1) throws
            // ArgumentOutOfRangeException, the catch logs it, and the method returns "".
            strInstCodes = strInstCodes.Remove(strInstCodes.Length - 1);
        }
        catch (Exception ex)
        {
            log.Error("InstCodeString failed with: ", ex);
        }

        return strInstCodes;
    }

    /// <summary>
    /// Fills the form from one activation row and its linked customer records. Project and module
    /// go into lblProjectTxt and lblModuleIDTxt, which Send and the checks read later.
    /// </summary>
    private void LoadActivationInformation(string id)
    {
        int activationId;

        // A non-numeric id, such as a tampered query string, is logged and leaves the form empty
        // instead of reaching the SQL text.
        if (!int.TryParse(id, out activationId))
        {
            log.Error("Unable to laod activation data for id " + id);
            return;
        }

        WASActivations aColl = new WASActivations();
        string strSql = "select * from tblWASActivation where idWASActivation = " + activationId;

        if (aColl.readCollFromDB(dbp, strSql))
        {
            if (aColl.Count > 0)
            {
                // Only the first matching row is used; the id is expected to select at most one
                // activation.
                WASActivation aAct = aColl[0] as WASActivation;
                CustomerInfos ciColl = new CustomerInfos();

                tbEntrykey.Text = aAct.getFieldByName("Entrykey").AsString;
                lblProjectTxt.Text = aAct.getFieldByName("Projectname").AsString;
                lblModuleIDTxt.Text = aAct.getFieldByName("ModuleId").AsString;

                // Must run after lblProjectTxt is set above, because FillInstCodes looks up the
                // project by that label's text.
                FillInstCodes();

                strSql = "select CI.* from tblCustomerInfo CI inner join tblCustomerInfoWASActivation CIW "
                    + "on CIW.idxCustomerInfo = CI.idCustomerInfo "
                    + "where CIW.idxWASActivation = " + activationId;

                if (ciColl.readCollFromDB(dbp, strSql))
                {
                    // Each linked record overwrites its label, so with several records of one type
                    // the last one read wins. Any address type other than reseller is shown as the
                    // customer.
                    foreach (CustomerInfo ci in ciColl)
                    {
                        switch (ci.getFieldByName("AddressType").AsInteger)
                        {
                            case CustomerInfo.ADDRESSTYPE_CUSTOMER:
                                lblCustomerTxt.Text = ci.getFieldByName("CompanyName").AsString;
                                break;

                            case CustomerInfo.ADDRESSTYPE_RESELLER:
                                lblResellerTxt.Text = ci.getFieldByName("CompanyName").AsString;
                                break;

                            default:
                                lblCustomerTxt.Text = ci.getFieldByName("CompanyName").AsString;
                                break;

                        }
                    }
                }
                else
                {
                    // Failing the customer read leaves the entry key, project and code table
                    // already filled; only the customer and reseller labels stay unset.
                    log.Error("Unable to laod customerinfo data for activation id " + id);
                    return;
                }
            }
            else
            {
                log.Warn("No activation data found for id " + id);
                return;
            }
        }
        else
        {
            log.Error("Unable to laod activation data for id " + id);
            return;
        }
    }
    
    /// <summary>
    /// Rebuilds the installation-code table for the project named in lblProjectTxt. Clear runs
    /// first, so calling this again on postback does not add a second set of columns or rows. If
    /// the project is unknown, the table stays empty and the error is only logged.
    /// </summary>
    private void FillInstCodes()
    {
        WebProject aProject = ASConfiguration.Projects.getProjectByIdOrDesc(lblProjectTxt.Text);
        string instCodeType;

        ddmbInstCodes_DM.Clear();

        // In every branch the header is text 249 with its {0} and {1} placeholders replaced by
        // nothing. The branches differ only in which description, if any, goes into
        // lblReactivationDescription.
        if (aProject != null)
        {
            if (aProject.InstCodeTypes.Count > 0)
            {
                instCodeType = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 249);
                instCodeType = instCodeType.Replace("{0}", "");
                
                // Text 504 takes precedence when check types exist; text 503, with the minimum
                // count in {0}, applies only without check types. With required types but neither
                // setting, the description keeps its earlier value.
                if (aProject.CheckInstCodeTypes.Count > 0)
                {
                    lblReactivationDescription.Text = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 504);
                }
                else if (aProject.MinIdenticalInstcodes > 0)
                {
                    lblReactivationDescription.Text = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 503).Replace("{0}", aProject.MinIdenticalInstcodes.ToString());
                }

                instCodeType = instCodeType.Replace("{1}", "");
            }
            else if (aProject.CheckInstCodeTypes.Count > 0)
            {
                instCodeType = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 249);
                instCodeType = instCodeType.Replace("{0}", "");
                lblReactivationDescription.Text = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 504);
                instCodeType = instCodeType.Replace("{1}", "");
            }
            else if (aProject.MinIdenticalInstcodes > 0)
            {
                instCodeType = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 249);
                instCodeType = instCodeType.Replace("{0}", "");
                instCodeType = instCodeType.Replace("{1}", "");
                lblReactivationDescription.Text = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 503).Replace("{0}", aProject.MinIdenticalInstcodes.ToString());
            }
            else
            {
                instCodeType = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 249);
                instCodeType = instCodeType.Replace("{0}", "");
                instCodeType = instCodeType.Replace("{1}", "");
            }

            ddmbInstCodes_DM.HeaderText = instCodeType;
            ddmbInstCodes_DM.HeaderStyle = "text-decoration: underline;";
            ddmbInstCodes_DM.TableStyle = "border: solid 1px #aaaaaa; width: 335px !important;";
            // Five columns are added, so each row's Values has indexes 0 to 4. Index 4, "code", is
            // the 8-character input that GenerateInstCodeString and CheckInstCode read.
            ddmbInstCodes_DM.AddColumn("required", "5px", 2, "", "");
            ddmbInstCodes_DM.AddColumn("react", "5px", 2, "", "");
            ddmbInstCodes_DM.AddColumn("type", "20px", 0, "", "");
            ddmbInstCodes_DM.AddColumn("desc", "150px", 0, "", "");
            ddmbInstCodes_DM.AddColumn("code", "150px", 1, "margin-right: 2px;", "maxlength=\"8\"");

            int required;
            int i, j, k;

            // Rows are numbered from 1, so row i sits at Rows[i - 1]. This is why CheckInstCode
            // subtracts 1 from each configured code type.
            for (i = 1; i <= ASConfiguration.NumberOfInstCodes; i++)
            {
                required = 0;
                // required encodes the markers: 0 none, 1 in InstCodeTypes, 2 only in
                // CheckInstCodeTypes, 3 in both. For example, with InstCodeTypes {2} and
                // CheckInstCodeTypes {2, 4}, row 2 gets 3 and row 4 gets 2. Without
                // AllowReactivation, no row is marked.
                if (aProject.AllowReactivation == true)
                {
                    for (j = 0; j < aProject.InstCodeTypes.Count; j++)
                    {
                        if (i == Convert.ToInt32(aProject.InstCodeTypes[j]))
                        {
                            required = 1;
                            break;
                        }
                    }

                    for (k = 0; k < aProject.CheckInstCodeTypes.Count; k++)
                    {
                        if (i == Convert.ToInt32(aProject.CheckInstCodeTypes[k]))
                        {
                            if (required == 0)
                            {
                                required = 2;
                                break;
                            }
                            else
                            {
                                required = 3;
                                break;
                            }
                        }
                    }                    

                    if (required == 1)
                    {
                        // The description comes from text id 2550 + i, so row 3 shows text 2553;
                        // the first column carries the required image, the second the check image.
                        ddmbInstCodes_DM.AddRow("pagecontent/img/required.jpg", "pagecontent/img/pseudo.png", i.ToString(), LanguageCollection.getTextForID(this.lpwebfrontend.Language, 2550 + i), "");
                    }
                    else if (required == 2)
                    {
                        ddmbInstCodes_DM.AddRow("pagecontent/img/pseudo.png", "pagecontent/img/required4check.jpg", i.ToString(), LanguageCollection.getTextForID(this.lpwebfrontend.Language, 2550 + i), "");
                    }
                    else if (required == 3)
                    {
                        ddmbInstCodes_DM.AddRow("pagecontent/img/required.jpg", "pagecontent/img/required4check.jpg", i.ToString(), LanguageCollection.getTextForID(this.lpwebfrontend.Language, 2550 + i), "");
                    }
                    else
                    {
                        ddmbInstCodes_DM.AddRow("pagecontent/img/pseudo.png", "pagecontent/img/pseudo.png", i.ToString(), LanguageCollection.getTextForID(this.lpwebfrontend.Language, 2550 + i), "");
                    }
                }
                else
                {
                    ddmbInstCodes_DM.AddRow("pagecontent/img/pseudo.png", "pagecontent/img/pseudo.png", i.ToString(), LanguageCollection.getTextForID(this.lpwebfrontend.Language, 2550 + i), "");
                }
            }

            // Runs after all columns and rows are added, so the generated box reflects the
            // finished table.
            ddmbInstCodes_DM.GenerateMultiBox();
        }
        else
        {
            log.Error("Project not found in configuration!");
        }
    }

    /// <summary>
    /// Called only on the first load. The entry-key validator message is built from lblEntrykey's
    /// text, so lblEntrykey must be filled before that line.
    /// </summary>
    private void FillLabels()
    {
        log.Debug("DeactivateModule.FillLabels called");

        lblHeader.Text = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 28);
        lblModuleID.Text = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 46);
        lblProjectname.Text = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 85);
        lblEntrykey.Text = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 173);
        lblSubHeader.Text = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 538);
        lblSave.Text = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 256);
        lblCancel.Text = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 34);
        lblInformation.Text = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 540);
        lblCustomer.Text = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 481);
        // Colons are stripped from the label text, so a label "Entry key:" appears in the message
        // as "Entry key".
        this.rfvEntrykey.ErrorMessage = LPWASLanguageCollection.getErrorText(this.lpwebfrontend.Language, "specify.field", this.lblEntrykey.Text.Replace (":", ""));
        lblInstCode.Text = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 141);
        lblReseller.Text = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 492);
        lblKeyHeader.Text = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 495);
        // The key header gets its text but starts hidden; nothing else here shows it.
        lblKeyHeader.Visible = false;
        lblInstCodeDescription.Text = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 500);
        lblToken.Text = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 542);
    }
 
    /// <summary>
    /// Runs the checks in a fixed order: project, entry key, token, codes. Each check runs only
    /// while no error has been found, so the first failing check supplies the one message shown. It
    /// returns false exactly when some check returned a non-empty string.
    /// </summary>
    private bool CheckInput()
    {
        log.Debug("DeactivateModule.CheckInput called");

        bool readyToSend = true;
        string error = "";
        // The entry key is normalized and written back into the text box first, so CheckEntryKey
        // and Send both use the normalized value.
        this.tbEntrykey.Text = DraleLiaFrontend.ValidateString(this.tbEntrykey.Text);

        // error starts empty, so the project check always runs.
        if (String.IsNullOrEmpty(error))
        {
            error = CheckProjectname();
        }

        if (String.IsNullOrEmpty(error))
        {
            error = CheckEntryKey();
        }

        if (String.IsNullOrEmpty(error))
        {
            error = CheckToken();
        }

        if (String.IsNullOrEmpty(error))
        {
            error = CheckInstCode();
        }

        if (!String.IsNullOrEmpty(error))
        {
            readyToSend = false;
            lblError.Text = error;
            this.lblError.Visible = true;
        }

        return readyToSend;
    }

    /// <summary>
    /// Returns an empty string when valid, or a localized "specify.field" message naming the token
    /// label without its colon.
    /// </summary>
    private string CheckToken()
    {
        log.Debug("DeactivateModule.CheckToken called");

        if (String.IsNullOrEmpty(this.tbToken.Text))
        {
            return LPWASLanguageCollection.getErrorText(this.lpwebfrontend.Language, "specify.field", this.lblToken.Text.Replace(":", ""));
        }

        return "";
    }

    /// <summary>
    /// Checks the entry key after CheckInput has normalized it; only the exact empty string counts
    /// as missing.
    /// </summary>
    private string CheckEntryKey()
    {
        log.Debug("DeactivateModule.CheckEntryKey called");

        if (this.tbEntrykey.Text == "")
        {
            return LPWASLanguageCollection.getErrorText(this.lpwebfrontend.Language, "specify.field", this.lblEntrykey.Text.Replace(":", ""));
        }

        return "";
    }

    /// <summary>
    /// Returns "" when the codes are acceptable, otherwise a localized message. It expects the
    /// table to hold at least NumberOfInstCodes rows, in the order built by FillInstCodes. Any
    /// exception, such as a missing row, an unknown project or a non-numeric code type, is turned
    /// into the "wrong.type" message.
    /// </summary>
    private string CheckInstCode()
    {
        log.Debug("DeactivateModule.CheckInstCode called");

        WebProject aProject;
        string strReturn = "";
        string instCodesString = "";
        int instCodesCount = 0;
        int containsInstCodeType = 0;
        
        try
        {
            //length check
            for (int i = 0; i < ASConfiguration.NumberOfInstCodes; i++)
            {
                ddmbRow aRow = ddmbInstCodes_DM.Rows[i] as ddmbRow;

                if (aRow.Values[4].Value != "")
                {
                    instCodesCount++;

                    if (!DraleLiaFrontend.IsValidInstCode(aRow.Values[4].Value))
                    {
                        strReturn = LPWASLanguageCollection.getErrorText(this.lpwebfrontend.Language, "wrong.type.and.length", LanguageCollection.getTextForID(this.lpwebfrontend.Language, 167) + " (" + (i + 1) + ")", LanguageCollection.getTextForID(this.lpwebfrontend.Language, 258), "8");
                        break;
                    }
                }
            }

            if (strReturn == "")
            {
                aProject = ASConfiguration.Projects.getProjectByIdOrDesc(lblProjectTxt.Text);

                //Empty instcode check
                if (aProject.AllowReactivation == true)
                {
                    if (aProject.InstCodeTypes.Count > 0)
                    {
                        containsInstCodeType = 0;

                        for (int i = 0; i < aProject.InstCodeTypes.Count; i++)
                        {
                            ddmbRow aRow = ddmbInstCodes_DM.Rows[Convert.ToInt32(aProject.InstCodeTypes[i]) - 1] as ddmbRow;

                            if (aRow.Values[4].Value == "")
                            {
                                containsInstCodeType++;
                            }
                        }

                        // The error is raised only when every required-type row is empty; one
                        // filled row is enough. For example, types "2" and "5" both empty give
                        // text 484 followed by " 2, 5".
                        if (containsInstCodeType == aProject.InstCodeTypes.Count)
                        {
                            for (int i = 0; i < aProject.InstCodeTypes.Count; i++)
                            {
                                if (instCodesString != "")
                                {
                                    instCodesString += ", ";
                                }

                                instCodesString += aProject.InstCodeTypes[i];
                            }

                            strReturn = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 484) + " " + instCodesString;
                        }
                    }
                    else if (aProject.CheckInstCodeTypes.Count > 0)
                    {
                        for (int i = 0; i < aProject.CheckInstCodeTypes.Count; i++)
                        {
                            ddmbRow aRow = ddmbInstCodes_DM.Rows[Convert.ToInt32(aProject.CheckInstCodeTypes[i]) - 1] as ddmbRow;

                            // The first empty check-type row raises the error, and the message
                            // lists all check types, not just the empty ones. Types {1, 3} give "
                            // (Codes 1, 3)", while a single type 1 gives " (Code 1)".
                            if (aRow.Values[4].Value == "")
                            {
                                for (int j = 0; j < aProject.CheckInstCodeTypes.Count; j++)
                                {
                                    if (instCodesString != "")
                                    {
                                        instCodesString += ", ";
                                    }

                                    instCodesString += aProject.CheckInstCodeTypes[j];
                                }

                                if (instCodesString.IndexOf(",") != -1)
                                {
                                    instCodesString = " (Codes " + instCodesString + ")";
                                }
                                else
                                {
                                    instCodesString = " (Code " + instCodesString + ")";
                                }

                                strReturn = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 367) + instCodesString;
                                break;
                            }
                        }
                    }
                    else if (aProject.MinIdenticalInstcodes > instCodesCount)
                    {
                        if (aProject.MinIdenticalInstcodes > 1)
                        {
                            instCodesString = " (" + aProject.MinIdenticalInstcodes + " codes)";
                        }
                        else
                        {
                            instCodesString = " (" + aProject.MinIdenticalInstcodes + " code)";
                        }

                        strReturn = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 367) + instCodesString;
                    }
                }
                else
                {
                    // Without reactivation, only the required-type rule applies: at least one
                    // required-type row must be filled.
                    if (aProject.InstCodeTypes.Count > 0)
                    {
                        containsInstCodeType = 0;

                        for (int i = 0; i < aProject.InstCodeTypes.Count; i++)
                        {
                            ddmbRow aRow = ddmbInstCodes_DM.Rows[Convert.ToInt32(aProject.InstCodeTypes[i]) - 1] as ddmbRow;

                            if (aRow.Values[4].Value == "")
                            {
                                containsInstCodeType++;
                            }
                        }

                        if (containsInstCodeType == aProject.InstCodeTypes.Count)
                        {
                            for (int i = 0; i < aProject.InstCodeTypes.Count; i++)
                            {
                                if (instCodesString != "")
                                {
                                    instCodesString += ", ";
                                }

                                instCodesString += aProject.InstCodeTypes[i];
                            }

                            strReturn = LanguageCollection.getTextForID(this.lpwebfrontend.Language, 484) + " " + instCodesString;
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            log.Error("DeactivateModule.CheckInstCode causes an exception: ", ex);
            strReturn = LPWASLanguageCollection.getErrorText(this.lpwebfrontend.Language, "wrong.type", this.lblInstCode.Text.Replace(":", ""), LanguageCollection.getTextForID(this.lpwebfrontend.Language, 258));
        }

        return strReturn;
    }

    /// <summary>
    /// Checks only that a project text is present. Whether it names a configured project is left to
    /// the later lookups, which fail inside their own exception handling.
    /// </summary>
    private string CheckProjectname()
    {
        log.Debug("DeactivateModule.CheckProjectname called");

        if (String.IsNullOrEmpty(this.lblProjectTxt.Text))
        {
            return LPWASLanguageCollection.getErrorText(this.lpwebfrontend.Language, "specify.field", this.lblProjectname.Text.Replace(":", ""));
        }

        return "";
    }

    /// <summary>
    /// Typed view of the request's profile; the cast throws if the profile is not a DefaultProfile.
    /// </summary>
    protected new DefaultProfile Profile
    {
        get
        {
            return ((DefaultProfile)(this.Context.Profile));
        }
    }
    
    protected ASP.global_asax ApplicationInstance
    {
        get
        {
            return ((ASP.global_asax)(this.Context.ApplicationInstance));
        }
    }
  
    /// <summary>
    /// Casts the master page to ASMaster so that Page_Load can set Theme and read or reset
    /// BtnAction.
    /// </summary>
    public new ASMaster Master
    {
        get
        {
            return ((ASMaster)(base.Master));
        }
    }
    
    protected void Page_Load(object sender, EventArgs e)
    {
        // Registers this type with AjaxPro, which is what makes PrepareLookup and GetLookupResult
        // callable from the page's script.
        AjaxPro.Utility.RegisterTypeForAjax(typeof(DeactivateModule));
        this.lpwebfrontend = ((DraleLiaFrontend)(this.Session["DraleLiaFrontend"]));
        this.lblError.Visible = false;
    	this.lblInfo.Visible = false;
    	this.lblError.Text = "";
        bool isValid = true;
        // The error and info labels are reset before the access check, so a rejected request is
        // redirected without keeping old messages.
        isValid = base.IsUserValid(lpwebfrontend, "tls");

        log.Info("DeactivateModule.aspx");

        if (isValid)
        {
            Master.Theme = 2;
            Session["ShowLPWASSidebar"] = "true";
            this.dbp = (this.Session["dbp"] as SJDBProperty);

            // The database property is created once per session and reused by later requests.
            if (this.dbp == null)
            {
                this.dbp = new SJDBProperty("", ASConfiguration.ConnectionString);
                this.Session["dbp"] = this.dbp;
            }

            if (!this.IsPostBack)
            {
                this.FillLabels();

                // Request.Params also searches form, cookie and server variables, not only the
                // query string; an empty value loads nothing.
                object waId = Request.Params["idWasActivation"];

                if (waId != null && !string.IsNullOrEmpty(waId.ToString()))
                {
                    LoadActivationInformation(waId.ToString());
                }
            }
            else
            {
                // On postback the form reloads the activation before dispatching the button
                // action, so the code table exists when CheckInstCode and GenerateInstCodeString
                // read it.
                this.lblKeys.Text = "";

                if (!string.IsNullOrEmpty(this.hfIdWASActivation.Value))
                {
                    LoadActivationInformation(this.hfIdWASActivation.Value);
                    // the rebuilt code table takes the posted codes (as AddActivationRequest does)
                    this.ddmbInstCodes_DM.Initialize();
                }

                // The master page reports which toolbar button was pressed; the value is cleared
                // afterwards so the same action is not handled again on a later postback.
                switch (Master.BtnAction)
                {
                    case "save":
                        this.lbSave_Click(sender, e);
                        break;
                    case "cancel":
                        this.lbCancel_Click(sender, e);
                        break;
                }

                Master.BtnAction = string.Empty;
            }
        }
        else
        {
            log.Debug("Access Denied!");
            Response.Redirect("Start.aspx?access=denied");
        }
    }

    /// <summary>
    /// iRequestCount is 0 on a fresh page instance, so the first call runs Send and raises the
    /// counter; any further call on the same instance does nothing.
    /// </summary>
    protected void lbSave_Click(object sender, System.EventArgs e)
    {
        log.Debug("DeactivateModule.Send called");

        if (iRequestCount == 0)
        {
            Send();
            iRequestCount++;
        }
    }
  
    protected void lbCancel_Click(object sender, System.EventArgs e)
    {
        log.Debug("DeactivateModule.Cancel called");
        // Response.Redirect with no second argument ends the request, so nothing on this page runs
        // after it.
        Response.Redirect("Start.aspx");
    }
    
    /// <summary>
    /// Marked for read-write session access because the lookup preparation receives the session and
    /// may store settings there. GetLookupResult later reads them with read-only access.
    /// </summary>
    [AjaxPro.AjaxMethod(HttpSessionStateRequirement.ReadWrite)]
    public void PrepareLookup(string field)
    {
        // Passes empty second and third arguments and asks for a lookup mode that includes
        // resellers.
        clLookup.PrepareLookup(field, "", "", this.Session, (int)LookupModes.WITH_RESELLER);
    }
  
    [AjaxPro.AjaxMethod(HttpSessionStateRequirement.Read)]
    public string GetLookupResult(string field)
    {
        // Customer lookups, matched without regard to case, go to the frontend's handler. Any
        // other field reads the session's "LookupSettings", which throws a NullReferenceException
        // if PrepareLookup has not stored them.
        if (field.ToLower() == "customer")
        {
            return DraleLiaFrontend.HandleCustomerLookupResult(this.Session, field);
        }
        else
        {
            clLookup lookupSettings;

            lookupSettings = this.Session["LookupSettings"] as clLookup;

            // Joins the result and its display text with "#_#"; for example, Result "12" and
            // DisplayResult "North" give "12#_#North".
            return (lookupSettings.Result + "#_#" + lookupSettings.DisplayResult);
        }
    }
}
