/*
 * Lets a user view, create or edit one license data entry, a parameter name with its value and a
 * visibility flag, inside a license value set. On the first request, Page_Load copies the set,
 * group and part ids from the request into hidden fields, fills the captions and loads the entry
 * from the database. It then keeps the loaded collections in session under keys built from the
 * part id. On postback it restores those collections and passes the master page's button action to
 * save or cancel. Save checks the input, then inserts or updates the part and value records, marks
 * the value set as changed and redirects to LicenseView.aspx.
 */
using System;
using System.Collections;
using System.Linq;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Reflection;
using System.IO;

using PelteLin.NET;
using log4net;
using log4net.Core;
using MKLanguageCollection;
using MelriRa;
using DraleLia;

public partial class DataView : ActivationServerPage, System.Web.SessionState.IRequiresSessionState
{
    /// <summary>
    /// Holds the values loaded by FillTextboxes. On postback it is replaced by the session copy, so
    /// Save changes and stores the objects read in the first request. The create path also adds its
    /// new value to this collection.
    /// </summary>
    private DraleLia.LicValues dataValues = new DraleLia.LicValues();
    /// <summary>
    /// Holds the part row of the edited entry. Save's update path reads element 0 of it, so it must
    /// have been filled by FillTextboxes in the first request.
    /// </summary>
    private DraleLia.LicValueParts dataValueParts = new DraleLia.LicValueParts();

    private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    /// <summary>
    /// Taken from session in Page_Load; its Language selects every text shown by the page.
    /// </summary>
    MelriRa.DraleLiaFrontend lpwebfrontend;
    /// <summary>
    /// One connection property is kept per session. Each method that uses it opens it and closes it
    /// again in a finally block.
    /// </summary>
    private SJDBProperty dbp;

    /// <summary>
    /// Lets a request-supplied id be concatenated into SQL by passing only text that parses as a
    /// long, rewritten in its normalised form, and turning anything else into the literal NULL. For
    /// example "42" and " 42" both give "42", "-1" gives "-1", and "5 or 1=1" or null gives "NULL",
    /// which matches no row.
    /// </summary>
    private static String ToSqlId(String value)
    {
        long id;
        return long.TryParse(value, out id) ? id.ToString() : "NULL";
    }

