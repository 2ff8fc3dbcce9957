/*
 * Loads one activation or key row, lets the user edit it and writes the changes back to SQL
 * Server. On the first request, Page_Load sets captions through FillLabels and then copies the
 * vActivation row into the controls through FillTextBoxes. The ids of the linked customer and
 * reseller are kept in ViewState for later postbacks. On a postback, the master page's hfBtnAction
 * hidden field chooses save, cancel or delete. Save checks the input with CheckEntries and runs
 * one parameterised UPDATE, then swaps any newly picked customer or reseller link (delete the old
 * link row, insert the new one) and redirects. The two AjaxPro methods serve the client-side
 * customer lookup. idWASActivation, Mode, idWASRequest and PageCount are read during this
 * control's Load and postback handlers, so the host page has to set them before then.
 */
using System;
using System.Reflection;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.Security;
using System.Security.Cryptography.X509Certificates;
using System.Collections.Generic;
using BrimeVik;
using DraleLia;
using PelteLin.NET;
using log4net;
using MKLanguageCollection;
using AjaxPro;

namespace MelriRa
{
    public partial class LPWASEditKey : System.Web.UI.UserControl
    {
        /// <summary>
        /// Typed view of the request's profile; the cast throws if the profile object is of any
        /// other type.
        /// </summary>
        protected System.Web.Profile.DefaultProfile Profile
        {
            get { return (System.Web.Profile.DefaultProfile)this.Context.Profile; }
        }

        /// <summary>
        /// Typed view of the running application object; the cast throws if the application is not
        /// the compiled global.asax class.
        /// </summary>
        protected ASP.global_asax ApplicationInstance
        {
            get { return (ASP.global_asax)this.Context.ApplicationInstance; }
        }

        private DraleLiaFrontend lpwebfrontend;
        /// <summary>
        /// One logger per class, named after the declaring type, shared by all instances.
        /// </summary>
        private static ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Session-wide object stored under "dbp"; Page_Load creates it with the configured
        /// connection string when the session has none, so every instance in a session reuses the
        /// same one.
        /// </summary>
        private PelteLin.NET.SJDBProperty dbp;
        /// <summary>
        /// Id of the activation request this key belongs to, if any; a non-empty value makes Save
        /// redirect back to EditActivationRequest.aspx instead of EditKey.aspx, and it is used as
        /// originId in customer links.
        /// </summary>
        private String sIdWASRequest = "";
        public String idWASRequest { get { return sIdWASRequest; } set { sIdWASRequest = value; } }
        private String sIdWASActivation = "";
        public String idWASActivation { get { return sIdWASActivation; } set { sIdWASActivation = value; } }
        /// <summary>
        /// Forwarded unchanged as the PI query parameter on the redirects and customer links.
        /// </summary>
        private String sPageCount = "";
        public String PageCount { get { return sPageCount; } set { sPageCount = value; } }
        /// <summary>
        /// Layout switch compared against Mode in Page_Load and lbCancel_Click: Key_Mode shows
        /// divPK and divM and hides the more-details button. Every other value, including the
        /// default -1, gets the activation layout.
        /// </summary>
        public static int Key_Mode = 1;
        public static int Activation_Mode = 2;
        /// <summary>
        /// Starts at -1, which matches neither constant and so takes the non-key branch everywhere
        /// it is tested.
        /// </summary>
        private int iMode = -1;
        public int Mode { get { return iMode; } set { iMode = value; } }
        private int iReqCount;
        // the linked customer and reseller as loaded, kept across the postback that saves or clears them
        private String idCustomerInfo { get { return (String)ViewState["idCustomerInfo"] ?? ""; } set { ViewState["idCustomerInfo"] = value; } }
        /// <summary>
        /// The ?? yields an empty string when ViewState has no entry, so ClearLinkedReseller skips
        /// the delete for a key with no reseller link.
        /// </summary>
        private String idCustomerInfoReseller { get { return (String)ViewState["idCustomerInfoReseller"] ?? ""; } set { ViewState["idCustomerInfoReseller"] = value; } }

        /// <summary>
        /// Shared by ClearCustomer, ClearLinkedReseller and DeleteKey, which each open it and close
        /// it in finally. Calls must therefore run one after another: opening it while already open
        /// throws InvalidOperationException.
        /// </summary>
        private SqlConnection sqlConn = new SqlConnection(ASConfiguration.ConnectionString);

        /// <summary>
        /// Each protected control field is bound to the control with the same ID in the .ascx
        /// markup.
        /// </summary>
        protected Label lblError;
        protected Label lblInfo;
        protected Label lblProjectnameTxt;
        protected Label lblProjectname;
        protected Label lblTheKeyTxt;
        protected Label lblTheKey;
        protected HtmlGenericControl divPK;
        protected Label lblTriesTxt;
        protected Label lblTries;
        protected TextBox tbMaxTries;
        protected Label lblMaxTries;
        protected TextBox tbCheckLicenceDays;
        protected Label lblCheckLicenceDays;
        protected TextBox tbReseller;
        protected Label lblReseller;
        protected TextBox tbNotice;
        protected Label lblNotice;
        protected Label lblExternalGroupTxt;
        protected Label lblExternalGroup;
        protected System.Web.UI.WebControls.Image imgSearch;
        protected ImageButton imgbtnClearCustomer;
        protected Label lblCustomernameActTxt;
        protected HyperLink hlCustomernameAct;
        protected Label lblCustomernameAct;
        protected System.Web.UI.WebControls.Image imgSearchLinkedReseller;
        protected ImageButton imgbtnLinkedReseller;
        protected Label lblLinkedResellerTxt;
        protected HyperLink hlLinkedReseller;
        protected Label lblLinkedReseller;
        protected HyperLink hlModifiedBy;
        protected Label lblModifiedTxt;
        protected Label lblModified;
        protected Label lblModuleIdTxt;
        protected Label lblModuleId;
        protected HtmlGenericControl divM;
        protected Label lblKeytypeTxt;
        protected Label lblKeytype;
        protected CheckBox chkIsLocked;
        protected CheckBox chkCancelCheckLic;
        protected CheckBox chkAbuse;
        protected HtmlGenericControl spnPH;
        protected TextBox tbLicenceInfo;
        protected Label lblLicenceInfo;
        protected HtmlGenericControl divLicenceInfo;
        protected TextBox tbExpiresAfterDays;
        protected Label lblExpiresAfterDays;
        protected HtmlGenericControl divExpiresAfterDays;
        protected TextBox tbMaxVersion;
        protected Label lblMaxVersion;
        protected HtmlGenericControl divMaxVersion;
        protected Label lblExternalIdTxt;
        protected Label lblExternalId;
        protected HyperLink hlEmailAct;
        protected Label lblEmailAct;
        protected HyperLink hlCreatedBy;
        protected Label lblCreatedBy;
        protected Label lblCreatedTxt;
        protected Label lblCreated;
        protected Label lblSave;
        protected Label lblCancel;
        protected Label lblDelete;
        protected HtmlButton btnDelete;
        protected Label lblMoreDetails;
        protected HtmlButton btnMoreDetails;
        protected HyperLink hlMoreDetails;
        /// <summary>
        /// Filled on the client by the lookup. A non-empty value is the id of a newly picked
        /// customer, which Save links in place of the loaded one.
        /// </summary>
        protected HiddenField hfCustomerResult;
        protected HiddenField hfLinkedResellerResult;
        /// <summary>
        /// Holds the localized delete confirmation text built in FillTextBoxes, with the key
        /// inserted, for the page's client side to use.
        /// </summary>
        protected HiddenField hfDeleteKeyQuestion;
        /// <summary>
        /// Holds the IsAbused value exactly as loaded, so Save can tell an unticked box that was
        /// "1" from one that was never set.
        /// </summary>
        protected HiddenField hfIsAbused;

