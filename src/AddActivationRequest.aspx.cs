/*
 * Lets a logged-in user file an activation request by hand and shows the keys that come back.
 * Page_Load loads the shared state from the session: the frontend object, the database property
 * and the field layout. Every other method relies on that state. On first load the page fills
 * labels and combos, applies the field layout and prefills a customer or reseller from the query
 * string. On postback it rebuilds the installation-code box and runs the save or cancel action
 * passed through the master page. Send validates the input, calls the worker's AdvActivateModule,
 * records creator and notice data, shows the keys, links the customer and reseller, then
 * acknowledges. The Ajax methods serve lookups and the customer, reseller and notice data of an
 * activation.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using MelriRa;
using DraleLia;
using MKLanguageCollection;
using PelteLin.NET;

using AjaxPro;
using log4net;
using System.Collections.Generic;

using System.Data.SqlClient;

using System.Diagnostics;
using System.Reflection;

using System.Resources;

public partial class AddActivationRequest : ActivationServerPage, IRequiresSessionState
{
    /// <summary>
    /// One logger, named after the declaring type and shared by all page instances.
    /// </summary>
    private static ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    /// <summary>
    /// Taken from the session in Page_Load and in GetCustomerAndResellerAndNotice. It supplies the
    /// language for every text lookup, the version and the logged-in user, so it must be set before
    /// any other method runs.
    /// </summary>
    DraleLiaFrontend lpwebfrontend;
    /// <summary>
    /// Field layout held in the session and built once per session from ManuallyRequests.xml.
    /// DesignForm and CheckInput look fields up by name, and a field missing from it has no
    /// required check.
    /// </summary>
    ManuallyRequestFields mrFields;

    /// <summary>
    /// Lets lbSave_Click run Send only once. ASP.NET makes a new page object for each request, so
    /// the count starts at zero on every postback.
    /// </summary>
    private int iRequestCount = 0;

    /// <summary>
    /// Database property shared through the session key "dbp". Every query in this class goes
    /// through it except the MaxTries update.
    /// </summary>
    PelteLin.NET.SJDBProperty dbp;  

  /// <summary>
  /// Builds the predefined email text for the generated key
  /// passed:
  ///  generatedKey
  ///  
  /// returns:
  ///  -
  /// </summary>
    private void GenerateEmailLink(string generatedKey)
    {
        string mailText;
        string ownEMail;

        // The entered address is passed through ValidateString before it is used.
        ownEMail = DraleLiaFrontend.ValidateString(tbEmail.Text);

        log.Debug("GenerateEmailLink after manualley request");

        // With no address entered, a fixed address from the code is used, so the text is still
        // built.
        if (ownEMail == "")
        {
          ownEMail = "your.customer@company.example"; 
        }
        if (DraleLiaFrontend.IsEmail(ownEMail))
        {
            // The subject is the selected project's display text, then ": ", then language text
            // 174.
            string subject = ddlProjects.SelectedItem.Text + ": " +
              LanguageCollection.getTextForID(lpwebfrontend.Language, 174);

            mailText = LanguageCollection.getTextForID(lpwebfrontend.Language, 1001);
            // Puts the key in place of the [GeneratedKey] token in language text 1001, then passes
            // the result through NormalizeString2URL.
            mailText = mailText.Replace("[GeneratedKey]", generatedKey);
            mailText = DraleLiaFrontend.NormalizeString2URL(mailText);
        }
    }
  
  /// <summary>
  /// Activate the manually key. If necessary a mapping to an customer is done
  /// passed:
  ///  -
  /// 
  /// returns:
  ///  -
  /// </summary>
    private void Send()
    {
        int rc;
        int searchId;

        // Stays empty and is passed unchanged to both AdvActivateModule and Acknowledge.
        String sPasswdXMLString = "";
        string searchQuery;

        LPAdvResult results;
        WSWorker ws;
        // Null here means it is not known whether the key already exists. The later creator stamp
        // runs only when this is non-null and held no rows before the activation.
        WASActivations waActivations = null;
        WASActivation waActivation;

        string generatedKey;

        try
        {
            // CheckInput shows its own error and returns false, in which case nothing below runs.
            if (CheckInput())
            {
                log.Debug("generate request object...");
                LPAdvRequest request = new LPAdvRequest();

                request.Customername = DraleLiaFrontend.ValidateString(tbCustomername.Text);
                request.EMailAdr = DraleLiaFrontend.ValidateString(tbEmail.Text);

                // The validated key becomes the request's EntryKey, which every later query in
                // this method filters on.
                generatedKey = DraleLiaFrontend.ValidateString(tbEntrykey.Text);
                request.EntryKey = generatedKey;

                // only use the value of the inst code boxes
                if (chkCopyProtection.Checked == true)
                {
                    request.InstCodes = GenerateInstCodeString();
                }
                else
                {
                    log.Debug("no use of copy protection");
                }

                // The same ticket is sent again to Acknowledge after a successful activation.
                request.Ticket = SWUtil.getTicket(ManualActivation.sKey1 + "YOUR_KEY_PART" + ManualActivation.sKey3);

                // we want to include the caller type in this string
                request.LPVersion = ddlCallerType.SelectedValue + ":" + lpwebfrontend.Version;

                request.OEMName = DraleLiaFrontend.ValidateString(tbOEMname.Text);
                // The selected value may be an ID or a description. Either way it is resolved to
                // the project ID, which is later used for key display and for the activation id
                // search.
                request.Projectname = ASConfiguration.Projects.getProjectByIdOrDesc(ddlProjects.SelectedValue).ProjectID;
                request.Modulename = DraleLiaFrontend.AcquireModuleID(ddlModules.SelectedValue);
                // The same request type is passed to GetRequestResultString below, and
                // RaiseMaxTriesAndSend uses the same value as its activation type.
                request.Requesttype = 2;

                // Reseller and version go into the request as typed, without ValidateString.
                request.Reseller = tbReseller.Text;
                request.AppVersion = tbVersion.Text;

                // Reads existing rows for this key before activating. A failed read or an
                // exception only logs and sets the collection to null, so the activation still
                // goes ahead without the creator step.
                try
                {
                    waActivations = new WASActivations();
                    // EscapeSql doubles quotes in the key, and the N prefix makes the literal a
                    // Unicode string.
                    if (!waActivations.readCollFromDB(dbp, "select * from tblWASActivation where Entrykey = N'" + EscapeSql(request.EntryKey) + "'"))
                    {
                        log.Error("Unable to determine wether the key already exists or not!");
                        waActivations = null;
                    }
                }
                catch (Exception ex)
                {
                    log.Error("Unable to determine wether the key already exists or not: ", ex);
                    waActivations = null;
                }

                // The worker is shared application-wide under "wsworker". The call passes the
                // client address, true and the empty password string.
                ws = (WSWorker)Application["wsworker"];

                log.Debug("activate module...");
                results = ws.AdvActivateModule(request,
                                                Context.Request.UserHostAddress.ToString(),
                                              true, sPasswdXMLString);
                // Zero counts as success: only zero leads to the info text and to Acknowledge
                // below.
                rc = results.Returncode;

                log.Debug("...returns " + rc);

                // Return code 3010 also sets the hidden raise-max-tries flag: the page asks, and when
                // hfRaiseMaxTriesConfirmResult comes back as "create", Page_Load hooks up
                // RaiseMaxTriesAndSend.
                if (rc == 3010)
                {
                    // Page_Load clears this field on every request, so the flag is set only in the
                    // response that carried return code 3010.
                    hfRaiseMaxTries.Value = "true";
                }
                // Any non-zero code shows text 262 plus the result string. Key display
                // and the notice still run afterwards.
                if (rc != 0)
                {
                    lblError.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 262)
                      + " " + DraleLiaFrontend.GetRequestResultString(Convert.ToString(rc), request.Requesttype);

                    lblError.Visible = true;
                    log.Debug("AddActReq: Send failed with: '" + lblError.Text + "'");
                }
                // remember creator infos
                if ((waActivations != null) && (waActivations.Count == 0))
                {
                    if (!waActivations.readCollFromDB(dbp, "select * from tblWASActivation where Entrykey = N'" + EscapeSql(request.EntryKey) + "'"))
                    {
                        log.Error("Unable to determine the new key!");
                        waActivations = null;
                    }
                    else if (waActivations.Count > 0)
                    {
                        waActivation = waActivations[0] as WASActivation;

                        waActivation.getFieldByName("Created").AsDate = DateTime.Now;
                        waActivation.getFieldByName("CreatedBy").AsString = lpwebfrontend.userloggedin.getFieldByName("Alias").AsString;

                        // A failed store is only logged. The keys are still shown and the request
                        // still acknowledged.
                        if (!waActivations.storeCollInDB(dbp))
                        {
                            log.Error("Unable to store created informtaion of the key!");
                        }
                    }
                }
                // remember notice
                try
                {
                    WASRequests waRequests = new WASRequests();

                    if (waRequests.readCollFromDB(dbp, "select * from tblWASRequest where TheKey = N'" + EscapeSql(request.EntryKey) + "' order by RequestTime desc"))
                    {
                        WASRequest waRequest = waRequests[0] as WASRequest;

                        string notice = DraleLiaFrontend.ValidateString(tbNotice.Text.Trim());

                        waRequest.getFieldByName("Additional").AsString = notice;

                        if (!waRequest.storeInRecord(dbp))
                        {
                            log.Error("Unable to store notice in database!");
                        }
                    }
                    else
                    {
                        log.Error("Unable to read requests from database!");
                    }
                }
                catch (Exception ex)
                {
                    log.Error("Error while adding notice to request:", ex);
                }

                // Keys are shown whenever the worker returned any, even when the return code was
                // non-zero.
                if (results.Keys != "")
                {
                    // At most the project's NumberOfKeysToDisplay keys are shown. PrepareKeys
                    // explains how the list is cut.
                    lblKeys.Text = PrepareKeys(results.Keys,
                      ASConfiguration.Projects.getProject(request.Projectname).NumberOfKeysToDisplay);

                    lblKeyHeader.Visible = true;

                    // Finds the activation id by project ID and key. That id is the target of the
                    // customer and reseller link rows.
                    searchQuery = "select idWASActivation from tblWASActivation where Projectname = N'" +
                      EscapeSql(request.Projectname) + "' and EntryKey = N'" +
                      EscapeSql(request.EntryKey) + "'";

                    log.Debug("Search for new activation id with: " + searchQuery);
                    searchId = dbp.getInt(searchQuery, @"idWASActivation");

                    int customerId;
                    // The hidden field is filled by Page_Load from the query string or by the
                    // lookup. Only a value that parses as an integer creates a link row, and only
                    // the parsed number goes into the insert.
                    if (int.TryParse(hfCustomerResult.Value, out customerId))
                    {
                        log.Debug("Create mapping to customer: " + tbCustomer.Text +
                            " with id: " + searchId);
                        searchQuery = "insert into tblCustomerInfoWASActivation (idxCustomerInfo, idxWASActivation) values (" +
                            customerId + ", " + searchId + ")";

                        dbp.execQuery(searchQuery);
                    }
                    int resellerId;
                    // The reseller goes into the same link table as the customer.
                    // GetCustomerAndResellerAndNotice tells them apart by the AddressType of the
                    // CustomerInfo row, 1 or null for a customer and 2 for a reseller.
                    if (int.TryParse(hfResellerResult.Value, out resellerId))
                    {
                        log.Debug("Create mapping to reseller: " + tbReseller.Text +
                            " with id: " + searchId);
                        searchQuery = "insert into tblCustomerInfoWASActivation (idxCustomerInfo, idxWASActivation) values (" +
                            resellerId + ", " + searchId + ")";

                        dbp.execQuery(searchQuery);
                    }
                }
                else
                {
                    // A successful call with no keys shows info text 242 in place of a key list.
                    if (rc == 0)
                    {
                        lblInfo.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 242);

                        lblInfo.Visible = true;
                    }
                }

                // Acknowledge is called only after a successful activation. It uses the ticket
                // sent earlier and the Ack value from the result. Its return code replaces rc and
                // a non-zero code is shown in the same error format.
                if (rc == 0)
                {
                    log.Debug("acknowledge...");

                    rc = ws.Acknowledge(Context.Request.UserHostAddress.ToString(),
                        request.Ticket, results.Ack, true, sPasswdXMLString);

                    log.Debug("...returns " + rc);

                    if (rc != 0)
                    {
                        lblError.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 262)
                          + " " + DraleLiaFrontend.GetRequestResultString(Convert.ToString(rc), request.Requesttype);

                        lblError.Visible = true;
                        log.Debug("AddActReq: Send failed with: '" + lblError.Text + "'");
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Any exception not caught in a step above ends Send with the generic
            // "unexpected.error" text.
            log.Error("AddActivationRequest.Send failed with: ", ex);
            lblError.Text = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "unexpected.error");
            lblError.Visible = true;
        }
    }
  
  /// <summary>
  /// Prepare the requested keys to be displayed
  /// passed:
  ///  keys, key list returned from activation
  ///  keyCount, the number of keys to be displayed
  /// 
  /// returns:
  ///  string with prepared keys
  /// </summary>
    private String PrepareKeys(String keys, int keyCount)
    {
        // The list alternates keys and other values separated by ';'. Only even positions are
        // read, empty keys are skipped and output stops after keyCount keys. Example:
        // "K1;a;K2;b;K3;c" with keyCount 2 gives "K1<br/>K2". A keyCount of 0 gives an empty
        // string, because the first loop pass already finds count equal to keyCount. A negative
        // keyCount never matches, so all keys are shown.
        log.Debug("AddActReq.PrepareKeys called");

        String sResult = "";
        int count = 0;
        String[] tokens = keys.Split(';');

        for (int i = 0; i < tokens.Length; i += 2)
        {
            if (keyCount == count) break;
            if (tokens.GetValue(i).ToString() != "")
            {
                if (sResult != "") sResult += "<br/>";
                sResult += tokens.GetValue(i).ToString();
                count++;
            }
        }

        return sResult;
    }

  /// <summary>
  /// Escape a value to be placed inside a quoted SQL string literal
  /// passed:
  ///  value, the value to escape
  /// 
  /// returns:
  ///  escaped value
  /// </summary>
    private static string EscapeSql(string value)
    {
        // Null becomes an empty string, and each single quote is doubled, so "O'Neil" becomes
        // "O''Neil" inside the quoted literal.
        return value == null ? "" : value.Replace("'", "''");
    }
  
  /// <summary>
  /// We need special handling if the user changes the project
  /// passed:
  ///  -
  /// 
  /// returns:
  ///  -
  /// </summary>
    private void ProjectChanged()
    {
        // Runs when the user picks another project and from FillCombos and DesignForm, so it
        // always reflects the current selection of ddlProjects.
        WebProject project = ASConfiguration.Projects.getProjectByIdOrDesc(ddlProjects.SelectedValue);

        lpwebfrontend.FillModuleCombo(ddlModules, project, true, true, false); // select first item

        // With a single module there is nothing to choose, so the module row is hidden with
        // display:none. Otherwise the style is reset to show it.
        if (ddlModules.Items.Count == 1)
        {
            divModuleId.Style.Add(HtmlTextWriterStyle.Display, "none");
        }
        else
        {
            divModuleId.Style.Add(HtmlTextWriterStyle.Display, "");
        }
        
        // Key, customer name and email are cleared on every project change. This also wipes any
        // defaults DesignForm set for them before it reached the project field.
        tbEntrykey.Text = "";
        tbCustomername.Text = "";
        tbEmail.Text = "";

        // Without project XML data only an info line is logged, and OEM name and version keep
        // their earlier values.
        if (project.ProjectXMLFile == null)
        {
            log.Info("The project " + project.ProjectID + " has no ProjectXMLFile information!");
        }
        else
        {
            // Only the first manufacturer is used: "A;B" gives "A", and a value without ';' is
            // taken whole.
            string tmpString = project.ProjectXMLFile.Manufacturers;

            if (tmpString.IndexOf(';') != -1)
            {
                tmpString = tmpString.Substring(0, tmpString.IndexOf(';'));
            }

            tbOEMname.Text = tmpString;
            tbVersion.Text = project.ProjectXMLFile.AppVersion;
        }

        // The installation-code rows depend on the project, so the box is rebuilt here.
        FillInstCodeBox();
    }
  
  /// <summary>
  /// Fill the inst code box with all available inst codes
  /// passed:
  ///  -
  /// 
  /// returns:
  ///  -
  /// </summary>
    private void FillInstCodeBox()
    {
        string headerText;

        WebProject webProj = ASConfiguration.Projects.getProjectByIdOrDesc(ddlProjects.SelectedValue);

        // The box is cleared first, so calling this again replaces the rows instead of adding to
        // them.
        ddmbInstCodes_AAR.Clear();

        // In every branch text 249 is used with its {0} and {1} placeholders removed. The branches
        // differ only in the reactivation text: 504 when check types exist, 503 with
        // MinIdenticalInstcodes otherwise. With neither, lblReactivationDescription keeps its
        // earlier text.
        if (webProj.InstCodeTypes.Count > 0)
        {
            headerText = LanguageCollection.getTextForID(lpwebfrontend.Language, 249);
            headerText = headerText.Replace("{0}", "");

            if (webProj.CheckInstCodeTypes.Count > 0)
            {
                lblReactivationDescription.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 504);
            }
            else if (webProj.MinIdenticalInstcodes > 0)
            {
                lblReactivationDescription.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 503).Replace("{0}",
                  webProj.MinIdenticalInstcodes.ToString());
            }

            headerText = headerText.Replace("{1}", "");
        }
        else if (webProj.CheckInstCodeTypes.Count > 0)
        {
            headerText = LanguageCollection.getTextForID(lpwebfrontend.Language, 249);
            headerText = headerText.Replace("{0}", "");
            lblReactivationDescription.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 504);      
            headerText = headerText.Replace("{1}", "");
        }
        else if (webProj.MinIdenticalInstcodes > 0)
        {
            headerText = LanguageCollection.getTextForID(lpwebfrontend.Language, 249);
            headerText = headerText.Replace("{0}", "");
            headerText = headerText.Replace("{1}", "");
            lblReactivationDescription.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 503).Replace("{0}",
              webProj.MinIdenticalInstcodes.ToString());
        }
        else
        {
            headerText = LanguageCollection.getTextForID(lpwebfrontend.Language, 249);
            headerText = headerText.Replace("{0}", "");
            headerText = headerText.Replace("{1}", "");
        }

        ddmbInstCodes_AAR.HeaderText = headerText;
        ddmbInstCodes_AAR.HeaderStyle = "text-decoration: underline;";
        ddmbInstCodes_AAR.TableStyle = "border: solid 1px #aaaaaa;";

        // Five columns are added. The fifth, "code", is index 4, the value GenerateInstCodeString
        // and CheckInstCode read, and its input is limited to 8 characters.
        ddmbInstCodes_AAR.AddColumn("required", "5px", 2, "", "");
        ddmbInstCodes_AAR.AddColumn("react", "5px", 2, "", "");
        ddmbInstCodes_AAR.AddColumn("type", "20px", 0, "", "");
        ddmbInstCodes_AAR.AddColumn("desc", "150px", 0, "", "");
        ddmbInstCodes_AAR.AddColumn("code", "auto", 1, "margin-right: 2px;", "maxlength=\"8\"");

        int flag = 0;

        // Row i-1 always holds installation-code type i. CheckInstCode depends on this when it
        // indexes Rows[type - 1].
        for (int i = 1; i <= ASConfiguration.NumberOfInstCodes; i++)
        {
          flag = 0;

          // flag 1 means the type is in InstCodeTypes. flag 2 means it is only in
          // CheckInstCodeTypes, and flag 3 means it is in both. Check types count only when the
          // project allows reactivation.
          for (int j = 0; j < webProj.InstCodeTypes.Count; j++)
          {
            if (i == Convert.ToInt32(webProj.InstCodeTypes[j]))
            {
              flag = 1;
              break;
            }
          }
          if (webProj.AllowReactivation == true)
          {
            for (int j = 0; j < webProj.CheckInstCodeTypes.Count; j++)
            {
              if (i == Convert.ToInt32(webProj.CheckInstCodeTypes[j]))
              {
                if (flag == 0)
                {
                  flag = 2;
                  break;
                }
                else
                {
                  flag = 3;
                  break;
                }
              }
            }
          }

          if (flag == 1)
          {
            // The first entry of InstCodeTypes gets the required image and later entries get the
            // backup image. Example: InstCodeTypes [3,5] and check types [5] with reactivation
            // give row 3 the required image only, and row 5 the backup and required4check images.
            if ((webProj.InstCodeTypes.Count > 0) && (webProj.InstCodeTypes[0].ToString() == i.ToString()))
            {
              // The description text ID is 2550 plus the type, so type 4 uses text 2554.
              ddmbInstCodes_AAR.AddRow("pagecontent/img/required.jpg", "pagecontent/img/pseudo.png", i.ToString(), LanguageCollection.getTextForID(lpwebfrontend.Language, 2550 + i), "");
            }
            else
            {
              ddmbInstCodes_AAR.AddRow("pagecontent/img/backup.jpg", "pagecontent/img/pseudo.png", i.ToString(), LanguageCollection.getTextForID(lpwebfrontend.Language, 2550 + i), "");
            }
          }
          else if (flag == 2)
          {
            ddmbInstCodes_AAR.AddRow("pagecontent/img/pseudo.png", "pagecontent/img/required4check.jpg", i.ToString(), LanguageCollection.getTextForID(lpwebfrontend.Language, 2550 + i), "");
          }
          else if (flag == 3)
          {
            if ((webProj.InstCodeTypes.Count > 0) && (webProj.InstCodeTypes[0].ToString() == i.ToString()))
            {
              ddmbInstCodes_AAR.AddRow("pagecontent/img/required.jpg", "pagecontent/img/required4check.jpg", i.ToString(), LanguageCollection.getTextForID(lpwebfrontend.Language, 2550 + i), "");
            }
            else
            {
              ddmbInstCodes_AAR.AddRow("pagecontent/img/backup.jpg", "pagecontent/img/required4check.jpg", i.ToString(), LanguageCollection.getTextForID(lpwebfrontend.Language, 2550 + i), "");
            }
          }
          else
          {
            ddmbInstCodes_AAR.AddRow("pagecontent/img/pseudo.png", "pagecontent/img/pseudo.png", i.ToString(), LanguageCollection.getTextForID(lpwebfrontend.Language, 2550 + i), "");
          }
        }
        
        // The box is generated only after all columns and rows are added.
        ddmbInstCodes_AAR.GenerateMultiBox();
    }
  
  /// <summary>
  /// Generates a string for the instcode values
  /// passed:
  ///  -
  /// 
  /// returns:
  ///  string with instcodes, separated by ';'
  /// </summary>
    private String GenerateInstCodeString()
    {
        // One slot per row, taken in row order and joined by ';' with empty slots kept. Rows "A",
        // "", "C" give "A;;C". With no rows, removing the last character fails, the exception is
        // logged and an empty string is returned.
        String instcodestring = "";

        try
        {
            for (int i = 0; i < ddmbInstCodes_AAR.Rows.Count; i++)
            {
                if (chkCopyProtection.Checked == true)
                {
                    instcodestring += (ddmbInstCodes_AAR.Rows[i] as ddmbRow).Values[4].Value;
                }
                instcodestring += ";";
            }
            instcodestring = instcodestring.Remove(instcodestring.Length - 1); // delete last ;
        }
        catch (Exception ex)
        {
            log.Error("InstCodeString failed with: ", ex);
        }

        return instcodestring;
    }

    /// <summary>
    /// Hooked to the installation-code box's Load event by Page_Load once the confirm field returns
    /// "create". That event fires after Page_Load has rebuilt and initialized the box.
    /// </summary>
    protected void RaiseMaxTriesAndSend(object sender, EventArgs e)
    {
        log.Debug("AddActReq.RaiseMaxTriesAndSend called");

        try
        {
            string projectName = ASConfiguration.Projects.getProjectByIdOrDesc(ddlProjects.SelectedValue).ProjectID;
            string moduleId = DraleLiaFrontend.AcquireModuleID(ddlModules.SelectedValue);
            string theKey = DraleLiaFrontend.ValidateString(tbEntrykey.Text);
            int activationtype = 2;

            // The activation query is turned into a subquery that returns only the id. If its text
            // does not start with exactly "select * from tblWASActivation", the replace changes
            // nothing.
            string activationIdQuery = DraleLia.DataWorker.getSQLforActivation(projectName, moduleId, theKey, activationtype).Replace("select * from tblWASActivation", "select idWASActivation from tblWASActivation");

            System.Data.SqlClient.SqlConnection myConnection = new System.Data.SqlClient.SqlConnection(ASConfiguration.ConnectionString);

            try
            {
                myConnection.Open();

                // Setting MaxTries to Tries+1 allows exactly one more try for this activation
                // before Send repeats the request.
                SqlCommand myCommand = new
                    SqlCommand("Update tblWASActivation set MaxTries = Tries+1 where idWASActivation = (" + activationIdQuery + ")", myConnection);

                myCommand.ExecuteNonQuery();

            }
            finally
            {
                // The connection is closed in finally even when the update throws. Send then runs
                // only if the update succeeded.
                myConnection.Close();
            }
            Send();
        }
        catch (Exception re)
        {
            // Failures are only logged, so the user sees no error text from this path.
            log.Error("Error in AddActReq.RaiseMaxTriesAndSend", re);
        }
    }

  /// <summary>
  /// Fill all labels on the webpage during start
  /// passed:
  ///  -
  /// 
  /// returns:
  ///  -
  /// </summary>
    private void FillLabels()
    {
        // Runs on first load before DesignForm, which may replace several of these texts with
        // values from the field layout.
        log.Debug("AddActReq.FillLabels called");

        lblHeader.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 28);
        lblCustomername.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 481);
        lblProjectname.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 85);
        lblOEMname.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 98);
        lblEMail.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 45);
        lblEntrykey.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 173);
        lblSubHeader.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 260);
        lblSave.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 256);
        lblCancel.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 34);
        lblInformation.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 259);
        lblCopyProtection.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 395);

        lblCustomer.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 38);

        // The validator message names the entry-key label. DesignForm rebuilds it when the layout
        // has an entry-key field.
        rfvEntrykey.ErrorMessage = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "specify.field", lblEntrykey.Text);

        // The confirmation text travels to the page in a hidden field, next to hfRaiseMaxTries.
        hfRaiseMaxTriesConfirm.Value = LanguageCollection.getTextForID(lpwebfrontend.Language, 396);
        lblInstCode.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 141);

        lblReseller.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 492);
        lblVersion.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 493);

        lblKeyHeader.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 495);
        // The key header stays hidden until Send has keys to show.
        lblKeyHeader.Visible = false;

        lblInstCodeDescription.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 500);

        lblNotice.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 135);

        lblCallerType.Text = LanguageCollection.getTextForID(lpwebfrontend.Language, 496);       
    }
  
  /// <summary>
  /// Designs the form. The design of the form is done via an xml file with
  /// several attributes. Each attribute will change a special
  /// value of the displayed item. 
  /// 
  ///  passed:
  ///  -
  /// 
  /// returns:
  ///  -
  /// </summary>
    private void DesignForm()
    {
        log.Debug("AddActReq.DesignForm called");

        // With IsMME set, the OEM block is hidden. The OEM field is still checked if the layout
        // marks it required.
        if (ASConfiguration.IsMME == true)
        {
            divOEM.Visible = false;
        }
      
        // design
        for (int i = 0; i < mrFields.Count; i++)
        {
            switch (mrFields.Get(i).Name.ToLower())
            {
                case "customername":
                    lblCustomername.Text = mrFields.Get(i).DisplayValue;
                    tbCustomername.Text = mrFields.Get(i).DefaultValue;

                    if (mrFields.Get(i).IsRequired == true)
                        lblCustomername.Attributes.Add("class", "required");
                    else
                        lblCustomername.Attributes.Remove("class");

                    break;
                case "email":
                    lblEMail.Text = mrFields.Get(i).DisplayValue;
                    tbEmail.Text = mrFields.Get(i).DefaultValue;

                    if (mrFields.Get(i).IsRequired == true)
                        lblEMail.Attributes.Add("class", "required");
                    else
                        lblEMail.Attributes.Remove("class");

                    break;
                case "entrykey":
                    lblEntrykey.Text = mrFields.Get(i).DisplayValue;
                    // Colons are stripped so the validator message names the field without the
                    // label's trailing ':'.
                    rfvEntrykey.ErrorMessage = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "specify.field", lblEntrykey.Text.Replace(":", ""));
                    tbEntrykey.Text = mrFields.Get(i).DefaultValue;

                    if (mrFields.Get(i).IsRequired == true)
                        lblEntrykey.Attributes.Add("class", "required");
                    else
                        lblEntrykey.Attributes.Remove("class");

                    break;
                case "moduleid":
                    lblModuleID.Text = mrFields.Get(i).DisplayValue;

                    // Selects each module whose ID matches the default. With no match the
                    // selection made by FillModuleCombo stays.
                    for (int j = 0; j < ddlModules.Items.Count; j++)
                    {
                        if (DraleLiaFrontend.AcquireModuleID(ddlModules.Items[j].Text) == mrFields.Get(i).DefaultValue)
                        {
                            ddlModules.Items[j].Selected = true;
                        }
                    }
                    if (mrFields.Get(i).IsRequired == true)
                        lblModuleID.Attributes.Add("class", "required");
                    else
                        lblModuleID.Attributes.Remove("class");

                    break;
                case "oemname":
                    lblOEMname.Text = mrFields.Get(i).DisplayValue;
                    tbOEMname.Text = mrFields.Get(i).DefaultValue;

                    if (mrFields.Get(i).IsRequired == true)
                        lblOEMname.Attributes.Add("class", "required");
                    else
                        lblOEMname.Attributes.Remove("class");

                    break;
                case "projectname":
                    lblProjectname.Text = mrFields.Get(i).DisplayValue;
                    // An unknown default project is ignored and the current selection stays. A known
                    // one brings its modules, OEM data and installation codes, as a changed project does.
                    try
                    {
                        ddlProjects.SelectedValue = ASConfiguration.Projects.getProjectByIdOrDesc(mrFields.Get(i).DefaultValue).ProjectID;
                        ProjectChanged();
                    }
                    catch (Exception)
                    {

                    }

                    if (mrFields.Get(i).IsRequired == true)
                        lblProjectname.Attributes.Add("class", "required");
                    else
                        lblProjectname.Attributes.Remove("class");

                    break;
                default:
                    break;
            }
        }
    }
  
  /// <summary>
  /// Fills combos before the page is displayed the first time
  /// passed:
  ///  -
  /// 
  /// returns:
  ///  -
  /// </summary>
    private void FillCombos()
    {
        log.Debug("AddActReq.FillCombos called");

        try
        {
            // Fill caller types
            ddlCallerType.Items.Clear();
            // The values "E-Mail", "Fax" and "Phone" end up in the request's LPVersion prefix, and
            // only the shown texts are localized.
            ddlCallerType.Items.Add(new ListItem(LanguageCollection.getTextForID(lpwebfrontend.Language, 2706), "E-Mail"));
            ddlCallerType.Items.Add(new ListItem(LanguageCollection.getTextForID(lpwebfrontend.Language, 2704), "Fax"));
            ddlCallerType.Items.Add(new ListItem(LanguageCollection.getTextForID(lpwebfrontend.Language, 2705), "Phone"));

            // Projects (in this case products!!!) combobox      
            string projectFillError = lpwebfrontend.FillProjectCombo(ddlProjects, false, false, true, false);
            // A non-empty result from FillProjectCombo is an error text, which is shown while
            // filling continues.
            if (projectFillError != "")
            {
                lblError.Text = projectFillError;
                lblError.Visible = true;
            }

            ASConfiguration.Projects.getProjectByIdOrDesc(ddlProjects.SelectedValue);
            // Loads the modules, OEM data and installation-code box for whichever project is
            // selected first.
            ProjectChanged();
        }
        catch (Exception ex)
        {
            // Errors while filling are only logged, so the page may show with partly filled lists.
            log.Error("Error while filling DropDownLists: ", ex);
        }
    }
  
  /// <summary>
  /// Check the input of all fields
  /// passed:
  ///  -
  /// 
  /// returns:
  ///  -
  /// </summary>
    private Boolean CheckInput()
    {
        log.Debug("AddActReq.CheckInput called");

        Boolean isOK = true;
        string error = "";

        // The three text boxes are rewritten with their validated values, so Send and the next
        // render use the cleaned text.
        tbCustomername.Text = DraleLiaFrontend.ValidateString(tbCustomername.Text);
        tbEntrykey.Text = DraleLiaFrontend.ValidateString(tbEntrykey.Text);
        tbOEMname.Text = DraleLiaFrontend.ValidateString(tbOEMname.Text);

        // only check if the fields are shown!!!!

        if ((error == "") && (mrFields.GetByName("customername") != null) && (mrFields.GetByName("customername").IsRequired == true))
        {
            error = CheckCustomerName();
        }
        if ((error == "") && (mrFields.GetByName("projectname") != null) && (mrFields.GetByName("projectname").IsRequired == true))
        {
            error = CheckProjectname();
        }
        if ((error == "") && (mrFields.GetByName("entrykey") != null) && (mrFields.GetByName("entrykey").IsRequired == true))
        {
            error = CheckEntryKey();
        }
        if ((error == "") && (mrFields.GetByName("moduleid") != null) && (mrFields.GetByName("moduleid").IsRequired == true))
        {
            error = CheckModuleID();
        }
        if ((error == "") && (chkCopyProtection.Checked == true))
        {
            error = CheckInstCode();
        }
        if ((error == "") && (mrFields.GetByName("oemname") != null) && (mrFields.GetByName("oemname").IsRequired == true))
        {
            error = CheckOEMName();
        }
        if (error == "")
        {
            error = CheckEmail();
        }

        if (error != "")
        {
            isOK = false;
            lblError.Text = error;
            lblError.Visible = true;
        }

        return isOK;
    }
  
  /// <summary>
  /// Check the customer name
  /// passed:
  ///  -
  /// 
  /// returns:
  ///  string with error if there is any
  /// </summary>
  private string CheckCustomerName()
  {
      log.Debug("AddActReq.CheckCustomerName called");

      string sResult = "";
    
      // The message names the field by its label text without ':'.
      if (tbCustomername.Text == "")
      {
          sResult = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "specify.field", lblCustomername.Text
              .Replace(":", ""));
      }

      return sResult;
  }
  
  /// <summary>
  /// Check the email address
  /// passed:
  ///  -
  /// 
  /// returns:
  ///  string with error if there is any
  /// </summary>
    private string CheckEmail()
    {
        log.Debug("AddActReq.CheckEmail called");

        string sResult = "";

        // A missing address is an error only when the layout marks email as required.
        if ((tbEmail.Text == "") && (mrFields.GetByName("email") != null) && (mrFields.GetByName("email").IsRequired == true))
        {
            sResult = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "specify.field", lblEMail.Text
                .Replace(":", ""));
        }
        if (tbEmail.Text != "")
        {
            if (tbEmail.Text.IndexOf("@") == -1 || tbEmail.Text.IndexOf(".") == -1)
            {
                sResult = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "no.valid.email.address");
            }
        }

        return sResult;
    }
  
  /// <summary>
  /// Check the entry key
  /// passed:
  ///  -
  /// 
  /// returns:
  ///  string with error if there is any
  /// </summary>
    private string CheckEntryKey()
    {
        log.Debug("AddActReq.CheckEntryKey called");

        string sResult = "";

        if (tbEntrykey.Text == "")
        {
            sResult = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "specify.field", lblEntrykey.Text.Replace(":", ""));
        }

        return sResult;
    }

    /// <summary>
    /// Check the inst code
    /// passed:
    ///  -
    /// 
    /// returns:
    ///  string with error if there is any
    /// </summary>
    private string CheckInstCode()
    {
        log.Debug("AddActReq.CheckInstCode called");

        string res = "";
        WebProject webproj;
        string missingFlags = "";

        int currentInstCodes = 0;
        int missingInstCodes = 0;

        try
        {
            // First pass: every non-empty code must pass IsValidInstCode. The first bad one gives
            // an error naming its row number (i + 1) and length 8. Filled codes are counted for
            // the minimum rule below.
            for (int i = 0; i < ASConfiguration.NumberOfInstCodes; i++)
            {
                if ((ddmbInstCodes_AAR.Rows[i] as ddmbRow).Values[4].Value != "")
                {
                    currentInstCodes++;
                    if (!DraleLiaFrontend.IsValidInstCode((ddmbInstCodes_AAR.Rows[i] as ddmbRow).Values[4].Value))
                    {
                        res = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "wrong.type.and.length",
                          LanguageCollection.getTextForID(lpwebfrontend.Language, 167) + " (" + (i + 1) + ")",
                          LanguageCollection.getTextForID(lpwebfrontend.Language, 258), "8");
                        break;
                    }
                }
            }
            if (res == "")
            {
                webproj = ASConfiguration.Projects.getProjectByIdOrDesc(ddlProjects.SelectedValue);

                // With reactivation allowed, one rule applies, picked in order: InstCodeTypes,
                // then CheckInstCodeTypes, then MinIdenticalInstcodes. Without reactivation only
                // the InstCodeTypes rule applies.
                if (webproj.AllowReactivation == true)
                {
                    if (webproj.InstCodeTypes.Count > 0)
                    {
                        missingInstCodes = 0;

                        for (int i = 0; i < webproj.InstCodeTypes.Count; i++)
                        {
                            if (((ddmbInstCodes_AAR.Rows[Convert.ToInt32(webproj.InstCodeTypes[i]) - 1] as ddmbRow).Values[4].Value == ""))
                            {
                                missingInstCodes++;
                            }
                        }
                        // An error comes only when every listed type is empty, since one filled
                        // type is enough. The message lists them, e.g. "3, 5".
                        if (missingInstCodes == webproj.InstCodeTypes.Count)
                        {
                            for (int i = 0; i < webproj.InstCodeTypes.Count; i++)
                            {
                                if (missingFlags != "") { missingFlags += ", "; }
                                missingFlags += webproj.InstCodeTypes[i];
                            }
                            res = LanguageCollection.getTextForID(lpwebfrontend.Language, 484) + " " + missingFlags;
                        }
                    }
                    else if (webproj.CheckInstCodeTypes.Count > 0)
                    {
                        for (int i = 0; i < webproj.CheckInstCodeTypes.Count; i++)
                        {
                            // Every check type must be filled. At the first empty one, all check
                            // types are listed, " (Code 4)" for one and " (Codes 2, 4)" for
                            // several, since a comma means more than one.
                            if (((ddmbInstCodes_AAR.Rows[Convert.ToInt32(webproj.CheckInstCodeTypes[i]) - 1] as ddmbRow).Values[4].Value == ""))
                            {
                                for (int j = 0; j < webproj.CheckInstCodeTypes.Count; j++)
                                {
                                    if (missingFlags != "") { missingFlags += ", "; }
                                    missingFlags += webproj.CheckInstCodeTypes[j];
                                }

                                if (missingFlags.IndexOf(",") != -1)
                                {
                                    missingFlags = " (Codes " + missingFlags + ")";
                                }
                                else
                                {
                                    missingFlags = " (Code " + missingFlags + ")";
                                }
                                res = LanguageCollection.getTextForID(lpwebfrontend.Language, 367) + missingFlags;
                                break;
                            }
                        }
                    }
                    else if (webproj.MinIdenticalInstcodes > currentInstCodes)
                    {
                        if (webproj.MinIdenticalInstcodes > 1)
                        {
                           missingFlags = " (" + webproj.MinIdenticalInstcodes + " codes)";
                        }
                        else
                        {
                           missingFlags = " (" + webproj.MinIdenticalInstcodes + " code)";
                        }
                        res = LanguageCollection.getTextForID(lpwebfrontend.Language, 367) + missingFlags;
                    }
                }
                else
                {
                    if (webproj.InstCodeTypes.Count > 0)
                    {
                        missingInstCodes = 0;

                        for (int i = 0; i < webproj.InstCodeTypes.Count; i++)
                        {
                            if (((ddmbInstCodes_AAR.Rows[Convert.ToInt32(webproj.InstCodeTypes[i]) - 1] as ddmbRow).Values[4].Value == ""))
                            {
                                missingInstCodes++;
                            }
                        }
                        if (missingInstCodes == webproj.InstCodeTypes.Count)
                        {
                            for (int i = 0; i < webproj.InstCodeTypes.Count; i++)
                            {
                                if (missingFlags != "") { missingFlags += ", "; }
                                missingFlags += webproj.InstCodeTypes[i];
                            }
                            res = LanguageCollection.getTextForID(lpwebfrontend.Language, 484) + " " + missingFlags;
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            log.Error("AddActivationRequest.CheckInstCode causes an exception: ", ex);
            // Any exception, such as a type number with no matching row, is reported as a
            // wrong-type error on the installation-code field.
            res = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "wrong.type", lblInstCode.Text.Replace(":", ""),
              LanguageCollection.getTextForID(lpwebfrontend.Language, 258));
        }

        return res;
    }
  
  /// <summary>
  /// Check the moduleid
  /// passed:
  ///  -
  /// 
  /// returns:
  ///  string with error if there is any
  /// </summary>
    private string CheckModuleID()
    {
        log.Debug("AddActReq.CheckModuleID called");

        string sResult = "";

        // An empty selected value counts as no module chosen.
        if (ddlModules.SelectedValue == "")
        {
            sResult = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "specify.field", lblModuleID.Text.Replace(":", ""));
        }

        return sResult;
    }
  
  /// <summary>
  /// Check the oem name
  /// passed:
  ///  -
  /// 
  /// returns:
  ///  string with error if there is any
  /// </summary>
    private string CheckOEMName()
    {
        log.Debug("AddActReq.CheckOEMName called");

        string sResult = "";

        if (tbOEMname.Text == "")
        {
            sResult = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "specify.field", lblOEMname.Text.Replace(":", ""));
        }

        return sResult;
    }
  
  /// <summary>
  /// Check the product name
  /// passed:
  ///  -
  /// 
  /// returns:
  ///  string with error if there is any
  /// </summary>
    private string CheckProjectname()
    {
        log.Debug("AddActReq.CheckProjectname called");

        string sResult = "";

        // An empty selected value counts as no project chosen.
        if (ddlProjects.SelectedValue == "")
        {
            sResult = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "specify.field", lblProjectname.Text.Replace(":", ""));
        }

        return sResult;
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        // Registers the page for AjaxPro, so the methods marked with AjaxMethod can be called from
        // the client.
        AjaxPro.Utility.RegisterTypeForAjax(typeof(AddActivationRequest));

        lpwebfrontend = (DraleLiaFrontend)Session["DraleLiaFrontend"];

        // Messages and the raise-max-tries flag are reset on every request, so they show only what
        // this request produced.
        lblError.Visible = false;
        lblInfo.Visible = false;
        lblError.Text = "";

        bool access_ok = true;
        hfRaiseMaxTries.Value = "";

        // Needs the "key" right. Without it the user is redirected to Start.aspx with
        // access=denied.
        access_ok = IsUserValid(lpwebfrontend, "key");

        log.Info("AddActivationRequest.aspx");

        if (access_ok == true)
        {
            Master.Theme = 2;
            Session["ShowLPWASSidebar"] = "true";
            dbp = Session["dbp"] as SJDBProperty;
            if (dbp == null)
            {
                dbp = new SJDBProperty("", ASConfiguration.ConnectionString);
                Session["dbp"] = dbp;
            }

            // The layout is built once per session in the language active at that time. A later
            // language change does not rebuild it.
            if (!(Session["ManuallyRequestFields"] is ManuallyRequestFields))
            {
                Session.Add("ManuallyRequestFields", new ManuallyRequestFields(Server.MapPath("pagecontent/ManuallyRequests.xml"), lpwebfrontend.Language));
            }

            mrFields = Session["ManuallyRequestFields"] as ManuallyRequestFields;

            if (!IsPostBack)
            {             
                // =============================================================
                // typical: fill of labels (depends on language pack)  
                // =============================================================
                FillLabels();
              
                // =============================================================
                // next step: DropDown-list
                // =============================================================
                FillCombos();
              
                // DesignForm runs after FillLabels and FillCombos so that its texts and defaults
                // override theirs.
                if (mrFields != null)
                {
                    DesignForm();
                }

                object idCustomerInfo;
                object mode;

                idCustomerInfo = Request.Params["idCustomerInfo"];
                mode = Request.Params["Mode"];

                // Both parameters must be present. Mode "2" treats the id as a reseller and any
                // other mode as a customer. The raw id goes into the hidden field either way, but
                // the company name is looked up only when it parses as an integer.
                if ((idCustomerInfo != null) && (mode != null))
                {
                    // reseller
                    if (mode.ToString() == "2")
                    {
                        hfResellerResult.Value = idCustomerInfo.ToString();

                        int resellerId;
                        if (int.TryParse(hfResellerResult.Value, out resellerId))
                        {
                            string query = "select CompanyName from tblCustomerInfo where idCustomerInfo = " + resellerId;
                            tbReseller.Text = dbp.getStr(query, "CompanyName");
                        }
                    }
                    // customer
                    else
                    {
                        hfCustomerResult.Value = idCustomerInfo.ToString();

                        int customerId;
                        if (int.TryParse(hfCustomerResult.Value, out customerId))
                        {
                            string query = "select CompanyName from tblCustomerInfo where idCustomerInfo = " + customerId;
                            tbCustomer.Text = dbp.getStr(query, "CompanyName");

                            // The found customer company also prefills the customer name field.
                            tbCustomername.Text = tbCustomer.Text;
                        }
                    }
                }
            }
            else
            {
                // some postback processing handling
                lblKeyHeader.Visible = false;
                // Keys from an earlier response are cleared. Send sets them again if this postback
                // produces keys.
                lblKeys.Text = "";

                // Reset values in multibox (it is a DataTable without values)
                FillInstCodeBox();
                // Rebuilding and then initializing the box gives it its rows again, so the code
                // values are readable before the save action runs Send.
                ddmbInstCodes_AAR.Initialize();

                // handle button type (custom management button controls)
                switch (Master.BtnAction)
                {
                    // The master page reports which of its buttons was pressed. The action is run
                    // here and then cleared so it is not repeated.
                    case "save": lbSave_Click(sender, e); break;
                    case "cancel": lbCancel_Click(sender, e); break;
                }

                // reset button click
                Master.BtnAction = string.Empty;

                if (hfRaiseMaxTriesConfirmResult.Value == "create")
                {
                    // The confirm result is cleared so the handler is attached only once for each
                    // confirmation.
                    hfRaiseMaxTriesConfirmResult.Value = "";

                    ddmbInstCodes_AAR.Load += RaiseMaxTriesAndSend;
                }
            }
        }
        else
        {
            log.Debug("Access Denied!");
            Response.Redirect(@"Start.aspx?access=denied");
        }
    }

    // ==========================================================
    // Events
    // ==========================================================

    protected void ddlProjects_SelectedIndexChanged(object sender, EventArgs e)
    {
        log.Debug("AddActReq.ProjectChanged called");

        // Reloads the modules, OEM data and codes for the new project, and clears key, customer
        // name and email.
        ProjectChanged();
    }

    protected void lbSave_Click(object sender, EventArgs e)
    {
        log.Debug("AddActReq.Send called");

        // Send runs at most once in this page instance.
        if (iRequestCount == 0)
        {
            Send();

            iRequestCount++;
        }
    }

    protected void lbCancel_Click(object sender, EventArgs e)
    {
        log.Debug("AddActReq.Cancel called");

        Response.Redirect("Start.aspx");
    }

    // ==========================================================
    // ajax
    // ==========================================================
  
  /// <summary>
  /// Common function setting up look up methods
  /// passed:
  ///  see clLookup
  /// 
  /// returns:
  ///  -
  /// </summary>
    [AjaxMethod(HttpSessionStateRequirement.ReadWrite)]
    public void PrepareLookup(string field, string customer, string project)
    {
        // Sets up the lookup in the session with reseller support. It needs read-write session
        // access because the settings are stored there.
        clLookup.PrepareLookup(field, customer, project, Session, (int)LookupModes.WITH_RESELLER);
    }

  /// <summary>
  /// retrieve the result of the lookup as string
  /// passed:
  ///  -
  /// 
  /// returns:
  ///  result as an {string}#_#{string} pair
  /// </summary>
    [AjaxMethod(HttpSessionStateRequirement.Read)]
    public string GetLookupResult(string field)
    {
        // "customer" is matched case-insensitively and handled by the frontend. Any other field
        // returns the stored lookup's Result, DisplayResult and Notice joined by "#_#".
        if (field.ToLower() == "customer")
        {
            return DraleLiaFrontend.HandleCustomerLookupResult(Session, field);
        }
        else
        {
            clLookup lookup = Session["LookupSettings"] as clLookup;

            return lookup.Result + "#_#" + lookup.DisplayResult + "#_#" + lookup.Notice;
        }
    }
  
  /// <summary>
  /// Retrieve customer, reseller and notice of the requested id
  /// passed:
  ///  id, WASActvation id of the request
  /// 
  /// returns:
  ///  result as a {C|R|N}#_#{string}[#_#{string}][#+#{C|R|N}#_#{string}[#_#{string}][#+#{C|R|N}#_#{string}[#_#{string}]]] 
  /// </summary>
    [AjaxMethod(HttpSessionStateRequirement.ReadWrite)]
    public string GetCustomerAndResellerAndNotice(string id)
    {
        // An empty result means the id was not numeric, nothing was found or an exception
        // occurred.
        string retVal = string.Empty;

        try
        {
            // Ajax calls do not run Page_Load, so the frontend and database property are loaded
            // from the session here.
            lpwebfrontend = (DraleLiaFrontend)Session["DraleLiaFrontend"];

            int activationId;
            if (int.TryParse(id, out activationId))
            {
                dbp = Session["dbp"] as SJDBProperty;

                if (dbp == null)
                {
                    dbp = new SJDBProperty("", ASConfiguration.ConnectionString);
                    Session["dbp"] = dbp;
                }

                CustomerInfos cis = new CustomerInfos();
                
                // customer (0)
                string query = "select C.* from tblCustomerInfo C " +
                    "inner join tblCustomerInfoWASActivation CA on CA.idxCustomerInfo = C.idCustomerInfo " +
                    "inner join tblWASActivation A on A.idWASActivation = CA.idxWASActivation " +
                    "where A.idWASActivation = " + activationId + " and isnull(C.AddressType, 1) = 1";

                if (cis.readCollFromDB(dbp, query))
                {
                    if (cis.Count > 0)
                    {
                        retVal = "C#_#" + (cis[0] as CustomerInfo).getFieldByName(@"idCustomerInfo").AsString +
                            "#_#" + (cis[0] as CustomerInfo).getFieldByName(@"Companyname").AsString;
                    }
                }
                else
                {
                    log.Warn("Unable to read customer info for id: " + id);
                }

                // reseller (1)
                query = "select C.* from tblCustomerInfo C " +
                    "inner join tblCustomerInfoWASActivation CA on CA.idxCustomerInfo = C.idCustomerInfo " +
                    "inner join tblWASActivation A on A.idWASActivation = CA.idxWASActivation " +
                    "where A.idWASActivation = " + activationId + " and isnull(C.AddressType, 1) = 2";

                if (cis.readCollFromDB(dbp, query))
                {
                    if (cis.Count > 0)
                    {
                        if (!string.IsNullOrEmpty(retVal))
                        {
                            // Parts are joined by "#+#" and any missing part is left out. Example:
                            // a customer with id 12 named North and the notice "call back", with
                            // no reseller, give "C#_#12#_#North#+#N#_#call back".
                            retVal += "#+#";
                        }

                        retVal += "R#_#" + (cis[0] as CustomerInfo).getFieldByName(@"idCustomerInfo").AsString +
                            "#_#" + (cis[0] as CustomerInfo).getFieldByName(@"Companyname").AsString;
                    }
                }
                else
                {
                    log.Warn("Unable to read reseller info for id: " + id);
                }

                // notice (2)
                WASActivations wa = new WASActivations();
                query = "select * from tblWASActivation where idWASActivation = " + activationId;
                if (wa.readCollFromDB(dbp, query))
                {
                    if (wa.Count > 0)
                    {
                        if (!string.IsNullOrEmpty(retVal))
                        {
                            retVal += "#+#";
                        }

                        // The notice comes from the Notice field of the activation row itself.
                        retVal += "N#_#" + (wa[0] as WASActivation).getFieldByName(@"Notice").AsString;
                    }
                }
                else
                {
                    log.Warn("Unable to read notice for id: " + id);
                }
            }
        }
        catch (Exception ex)
        {
            log.Error("AddActivationRequest.GetCustomerAndReseller caused ab exception:", ex);
            retVal = string.Empty;
        }

        return retVal;
    }
}
