/*
 * Drives a web form for viewing, creating, editing and deleting one customer record, along with
 * the links between that customer and activation keys and license files. Page_Load first checks
 * the session user. On a first request it reads the customer id from the query string, loads the
 * record through the session-wide dbp object and fills labels, drop-downs, text boxes and two
 * grids. On postbacks it restores the customer from Session under "customer"+id and runs whatever
 * the master page button, the hidden delete flag, the key field or the copy-license field asks
 * for. Hidden fields such as hfCustomerId, hfMode, hfOrigin and hfDoDelete carry state between
 * requests, so most methods read them instead of taking parameters.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using BrimeVik;
using PelteLin.NET;
using MelriRa;
using DraleLia;

public partial class ManageCustomer : ActivationServerPage, System.Web.SessionState.IRequiresSessionState
{
    /// <summary>
    /// One logger shared by every instance of the page, named after the declaring type so its
    /// output can be filtered by that type.
    /// </summary>
    private static readonly log4net.ILog log = 
        log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

    /// <summary>
    /// Used only by the SqlDataAdapter calls in FillGrid. A DataAdapter opens a closed connection
    /// for each Fill and closes it again afterwards, so this class never opens it explicitly.
    /// </summary>
    private SqlConnection sqlConn = new SqlConnection(MelriRa.ASConfiguration.ConnectionString);

    /// <summary>
    /// Session-held frontend object set at the start of Page_Load. It supplies the display
    /// language, the logged-in user record, the grid SQL builders and the display formatters used
    /// throughout the page.
    /// </summary>
    private DraleLiaFrontend lpwebfrontend;
    /// <summary>
    /// Customer being edited. It is created new for option=new, read from the database on a first
    /// load, and restored from Session["customer"+hfCustomerId] on every postback.
    /// </summary>
    private DraleLia.CustomerInfo customer;
    /// <summary>
    /// Database helper kept in Session["dbp"] and shared across the user's requests. Each method
    /// here opens it, does its work and closes it in a finally block, so it is expected to be
    /// closed between calls.
    /// </summary>
    private SJDBProperty dbp;
    /// <summary>
    /// Rows bound to the activations grid; FillGrid replaces the table on every call.
    /// </summary>
    private DataTable dtActivations;
    /// <summary>
    /// Rows bound to the license file grid; FillGrid also uses the row count to decide whether
    /// customer deletion is offered.
    /// </summary>
    private DataTable dtLicenseFiles;
    /// <summary>
    /// Wrapper around gvActivations that holds its column definitions; FillGrid rebuilds it each
    /// time.
    /// </summary>
    private GridViewFrame gvfActivations;
    /// <summary>
    /// Wrapper around gvLicenseFiles; its columns come from the frontend's LicenseFileFields.
    /// </summary>
    private GridViewFrame gvfLicenseFiles;
    /// <summary>
    /// One adapter reused for both grid queries; each FillGrid call replaces it twice.
    /// </summary>
    private SqlDataAdapter sqlData;

    #region Local methods

    /// <summary>
    /// Deletes the customer whose id is in hfCustomerId, together with its activation links and
    /// reference ids, then returns to the customer list at the remembered mode and page. The link
    /// rows are removed before the customer row so none are left pointing at a missing customer.
    /// Any exception, including int.Parse failing on a non-numeric id, rolls back and shows a
    /// localized message that names the customer.
    /// </summary>
    private void DeleteCustomer()
    {
        // start delete procedure
        try
        {
            // open db
            dbp.open("", "");
            // All three deletes share this one transaction, so either all of them succeed or none
            // do.
            dbp.startTransaction();

            // delete connections between customer and activation requests
            dbp.execQuery("delete from tblCustomerInfoWASActivation where idxCustomerInfo = "
                + int.Parse(this.hfCustomerId.Value));

            // delete reference associations
            dbp.execQuery("delete from tblCustomerInfoReferenceId where idxCustomerInfo = "
                + int.Parse(this.hfCustomerId.Value));

            // delete customer
            dbp.execQuery("delete from tblCustomerInfo where idCustomerInfo = "
                + int.Parse(this.hfCustomerId.Value));

            // The commit comes before the redirect because Response.Redirect ends the request, so
            // nothing after it in this block runs.
            dbp.commit();

            // return to customers list
            Response.Redirect("ManageCustomers.aspx?Mode=" + hfMode.Value + "&PI=" + hfPageCount.Value);
        }
        catch(Exception err)
        {
            // Undoes any deletes that already ran inside the transaction.
            dbp.rollback();
            log.Error("ManageCustomer.DeleteCustomer causes an exception: ", err);
            // The message takes first name, last name and customer number from the text boxes,
            // which FillTextBoxes filled from the stored record.
            this.lblError.Text = MelriRa.LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "delete.failed", tbFirstname.Text, tbLastname.Text, tbCustomerNumber.Text);
            this.lblError.Visible = true;
        }
        finally
        {
            // Open is checked because the exception may have been thrown before dbp.open, or by
            // it.
            if (dbp.Open)
                dbp.close();
        }
    }

    /// <summary>
    /// Validates the form, copies every input into the customer object, and writes the customer and
    /// its reference ids in one transaction. On success it either redirects back to the page named
    /// by hfOrigin or stays on this page. When it stays, it refreshes the audit labels, the delete
    /// question, hfCustomerId, the session copy and the create links, so a new customer is treated
    /// as an existing one on later postbacks. A failed store shows a save error, and an exception
    /// rolls back before showing the same error.
    /// </summary>
    private void SaveCustomer()
    {
        // CheckInput has already filled lblError when it returns false, so returning here is
        // enough.
        if (CheckInput() == false)
            return;
        
        // start save procedure
        try
        {
            // save customer
            customer.getFieldByName("Companyname").AsString = this.tbCompanyname.Text;
            customer.getFieldByName("JobTitle").AsString = this.tbJobTitle.Text;
            customer.getFieldByName("AcademicTitle").AsString = this.tbAcademicTitle.Text;
            customer.getFieldByName("Salutation").AsString = this.tbSalutation.Text;
            customer.getFieldByName("Firstname").AsString = this.tbFirstname.Text;
            customer.getFieldByName("Lastname").AsString = this.tbLastname.Text;
            customer.getFieldByName("StreetAddress1").AsString = this.tbStreetAddress1.Text;
            customer.getFieldByName("StreetAddress2").AsString = this.tbStreetAddress2.Text;
            customer.getFieldByName("ZIP").AsString = this.tbZip.Text;
            customer.getFieldByName("City").AsString = this.tbCity.Text;
            customer.getFieldByName("State").AsString = this.tbState.Text;
            // Drop-down values are stored, not their display text. For countries the value equals
            // the displayed name; for languages it is one of the numeric codes set in FillCombos,
            // or empty when nothing is chosen.
            customer.getFieldByName("Country").AsString = this.ddlCountries.SelectedValue;
            customer.getFieldByName("Phone1").AsString = this.tbPhone1.Text;
            customer.getFieldByName("Phone2").AsString = this.tbPhone2.Text;
            customer.getFieldByName("CustomerNumber").AsString = this.tbCustomerNumber.Text;
            customer.getFieldByName("Email").AsString = this.tbEmail.Text;
            customer.getFieldByName("Language").AsString = this.ddlLanguages.SelectedValue;
            customer.getFieldByName("WebAddress").AsString = this.tbWebAddress.Text;
            customer.getFieldByName("Projectname").AsString = this.tbProjectname.Text;
            // The four newsletter checkboxes map to boolean fields through AsBoolean instead of
            // strings.
            customer.getFieldByName("Newsletter1").AsBoolean = this.chkNewsletter1.Checked;
            customer.getFieldByName("Newsletter2").AsBoolean = this.chkNewsletter2.Checked;
            customer.getFieldByName("Newsletter3").AsBoolean = this.chkNewsletter3.Checked;
            customer.getFieldByName("Newsletter4").AsBoolean = this.chkNewsletter4.Checked;
            customer.getFieldByName("Customer1").AsString = this.tbCustomer1.Text;
            customer.getFieldByName("Customer2").AsString = this.tbCustomer2.Text;

            // Records the page mode from hfMode, so records saved in mode 1 and mode 2 can be told
            // apart.
            customer.getFieldByName("AddressType").AsString = this.hfMode.Value;
            
            // open db
            dbp.open("", "");
            // The logged-in username is handed to dbp before the transaction starts, so the helper
            // knows which user is saving.
            dbp.CurrentUser = lpwebfrontend.userloggedin.getFieldByName("Username").AsString;
            dbp.startTransaction();

            // update tblCustomerInfo
            if (customer.storeInRecord(dbp) == true)
            {
                // save referenceIDs
                customer.CustomerInfoReferenceIds.fromJSON<CustomerInfoReferenceId>(this.hfReferencedIds.Value);
                // The reference ids parsed from the hidden JSON field are tied to this customer by
                // setting their idxCustomerInfo. The id is read after storeInRecord, so it is
                // whatever id the record holds once it has been stored.
                customer.CustomerInfoReferenceIds.integrateToFamily("idxCustomerInfo", customer.getFieldByName("idCustomerInfo").AsString);

                // A failed reference store throws, which sends control to the catch block and
                // rolls back the customer update as well.
                if (!customer.CustomerInfoReferenceIds.storeCollInDB(dbp))
                {
                    throw new Exception("Unable to store referenced IDs!");
                }

                // save
                dbp.commit();
                // Re-serialized after the commit so the hidden field holds the collection as it
                // was stored.
                hfReferencedIds.Value = customer.CustomerInfoReferenceIds.toJSON();

                // Origin codes from the query string decide whether to return to the page that
                // opened this form. Any other code, or no code at all, stays here. Because
                // Response.Redirect ends the request, the break after each redirect is never
                // reached.
                switch (hfOrigin.Value)
                {
                    case "cs":
                        // go back to Create Serialnumber
                        Response.Redirect("CreateSerialnumber.aspx");
                        break;
                    case "ca":
                        // go back to Create Additional Key
                        Response.Redirect("CreateAdditionalKey.aspx");
                        break;
                    case "ar":
                        // go back to Add AR
                        Response.Redirect("AddActivationRequest.aspx");
                        break;
                    case "ak":
                        // go back to Add Key
                        Response.Redirect("AddKey.aspx");
                        break;
                    default:
                        break;
                }
                
                // saved
                lblInfo.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 407);
                this.lblInfo.Visible = true;

                lblCreatedTxt.Text = lpwebfrontend.DataManipulation.DateTime.DB2DisplayValue(customer.getFieldByName("Created").AsString, "");
                this.lblCreatedByTxt.Text = lpwebfrontend.DataManipulation.CreatedBy.DB2DisplayValue(customer.getFieldByName("CreatedBy").AsString, "");
                this.lblModifiedTxt.Text = lpwebfrontend.DataManipulation.DateTime.DB2DisplayValue(customer.getFieldByName("Modified").AsString, "");
                this.lblModifiedByTxt.Text = customer.getFieldByName("ModifiedBy").AsString;
                // Rebuilt because the name or the customer number may have changed in this save.
                FillDeleteQuestion();
                // The delete button is shown again only while imgDelete is hidden.
                if (!this.imgDelete.Visible)
                    this.btnDelete.Visible = true;
                // For a new customer this replaces "-1" with the stored id. The session copy is
                // then keyed by that id, so the next postback finds it in Page_Load; for example,
                // id 42 is kept under "customer42".
                this.hfCustomerId.Value = customer.getFieldByName("idCustomerInfo").AsString;
                Session["customer" + this.hfCustomerId.Value] = customer;
                // The three links embed the customer id, which was "-1" before a new customer was
                // first saved, so they are rebuilt here.
                this.hlAddKey.NavigateUrl = "AddActivationRequest.aspx?idCustomerInfo=" + this.hfCustomerId.Value + "&Mode=" + hfMode.Value;
                this.hlCreateSN.NavigateUrl = "CreateSerialnumber.aspx?idCustomerInfo=" + this.hfCustomerId.Value + "&Mode=" + hfMode.Value;
                this.hlCreateAK.NavigateUrl = "CreateAdditionalKey.aspx?idCustomerInfo=" + this.hfCustomerId.Value + "&Mode=" + hfMode.Value;
            }
            else
            {
                // storeInRecord returned false without throwing, so no commit happens and the
                // finally block closes the connection.
                lblError.Text = MelriRa.LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "save.failed");
                this.lblError.Visible = true;
            }
        }
        catch (Exception err)
        {
            log.Error("ManageCustomer.SaveCustomer causes an exception: ", err);
            // The rollback undoes both the customer update and any reference ids already written.
            dbp.rollback();
            lblError.Text = MelriRa.LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "save.failed");
            this.lblError.Visible = true;
        }
        finally
        {
            // Closes only if open, because the exception may have come from dbp.open itself.
            if (dbp.Open)
                dbp.close();
        }
    }

    /// <summary>
    /// Links the activation whose EntryKey matches the key in the tbKey hidden field to the current
    /// customer, unless that pair already exists. tbKey is cleared right after it is read, so a
    /// later postback does not add the same key again. Messages use the logged-in user's Language
    /// field rather than lpwebfrontend.Language.
    /// </summary>
    private void AddKey()
    {
        // begin handling
        try
        {
            // read key
            string myKey = tbKey.Value;
            // clear hidden field
            tbKey.Value = "";
         
            // open db
            dbp.open("", "");

            // check if combination already exists
            string myQuery = "select * from tblCustomerInfoWASActivation CIA inner join tblCustomerInfo C on CIA.idxCustomerInfo = C.idCustomerInfo inner join tblWASActivation A on CIA.idxWASActivation = A.idWASActivation where C.idCustomerInfo = " + int.Parse(this.hfCustomerId.Value) + " and A.EntryKey = N'" + myKey.Replace("'", "''") + "'";

            // The key goes into the SQL literal with single quotes doubled, so a key such as ab'c
            // is matched as N'ab''c'. The N prefix keeps the literal a Unicode string.
            if (dbp.existsRecord(myQuery) == true)
            {
                // combination already exists
                this.lblError.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.userloggedin.getFieldByName("Language").AsString, 410);
                this.lblError.Visible = true;
            }
            else
            {
                // create combination
                myQuery = "insert into tblCustomerInfoWASActivation (idxCustomerInfo, idxWASActivation)"
                + "(select top 1 " + int.Parse(this.hfCustomerId.Value) + ", idWASActivation from tblWASActivation where "
                + "EntryKey = N'" + myKey.Replace("'", "''") + "')";

                // The insert takes its activation id from a select with top 1, so several
                // activations sharing the same EntryKey still produce a single link row.
                if (dbp.execQuery(myQuery) == true)
                {
                    // Texts 411 and 412 report success or failure of the insert, based on what
                    // execQuery returns.
                    this.lblInfo.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.userloggedin.getFieldByName("Language").AsString, 411);
                    this.lblInfo.Visible = true;
                }
                else
                {
                    this.lblError.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.userloggedin.getFieldByName("Language").AsString, 412);
                    this.lblError.Visible = true;
                }
            }
        }
        catch (Exception err)
        {
            log.Error("ManageCustomer.AddKey causes an exception: ", err);
            // Any exception, including int.Parse failing on hfCustomerId, shows the same text 412
            // as a failed insert.
            this.lblError.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.userloggedin.getFieldByName("Language").AsString, 412);
            this.lblError.Visible = true;
        }
        finally
        {
            // close db
            if (dbp.Open)
                dbp.close();
        }
    }

    /// <summary>
    /// Removes only the link row between the given activation and the current customer; the
    /// activation row itself is kept. Both ids go through int.Parse, so a non-numeric id throws and
    /// ends with text 414, just like a failed delete.
    /// </summary>
    private void DeleteKey(string keyId)
    {
        // begin handling
        try
        {
            // open db
            dbp.open("", "");

           
            // delete combination
            string myQuery = "delete from tblCustomerInfoWASActivation where idxWASActivation = " + int.Parse(keyId)
                + " and idxCustomerInfo = " + int.Parse(this.hfCustomerId.Value);

                // The result of execQuery chooses between text 413 for success and text 414 for
                // failure.
                if (dbp.execQuery(myQuery) == true)
                {
                    lblInfo.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.userloggedin.getFieldByName("Language").AsString, 413);
                    this.lblInfo.Visible = true;
                }
                else
                {
                    this.lblError.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.userloggedin.getFieldByName("Language").AsString, 414);
                    this.lblError.Visible = true;
                }
        }
        catch (Exception err)
        {
            // Exceptions are logged with the method name and shown with the same text as a failed
            // delete.
            log.Error("ManageCustomer.DeleteKey causes an exception: ", err);
            this.lblError.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.userloggedin.getFieldByName("Language").AsString, 414);
            this.lblError.Visible = true;
        }
        finally
        {
            // close db
            if (dbp.Open)
                dbp.close();
        }
    }

    /// <summary>
    /// Runs the lpCopyLicenseFile stored procedure on its own SqlConnection, then links the
    /// activation of the returned license value set to this customer. It returns true only when the
    /// procedure yields a positive id and nothing throws. A null result, zero or a negative number,
    /// or an exception all return false, and exceptions are logged.
    /// </summary>
    private bool CopyLicenseFile()
    {
        bool result = true;
        // Declared outside the try so the finally block can close it even when creating or running
        // the command fails.
        SqlConnection myCon = null;

        try
        {
            // initialize the database connection
            myCon = new SqlConnection(MelriRa.ASConfiguration.ConnectionString);

            // Runs as a stored procedure, so its name is passed instead of SQL text.
            SqlCommand myCmd = new SqlCommand("lpCopyLicenseFile", myCon);
            myCmd.CommandType = CommandType.StoredProcedure;

            // set params
            if (!string.IsNullOrEmpty(hfCopyLicense.Value)) myCmd.Parameters.AddWithValue("idLicValueSet", hfCopyLicense.Value);
            // idLicValueSet is added only when hfCopyLicense holds a value. Entrykey is always
            // sent from the text box, even when it is empty.
            myCmd.Parameters.AddWithValue("Entrykey", tbCopyLicenseKey.Text);
            
            myCon.Open();

            // ExecuteScalar returns the first column of the first row; null means the procedure
            // returned no rows.
            object myResult = myCmd.ExecuteScalar();
            if (myResult != null)
            {
                // A value Convert.ToInt32 cannot convert throws, ends up in the catch block and
                // makes the method return false.
                int newActid = Convert.ToInt32(myResult);

                if (newActid > 0)
                {
                    log.Debug("Read activation id for license file " + newActid);

                    // The returned id is used as idxLicValueSet. For example, 17 selects the
                    // idxWASActivation of the tblLVSActivation row whose idxLicValueSet is 17, and
                    // that activation is the one linked to the customer.
                    string myQuery = "select idxWASActivation from tblLVSActivation where idxLicValueSet = " + newActid;
                    int idxWASActivation = dbp.getInt(myQuery, "idxWASActivation");

                    // create connection between customer and key
                    log.Debug("Create connection from customer to key");

                    // Creates the customer-to-activation link with plain values; unlike AddKey,
                    // there is no duplicate check here.
                    myQuery = "insert into tblCustomerInfoWASActivation (idxCustomerInfo, idxWASActivation) values (" +
                        int.Parse(hfCustomerId.Value) + ", " + idxWASActivation + ")";

                    dbp.execQuery(myQuery);

                    // clear property
                    tbCopyLicense.Text = "";
                    // Clearing hfCopyLicense matters because Page_Load calls this method on every
                    // postback while that field is non-empty.
                    hfCopyLicense.Value = "";
                    tbCopyLicenseKey.Text = "";
                }
                else
                {
                    result = false;
                }
            }
            else
            {
                result = false;
            }
        }
        catch (Exception err)
        {
            log.Error("ManageCustomer.CopyLicenseFile causes an exception: ", err);
            result = false;
        }
        finally
        {
            // Only this method's own connection is closed here; dbp is not touched.
            if (myCon != null) myCon.Close();
        }

        return result;
    }

    /// <summary>
    /// Checks that the company name is non-empty after ValidateString and, when an e-mail is
    /// entered, that it passes IsEmail. Both checks always run, and each failure writes lblError,
    /// so when both fail the e-mail message is the one shown. An empty e-mail is accepted.
    /// </summary>
    private bool CheckInput()
    {
        log.Debug("MngCust.CheckInput called");

        bool myResult = true;

        // Check if companyname is set
        if (DraleLiaFrontend.ValidateString(this.tbCompanyname.Text) == "")
        {
            // The company label's text, with its colons removed, names the missing field inside
            // the message.
            lblError.Text = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "specify.field", lblCompanyname.Text.Replace(":",""));
            this.lblError.Visible = true;
            myResult = false;
        }

        // Check for valid e-mail address, if e-mail address has been set
        if (!string.IsNullOrEmpty(this.tbEmail.Text))
        {
            if (!DraleLiaFrontend.IsEmail(this.tbEmail.Text))
            {
                this.lblError.Text = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "no.valid.email.address");
                this.lblError.Visible = true;
                myResult = false;
            }
        }

        return myResult;
    }

    /// <summary>
    /// Loads every localized label, link and button text for the current language by numeric text
    /// ID, and rebuilds the three create links with the current customer id and mode. The
    /// information line and sub-header depend on whether hfMode is "2" and whether hfCustomerId is
    /// "-1", which marks a new customer. It reads hfMode and hfCustomerId, so Page_Load sets both
    /// before calling it.
    /// </summary>
    private void FillLabels()
    {
        log.Debug("MngCust.FillLabels called");
        this.lblHeader.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 28);
        this.lblCompanyname.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 192);
        this.lblJobTitle.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 197);
        this.lblAcademicTitle.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 196);
        // Two texts are joined with " / " to share one label.
        this.lblFirstname.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 195) + " / "
            + MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 193);
        this.lblLastname.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 194);
        this.lblStreetAddress1.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 198);
        this.lblStreetAddress2.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 199);
        this.lblZip.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 200);
        this.lblCity.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 201);
        this.lblState.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 202);
        this.lblCountry.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 203);
        this.lblPhone1.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 204);
        this.lblPhone2.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 205);
        this.lblCustomerNumber.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 406);
        this.lblEmail.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 45);
        this.lblLanguage.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 206);
        this.lblWebAddress.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 207);
        this.lblProjectname.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 85);
        this.lblNewsletter1.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 208);
        this.lblCustomer1.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 212);
        this.lblCustomer2.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 213);
        this.lblCreated.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 89);
        this.lblCreatedBy.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 90);
        this.lblModified.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 91);
        this.lblModifiedBy.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 92);
        this.lblCompanyId.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 480);

        this.lblCopyInfo.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 608);

        // Mode "2" picks text 528 and either 527 or 529. Any other mode, including "1", picks text
        // 408 and either 403 or 409. In both branches the first sub-header applies to a new
        // customer.
        if (this.hfMode.Value == "2")
        {
            // is Manufacturer, use Customer words
            this.lblInformation.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 528);

            if (this.hfCustomerId.Value == "-1")
                this.lblSubHeader.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 527);
            else
                this.lblSubHeader.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 529);
        }
        else
        {
            this.lblInformation.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 408);

            if (this.hfCustomerId.Value == "-1")
                this.lblSubHeader.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 403);
            else
                this.lblSubHeader.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 409);
        }
        this.lblSave.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 72);
        this.lblDelete.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 236);
        this.lblCancel.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 34);

        this.lblSearchKey.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 535);
        this.lblSearchLicFile.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 491);
        this.hlAddKey.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 257);
        // The links carry the current id, which is "-1" for a new customer until SaveCustomer
        // rebuilds them with the stored id.
        this.hlAddKey.NavigateUrl = "AddActivationRequest.aspx?idCustomerInfo=" + this.hfCustomerId.Value + "&Mode=" + hfMode.Value;
        this.hlCreateSN.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 320);
        this.hlCreateSN.NavigateUrl = "CreateSerialnumber.aspx?idCustomerInfo=" + this.hfCustomerId.Value + "&Mode=" + hfMode.Value;
        this.hlCreateAK.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 322);
        this.hlCreateAK.NavigateUrl = "CreateAdditionalKey.aspx?idCustomerInfo=" + this.hfCustomerId.Value + "&Mode=" + hfMode.Value;

        // The copy-license buttons reuse texts 72 and 34, the same texts as the save and cancel
        // labels.
        this.lblDoCopyLicense.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 72);
        this.lblCancelCopy.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 34);

        // The spaces around these texts are part of the label content.
        this.lblCopyLicense.Text = " " + MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 400) + " ";
        this.lblCopyLicenseKey.Text = " " + MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 39) + " ";

        this.lblActivationHeader.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 76);
        this.lblLicenceFileHEader.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 399);
        // Text 654 is used for mode "1" and text 655 for every other mode.
        this.lblResourceIdHeader.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language,
            this.hfMode.Value == "1"
                ? 654
                : 655);

        // Written to a hidden field so the text is sent to the browser with the page.
        hfRefAlreadyExist.Value = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 656);
    }

    /// <summary>
    /// Rebuilds the language and country drop-downs; each starts with an empty item that means no
    /// choice. The language items are sorted by DropDownListHelper.SortDDL after they are added.
    /// Countries keep the order in which they are listed here.
    /// </summary>
    private void FillCombos()
    {
        // languages
        this.ddlLanguages.Items.Clear();
        // The empty item has an empty value, which SaveCustomer stores as an empty Language.
        this.ddlLanguages.Items.Add(new ListItem("", ""));     // set empty string

        // langId++ uses the current value and then increments it. The first item gets text 2600
        // with value 10000, the second 2601 with 20000, and so on up to 2620 with 210000 for the
        // 21st item.
        int langId = 2600;
        this.ddlLanguages.Items.Add(new ListItem(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, langId++), "10000"));
        this.ddlLanguages.Items.Add(new ListItem(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, langId++), "20000"));
        this.ddlLanguages.Items.Add(new ListItem(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, langId++), "30000"));
        this.ddlLanguages.Items.Add(new ListItem(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, langId++), "40000"));
        this.ddlLanguages.Items.Add(new ListItem(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, langId++), "50000"));
        this.ddlLanguages.Items.Add(new ListItem(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, langId++), "60000"));
        this.ddlLanguages.Items.Add(new ListItem(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, langId++), "70000"));
        this.ddlLanguages.Items.Add(new ListItem(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, langId++), "80000"));
        this.ddlLanguages.Items.Add(new ListItem(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, langId++), "90000"));
        this.ddlLanguages.Items.Add(new ListItem(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, langId++), "100000"));
        this.ddlLanguages.Items.Add(new ListItem(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, langId++), "110000"));
        this.ddlLanguages.Items.Add(new ListItem(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, langId++), "120000"));
        this.ddlLanguages.Items.Add(new ListItem(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, langId++), "130000"));
        this.ddlLanguages.Items.Add(new ListItem(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, langId++), "140000"));
        this.ddlLanguages.Items.Add(new ListItem(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, langId++), "150000"));
        this.ddlLanguages.Items.Add(new ListItem(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, langId++), "160000"));
        this.ddlLanguages.Items.Add(new ListItem(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, langId++), "170000"));
        this.ddlLanguages.Items.Add(new ListItem(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, langId++), "180000"));
        this.ddlLanguages.Items.Add(new ListItem(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, langId++), "190000"));
        this.ddlLanguages.Items.Add(new ListItem(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, langId++), "200000"));
        this.ddlLanguages.Items.Add(new ListItem(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, langId++), "210000"));

        // The list is passed by ref, so the helper works directly on the page's drop-down.
        MelriRa.helper.DropDownListHelper.SortDDL(ref ddlLanguages);

        // countries
        this.ddlCountries.Items.Clear();
        // Index 0 is this empty item, which FillTextBoxes selects for a new customer.
        this.ddlCountries.Items.Add(new ListItem("", ""));     // set empty string

        // Items.Add(string) sets both the text and the value to the name, so Country is stored as
        // the displayed name.
        this.ddlCountries.Items.Add("Afghanistan");
        this.ddlCountries.Items.Add("Albania");
        this.ddlCountries.Items.Add("Algeria");
        this.ddlCountries.Items.Add("Andorra");
        this.ddlCountries.Items.Add("Angola");
        this.ddlCountries.Items.Add("Antigua & Deps");
        this.ddlCountries.Items.Add("Argentina");
        this.ddlCountries.Items.Add("Armenia");
        this.ddlCountries.Items.Add("Australia");
        this.ddlCountries.Items.Add("Austria");
        this.ddlCountries.Items.Add("Azerbaijan");
        this.ddlCountries.Items.Add("Bahamas");
        this.ddlCountries.Items.Add("Bahrain");
        this.ddlCountries.Items.Add("Bangladesh");
        this.ddlCountries.Items.Add("Barbados");
        this.ddlCountries.Items.Add("Belarus");
        this.ddlCountries.Items.Add("Belgium");
        this.ddlCountries.Items.Add("Belize");
        this.ddlCountries.Items.Add("Benin");
        this.ddlCountries.Items.Add("Bhutan");
        this.ddlCountries.Items.Add("Bolivia");
        this.ddlCountries.Items.Add("Bosnia Herzegovina");
        this.ddlCountries.Items.Add("Botswana");
        this.ddlCountries.Items.Add("Brazil");
        this.ddlCountries.Items.Add("Brunei");
        this.ddlCountries.Items.Add("Bulgaria");
        this.ddlCountries.Items.Add("Burkina");
        this.ddlCountries.Items.Add("Burundi");
        this.ddlCountries.Items.Add("Cambodia");
        this.ddlCountries.Items.Add("Cameroon");
        this.ddlCountries.Items.Add("Canada");
        this.ddlCountries.Items.Add("Cape Verde");
        this.ddlCountries.Items.Add("Central African Rep");
        this.ddlCountries.Items.Add("Chad");
        this.ddlCountries.Items.Add("Chile");
        this.ddlCountries.Items.Add("China");
        this.ddlCountries.Items.Add("Colombia");
        this.ddlCountries.Items.Add("Comoros");
        this.ddlCountries.Items.Add("Congo");
        this.ddlCountries.Items.Add("Congo {Democratic Rep}");
        this.ddlCountries.Items.Add("Costa Rica");
        this.ddlCountries.Items.Add("Croatia");
        this.ddlCountries.Items.Add("Cuba");
        this.ddlCountries.Items.Add("Cyprus");
        this.ddlCountries.Items.Add("Czech Republic");
        this.ddlCountries.Items.Add("Denmark");
        this.ddlCountries.Items.Add("Djibouti");
        this.ddlCountries.Items.Add("Dominica");
        this.ddlCountries.Items.Add("Dominican Republic");
        this.ddlCountries.Items.Add("East Timor");
        this.ddlCountries.Items.Add("Ecuador");
        this.ddlCountries.Items.Add("Egypt");
        this.ddlCountries.Items.Add("El Salvador");
        this.ddlCountries.Items.Add("Equatorial Guinea");
        this.ddlCountries.Items.Add("Eritrea");
        this.ddlCountries.Items.Add("Estonia");
        this.ddlCountries.Items.Add("Ethiopia");
        this.ddlCountries.Items.Add("Fiji");
        this.ddlCountries.Items.Add("Finland");
        this.ddlCountries.Items.Add("France");
        this.ddlCountries.Items.Add("Gabon");
        this.ddlCountries.Items.Add("Gambia");
        this.ddlCountries.Items.Add("Georgia");
        this.ddlCountries.Items.Add("Germany");
        this.ddlCountries.Items.Add("Ghana");
        this.ddlCountries.Items.Add("Greece");
        this.ddlCountries.Items.Add("Grenada");
        this.ddlCountries.Items.Add("Guatemala");
        this.ddlCountries.Items.Add("Guinea");
        this.ddlCountries.Items.Add("Guinea-Bissau");
        this.ddlCountries.Items.Add("Guyana");
        this.ddlCountries.Items.Add("Haiti");
        this.ddlCountries.Items.Add("Honduras");
        this.ddlCountries.Items.Add("Hungary");
        this.ddlCountries.Items.Add("Iceland");
        this.ddlCountries.Items.Add("India");
        this.ddlCountries.Items.Add("Indonesia");
        this.ddlCountries.Items.Add("Iran");
        this.ddlCountries.Items.Add("Iraq");
        this.ddlCountries.Items.Add("Ireland {Republic}");
        this.ddlCountries.Items.Add("Israel");
        this.ddlCountries.Items.Add("Italy");
        this.ddlCountries.Items.Add("Ivory Coast");
        this.ddlCountries.Items.Add("Jamaica");
        this.ddlCountries.Items.Add("Japan");
        this.ddlCountries.Items.Add("Jordan");
        this.ddlCountries.Items.Add("Kazakhstan");
        this.ddlCountries.Items.Add("Kenya");
        this.ddlCountries.Items.Add("Kiribati");
        this.ddlCountries.Items.Add("Korea North");
        this.ddlCountries.Items.Add("Korea South");
        this.ddlCountries.Items.Add("Kosovo");
        this.ddlCountries.Items.Add("Kuwait");
        this.ddlCountries.Items.Add("Kyrgyzstan");
        this.ddlCountries.Items.Add("Laos");
        this.ddlCountries.Items.Add("Latvia");
        this.ddlCountries.Items.Add("Lebanon");
        this.ddlCountries.Items.Add("Lesotho");
        this.ddlCountries.Items.Add("Liberia");
        this.ddlCountries.Items.Add("Libya");
        this.ddlCountries.Items.Add("Liechtenstein");
        this.ddlCountries.Items.Add("Lithuania");
        this.ddlCountries.Items.Add("Luxembourg");
        this.ddlCountries.Items.Add("Macedonia");
        this.ddlCountries.Items.Add("Madagascar");
        this.ddlCountries.Items.Add("Malawi");
        this.ddlCountries.Items.Add("Malaysia");
        this.ddlCountries.Items.Add("Maldives");
        this.ddlCountries.Items.Add("Mali");
        this.ddlCountries.Items.Add("Malta");
        this.ddlCountries.Items.Add("Marshall Islands");
        this.ddlCountries.Items.Add("Mauritania");
        this.ddlCountries.Items.Add("Mauritius");
        this.ddlCountries.Items.Add("Mexico");
        this.ddlCountries.Items.Add("Micronesia");
        this.ddlCountries.Items.Add("Moldova");
        this.ddlCountries.Items.Add("Monaco");
        this.ddlCountries.Items.Add("Mongolia");
        this.ddlCountries.Items.Add("Montenegro");
        this.ddlCountries.Items.Add("Morocco");
        this.ddlCountries.Items.Add("Mozambique");
        this.ddlCountries.Items.Add("Myanmar, {Burma}");
        this.ddlCountries.Items.Add("Namibia");
        this.ddlCountries.Items.Add("Nauru");
        this.ddlCountries.Items.Add("Nepal");
        this.ddlCountries.Items.Add("Netherlands");
        this.ddlCountries.Items.Add("New Zealand");
        this.ddlCountries.Items.Add("Nicaragua");
        this.ddlCountries.Items.Add("Niger");
        this.ddlCountries.Items.Add("Nigeria");
        this.ddlCountries.Items.Add("Norway");
        this.ddlCountries.Items.Add("Oman");
        this.ddlCountries.Items.Add("Pakistan");
        this.ddlCountries.Items.Add("Palau");
        this.ddlCountries.Items.Add("Panama");
        this.ddlCountries.Items.Add("Papua New Guinea");
        this.ddlCountries.Items.Add("Paraguay");
        this.ddlCountries.Items.Add("Peru");
        this.ddlCountries.Items.Add("Philippines");
        this.ddlCountries.Items.Add("Poland");
        this.ddlCountries.Items.Add("Portugal");
        this.ddlCountries.Items.Add("Qatar");
        this.ddlCountries.Items.Add("Romania");
        this.ddlCountries.Items.Add("Russian Federation");
        this.ddlCountries.Items.Add("Rwanda");
        this.ddlCountries.Items.Add("St Kitts & Nevis");
        this.ddlCountries.Items.Add("St Lucia");
        this.ddlCountries.Items.Add("Saint Vincent & the Grenadines");
        this.ddlCountries.Items.Add("Samoa");
        this.ddlCountries.Items.Add("San Marino");
        this.ddlCountries.Items.Add("Sao Tome & Principe");
        this.ddlCountries.Items.Add("Saudi Arabia");
        this.ddlCountries.Items.Add("Senegal");
        this.ddlCountries.Items.Add("Serbia");
        this.ddlCountries.Items.Add("Seychelles");
        this.ddlCountries.Items.Add("Sierra Leone");
        this.ddlCountries.Items.Add("Singapore");
        this.ddlCountries.Items.Add("Slovakia");
        this.ddlCountries.Items.Add("Slovenia");
        this.ddlCountries.Items.Add("Solomon Islands");
        this.ddlCountries.Items.Add("Somalia");
        this.ddlCountries.Items.Add("South Africa");
        this.ddlCountries.Items.Add("Spain");
        this.ddlCountries.Items.Add("Sri Lanka");
        this.ddlCountries.Items.Add("Sudan");
        this.ddlCountries.Items.Add("Suriname");
        this.ddlCountries.Items.Add("Swaziland");
        this.ddlCountries.Items.Add("Sweden");
        this.ddlCountries.Items.Add("Switzerland");
        this.ddlCountries.Items.Add("Syria");
        this.ddlCountries.Items.Add("Taiwan");
        this.ddlCountries.Items.Add("Tajikistan");
        this.ddlCountries.Items.Add("Tanzania");
        this.ddlCountries.Items.Add("Thailand");
        this.ddlCountries.Items.Add("Togo");
        this.ddlCountries.Items.Add("Tonga");
        this.ddlCountries.Items.Add("Trinidad & Tobago");
        this.ddlCountries.Items.Add("Tunisia");
        this.ddlCountries.Items.Add("Turkey");
        this.ddlCountries.Items.Add("Turkmenistan");
        this.ddlCountries.Items.Add("Tuvalu");
        this.ddlCountries.Items.Add("Uganda");
        this.ddlCountries.Items.Add("Ukraine");
        this.ddlCountries.Items.Add("United Arab Emirates");
        this.ddlCountries.Items.Add("United Kingdom");
        this.ddlCountries.Items.Add("United States");
        this.ddlCountries.Items.Add("Uruguay");
        this.ddlCountries.Items.Add("Uzbekistan");
        this.ddlCountries.Items.Add("Vanuatu");
        this.ddlCountries.Items.Add("Vatican City");
        this.ddlCountries.Items.Add("Venezuela");
        this.ddlCountries.Items.Add("Vietnam");
        this.ddlCountries.Items.Add("Yemen");
        this.ddlCountries.Items.Add("Zambia");
        this.ddlCountries.Items.Add("Zimbabwe");
    }
    
    /// <summary>
    /// Copies the customer into the form. An empty hfCustomerId leaves every input untouched, "-1"
    /// clears them all for a new customer, and any other id reads each field from the customer
    /// object and then rebuilds the delete question. FillCombos has to run first, because both
    /// drop-downs are selected here.
    /// </summary>
    private void FillTextBoxes()
    {
        log.Debug("MngCust.FillTextBoxes called");
        if (hfCustomerId.Value != "")
        {
            if (hfCustomerId.Value == "-1")
            {
                // add mode
                // set empty strings
                this.tbCompanyname.Text = "";
                this.tbJobTitle.Text = "";
                this.tbAcademicTitle.Text = "";
                this.tbSalutation.Text = "";
                this.tbFirstname.Text = "";
                this.tbLastname.Text = "";
                this.tbStreetAddress1.Text = "";
                this.tbStreetAddress2.Text = "";
                this.tbZip.Text = "";
                this.tbCity.Text = "";
                this.tbState.Text = "";
                // Selects the empty first item, meaning no country.
                this.ddlCountries.SelectedIndex = 0;
                this.tbPhone1.Text = "";
                this.tbPhone2.Text = "";
                this.tbCustomerNumber.Text = "";
                this.tbEmail.Text = "";
                this.ddlLanguages.SelectedIndex = 0;
                this.tbWebAddress.Text = "";
                this.tbProjectname.Text = "";
                this.chkNewsletter1.Text = "";
                this.chkNewsletter2.Text = "";
                this.chkNewsletter3.Text = "";
                this.chkNewsletter4.Text = "";
                this.tbCustomer1.Text = "";
                this.tbCustomer2.Text = "";
                this.lblCreatedTxt.Text = "";
                this.lblCreatedByTxt.Text = "";
                this.lblModifiedTxt.Text = "";
                this.lblModifiedByTxt.Text = "";
                // A new customer starts without reference ids, so the JSON field is emptied.
                this.hfReferencedIds.Value = string.Empty;
            }
            else
            {
                // update mode
                // read values from customer
                this.tbCompanyname.Text = customer.getFieldByName("Companyname").AsString;
                this.tbJobTitle.Text = customer.getFieldByName("JobTitle").AsString;
                this.tbAcademicTitle.Text = customer.getFieldByName("AcademicTitle").AsString;
                this.tbSalutation.Text = customer.getFieldByName("Salutation").AsString;
                this.tbFirstname.Text = customer.getFieldByName("Firstname").AsString;
                this.tbLastname.Text = customer.getFieldByName("Lastname").AsString;
                this.tbStreetAddress1.Text = customer.getFieldByName("StreetAddress1").AsString;
                this.tbStreetAddress2.Text = customer.getFieldByName("StreetAddress2").AsString;
                this.tbZip.Text = customer.getFieldByName("ZIP").AsString;
                this.tbCity.Text = customer.getFieldByName("City").AsString;
                this.tbState.Text = customer.getFieldByName("State").AsString;
                try
                {
                    // Setting SelectedValue to a value that is not in the list throws. A stored
                    // country missing from the list is therefore ignored, and the previous
                    // selection stays.
                    this.ddlCountries.SelectedValue = customer.getFieldByName("Country").AsString;
                }
                catch (Exception)
                { }
                this.tbPhone1.Text = customer.getFieldByName("Phone1").AsString;
                this.tbPhone2.Text = customer.getFieldByName("Phone2").AsString;
                this.tbCustomerNumber.Text = customer.getFieldByName("CustomerNumber").AsString;
                this.tbEmail.Text = customer.getFieldByName("Email").AsString;
                try
                {
                    // Same handling for a stored language code that FillCombos did not add.
                    this.ddlLanguages.SelectedValue = customer.getFieldByName("Language").AsString;
                }
                catch (Exception)
                { }
                this.tbWebAddress.Text = customer.getFieldByName("WebAddress").AsString;
                this.tbProjectname.Text = customer.getFieldByName("Projectname").AsString;
                this.chkNewsletter1.Checked = customer.getFieldByName("Newsletter1").AsBoolean;
                this.chkNewsletter2.Checked = customer.getFieldByName("Newsletter2").AsBoolean;
                this.chkNewsletter3.Checked = customer.getFieldByName("Newsletter3").AsBoolean;
                this.chkNewsletter4.Checked = customer.getFieldByName("Newsletter4").AsBoolean;
                this.tbCustomer1.Text = customer.getFieldByName("Customer1").AsString;
                this.tbCustomer2.Text = customer.getFieldByName("Customer2").AsString;
                // Created and Modified are stored values converted for display by DB2DisplayValue;
                // ModifiedBy is shown unchanged.
                this.lblCreatedTxt.Text = lpwebfrontend.DataManipulation.DateTime.DB2DisplayValue(customer.getFieldByName("Created").AsString, "");
                this.lblCreatedByTxt.Text = lpwebfrontend.DataManipulation.CreatedBy.DB2DisplayValue(customer.getFieldByName("CreatedBy").AsString, "");
                this.lblModifiedTxt.Text = lpwebfrontend.DataManipulation.DateTime.DB2DisplayValue(customer.getFieldByName("Modified").AsString, "");
                this.lblModifiedByTxt.Text = customer.getFieldByName("ModifiedBy").AsString;
                // The reference ids travel to the browser as JSON, and SaveCustomer parses this
                // same field on save.
                this.hfReferencedIds.Value = customer.CustomerInfoReferenceIds.toJSON();

                // Built last because it reads the name and number text boxes filled above.
                FillDeleteQuestion();
            }
        }
    }

    /// <summary>
    /// Builds the delete confirmation from text 234 by filling its placeholders (1), (2) and (3)
    /// from the text boxes, then stores it in hfDeleteQuestion for the page. Because it reads the
    /// text boxes, it must run after they are filled.
    /// </summary>
    private void FillDeleteQuestion()
    {
        // 1. fill delete question
        string myQuestion = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 234);
        // With neither first nor last name, (1) is removed and (2) becomes the company name, so a
        // company named C is what the question refers to.
        if ((tbFirstname.Text == "") && (tbLastname.Text == ""))
        {
            myQuestion = myQuestion.Replace("(1)", "");
            myQuestion = myQuestion.Replace("(2)", tbCompanyname.Text);
        }
        else
        {
            // The first name is inserted with a leading space. For first name A and last name B,
            // (1) becomes " A" and (2) becomes "B"; with only a last name, (1) is dropped.
            if (tbFirstname.Text != "")
            {
                myQuestion = myQuestion.Replace("(1)", " " + tbFirstname.Text);
            }
            else
            {
                myQuestion = myQuestion.Replace("(1)", "");
            }
            myQuestion = myQuestion.Replace("(2)", tbLastname.Text);
        }
        // With a customer number, (3) becomes that number. Without one, the whole "((3))",
        // including its outer parentheses, is removed.
        if (tbCustomerNumber.Text != "")
        {
            myQuestion = myQuestion.Replace("(3)", tbCustomerNumber.Text);
        }
        else
        {
            myQuestion = myQuestion.Replace("((3))", "");
        }
        hfDeleteQuestion.Value = myQuestion;
    }

    /// <summary>
    /// Builds both grids for the current customer and mode: activations with the fixed columns
    /// below, and license files with the frontend's LicenseFileFields. Page size is the user's
    /// GridRowCount when it is positive, otherwise 25; for example, 0 gives 25 and 40 gives 40.
    /// Each query gets search, sort and paging folded in under its own key, "mc_a" or "mc_lf",
    /// before it is filled into a DataTable and bound at the given page. An exception stops the
    /// rest of the build and shows a generic error.
    /// </summary>
    private void FillGrid(int pageIndex, string sortExpression, int pageIndexLF, string sortExpressionLF)
    {
        log.Debug("MngCust.FillGrid called");

        // fills the activation grid
        try
        {
            // initialize new object
            this.gvfActivations = new GridViewFrame(this.gvActivations);

            // paging settings
            this.gvfActivations.Grid.AllowPaging = true;

            // set paging size
            if (lpwebfrontend.userloggedin.getFieldByName("GridRowCount").AsInteger > 0)
                this.gvfActivations.Grid.PageSize = lpwebfrontend.userloggedin.getFieldByName("GridRowCount").AsInteger;
            else
                this.gvfActivations.Grid.PageSize = 25;


            DataField activationDataField;
            // idWASActivation
            activationDataField = new DataField("idWASActivation", "idWASActivation", DataField.ControlType_Textfield, System.TypeCode.Int32, false, true, true);
            this.gvfActivations.DataFields.Add(activationDataField);

            // idCustomerInfo
            activationDataField = new DataField("idCustomerInfo", "idCustomerInfo", DataField.ControlType_Textfield, System.TypeCode.Int32, false, true, true);
            this.gvfActivations.DataFields.Add(activationDataField);

            // idCustomerInfo
            activationDataField = new DataField("idCustomerInfo", "idCustomerInfoReseller", DataField.ControlType_Textfield, System.TypeCode.Int32, false, true, true);
            // A second column with the header idCustomerInfo, bound to idCustomerInfoReseller.
            this.gvfActivations.DataFields.Add(activationDataField);

            // Entrykey
            activationDataField = new DataField(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 39), "Entrykey", DataField.ControlType_Link, System.TypeCode.String, true, false, "", "EditKey.aspx", false, true);
            // Entrykey is rendered as a link to EditKey.aspx.
            this.gvfActivations.DataFields.Add(activationDataField);

            // Projectname
            activationDataField = new DataField(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 85), "Projectname", DataField.ControlType_Textfield, System.TypeCode.String, true);
            // ManipulationData supplies a frontend formatter for the displayed value.
            activationDataField.ManipulationData = lpwebfrontend.DataManipulation.Projectname;
            this.gvfActivations.DataFields.Add(activationDataField);

            // Module
            activationDataField = new DataField(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 46), "ModuleId", DataField.ControlType_Textfield, System.TypeCode.String, true);
            // Module ids are shown as names only when the user's ShowModulename flag is set;
            // otherwise the raw ModuleId appears.
            if (lpwebfrontend.userloggedin.getFieldByName("ShowModulename").AsBoolean)
            {
                activationDataField.ManipulationData = lpwebfrontend.DataManipulation.ModuleName;
            }
            this.gvfActivations.DataFields.Add(activationDataField);

            // Keytype
            activationDataField = new DataField(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 64), "Keytype", DataField.ControlType_Textfield, System.TypeCode.String, false);
            activationDataField.ManipulationData = lpwebfrontend.DataManipulation.KeyType;
            this.gvfActivations.DataFields.Add(activationDataField);

            // Tries
            activationDataField = new DataField(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 70), "Tries", DataField.ControlType_Textfield, System.TypeCode.String, true);
            this.gvfActivations.DataFields.Add(activationDataField);

            // Max. Tries
            activationDataField = new DataField(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 36), "MaxTries", DataField.ControlType_Textfield, System.TypeCode.String, true);
            activationDataField.ManipulationData = lpwebfrontend.DataManipulation.MaxTries;
            this.gvfActivations.DataFields.Add(activationDataField);

            // Mode "2" adds a CompanyName column that links back to this page in mode 1. Mode "1"
            // adds a CompanyNameReseller column that links here in mode 2. Any other mode adds
            // neither column.
            if (this.hfMode.Value == "2")
            {
                // Manufacturer: Customer
                activationDataField = new DataField(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 38), "CompanyName", DataField.ControlType_Link, System.TypeCode.String, true, false, "", "ManageCustomer.aspx?Mode=1", false, true);
                this.gvfActivations.DataFields.Add(activationDataField);
            }
            else if (this.hfMode.Value == "1")
            {
                // Customer: Manufacturer
                activationDataField = new DataField(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 492), "CompanyNameReseller", DataField.ControlType_Link, System.TypeCode.String, true, false, "", "ManageCustomer.aspx?Mode=2", false, true);
                this.gvfActivations.DataFields.Add(activationDataField);
            }

            // The delete-image column is added only when a customer id is present. Its link
            // returns to this page with action=del, which Page_Load turns into a key delete
            // question on a first load.
            if (!String.IsNullOrEmpty(hfCustomerId.Value))
            {
                // delete
                activationDataField = new DataField(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 657), "delete", "ManageCustomer.aspx?action=del&Mode=" + this.hfMode.Value, "pagecontent/img/grid_column/", lpwebfrontend.DataManipulation.DeleteKeyImage, false);
                this.gvfActivations.DataFields.Add(activationDataField);
            }

            // sql for key
            string mySQL = lpwebfrontend.ActivationsSQL(this.hfCustomerId.Value, this.hfMode.Value, "", "");

            // When nothing is remembered under "mc_a", the default sort is Created, descending.
            if (String.IsNullOrEmpty(lpwebfrontend.getLastSortExpression("mc_a")))
            {
                lpwebfrontend.setLastSortExpression("mc_a", "Created");
                lpwebfrontend.setLastSortDirection("mc_a", SortDirection.Descending);
            }

            // The fourth argument is true when the requested page differs from the grid's current
            // page.
            mySQL = lpwebfrontend.IntegrateSearchNSortInSQL(mySQL, "", sortExpression, pageIndex != this.gvActivations.PageIndex, "mc_a", "vA");

            // create the datatable for the activations
            this.sqlData = new SqlDataAdapter(mySQL, this.sqlConn);
            this.dtActivations = new DataTable("tblWASActivation");
            // The adapter opens sqlConn for the fill and closes it again.
            this.sqlData.Fill(dtActivations);

            // Deleting the customer is offered only when it has no activations; the license file
            // check below narrows this further.
            btnDelete.Visible = (dtActivations.Rows.Count == 0);

            // The table is passed to UpdateMaxTries after filling and before binding.
            lpwebfrontend.UpdateMaxTries(dtActivations);

            this.gvfActivations.Grid.DataSource = this.dtActivations;

            // generate the columns
            gvfActivations.GenerateColumns();

            // set the page index
            this.gvfActivations.Grid.PageIndex = pageIndex;

            // bind data to the grid
            this.gvfActivations.Grid.DataBind();

            // set the style
            this.gvfActivations.Grid.EditRowStyle.CssClass = "Basic_EditItem";
            this.gvfActivations.Grid.RowStyle.CssClass = "Basic_Item";
            this.gvfActivations.Grid.AlternatingRowStyle.CssClass = "Basic_AlternateItem";
            this.gvfActivations.Grid.HeaderStyle.CssClass = "Basic_Header";
            this.gvfActivations.Grid.FooterStyle.CssClass = "Basic_Footer";
            this.gvfActivations.Grid.PagerStyle.CssClass = "Basic_Pager";


            // fills the license file grid
            this.gvfLicenseFiles = new GridViewFrame(this.gvLicenseFiles);

            // paging settings
            this.gvfLicenseFiles.Grid.AllowPaging = true;

            // set paging size
            if (lpwebfrontend.userloggedin.getFieldByName("GridRowCount").AsInteger > 0)
                this.gvfLicenseFiles.Grid.PageSize = lpwebfrontend.userloggedin.getFieldByName("GridRowCount").AsInteger;
            else
                this.gvfLicenseFiles.Grid.PageSize = 25;

            // The license file columns are the frontend's shared field list, not columns built
            // here.
            this.gvfLicenseFiles.DataFields = lpwebfrontend.LicenseFileFields;

            // sql for license files
            mySQL = lpwebfrontend.LicenseFileSQL(this.hfCustomerId.Value, this.hfMode.Value, "", "");

            if (String.IsNullOrEmpty(lpwebfrontend.getLastSortExpression("mc_lf")))
            {
                lpwebfrontend.setLastSortExpression("mc_lf", "Created");
                lpwebfrontend.setLastSortDirection("mc_lf", SortDirection.Descending);
            }

            // Same defaulting and paging rule as the activations query, under the key "mc_lf" with
            // alias "LVS".
            string filteredQuery = lpwebfrontend.IntegrateSearchNSortInSQL(mySQL, "", sortExpressionLF, pageIndexLF != this.gvLicenseFiles.PageIndex, "mc_lf", "LVS");

            // create the datatable for the license files
            this.sqlData = new SqlDataAdapter(filteredQuery, this.sqlConn);
            this.dtLicenseFiles = new DataTable("tblLicValueSet");
            this.sqlData.Fill(dtLicenseFiles);

            // The button stays visible only if the activations check left it visible and there are
            // no license files either.
            btnDelete.Visible = (btnDelete.Visible && (dtLicenseFiles.Rows.Count == 0));

            lpwebfrontend.UpdateMaxTries(dtLicenseFiles);

            // Adds the image column to the table before binding, passing the license page index
            // and page size, for example page 2 with 25 rows per page.
            lpwebfrontend.AddImageColumn(dtLicenseFiles, pageIndexLF, this.gvfLicenseFiles.Grid.PageSize);

            this.gvfLicenseFiles.Grid.DataSource = this.dtLicenseFiles;

            // generate the columns
            gvfLicenseFiles.GenerateColumns();

            // set the page index
            this.gvfLicenseFiles.Grid.PageIndex = pageIndexLF;

            // bind data to the grid
            this.gvfLicenseFiles.Grid.DataBind();

            // set the style
            this.gvfLicenseFiles.Grid.EditRowStyle.CssClass = "Basic_EditItem";
            this.gvfLicenseFiles.Grid.RowStyle.CssClass = "Basic_Item";
            this.gvfLicenseFiles.Grid.AlternatingRowStyle.CssClass = "Basic_AlternateItem";
            this.gvfLicenseFiles.Grid.HeaderStyle.CssClass = "Basic_Header";
            this.gvfLicenseFiles.Grid.FooterStyle.CssClass = "Basic_Footer";
            this.gvfLicenseFiles.Grid.PagerStyle.CssClass = "Basic_Pager";
        }
        catch (Exception err)
        {
            // Any failure in either grid is logged, and the user sees only the generic
            // unexpected.error text.
            log.Error("ManageCustoemr.FillGrid caused an exception:", err);
            lblError.Text = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "unexpected.error");
            this.lblError.Visible = true;
        }
    }

    /// <summary>
    /// Prepares the lookup settings for a field and stores them in the SessionState
    /// </summary>
    /// <param name="field">The lookup field</param>
    /// <param name="prj">The project name</param>
    [AjaxPro.AjaxMethod(AjaxPro.HttpSessionStateRequirement.ReadWrite)]
    public void PrepareLookup(string field, string prj)
    {
        // ReadWrite session access lets this call change Session. The lookup runs in WITH_RESELLER
        // mode with an empty second argument.
        MelriRa.clLookup.PrepareLookup(field, "", prj, Session, (int)MelriRa.LookupModes.WITH_RESELLER);
    }

    /// <summary>
    /// Returns the current lookup result for a field
    /// </summary>
    /// <param name="field">The lookup field</param>
    /// <returns>For the copy license field a string of the format: "InternalID#_#DisplayValue[#_#Projectname]", otherwise the display value</returns>
    [AjaxPro.AjaxMethod(AjaxPro.HttpSessionStateRequirement.Read)]
    public string GetLookupResult(string field)
    {
        // Reads the settings that PrepareLookup left under "LookupSettings". The field name is
        // compared in lower case, so "CopyLicense" also matches.
        MelriRa.clLookup lu = Session["LookupSettings"] as MelriRa.clLookup;

        if (field.ToLower() == "copylicense")
        {
            if (!String.IsNullOrEmpty(lu.Result))
            {
                // This AJAX method gets dbp from Session, or creates and stores it there, instead
                // of relying on Page_Load having set the field.
                dbp = Session["dbp"] as SJDBProperty;
                if (dbp == null)
                {
                    dbp = new SJDBProperty("", MelriRa.ASConfiguration.ConnectionString);
                    Session["dbp"] = dbp;
                }
                // lu.Result is parsed as an int license value set id. For example, Result 17 with
                // display text X and project P returns "17#_#X#_#P".
                string projectNameQuery = "select A.Projectname from tblWASActivation A inner join tblLVSActivation LA on A.idWASActivation = LA.idxWASActivation where LA.idxLicValueSet = " + int.Parse(lu.Result);
                return lu.Result + "#_#" + lu.DisplayResult + "#_#" + dbp.getStr(projectNameQuery, "Projectname");
            }
            else
            {
                // An empty result still returns both parts joined by "#_#", with no project part.
                return lu.Result + "#_#" + lu.DisplayResult;
            }
        }
        else
        {
            return lu.DisplayResult;
        }
    }


    #endregion

    #region Controller

    /// <summary>
    /// Entry point for every request. It resets the messages, checks the session user with
    /// IsUserValid, and redirects to Start.aspx when that check fails. First requests set the
    /// hidden fields from the query string, load the customer and fill the whole form. Postbacks
    /// restore the customer from Session, run the requested action and refill both grids at page 0.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        DraleLia.CustomerInfos managedCustomers = new DraleLia.CustomerInfos();

        // Registers this page type with AjaxPro, so the browser can call PrepareLookup and
        // GetLookupResult.
        AjaxPro.Utility.RegisterTypeForAjax(typeof(ManageCustomer));

        // read current DraleLiaFrontend object from session
        lpwebfrontend = (DraleLiaFrontend)Session["DraleLiaFrontend"];
        this.lblError.Visible = false;
        this.lblInfo.Visible = false;
        this.lblError.Text = "";

        // check if the user is valid (handles session timeout!)
        bool myUserIsValid = true;
        // IsUserValid also covers session timeout: a missing frontend object leads to the redirect
        // at the end.
        myUserIsValid = IsUserValid(lpwebfrontend, "vam");

        log.Info("ManageCustomer.aspx");

        // user is valid -> continue
        if (myUserIsValid == true)
        {
            // DESIGN
            this.Master.Theme = global::MelriRa.Theme_All.white_orange;
            // Tells the master page to show the sidebar.
            Session["ShowLPWASSidebar"] = "true";

            // read database property from session
            dbp = Session["dbp"] as SJDBProperty;
            // The helper is created once per session and reused on later requests.
            if (dbp == null)
            {
                dbp = new SJDBProperty("", MelriRa.ASConfiguration.ConnectionString);
                Session["dbp"] = dbp;
            }

            // SECURITY
            // no action necessary for this page

            // read customer into DT, create label headers, fill labels, combo- and text boxes
            if (!IsPostBack)
            {
                this.hfOrigin.Value = Request.Params["origin"];
                this.hfOriginId.Value = Request.Params["originId"];
                this.hfMode.Value = Request.Params["Mode"];
                // A missing or empty Mode parameter defaults to "1".
                if (string.IsNullOrEmpty(this.hfMode.Value)) this.hfMode.Value = "1";

                // option=new marks the form as a new customer with id "-1" and an empty
                // CustomerInfo, and hides the delete button.
                if (Request.Params["option"] == "new")
                {
                    // set flag for new customer
                    btnDelete.Visible = false;
                    this.hfCustomerId.Value = "-1";
                    customer = new CustomerInfo();
                    customer.initObject(new CustomerInfos());
                }
                else
                {
                    btnDelete.Visible = true;
                    log.Debug("Load customer information.");

                    // Mode "1" prefers BrimeVikRF_idCustomerInfo and falls back to
                    // BrimeVikRF_idCustomerInfoReseller; every other mode tries them in the
                    // opposite order.
                    if (this.hfMode.Value == "1")
                    {
                        // User request
                        hfCustomerId.Value = Request.Params["BrimeVikRF_idCustomerInfo"];
                        if (String.IsNullOrEmpty(hfCustomerId.Value))
                            hfCustomerId.Value = Request.Params["BrimeVikRF_idCustomerInfoReseller"];
                    }
                    else
                    {
                        // Manufacturer request
                        hfCustomerId.Value = Request.Params["BrimeVikRF_idCustomerInfoReseller"];
                        if (String.IsNullOrEmpty(hfCustomerId.Value))
                            hfCustomerId.Value = Request.Params["BrimeVikRF_idCustomerInfo"];
                    }


                    if (!string.IsNullOrEmpty(hfCustomerId.Value))
                    {
                        string myAction;
                        string myWASActivationId;

                        // begin handling
                        try
                        {
                            // open DB
                            dbp.open("", "");

                            // Exactly one row has to come back. Zero or several rows throw, as do
                            // failed reads, and all of these end in the catch block showing text
                            // 405.
                            if (managedCustomers.readCollFromDB(dbp, "select * from tblCustomerInfo where idCustomerInfo = " + int.Parse(hfCustomerId.Value)))
                            {
                                if (managedCustomers.Count == 1)
                                {
                                    customer = managedCustomers[0] as CustomerInfo;
                                    if (customer.CustomerInfoReferenceIds.readCollFromDB(dbp, "select * from tblCustomerInfoReferenceId where idxCustomerInfo = " + int.Parse(hfCustomerId.Value)))
                                    {
                                        // Details are read only when at least one reference id
                                        // exists, and they depend on the current mode.
                                        if (customer.CustomerInfoReferenceIds.Count > 0)
                                            if (!customer.CustomerInfoReferenceIds.ReadDetails(dbp, this.hfMode.Value))
                                            {
                                                throw new Exception("Error while reading customer reference detail information.");
                                            }
                                    }
                                    else 
                                    {
                                        throw new Exception("Error while reading customer reference information.");
                                    }
                                }
                                else
                                {
                                    throw new Exception("No customer information read.");
                                }
                            }
                            else
                            {
                                throw new Exception("Error while reading customer information.");
                            }
                        }
                        catch (Exception err)
                        {
                            // log error
                            log.Error("ManageCustomer.Page_Load causes an exception: ", err);
                            this.lblError.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 405);
                            this.lblError.Visible = true;
                        }
                        finally
                        {
                            if (dbp.Open)
                                dbp.close();
                        }

                        // Even when loading failed above, an action=del request still prepares the
                        // key delete question.
                        myAction = Request.Params["action"];
                        myWASActivationId = Request.Params["BrimeVikRF_idWASActivation"];
                        int myWASActivationNumber;

                        // Only action=del with a numeric activation id prepares a key delete. The
                        // id goes to hfDelId, and text 450 with (1) replaced by that activation's
                        // Entrykey goes to hfDelQ. The delete itself runs on a later postback when
                        // hfDoDelete is "key".
                        if ((myAction == "del") && (int.TryParse(myWASActivationId, out myWASActivationNumber)))
                        {
                            // now set delete activation
                            hfDelId.Value = myWASActivationId;
                            // get Question
                            string myQuestion = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 450);
                            string myQuery = "select Entrykey from tblWASActivation where idWASActivation = " + myWASActivationNumber;
                            // replace (1) with key
                            hfDelQ.Value = myQuestion.Replace("(1)", dbp.getStr(myQuery, "Entrykey"));
                        }
                    }
                    else
                    {
                        this.lblError.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 405);
                        this.lblError.Visible = true;
                    }
                }
                
                // Stored under "customer"+id so postbacks for this id get the same object back; a
                // new customer is kept under "customer-1".
                Session["customer" + hfCustomerId.Value] = customer;

                // Get back page index from Customers.aspx
                this.hfPageCount.Value = Request.Params["PI"];

                // Order matters here. The labels use hfMode and hfCustomerId set above, the combos
                // must exist before FillTextBoxes selects values in them, and FillGrid makes the
                // final decision on the delete button's visibility.
                FillLabels();
                FillCombos();
                FillTextBoxes();
                FillGrid(0, "", 0, "");
            }
            else
            {
                // hfCustomerId comes back from the posted form, so this finds the object stored
                // for the same id.
                customer = Session["customer" + hfCustomerId.Value] as CustomerInfo;

                // The master page reports which toolbar button was pressed. Save and cancel act
                // here, delete only logs, and doCopy is handled below through hfCopyLicense.
                switch (this.Master.BtnAction)
                {
                    case "save":
                        lbSave_Click(sender, e);
                        break;
                    case "cancel":
                        lbCancel_Click(sender, e);
                        break;
                    case "delete":
                        lbDelete_Click(sender, e);
                        break;
                    case "doCopy":
                        break;
                    default:
                        break;
                }
                // Cleared so the same button action does not fire again on the next postback.
                this.Master.BtnAction = string.Empty;

                // hfDoDelete confirms a delete: "cust" removes the customer and "key" removes the
                // key link whose id is in hfDelId. The flag is cleared before acting, so a failed
                // delete is not retried on the next postback.
                if (this.hfDoDelete.Value == "cust")
                {
                    // Delete customer after all checks passed
			        this.hfDoDelete.Value = "";
                    DeleteCustomer();
                }
                else if (this.hfDoDelete.Value == "key")
                {
                    this.hfDoDelete.Value = "";
                    DeleteKey(this.hfDelId.Value);
                    this.hfDelId.Value = "";
                }
                else
                {
                    // Any other value drops a pending key id, so an unconfirmed key delete is
                    // forgotten.
                    this.hfDelId.Value = "";
                }

                // A non-empty tbKey means a key was entered; AddKey clears the field itself.
                if (!string.IsNullOrEmpty(this.tbKey.Value))
                {
                    // set by ajax input box on the outside
                    // add key
                    AddKey();
                }

                // A non-empty hfCopyLicense requests a copy; a successful copy clears the field
                // inside CopyLicenseFile.
                if (!string.IsNullOrEmpty(this.hfCopyLicense.Value))
                {
                    CopyLicenseFile();
                }

                // fill grid again
                FillGrid(0, "", 0, "");
            }
        }
        else
        {
            // user is logged out -> beam to login site
            log.Debug("Access Denied!");
            // Reached when the session user is not valid.
            Response.Redirect("Start.aspx?access=denied");
        }
    }

    /// <summary>
    /// Reached from Page_Load when the master page reports "save".
    /// </summary>
    protected void lbSave_Click(object sender, EventArgs e)
    {
        log.Debug("MngCust.Save called");

        // save current customer
        this.SaveCustomer();
    }

    /// <summary>
    /// Returns to the page named by hfOrigin, passing hfOriginId and the remembered list page where
    /// that page needs them. Response.Redirect ends the request, so the final redirect to the
    /// customer list runs only for "mc", for no origin, or for an unknown code. That final redirect
    /// takes Mode from the current request rather than from hfMode.
    /// </summary>
    protected void lbCancel_Click(object sender, EventArgs e)
    {
        log.Debug("MngCust.Cancel called");

        switch (hfOrigin.Value)
        {
            case "cs":
                // go back to Create Serial Number
                Response.Redirect("CreateSerialnumber.aspx");
                break;
            case "ca":
                // go back to Create Additional Key
                Response.Redirect("CreateAdditionalKey.aspx");
                break;
            case "ar":
                // go back to Add AR
                Response.Redirect("AddActivationRequest.aspx");
                break;
            case "ak":
                // go back to Add Key
                Response.Redirect("AddKey.aspx");
                break;
            case "er":
                // go back to Edit AR
                Response.Redirect("EditActivationRequest.aspx" + "?BrimeVikRF_idWASRequest=" + hfOriginId.Value + "&PI=" + hfPageCount.Value);
                break;
            case "ek":
                // go back to Edit Key
                Response.Redirect("EditKey.aspx" + "?BrimeVikRF_idWASActivation=" + hfOriginId.Value + "&PI=" + hfPageCount.Value);
                break;
            case "lv":
                // go back to License view
                Response.Redirect("LicenseView.aspx" + "?BrimeVikRF_idLicValueSet=" + hfOriginId.Value);
                break;
            case "mc":
                // go back to manage customer
                break;
            default:
                break;
        }
        
        // go back to customer overview page
        Response.Redirect("ManageCustomers.aspx?Mode=" + Request.Params["Mode"] + "&PI=" + hfPageCount.Value);
    }

    /// <summary>
    /// Only logs; customer deletion runs in Page_Load when hfDoDelete is "cust".
    /// </summary>
    protected void lbDelete_Click(object sender, EventArgs e)
    {
        log.Debug("MngCust.Delete called");
    }

    /// <summary>
    /// Abandoning the session drops the frontend object, the dbp helper and the cached customers
    /// before returning to the login page.
    /// </summary>
    protected void lbLogout_Click(object sender, EventArgs e)
    {
        log.Debug("MngCust.Logout called");
        // clear session
        Session.Abandon();
        // and go back to login
        Response.Redirect("Login.aspx");
    }

    #endregion

    /// <summary>
    /// Runs after Page_Load's FillGrid. It keeps the license grid's page and sort and passes an
    /// empty activation sort with the new page.
    /// </summary>
    protected void gvActivations_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        // change page index and fill grid with sorting
        FillGrid(e.NewPageIndex, "", this.gvLicenseFiles.PageIndex, this.gvLicenseFiles.SortExpression);
    }

    /// <summary>
    /// A new sort always sends the activations grid back to page 0, while the license grid keeps
    /// its page and sort.
    /// </summary>
    protected void gvActivations_Sorting(object sender, GridViewSortEventArgs e)
    {
        // Change sort order; go back to first page
        FillGrid(0, e.SortExpression, this.gvLicenseFiles.PageIndex, this.gvLicenseFiles.SortExpression);
    }

    /// <summary>
    /// Keeps the activations grid's page and sort, and moves the license grid to the new page with
    /// an empty sort argument.
    /// </summary>
    protected void gvLicenseFiles_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        // change page index and fill grid with sorting
        FillGrid(this.gvActivations.PageIndex, this.gvActivations.SortExpression, e.NewPageIndex, "");
    }

    /// <summary>
    /// A new license sort sends that grid back to page 0 and leaves the activations grid unchanged.
    /// </summary>
    protected void gvLicenseFiles_Sorting(object sender, GridViewSortEventArgs e)
    {
        // Change sort order; go back to first page
        FillGrid(this.gvActivations.PageIndex, this.gvActivations.SortExpression, 0, e.SortExpression);
    }
}