        /// <summary>
        /// Write-only. Each assignment replaces the previous message, so when several checks in
        /// CheckEntries fail, only the last failure's text is shown.
        /// </summary>
        private string ErrorText
        {
            set { lblError.Text = value ; }
        }

        /// <summary>
        /// Persists the edited fields and any changed customer or reseller link, then redirects. On
        /// invalid input it writes nothing and the page re-renders with the user's values and the
        /// CheckEntries message.
        /// </summary>
        private void Save()
        {
            String sCommand;
            SqlConnection myConnection = null;

            try
            {
                // CheckEntries has already set ErrorText when it returns false. Nothing is written
                // and there is no redirect.
                if (CheckEntries())
                {
                    myConnection = new SqlConnection(ASConfiguration.ConnectionString);

                    log.Debug("save changes to the activation...");
                    myConnection.Open();

                    // IsLocked is built as a SQL literal by BoolToSQL; every value typed by the
                    // user goes in as a parameter below.
                    sCommand = "UPDATE tblWASActivation set IsLocked=" + DraleLiaFrontend.BoolToSQL(chkIsLocked.Checked);

                    // MaxTries is left out of the UPDATE when the box is empty or holds exactly
                    // language text 2042 for the current language. This is the same test
                    // CheckEntries uses, so an unvalidated value never reaches Convert below; keep
                    // the two tests identical.
                    bool bMaxTries = tbMaxTries.Text != "" && tbMaxTries.Text != MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 2042);
                    if (bMaxTries)
                        sCommand += ", MaxTries=@MaxTries";

                    // CheckEntries has trimmed this box already. An empty value becomes "0" here,
                    // so the always-present @CheckLicenceDays parameter converts cleanly; the box
                    // also shows 0 if the page re-renders.
                    if (String.IsNullOrEmpty(tbCheckLicenceDays.Text))
                        tbCheckLicenceDays.Text = "0";

                    sCommand += ", CheckLicenceDays=@CheckLicenceDays";

                    // "abuse" check-box can also be in "indetermindated" state in which no update to the DB must happen
                    if (chkAbuse.Checked)
                    {
                        sCommand += ", IsAbused=1";
                    }
                    else if (hfIsAbused.Value == "1")
                    {
                        // Reached only with the box unticked. A loaded value of "1" becomes 2, so
                        // clearing a flagged key stores 2 rather than 0. Any other loaded value,
                        // including "2", ends at 0 in the branch below.
                        sCommand += ", IsAbused=2";
                    }
                    else
                    {
                        sCommand += ", IsAbused=0";
                    }

                    sCommand += ", Notice = @Notice";
                    sCommand += ", Reseller = @Reseller";
                    // Modified is stamped by the database's clock through getdate(); ModifiedBy
                    // takes the Alias field of the logged-in user.
                    sCommand += ", Modified=getdate(), ModifiedBy=@ModifiedBy";
                    sCommand += ", LicenceInfo = @LicenceInfo";
                    // An empty ExpiresAfterDays box leaves the stored value untouched rather than
                    // clearing it, the same as MaxTries.
                    sCommand += string.IsNullOrEmpty(tbExpiresAfterDays.Text) ? "" : ", ExpiresAfterDays = @ExpiresAfterDays";
                    sCommand += ", MaxVersion = @MaxVersion";
                    sCommand += " WHERE idWASActivation = @idWASActivation";
                    SqlCommand myCommand5 = new SqlCommand(sCommand, myConnection);
                    // Each optional parameter is added under the same condition as its SQL
                    // fragment. A placeholder without a matching parameter makes ExecuteNonQuery
                    // fail, so change the two conditions together.
                    if (bMaxTries)
                        myCommand5.Parameters.AddWithValue("@MaxTries", Convert.ToInt32(tbMaxTries.Text, 10));
                    // This cannot fail on bad text: CheckEntries has parsed the value, and an
                    // empty box was replaced by "0" above.
                    myCommand5.Parameters.AddWithValue("@CheckLicenceDays", Convert.ToInt32(tbCheckLicenceDays.Text, 10));
                    myCommand5.Parameters.AddWithValue("@Notice", tbNotice.Text ?? "");
                    myCommand5.Parameters.AddWithValue("@Reseller", tbReseller.Text ?? "");
                    myCommand5.Parameters.AddWithValue("@LicenceInfo", tbLicenceInfo.Text ?? "");
                    if (!string.IsNullOrEmpty(tbExpiresAfterDays.Text))
                        myCommand5.Parameters.AddWithValue("@ExpiresAfterDays", Convert.ToInt32(tbExpiresAfterDays.Text, 10));
                    myCommand5.Parameters.AddWithValue("@MaxVersion", tbMaxVersion.Text ?? "");
                    myCommand5.Parameters.AddWithValue("@ModifiedBy", lpwebfrontend.userloggedin.getFieldByName("Alias").AsString ?? "");
                    myCommand5.Parameters.AddWithValue("@idWASActivation", sIdWASActivation ?? "");
                    // This UPDATE runs on its own before the link changes. If a link step below
                    // throws, the catch shows save.failed with this update already stored and no
                    // redirect.
                    myCommand5.ExecuteNonQuery();

                    //If the customer was changed
                    if (!String.IsNullOrEmpty(this.hfCustomerResult.Value))
                    {
                        // ClearCustomer removes the link row of the customer remembered from the
                        // load; with none remembered it does nothing and returns true.
                        // SaveCustomer then inserts the picked id. The order matters, because
                        // clearing afterwards would use the old ViewState id.
                        if (ClearCustomer())
                        {
                            if (SaveCustomer())
                            {
                                //refresh labels, links etc
                                FillTextBoxes();
                            }
                            else
                            {
                                throw new Exception("Unable to save customer!");
                            }
                        }
                        else
                        {
                            throw new Exception("Unable to clear customer!");
                        }
                    }

                    //If the linked reseller was changed
                    if (!String.IsNullOrEmpty(this.hfLinkedResellerResult.Value))
                    {
                        // Same delete-then-insert swap for the reseller, driven by
                        // hfLinkedResellerResult and the remembered idCustomerInfoReseller.
                        if (ClearLinkedReseller())
                        {
                            if (SaveLinkedReseller())
                            {
                                //refresh labels, links etc
                                FillTextBoxes();
                            }
                            else
                            {
                                throw new Exception("Unable to save reseller!");
                            }
                        }
                        else
                        {
                            throw new Exception("Unable to save reseller!");
                        }
                    }

                    log.Debug("EditActs.Save successful!");
                    // act=sv makes the target page's first load show info text 635. With a request
                    // id the user returns to the request page with its list page index; otherwise
                    // the user returns to the key page with the activation id.
                    if (!string.IsNullOrEmpty(idWASRequest))
                        Response.Redirect("EditActivationRequest.aspx?act=sv&BrimeVikRF_idWASRequest=" + idWASRequest + "&PI=" + sPageCount);
                    else
                        Response.Redirect("EditKey.aspx?act=sv&BrimeVikRF_idWASActivation=" + idWASActivation);
                }
            }
            catch (Exception ex)
            {
                log.Error("Error while saving changes: ", ex);
                ErrorText = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "save.failed");                
            }
            finally
            {
                // Only the UPDATE's own connection is closed here. The helper methods manage their
                // own connections or the shared one.
                if (myConnection != null)
                    myConnection.Close();
            }
        }

        /// <summary>
        /// Inserts a link row pairing the picked customer id from hfCustomerResult with this
        /// activation, on a new connection of its own. Any exception is logged and turned into a
        /// false result, which Save raises as an exception.
        /// </summary>
        private bool SaveCustomer()
        {
            bool bret = true;
            string sCommand;
            SqlConnection myConnection = null;

            try
            {
                log.Debug("Create mapping to customer: " + this.hlCustomernameAct.Text);

                myConnection = new SqlConnection(ASConfiguration.ConnectionString);
                myConnection.Open();

                sCommand = "insert into tblCustomerInfoWASActivation (idxCustomerInfo, idxWASActivation) values (@idxCustomerInfo, @idxWASActivation)";

                SqlCommand myCommand5 = new SqlCommand(sCommand, myConnection);
                myCommand5.Parameters.AddWithValue("@idxCustomerInfo", hfCustomerResult.Value ?? "");
                myCommand5.Parameters.AddWithValue("@idxWASActivation", sIdWASActivation ?? "");
                myCommand5.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                log.Error("Error while saving changes: ", ex);
                bret = false;
            }
            finally
            {
                if (myConnection != null)
                    myConnection.Close();
            }

            return bret;
        }

        /// <summary>
        /// Inserts into the same link table as SaveCustomer, with the reseller id from
        /// hfLinkedResellerResult. Customer and reseller links differ only in which id is stored.
        /// Failure is logged and returned as false.
        /// </summary>
        private bool SaveLinkedReseller()
        {
            bool bret = true;
            string sCommand;
            SqlConnection myConnection = null;

            try
            {
                log.Debug("Create mapping to reseller: " + this.hlLinkedReseller.Text);

                myConnection = new SqlConnection(ASConfiguration.ConnectionString);
                myConnection.Open();

                sCommand = "insert into tblCustomerInfoWASActivation (idxCustomerInfo, idxWASActivation) values (@idxCustomerInfo, @idxWASActivation)";

                SqlCommand myCommand5 = new SqlCommand(sCommand, myConnection);
                myCommand5.Parameters.AddWithValue("@idxCustomerInfo", hfLinkedResellerResult.Value ?? "");
                myCommand5.Parameters.AddWithValue("@idxWASActivation", sIdWASActivation ?? "");
                myCommand5.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                log.Error("Error while saving changes: ", ex);
                bret = false;
            }
            finally
            {
                if (myConnection != null)
                    myConnection.Close();
            }

            return bret;
        }

        /// <summary>
        /// Deletes only the one link row that pairs this activation with the remembered
        /// idCustomerInfo, on the shared connection. An empty remembered id makes no database call
        /// and returns true. Any exception is logged and returns false.
        /// </summary>
        private bool ClearCustomer()
        {
            bool bret = true;
            String sCommand = "";
            SqlCommand myCommand = null;

            try
            {
                if (!String.IsNullOrEmpty(idCustomerInfo))
                {
                    sCommand = "delete from tblCustomerInfoWASActivation where idxWASActivation = @idxWASActivation and idxCustomerInfo=@idxCustomerInfo";

                    sqlConn.Open();
                    myCommand = new SqlCommand(sCommand, sqlConn);
                    myCommand.Parameters.AddWithValue("@idxWASActivation", sIdWASActivation ?? "");
                    myCommand.Parameters.AddWithValue("@idxCustomerInfo", idCustomerInfo);
                    myCommand.ExecuteNonQuery();
                }
            }
            catch (Exception e)
            {
                log.Error("LPWASEditKey.ClearCustomer causes an exception: ", e);
                bret = false;
            }
            finally
            {
                // Runs even when the connection was never opened; closing a closed SqlConnection
                // does not throw.
                sqlConn.Close();
            }

            return bret;
        }

        /// <summary>
        /// Reseller counterpart of ClearCustomer, keyed by idCustomerInfoReseller; empty skips the
        /// delete, and a failure is logged and returns false.
        /// </summary>
        private bool ClearLinkedReseller()
        {
            bool bret = true;
            String sCommand = "";
            SqlCommand myCommand = null;

            try
            {
                if (!String.IsNullOrEmpty(idCustomerInfoReseller))
                {
                    sCommand = "delete from tblCustomerInfoWASActivation where idxWASActivation = @idxWASActivation and idxCustomerInfo=@idxCustomerInfo";

                    sqlConn.Open();
                    myCommand = new SqlCommand(sCommand, sqlConn);
                    myCommand.Parameters.AddWithValue("@idxWASActivation", sIdWASActivation ?? "");
                    myCommand.Parameters.AddWithValue("@idxCustomerInfo", idCustomerInfoReseller);
                    myCommand.ExecuteNonQuery();
                }
            }
            catch (Exception e)
            {
                log.Error("LPWASEditKey.ClearLinkedReseller causes an exception: ", e);
                bret = false;
            }
            finally
            {
                sqlConn.Close();
            }

            return bret;
        }

        /// <summary>
        /// Deletes the shown key: its customer, reseller and licence file links, the key row, and
        /// the key reference of its history (the requests themselves stay).
        /// </summary>
        private bool DeleteKey()
        {
            bool bret = true;
            try
            {
                // All four statements go to the server as one batch sharing the single
                // @idWASActivation parameter. Rows pointing at the key are removed or detached
                // before the key row itself is deleted.
                sqlConn.Open();
                SqlCommand myCommand = new SqlCommand(
                    "delete from tblCustomerInfoWASActivation where idxWASActivation = @idWASActivation; " +
                    "delete from tblLVSActivation where idxWASActivation = @idWASActivation; " +
                    "update tblHistory set idxWASActivation = NULL where idxWASActivation = @idWASActivation; " +
                    "delete from tblWASActivation where idWASActivation = @idWASActivation", sqlConn);
                myCommand.Parameters.AddWithValue("@idWASActivation", sIdWASActivation ?? "");
                myCommand.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                log.Error("LPWASEditKey.DeleteKey causes an exception: ", e);
                // A false result makes lbDelete_Click show an error instead of leaving the page.
                bret = false;
            }
            finally
            {
                sqlConn.Close();
            }

            return bret;
        }

        /// <summary>
        /// Validates the typed numbers and text lengths before Save builds its UPDATE. Every check
        /// runs even after an earlier one fails. The result is false if any check failed, and only
        /// the last failing message stays in ErrorText.
        /// </summary>
        private bool CheckEntries()
        {
            log.Debug("EditActs.CheckEntries called");
            bool bRet = true;
            try
            {
                // Same skip test as in Save. Example: "-5" parses but fails the 0 to 999999999
                // range. "abc" throws FormatException and "99999999999" throws OverflowException;
                // both land in the catch as a wrong.type error.
                if (tbMaxTries.Text != "" && tbMaxTries.Text != MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 2042))
                {
                    Int32 iMaxType = Convert.ToInt32(tbMaxTries.Text, 10);
                    if (iMaxType > 999999999 || iMaxType < 0)
                    {
                        ErrorText = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language
                            , "invalid.range"
                            , MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 36)
                            , "-1"
                            , "999999999");
                        bRet = false;
                    }
                    log.Debug("EditActs.CheckEntries: correct MaxTries");
                }
            }
            catch (Exception e)
            {
                log.Error("Error converting " + tbMaxTries.Text + " to int32: ", e);
                ErrorText = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language
                    , "wrong.type"
                    , MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 36)
                    , MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 61));
                bRet = false;
            }

            try
            {
                // The trimmed text is written back into the box, so Save converts the same string
                // that was checked here.
                tbCheckLicenceDays.Text = tbCheckLicenceDays.Text.Trim();
                if (tbCheckLicenceDays.Text != "")
                {
                    Int32 iRetry = Convert.ToInt32(tbCheckLicenceDays.Text, 10);
                    // -1 is accepted here. FillTextBoxes ticks chkCancelCheckLic when the stored
                    // value is -1. Example: " -1 " trims to "-1" and passes, while "-2" gets the
                    // range error.
                    if (iRetry > 999999999 || iRetry < -1)
                    {
                        ErrorText = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language
                            , "invalid.range"
                            , MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 71)
                            , "-1"
                            , "999999999");
                        bRet = false;
                    }
                    log.Debug("EditActs.CheckEntries: correct CheckLicenceDays");
                }
            }
            catch (Exception e)
            {
                log.Error("Error converting " + tbCheckLicenceDays.Text + " to int32: ", e);
                ErrorText = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language
                    , "wrong.type"
                    , MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 71)
                    , MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 61));
                bRet = false;
            }

            // The 8000 and 255 limits are measured on the string returned by ValidateString, while
            // Save stores the box text as typed.
            if (DraleLiaFrontend.ValidateString(tbNotice.Text).Length > 8000)
            {
                log.Error("Notice is too long");
                ErrorText = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language
                    , "too.long"
                    , MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 135)
                    , "8000");
                bRet = false;
            }
            if (DraleLiaFrontend.ValidateString(tbReseller.Text).Length > 255)
            {
                log.Error("Notice is too long");
                ErrorText = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language
                    , "too.long"
                    , MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 492)
                    , "255");
                bRet = false;
            }

            // Only whether the text parses is checked. No range applies, so negative numbers pass,
            // and the parsed value is discarded.
            try
            {
                if (tbExpiresAfterDays.Text != "")
                {
                    Int32 iExpiresAfterDays = Convert.ToInt32(tbExpiresAfterDays.Text, 10);
                }
            }
            catch (Exception e)
            {
                log.Error("Error converting " + tbExpiresAfterDays.Text + " to int32: ", e);
                ErrorText = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language
                    , "wrong.type"
                    , MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 644)
                    , MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 61));
                bRet = false;
            }

            return bRet;
        }

        /// <summary>
        /// Sets every caption from the language collection for the user's language, by numeric text
        /// id. It also blanks the creator and modifier texts that FillTextBoxes fills afterwards.
        /// It runs only on the first request; on postbacks the captions come back from ViewState.
        /// </summary>
        private void FillLabels()
        {
            log.Debug("EditActs.FillLabels called");

            lblProjectname.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 40);
            lblModuleId.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 46);
            lblKeytype.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 37);
            lblTheKey.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 39);
            lblTries.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 70);
            lblMaxTries.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 36);
            lblCheckLicenceDays.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 71);
            chkIsLocked.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 35);
            chkCancelCheckLic.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 216);
            lblModified.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 91);
            lblCreated.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 89);
            lblNotice.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 135);
            lblReseller.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 492);
            lblLinkedReseller.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 492);
            lblExternalGroup.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 87);
            lblExternalId.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 88);
            lblCustomernameAct.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 38);
            lblEmailAct.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 45);
            lblSave.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 72);
            lblCancel.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 34);
            lblDelete.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 236);
            hlCreatedBy.Text = "";
            hlModifiedBy.Text = "";
            lblCreatedBy.Text = "";
            chkAbuse.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 222);
            lblLicenceInfo.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 643);
            lblExpiresAfterDays.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 644);
            lblMaxVersion.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 645);
            lblMoreDetails.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 666);
        }

        /// <summary>
        /// Reads the row for sIdWASActivation from vActivation and copies it into the controls. It
        /// walks the columns by lower-cased caption, so several cases depend on column order. With
        /// no row, nothing changes. Any exception is only logged, leaving the form as far as it
        /// got.
        /// </summary>
        private void FillTextBoxes()
        {
            log.Debug("EditActs.FillTextBoxes called");
            int iKeyType = -1;
            string strConnectionString;
            string strSql;
            SqlDataAdapter myCommand = null;
            SqlConnection myConnection = null;
            DataSet dsInfo;
            strConnectionString = ASConfiguration.ConnectionString;
            strSql = "select * from vActivation where idWASActivation = @idWASActivation";

            try
            {
                myConnection = new SqlConnection(strConnectionString);
                myCommand = new SqlDataAdapter(strSql, myConnection);
                myCommand.SelectCommand.Parameters.AddWithValue("@idWASActivation", sIdWASActivation ?? "");
                myConnection.Open();
                dsInfo = new DataSet();
                myCommand.Fill(dsInfo);
                if (dsInfo.Tables[0].Rows.Count > 0)
                {
                    bool bModuleName = false;
                    // Column order matters: maxtries uses iKeyType from keytype and the project
                    // name from projectname, and moduleid looks up the project label. When
                    // moduleid arrives before projectname, the projectname case finishes the
                    // module-name lookup through bModuleName.
                    for (int iCount = 0; iCount < dsInfo.Tables[0].Columns.Count; iCount++)
                    {
                        switch (dsInfo.Tables[0].Columns[iCount].Caption.ToLower())
                        {
                            case "idwasactivation":
                                hlMoreDetails.NavigateUrl = "../EditKey.aspx?BrimeVikRF_idWASActivation=" + dsInfo.Tables[0].Rows[0].ItemArray.GetValue(iCount).ToString();
                                break;
                            case "projectname":
                                // The column may hold a project id or description, and
                                // getProjectByIdOrDesc accepts either. The label prefers the
                                // description and falls back to ProjectID. If no project is found,
                                // the raw column value is shown.
                                string sProjectId = dsInfo.Tables[0].Rows[0].ItemArray.GetValue(iCount).ToString();
                                WebProject wp = ASConfiguration.Projects.getProjectByIdOrDesc(sProjectId);
                                if (wp != null)
                                {
                                    //sored procedure does not return the id for the projectname --> try to get it
                                    sProjectId = string.IsNullOrEmpty(wp.ProjectDescription) ? wp.ProjectID : wp.ProjectDescription;

                                    LPModule lpm;
                                    // Reached when moduleid came first: that case stored the raw
                                    // id and set bModuleName from the user's ShowModulename flag.
                                    // Now that the project is known, the id is swapped for the
                                    // module's name when the project's module list has it.
                                    if (bModuleName && (lblModuleIdTxt.Text != ""))
                                    {
                                        // Module name requested: get it from ProjectXMLFile info (if existent)    
                                        if (wp.ProjectXMLFile == null)
                                        {
                                            log.Info("The project " + wp.ProjectID + " has no ProjectXMLFile information!");
                                        }
                                        else
                                        {
                                            lpm = wp.ProjectXMLFile[lblModuleIdTxt.Text];
                                            if (lpm != null)
                                            {
                                                lblModuleIdTxt.Text = lpm.ModuleName;
                                            }
                                            else
                                            {
                                                log.Error("PRJ: Couldn't find module '" + lblModuleIdTxt.Text + "' in project '" + sProjectId + "'");
                                            }
                                        }
                                    }

                                    //serial numbers do not have "Activation Dates" --> no control
                                    if (wp.SerialType == 0)
                                    {
                                        divLicenceInfo.Style.Add(HtmlTextWriterStyle.Display, "none");
                                        divExpiresAfterDays.Style.Add(HtmlTextWriterStyle.Display, "none");
                                        divMaxVersion.Style.Add(HtmlTextWriterStyle.Display, "none");
                                        spnPH.Visible = true;
                                    }
                                    else
                                    {
                                        divLicenceInfo.Style.Add(HtmlTextWriterStyle.Display, "inherit");
                                        divExpiresAfterDays.Style.Add(HtmlTextWriterStyle.Display, "inherit");
                                        divMaxVersion.Style.Add(HtmlTextWriterStyle.Display, "inherit");
                                        spnPH.Visible = false;
                                    }
                                }
                                lblProjectnameTxt.Text = sProjectId;
                                break;
                            case "moduleid":
                                string sModId = dsInfo.Tables[0].Rows[0].ItemArray.GetValue(iCount).ToString();
                                // An empty module id leaves the module label as it was.
                                if (String.IsNullOrEmpty(sModId))
                                    break;

                                WebProject webProject = null;
                                if (!String.IsNullOrEmpty(lblProjectnameTxt.Text))
                                    webProject = ASConfiguration.Projects.getProjectByIdOrDesc(lblProjectnameTxt.Text);

                                // The module name replaces the id only when the project is already
                                // known and the user's ShowModulename field is true. Otherwise the
                                // raw id is shown and bModuleName records the flag for the
                                // projectname case.
                                if (webProject != null && lpwebfrontend.userloggedin.getFieldByName("ShowModulename").AsBoolean)
                                {
                                    // Module name requested: get it from ProjectXMLFile info (if existent)    
                                    if (webProject.ProjectXMLFile == null)
                                    {
                                        log.Info("The project " + webProject.ProjectID + " has no ProjectXMLFile information!");
                                    }
                                    else
                                    {
                                        LPModule lpm = webProject.ProjectXMLFile[sModId];
                                        if (lpm != null)
                                        {
                                            lblModuleIdTxt.Text = lpm.ModuleName;
                                        }
                                        else
                                        {
                                            log.Error("MOD: Couldn't find module '" + sModId + "' in project '" + lblProjectnameTxt.Text + "'");
                                        }
                                    }
                                }
                                else
                                {
                                    lblModuleIdTxt.Text = sModId;
                                    bModuleName = lpwebfrontend.userloggedin.getFieldByName("ShowModulename").AsBoolean;
                                }
                                break;
                            case "keytype":
                                // iKeyType keeps the raw numeric value for the maxtries case. A
                                // non-numeric value leaves it at -1, because the conversion error
                                // is ignored.
                                lblKeytypeTxt.Text = lpwebfrontend.DataManipulation.KeyType.DB2DisplayValue(dsInfo.Tables[0].Rows[0].ItemArray.GetValue(iCount).ToString(), "");
                                try
                                {
                                    iKeyType = Convert.ToInt32(dsInfo.Tables[0].Rows[0].ItemArray.GetValue(iCount).ToString());
                                }
                                catch (Exception)
                                {
                                }
                                break;
                            case "entrykey":
                                lblTheKeyTxt.Text = dsInfo.Tables[0].Rows[0].ItemArray.GetValue(iCount).ToString();
                                // The confirmation template has "(1)" and " ((3))" removed and
                                // "(2)" replaced by the key. For example, "Delete (2)?" would
                                // become "Delete ABC-123?" for key ABC-123.
                                hfDeleteKeyQuestion.Value = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 234).Replace("(1)", "").Replace(" ((3))", "").Replace("(2)", this.lblTheKeyTxt.Text);
                                break;
                            case "islocked":
                                chkIsLocked.Checked = PelteLin.NET.SWUtil.isStrYes(dsInfo.Tables[0].Rows[0].ItemArray.GetValue(iCount).ToString());
                                break;
                            case "isabused":
                                // The box is ticked only for exactly "1", so a stored "2" shows
                                // unticked. The hidden field keeps the raw value for Save's
                                // three-way choice.
                                chkAbuse.Checked = (dsInfo.Tables[0].Rows[0].ItemArray.GetValue(iCount).ToString() == "1");
                                hfIsAbused.Value = dsInfo.Tables[0].Rows[0].ItemArray.GetValue(iCount).ToString();
                                break;
                            case "tries":
                                lblTriesTxt.Text = dsInfo.Tables[0].Rows[0].ItemArray.GetValue(iCount).ToString();
                                break;
                            case "maxtries":
                                tbMaxTries.Text = dsInfo.Tables[0].Rows[0].ItemArray.GetValue(iCount).ToString();
                                // A null MaxTries reads as an empty string, and getMaxTries then
                                // supplies a value from the project label and iKeyType. Both need
                                // their columns read earlier, or they are still empty and -1.
                                if (tbMaxTries.Text == "")
                                    tbMaxTries.Text = lpwebfrontend.getMaxTries(this.lblProjectnameTxt.Text, iKeyType);
                                break;
                            case "modified":
                                lblModifiedTxt.Text = lpwebfrontend.DataManipulation.DateTime.DB2DisplayValue(dsInfo.Tables[0].Rows[0].ItemArray.GetValue(iCount).ToString(), "");
                                break;
                            case "created":
                                lblCreatedTxt.Text = lpwebfrontend.DataManipulation.DateTime.DB2DisplayValue(dsInfo.Tables[0].Rows[0].ItemArray.GetValue(iCount).ToString(), "");
                                break;
                            case "modifiedby":
                                LPWASUser tmpUser = lpwebfrontend.Users.GetByAlias(dsInfo.Tables[0].Rows[0].ItemArray.GetValue(iCount).ToString());
                                // An unknown alias or the user named "supervisor" gets no link:
                                // the modifier hyperlink is hidden and emptied.
                                if (tmpUser != null && tmpUser.getFieldByName("Username").AsString != "supervisor")
                                {
                                    hlModifiedBy.Text = tmpUser.getFieldByName("Alias").AsString;
                                    hlModifiedBy.NavigateUrl = "../ManageUser.aspx?BrimeVikRF_idUser=" + tmpUser.getFieldByName("idUser").AsString + "&PI=0";
                                    hlModifiedBy.Style.Remove(HtmlTextWriterStyle.Display);
                                }
                                else
                                {
                                    hlModifiedBy.Text = "";
                                    hlModifiedBy.Style.Add(HtmlTextWriterStyle.Display, "none");
                                }
                                break;
                            case "createdby":
                                tmpUser = lpwebfrontend.Users.GetByAlias(dsInfo.Tables[0].Rows[0].ItemArray.GetValue(iCount).ToString());
                                if (tmpUser != null && tmpUser.getFieldByName("Username").AsString != "supervisor")
                                {
                                    hlCreatedBy.Text = tmpUser.getFieldByName("Alias").AsString;
                                    // The creator link points to the user's management page and
                                    // hides the plain label, which is the reverse of the fallback
                                    // below.
                                    hlCreatedBy.NavigateUrl = "../ManageUser.aspx?BrimeVikRF_idUser=" + tmpUser.getFieldByName("idUser").AsString + "&PI=0";
                                    hlCreatedBy.Style.Remove(HtmlTextWriterStyle.Display);
                                    lblCreatedBy.Style.Add(HtmlTextWriterStyle.Display, "none");
                                }
                                else
                                {
                                    hlCreatedBy.Text = "";
                                    hlCreatedBy.Style.Add(HtmlTextWriterStyle.Display, "none");
                                    // For an unknown or "supervisor" creator, the stored value is
                                    // shown as plain text instead of a link.
                                    lblCreatedBy.Text = dsInfo.Tables[0].Rows[0].ItemArray.GetValue(iCount).ToString();
                                    lblCreatedBy.Style.Remove(HtmlTextWriterStyle.Display);
                                }
                                break;
                            case "checklicencedays":
                                tbCheckLicenceDays.Text = dsInfo.Tables[0].Rows[0].ItemArray.GetValue(iCount).ToString();
                                // Only -1 ticks the cancel box; any other value leaves the box in
                                // whatever state it had.
                                if (tbCheckLicenceDays.Text == "-1")
                                    chkCancelCheckLic.Checked = true;
                                break;
                            case "notice":
                                tbNotice.Text = dsInfo.Tables[0].Rows[0].ItemArray.GetValue(iCount).ToString();
                                break;
                            case "externalgroup":
                                lblExternalGroupTxt.Text = dsInfo.Tables[0].Rows[0].ItemArray.GetValue(iCount).ToString();
                                break;
                            case "externalid":
                                lblExternalIdTxt.Text = dsInfo.Tables[0].Rows[0].ItemArray.GetValue(iCount).ToString();
                                break;
                            case "companyname":
                                this.lblCustomernameActTxt.Text = dsInfo.Tables[0].Rows[0].ItemArray.GetValue(iCount).ToString();
                                break;
                            case "email":
                                // An empty e-mail clears both the link target and the text, so no
                                // bare "mailto:" link is rendered.
                                if (dsInfo.Tables[0].Rows[0].ItemArray.GetValue(iCount).ToString() != "")
                                {
                                    this.hlEmailAct.NavigateUrl = "mailto:" + dsInfo.Tables[0].Rows[0].ItemArray.GetValue(iCount).ToString();
                                    this.hlEmailAct.Text = dsInfo.Tables[0].Rows[0].ItemArray.GetValue(iCount).ToString();
                                }
                                else
                                {
                                    this.hlEmailAct.NavigateUrl = "";
                                    this.hlEmailAct.Text = "";
                                }
                                break;
                            case "idcustomerinfo":
                                // Remembered in ViewState so a later postback can delete this
                                // exact link row and build the customer link below.
                                idCustomerInfo = dsInfo.Tables[0].Rows[0].ItemArray.GetValue(iCount).ToString();
                                break;
                            case "idwasrequest":
                                // The delete button is shown for a key with no request. For a key
                                // with a request, it is hidden on hosting installs and otherwise
                                // shown only to administrators. It is hidden with display:none, so
                                // it is still rendered.
                                if (string.IsNullOrEmpty(dsInfo.Tables[0].Rows[0].ItemArray.GetValue(iCount).ToString()))
                                    this.btnDelete.Style.Remove("display");
                                else
                                    if (ASConfiguration.IsHosting)
                                        this.btnDelete.Style.Add("display", "none");
                                    else
                                        if (lpwebfrontend.userloggedin.getFieldByName("IsAdministrator").AsBoolean)
                                            btnDelete.Style.Remove("display");
                                        else
                                            btnDelete.Style.Add("display", "none");                                        
                                break;
                            case "reseller":
                                this.tbReseller.Text = dsInfo.Tables[0].Rows[0].ItemArray.GetValue(iCount).ToString();
                                break;
                            case "companynamereseller":
                                this.lblLinkedResellerTxt.Text = dsInfo.Tables[0].Rows[0].ItemArray.GetValue(iCount).ToString();
                                break;
                            case "idcustomerinforeseller":
                                idCustomerInfoReseller = dsInfo.Tables[0].Rows[0].ItemArray.GetValue(iCount).ToString();
                                break;
                            case "licenceinfo":
                                this.tbLicenceInfo.Text = dsInfo.Tables[0].Rows[0].ItemArray.GetValue(iCount).ToString();
                                break;
                            case "expiresafterdays":
                                this.tbExpiresAfterDays.Text = dsInfo.Tables[0].Rows[0].ItemArray.GetValue(iCount).ToString();
                                break;
                            case "maxversion":
                                this.tbMaxVersion.Text = dsInfo.Tables[0].Rows[0].ItemArray.GetValue(iCount).ToString();
                                break;
                        }
                    }

                    // The page's type name from ToString picks the link's origin. For example,
                    // "ASP.editkey_aspx" contains "editkey" and gets origin=ek with the activation
                    // id. "editactivationrequest" is tested first and passes the request id
                    // instead. Any other page gets PI=0 and no origin.
                    if (!String.IsNullOrEmpty(idCustomerInfo))
                    {
                        this.hlCustomernameAct.Text = this.lblCustomernameActTxt.Text;

                        if (this.Parent.Page.ToString().ToLower().IndexOf("editactivationrequest") != -1)
                        {
                            this.hlCustomernameAct.NavigateUrl = "../ManageCustomer.aspx?Mode=1&BrimeVikRF_idCustomerInfo=" + idCustomerInfo + "&origin=er&originId=" + idWASRequest + "&PI=" + PageCount;
                        }
                        else if (this.Parent.Page.ToString().ToLower().IndexOf("editkey") != -1)
                        {
                            this.hlCustomernameAct.NavigateUrl = "../ManageCustomer.aspx?Mode=1&BrimeVikRF_idCustomerInfo=" + idCustomerInfo + "&origin=ek&originId=" + idWASActivation + "&PI=" + PageCount; 
                        }
                        else
                        {
                            this.hlCustomernameAct.NavigateUrl = "../ManageCustomer.aspx?Mode=1&BrimeVikRF_idCustomerInfo=" + this.idCustomerInfo + "&PI=0";
                        }
                        // The name shows either as the hyperlink when a customer id exists, or as
                        // the plain label when none does, never both.
                        this.lblCustomernameActTxt.Style.Add("display", "none");
                        this.hlCustomernameAct.Style.Remove("display");
                    }
                    else
                    {
                        this.lblCustomernameActTxt.Style.Remove("display");
                        this.hlCustomernameAct.Style.Add("display", "none");
                    }

                    // Same link building for the reseller, using Mode=2 where the customer link
                    // uses Mode=1.
                    if (!String.IsNullOrEmpty(idCustomerInfoReseller))
                    {
                        this.hlLinkedReseller.Text = this.lblLinkedResellerTxt.Text;

                        if (this.Parent.Page.ToString().ToLower().IndexOf("editactivationrequest") != -1)
                        {
                            this.hlLinkedReseller.NavigateUrl = "../ManageCustomer.aspx?Mode=2&BrimeVikRF_idCustomerInfo=" + idCustomerInfoReseller + "&origin=er&originId=" + idWASRequest + "&PI=" + PageCount;
                        }
                        else if (this.Parent.Page.ToString().ToLower().IndexOf("editkey") != -1)
                        {
                            this.hlLinkedReseller.NavigateUrl = "../ManageCustomer.aspx?Mode=2&BrimeVikRF_idCustomerInfo=" + idCustomerInfoReseller + "&origin=ek&originId=" + idWASActivation + "&PI=" + PageCount;
                        }
                        else
                        {
                            this.hlLinkedReseller.NavigateUrl = "../ManageCustomer.aspx?Mode=2&BrimeVikRF_idCustomerInfo=" + idCustomerInfoReseller + "&PI=0";
                        }
                        this.lblLinkedResellerTxt.Style.Add("display", "none");
                        this.hlLinkedReseller.Style.Remove("display");
                    }
                    else
                    {
                        this.lblLinkedResellerTxt.Style.Remove("display");
                        this.hlLinkedReseller.Style.Add("display", "none");
                    }
                }
            }
            catch (Exception e)
            {
                // The user sees no message for a failed fill, only whatever fields were set before
                // the error.
                log.Error("Error while filling TextBoxes: ", e);
            }
            finally
            {
                if (myConnection != null)
                    myConnection.Close();
            }
        }

        protected void Page_Load(object sender, System.EventArgs e)
        {
            // Registers this class with AjaxPro, so the page's script can call PrepareLookup and
            // GetLookupResult.
            Utility.RegisterTypeForAjax(typeof(LPWASEditKey), this.Page);
            // The session must already hold the frontend object; with none, the first use of
            // lpwebfrontend throws NullReferenceException.
            lpwebfrontend = (DraleLiaFrontend)Session["DraleLiaFrontend"];
            // Cleared on every request so a message from the previous postback, kept in ViewState,
            // does not linger.
            ErrorText = "";
			log.Info("EditKey.ascx");

            dbp = Session["dbp"] as SJDBProperty;
            if (dbp == null)
            {
                dbp = new SJDBProperty("", ASConfiguration.ConnectionString);
                Session["dbp"] = dbp;
            }

            // Layout, the saved notice and the data load happen only on the first request.
            // Postbacks rely on ViewState and posted values, so the user's edits survive.
            if (!IsPostBack)
            {
                if (iMode == Key_Mode)
                {
                    divPK.Style.Remove(HtmlTextWriterStyle.Display);
                    divM.Style.Remove(HtmlTextWriterStyle.Display);
                    btnMoreDetails.Style.Add(HtmlTextWriterStyle.Display, "none");
                }
                else
                {
                    divPK.Style.Add(HtmlTextWriterStyle.Display, "none");
                    divM.Style.Add(HtmlTextWriterStyle.Display, "none");
                    btnMoreDetails.Style.Remove(HtmlTextWriterStyle.Display);
                }

                // Save's redirects add act=sv, so this shows the confirmation after a successful
                // save.
                if (Request.Params["act"] == "sv")
                    this.lblInfo.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 635);

                // FillLabels must run first: it blanks the creator and modifier texts, which
                // FillTextBoxes then fills.
                FillLabels();
                FillTextBoxes();
            }
            else
            {
                // The master page must contain a HiddenField named hfBtnAction, or the cast yields
                // null and this throws. Any value other than the three cases does nothing here;
                // the image buttons reach their own handlers as normal server events.
                switch ((this.Page.Master.FindControl("hfBtnAction") as HiddenField).Value)
                {
                    case "save":
                        this.lbSave_Click(sender, e);
                        break;
                    case "cancel":
                        this.lbCancel_Click(sender, e);
                        break;
                    case "delete":
                        this.lbDelete_Click(sender, e);
                        break;
                }
            }
        }

        protected void lbSave_Click(object sender, System.EventArgs e)
        {
            log.Debug("EditActs.Save called");
            Save();
        }

        /// <summary>
        /// Returns to the list, showing the activations grid in key mode and the requests grid
        /// otherwise, at the remembered page index. lbDelete_Click also uses it after a successful
        /// delete.
        /// </summary>
        protected void lbCancel_Click(object sender, System.EventArgs e)
        {
            log.Debug("EditActs.Cancel called");
			//change site to ManageActivations.aspx
            if (iMode == Key_Mode)
                Response.Redirect("ManageActivations.aspx?showgrid=activations" + "&PI=" + this.sPageCount);
            else
                Response.Redirect("ManageActivations.aspx?showgrid=requests" + "&PI=" + this.sPageCount);
        }

        /// <summary>
        /// Clears the customer display and removes the link right away, without waiting for Save. A
        /// pending pick in the hidden field becomes the remembered id and is emptied, so a later
        /// Save does not link it. ClearCustomer then deletes the link row for whichever id is
        /// remembered.
        /// </summary>
        protected void imgbtnClearCustomer_Click(object sender, ImageClickEventArgs e)
        {
            this.lblCustomernameActTxt.Text = "";
            this.hlCustomernameAct.Text = "";
            this.hlCustomernameAct.NavigateUrl = "";

            if (!String.IsNullOrEmpty(this.hfCustomerResult.Value))
            {
                this.idCustomerInfo = this.hfCustomerResult.Value;
                this.hfCustomerResult.Value = "";
            }

            if (!ClearCustomer())
            {
                this.ErrorText = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "unexpected.error");
            }
        }

        /// <summary>
        /// Reseller counterpart: it clears the display, moves a pending pick into the remembered
        /// id, empties the hidden field, and deletes the remembered link immediately.
        /// </summary>
        protected void imgbtnClearLinkedReseller_Click(object sender, ImageClickEventArgs e)
        {
            this.lblLinkedResellerTxt.Text = "";
            this.hlLinkedReseller.Text = "";
            this.hlLinkedReseller.NavigateUrl = "";

            if (!String.IsNullOrEmpty(this.hfLinkedResellerResult.Value))
            {
                this.idCustomerInfoReseller = this.hfLinkedResellerResult.Value;
                this.hfLinkedResellerResult.Value = "";
            }

            if (!ClearLinkedReseller())
            {
                this.ErrorText = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "unexpected.error");
            }
        }

        /// <summary>
        /// On success it reuses the cancel redirect back to the list. On failure it stays on the
        /// page and shows language text 414.
        /// </summary>
        protected void lbDelete_Click(object sender, System.EventArgs e)
        {
            log.Debug("EditActs.Delete called");

            if (DeleteKey())
                lbCancel_Click(sender, e);
            else
            {
                this.lblError.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 414);
                this.lblError.Visible = true;
            }
        }

        /// <summary>
        /// AjaxPro entry point with read-write session access. It passes the field name and the
        /// current session, taken from HttpContext.Current, to clLookup.PrepareLookup along with
        /// two empty strings and 1.
        /// </summary>
        [AjaxMethod(HttpSessionStateRequirement.ReadWrite)]
        public void PrepareLookup(String field)
        {
            clLookup.PrepareLookup(field, "", "", HttpContext.Current.Session, 1);
        }

        /// <summary>
        /// AjaxPro entry point with read-only session access. It returns whatever
        /// HandleCustomerLookupResult produces for the field from the current session.
        /// </summary>
        [AjaxMethod(HttpSessionStateRequirement.Read)]
        public String GetLookupResult(String field)
        {
            return DraleLiaFrontend.HandleCustomerLookupResult(HttpContext.Current.Session, field);
        }
    }
}