    private void FillLabels()
    {
        log.Debug("LicenseView.FillLabels called");

        // Every caption is looked up by a numeric text id in the language collection for the
        // user's language.
        lblHeader.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 26);
        lblInformation.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 468);
        lblParameter.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 477);
        lblValue.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 478);
        chkVisibleInLicenseViewer.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 479);
        lblSave.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 72);
        lblCancel.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 34);
    }

    private void FillTextboxes()
    {
        try
        {
            log.Debug("ModuleView.FillTextboxes called");

            // A part id of "-1" marks a new entry, so nothing is loaded and the boxes stay empty.
            // A missing id (null) still runs the query; ToSqlId turns it into NULL, no row
            // matches, and the error label is shown.
            if (hfIdLicValuePart.Value != "-1")
            {
                // Returns values only when their part and group are both of type 2, the set is
                // linked to an activation, and tblLVSCtrl has a visible entry for the value's
                // token. That control entry must belong to the activation's project when
                // tblLVSCtrl lists that project, and to the '*' entry otherwise. Rows are ordered
                // by group and then by the control entry's sort order.
                string _queryValues = "select LV.* from tblLicValue LV " +
                    "inner join tblLicValuePart LVP on LV.idxLicValuePart = LVP.idLicValuePart and LVP.Parttype = 2 " +
                    "inner join tblLicValueGroup LVG on LVP.idxLicValueGroup = LVG.idLicValueGroup and LVG.Grouptype = 2 " +
                    "inner join tblLicValueSet LVS on LVG.idxLicValueSet = LVS.idLicValueSet " +
                    "inner join tblLVSActivation LVA on LVA.idxLicValueSet = LVS.idLicValueSet " +
                    "inner join tblWASActivation Act on Act.idWASActivation = LVA.idxWASActivation " +
                    "inner join tblLVSCtrl LVSC on LVSC.Grouptype = LVG.Grouptype and LVSC.Projectname = IsNull((select distinct(Projectname) from tblLVSCtrl where Projectname = Act.Projectname), '*') and LVSC.Parttype = LVP.Parttype and LVSC.Token = LV.LVToken and ISNULL(LVSC.IsVisible, 0) = 1 " +
                    "where LVP.idLicValuePart = " + ToSqlId(hfIdLicValuePart.Value) + " " +
                    "order by LVG.idLicValueGroup, LVSC.Sortorder";


                // Credentials are passed empty; the connection string was given when dbp was built
                // in Page_Load.
                dbp.open("", "");
                if (dataValues.readCollFromDB(dbp, _queryValues))
                {
                    if (dataValues.Count > 0)
                    {
                        // Only the first matching value is shown, even if the query returns more.
                        LicValue val = dataValues[0] as LicValue;
                        tbValue.Text = val.getValue();
                        chkVisibleInLicenseViewer.Checked = val.getFieldByName("isVisible").AsBoolean;

                        // The part is looked up through the value's own foreign key rather than
                        // the hidden field.
                        String _queryParts = "select * from tblLicValuePart where idLicValuePart = " + val.getFieldByName("idxLicValuePart").AsString;
                        if (dataValueParts.readCollFromDB(dbp, _queryParts))
                        {
                            if (dataValueParts.Count > 0)
                            {
                                LicValuePart part = dataValueParts[0] as LicValuePart;
                                tbParameter.Text = part.getFieldByName("Partname").AsString;
                            }
                            else
                            {
                                log.Error("No LicValuePart found!");
                                // All four failure branches show the same text 455 to the user;
                                // only the log messages tell them apart.
                                lblError.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 455);
                                lblError.Visible = true;
                            }
                        }
                        else
                        {
                            log.Error("Error while reading LicValuePart!");
                            lblError.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 455);
                            lblError.Visible = true;
                        }
                    }
                    else
                    {
                        log.Error("No LicValues found!");
                        lblError.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 455);
                        lblError.Visible = true;
                    }
                }
                else
                {
                    log.Error("Error while reading LicValues!");
                    lblError.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 455);
                    lblError.Visible = true;
                }                
            }
        }
        catch (Exception ex)
        {
            // Exceptions are only logged here; no error text is shown and the page renders with
            // whatever was filled so far.
            log.Error("ModuleView.FillTextboxes causes an exception: ", ex);
        }
        finally
        {
            if (dbp.Open) dbp.close();
        }

    }

    /// <summary>
    /// Returns false when input is invalid and appends each message to lblError, separated by
    /// "&lt;br /&gt;" from text already there. As a side effect, tbParameter is replaced by its
    /// validated form, so Save stores that version.
    /// </summary>
    private Boolean CheckInput()
    {
        Boolean _ret = true;
        ArrayList errors = new ArrayList();

        try
        {
            log.Debug("DataView.CheckInput called...");

            tbParameter.Text = DraleLiaFrontend.ValidateString(tbParameter.Text);
            if (String.IsNullOrEmpty(tbParameter.Text))
            {
                // The parameter label's caption, with its colons removed, names the missing field
                // in the message.
                errors.Add(MelriRa.LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "specify.field", lblParameter.Text.Replace(":", "")));
                _ret = false;
                log.Warn("Parameter name wasn't specified!");
            }
        }
        catch (Exception ex)
        {
            log.Error("DataView.CheckInput causes an exception: ", ex);
            // The exception message itself is shown, so a failure in validation also blocks
            // saving.
            errors.Add(ex.Message);
            _ret = false;
        }

        if (errors.Count > 0)
        {
            lblError.Visible = true;
            for (int i = 0; i < errors.Count; i++)
            {
                if (!String.IsNullOrEmpty(lblError.Text)) lblError.Text += "<br />";
                lblError.Text += errors[i].ToString();
            }
        }

        return _ret;
    }

    private void Save()
    {
        try
        {
            log.Debug("Store License File information.");

            // With invalid input nothing is stored and there is no redirect; the messages from
            // CheckInput stay visible.
            if (CheckInput())
            {
                dbp.open("", "");

                // "-1" selects the create path; any other part id updates the entry loaded
                // earlier.
                if (hfIdLicValuePart.Value == "-1")
                {
                    log.Debug("Create new data.");

                    LicValuePart newObj = new LicValuePart();
                    newObj.initObject(new LicValueParts());

                    // Without a known group, an existing type-2 group of the set is looked up
                    // first. A new group is created only if that lookup returns an empty value.
                    // The resulting id is written back to the hidden field so a later postback
                    // skips this step.
                    if (hfIdLicValueGroup.Value == "-1")
                    {
                        String queryGroup = "select idLicValueGroup from tblLicValueGroup where Grouptype = 2 and idxLicValueSet = " + ToSqlId(hfIdLicValueSet.Value);
                        hfIdLicValueGroup.Value = dbp.getStr(queryGroup, "idLicValueGroup");
                        if (!String.IsNullOrEmpty(hfIdLicValueGroup.Value))
                        {
                            newObj.getFieldByName("idxLicValueGroup").AsString = hfIdLicValueGroup.Value;
                        }
                        else
                        {
                            LicValueGroup group = new LicValueGroup();
                            group.initObject(new LicValueGroups());
                            group.getFieldByName("idxLicValueSet").AsString = hfIdLicValueSet.Value;
                            group.getFieldByName("Grouptype").AsInteger = 2;

                            if (group.storeInRecord(dbp))
                            {
                                // The new group's id is read from the object after storeInRecord
                                // and used as the part's foreign key.
                                hfIdLicValueGroup.Value = group.getFieldByName("idLicValueGroup").AsString;
                                newObj.getFieldByName("idxLicValueGroup").AsString = hfIdLicValueGroup.Value;
                            }
                            else
                            {
                                throw new Exception("Unable to set LicValueGroup!");
                            }
                        }
                    }
                    else
                    {
                        newObj.getFieldByName("idxLicValueGroup").AsString = hfIdLicValueGroup.Value;
                    }

                    // Part type 2 matches the filter in FillTextboxes' query, so the stored entry
                    // can be found there again.
                    newObj.getFieldByName("Parttype").AsString = "2";
                    newObj.getFieldByName("Partname").AsString = tbParameter.Text;
                    if (!newObj.storeInRecord(dbp))
                    {
                        throw new Exception("Unable to store LicValuePart!");
                    }

                    LicValue obj = new LicValue();
                    obj.initObject(dataValues);
                    // The value is linked to the part through the id read from the part after it
                    // was stored, so the part must be stored first.
                    obj.getFieldByName("idxLicValuePart").AsInteger = newObj.getFieldByName("idLicValuePart").AsInteger;
                    // Token "1" must have a visible tblLVSCtrl entry for group type 2 for
                    // FillTextboxes to show this value again.
                    obj.getFieldByName("LVToken").AsString = "1";
                    obj.getFieldByName("LVName").AsString = tbParameter.Text;
                    obj.setValue(tbValue.Text);
                    obj.getFieldByName("isVisible").AsBoolean = chkVisibleInLicenseViewer.Checked;

                    // The new value joins the session-held collection, and the whole collection is
                    // stored together.
                    dataValues.Add(obj);
                    if (dataValues.storeCollInDB(dbp))
                    {
                        SaveModifiedDate();
                        Response.Redirect("LicenseView.aspx?" +
                            "BrimeVikRF_idLicValueSet=" + hfIdLicValueSet.Value + "&" +
                            "AccIdx=3");
                    }
                    else
                    {
                        // If the value cannot be stored, the part written just before is stored
                        // again in delete state so it is removed; the exception then reaches the
                        // catch below.
                        newObj.State = SJDBFieldDataStates.sJDBFieldDataStateDel;
                        newObj.storeInRecord(dbp);
                        throw new Exception("Unable to store license data!");
                    }
                }
                else
                {
                    log.Debug("Store existing data.");

                    LicValuePart part = dataValueParts[0] as LicValuePart;
                    part.getFieldByName("Partname").AsString = tbParameter.Text;

                    // The part is only written when its name actually changed.
                    if (part.Fields.hasChanges())
                    {
                        if (!part.storeInRecord(dbp))
                        {
                            throw new Exception("Unable to store liv value part data!");
                        }
                    }

                    // Value and visibility are set on the entry returned by getValue(1) of the
                    // loaded collection.
                    dataValues.getValue(1).setValue(tbValue.Text);
                    dataValues.getValue(1).getFieldByName("isVisible").AsBoolean = chkVisibleInLicenseViewer.Checked;

                    // The change flag is worked out before storing, and only a real change updates
                    // the set's modified state. The store itself runs in either case.
                    Boolean changes = false;
                    foreach (LicValue value in dataValues)
                    {
                        if (value.isChanged())
                        {
                            changes = true;
                            break;
                        }
                    }

                    if (dataValues.storeCollInDB(dbp))
                    {
                        if (changes)
                        {
                            SaveModifiedDate();
                        }

                        Response.Redirect("LicenseView.aspx?" +
                            "BrimeVikRF_idLicValueSet=" + hfIdLicValueSet.Value + "&" +
                            "AccIdx=3");
                    }
                    else
                    {
                        throw new Exception("Unable to store lic value data!");
                    }
                }
            }
        }
        catch (Exception ex)
        {
            log.Error("DataView.Save causes an exception: ", ex);
            this.lblError.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 456);
            lblError.Visible = true;
        }
        finally
        {
            if (dbp.Open) this.dbp.close();
        }
    }

    /// <summary>
    /// Marks the current value set as changed and stores it. Must be called while dbp is open, as
    /// Save does. Any failure is only logged, so a save that already succeeded still redirects.
    /// </summary>
    private void SaveModifiedDate()
    {
        try
        {
            String query = "select LVS.* from tblLicValueSet LVS";

            if (!String.IsNullOrEmpty(hfIdLicValueSet.Value))
            {
                // A non-numeric id becomes NULL, so no set is read, the count check fails, and the
                // error is logged.
                query += " where LVS.idLicValueSet = " + ToSqlId(hfIdLicValueSet.Value);
            }
            else
            {
                throw new Exception("No idLicValueSet found!");
            }

            LicValueSets licValueSets = new LicValueSets();
            if (licValueSets.readCollFromDB(dbp, query))
            {
                // Exactly one set must be read; zero or several sets raise an error instead of
                // marking any of them.
                if (licValueSets.Count == 1)
                {
                    LicValueSet licValueSet = licValueSets[0] as LicValueSet;
                    licValueSet.setChanged(true);

                    if (!licValueSet.storeInRecord(dbp))
                    {
                        throw new Exception("Unable to store LicValueSet!");
                    }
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
        catch (Exception ex)
        {
            log.Error("Unable to store the modified date due to errors:", ex);
        }
    }


    protected void Page_Load(object sender, EventArgs e)
    {
        Boolean _ret = true;
        // The frontend object comes from session; IsUserValid decides access, and failure
        // redirects to Start.aspx.
        lpwebfrontend = (MelriRa.DraleLiaFrontend)this.Session["DraleLiaFrontend"];

        lblError.Visible = false;
        lblInfo.Visible = false;
        _ret = IsUserValid(lpwebfrontend, "vam");

        log.Info("DataView.aspx");

        if (_ret == true)
        {
            this.Master.Theme = 1;
            // The session's connection property is reused, or created from the configured
            // connection string and kept for later requests.
            dbp = Session["dbp"] as SJDBProperty;
            if (null == dbp)
            {
                dbp = new SJDBProperty("", MelriRa.ASConfiguration.ConnectionString);
                Session["dbp"] = dbp;
            }

            if (!IsPostBack)
            {
                // Request.Params also searches form fields, cookies and server variables, not only
                // the query string.
                hfIdLicValueSet.Value = Request.Params["BrimeVikRF_idLicValueSet"];
                hfIdLicValueGroup.Value = Request.Params["BrimeVikRF_idLicValueGroup"];
                hfIdLicValuePart.Value = Request.Params["BrimeVikRF_idLicValuePart"];


                this.FillLabels();
                this.FillTextboxes();

                // The session keys include the part id, so pages for different parts in one
                // session keep separate data. All new entries share the "-1" key.
                Session["dataValues" + hfIdLicValuePart.Value] = dataValues;
                Session["dataValueParts" + hfIdLicValuePart.Value] = dataValueParts;
            }
            else
            {
                // The key is rebuilt from the posted hidden field, which must match the id used
                // when the collections were stored.
                dataValues = Session["dataValues" + hfIdLicValuePart.Value] as LicValues;
                dataValueParts = Session["dataValueParts" + hfIdLicValuePart.Value] as LicValueParts;

                // The master page records which toolbar button was pressed; the action is cleared
                // below so it is not run again on a later postback.
                switch (Master.BtnAction)
                {
                    case "save":
                        this.lbSave_Click(sender, e);
                        break;
                    case "cancel":
                        this.lbCancel_Click(sender, e);
                        break;
                    default:
                        break;
                }
            }
            Master.BtnAction = String.Empty;
        }
        else
        {
            log.Debug("Access Denied!");
            Response.Redirect("Start.aspx?access=denied");
        }

    }

    protected void lbSave_Click(object sender, EventArgs e)
    {
        log.Debug("DataView.Save called");
        Save();
    }

    protected void lbCancel_Click(object sender, EventArgs e)
    {
        log.Debug("DataView.Cancel called");
        // Cancel returns to the same license view, with the set id and AccIdx=3, that a successful
        // save redirects to.
        Response.Redirect("LicenseView.aspx?" +
            "BrimeVikRF_idLicValueSet=" + hfIdLicValueSet.Value + "&" +
            "AccIdx=3");
    }
}
