/*
 * Admin page for maintaining shop articles, which are records that tie a shop ID string, a shop, a
 * project and a module to licence terms (days, expiry, network or single-user licence). Page_Load
 * checks the session user and reuses a database property kept in Session. On the first request it
 * fills the labels and combos and loads the article list. On postbacks it either loads the article
 * named in hfLoadId or runs the master page's button action (save, delete, cancel). hfId holds the
 * id of the article being edited, and an empty hfId means a new record. The article list is
 * rebuilt after each load, save, delete or combo change.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.Profile;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Reflection;


using log4net;

using PelteLin.NET;
using DraleLia;
using MKLanguageCollection;
using MelriRa;

public class ShopArticlePage : ActivationServerPage
{
    private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    /// <summary>
    /// Filled only by FillPage, which runs on the first, non-postback request; its Password is
    /// appended to the generated shop URL.
    /// </summary>
    private DataPageSettings _dps = new DataPageSettings();

    protected Image imgHeader;
    protected Label lblHeader;
    protected Label lblInformation;
    protected Label lblError;
    protected Label lblInfo;
    protected Label lblTitle;
    protected DropDownList ddlShops;
    protected Label lblShops;
    protected Label lblShopURL;
    protected DropDownList ddlProjects;
    protected Label lblProjectname;
    protected DropDownList ddlModules;
    protected Label lblModuleID;
    protected TextBox tbShopID;
    protected Label lblShopID;
    protected TextBox tbDays;
    protected Label lblDays;
    protected TextBox tbExpiryDate;
    protected Label lblExpiryDate;
    protected CheckBox chkNetworkLicense;
    protected DropDownList ddlSingleUserLicense;
    protected Label lblSingleUserLicense;
    protected Label lblShopArticles;
    protected Label lblSave;
    protected Label lblCancel;
    protected HtmlImage imgDelete;
    protected Label lblDelete;
    protected Label lblShowURL;
    protected AjaxControlToolkit.CalendarExtender calEndOfEvaluation;
    /// <summary>
    /// Receives the localized delete confirmation text so it reaches the client without being shown
    /// as a label.
    /// </summary>
    protected HiddenField hfDeleteQuestion;
    /// <summary>
    /// Id of the article currently in the form; empty means the next save inserts a new record,
    /// non-empty means it updates or deletes that record.
    /// </summary>
    protected HiddenField hfId;
    /// <summary>
    /// Set before a postback to ask for an article to be loaded; Page_Load consumes it and empties
    /// it so later postbacks do not reload it.
    /// </summary>
    protected HiddenField hfLoadId;

    /// <summary>
    /// Replaced by a new collection on every LoadShopArticles call; holds the articles for the
    /// selected shop, project and module.
    /// </summary>
    public ShopArticles ShopArticlesBySelection { get; set; }

    /// <summary>
    /// Default.Profile
    /// </summary>
    protected new DefaultProfile Profile
    {
        get { return (DefaultProfile)this.Context.Profile; }
    }

    protected new ASP.global_asax ApplicationInstance
    {
        get { return (ASP.global_asax)this.Context.ApplicationInstance; }
    }

    public new ASMaster Master
    {
        get { return (ASMaster)base.Master; }
    }

    /// <summary>
    /// Taken from Session on every request in Page_Load; supplies the language, the logged-in user
    /// and combo filling.
    /// </summary>
    private DraleLiaFrontend _lpwebfrontend = null;

    /// <summary>
    /// Shared per session through Session["dbp"] and opened and closed around individual queries.
    /// </summary>
    private SJDBProperty _dbp;

    #region private methods

    private void FillPage()
    {
        // Settings are read before FillCombos because CreateShopURL, reached from there, uses
        // _dps.Password.
        string configFile = Server.MapPath("pagecontent/KeyGenerator.xml");

        _dps.ReadSettings(configFile, "english");

        // Needs _lpwebfrontend.userloggedin, so it can only run after Page_Load has taken the
        // front end from Session.
        InitAjaxCalendar();

        FillLabels();
        FillCombos();
    }

    /// <summary>
    /// Fills the labels with the correct language settings
    /// </summary>
    private void FillLabels()
    {
        // Every text is looked up by numeric id in the front end's current language, so the page
        // follows the user's language on each full fill.
        lblHeader.Text = LanguageCollection.getTextForID(_lpwebfrontend.Language, 544);
        lblInformation.Text = LanguageCollection.getTextForID(_lpwebfrontend.Language, 546);
        lblSave.Text = LanguageCollection.getTextForID(_lpwebfrontend.Language, 72);
        lblCancel.Text = LanguageCollection.getTextForID(_lpwebfrontend.Language, 34);
        lblDelete.Text = LanguageCollection.getTextForID(_lpwebfrontend.Language, 236);
        lblProjectname.Text = LanguageCollection.getTextForID(_lpwebfrontend.Language, 85);
        lblModuleID.Text = LanguageCollection.getTextForID(_lpwebfrontend.Language, 46);
        lblDays.Text = LanguageCollection.getTextForID(_lpwebfrontend.Language, 463);
        lblExpiryDate.Text = LanguageCollection.getTextForID(_lpwebfrontend.Language, 624);
        chkNetworkLicense.Text = LanguageCollection.getTextForID(_lpwebfrontend.Language, 560);
        lblSingleUserLicense.Text = LanguageCollection.getTextForID(_lpwebfrontend.Language, 561);
        lblShops.Text = LanguageCollection.getTextForID(_lpwebfrontend.Language, 647);
        lblShopID.Text = LanguageCollection.getTextForID(_lpwebfrontend.Language, 648);
        lblShowURL.Text = LanguageCollection.getTextForID(_lpwebfrontend.Language, 651);
        hfDeleteQuestion.Value = LanguageCollection.getTextForID(_lpwebfrontend.Language, 191);
        lblTitle.Text = LanguageCollection.getTextForID(_lpwebfrontend.Language, 659);
        lblShopArticles.Text = LanguageCollection.getTextForID(_lpwebfrontend.Language, 660);
    }

    private void FillCombos()
    {
        // The project combo is filled first and its first entry selected so that the module combo
        // below has a project to list modules for.
        _lpwebfrontend.FillProjectCombo(ddlProjects, false, false, true, true);

        if (ddlProjects.Items.Count > 0)
        {
            ddlProjects.SelectedIndex = 0;
        }

        // Module list depends on the selected project; ddlProjects_SelectedIndexChanged repeats
        // this call when the project changes.
        _lpwebfrontend.FillModuleCombo(ddlModules, ASConfiguration.Projects.getProjectByIdOrDesc(ddlProjects.SelectedValue), false, false, true);

        ddlSingleUserLicense.Items.Clear();

        // The empty entry with value "0" is the placeholder that CheckInput rejects when no
        // network licence is chosen; "1" and "2" are the values saved into SingleUserLicense.
        ddlSingleUserLicense.Items.Add(new ListItem(string.Empty, "0"));
        ddlSingleUserLicense.Items.Add(new ListItem(LanguageCollection.getTextForID(_lpwebfrontend.Language, 2740), 1.ToString()));
        ddlSingleUserLicense.Items.Add(new ListItem(LanguageCollection.getTextForID(_lpwebfrontend.Language, 2741), 2.ToString()));

        // Shops come from configuration; the URL is built only when the list exists, and then
        // reflects the first shop because nothing else is selected yet.
        if (ASConfiguration.Shops != null)
        {
            ddlShops.Items.Clear();
            foreach (Shop shop in (ArrayList)ASConfiguration.Shops)
            {
                ddlShops.Items.Add(new ListItem(shop.getFieldByName("Description").AsString, shop.getFieldByName("idShop").AsString));
            }

            CreateShopURL();
        }
        else
        {
            log.Error("Unable to read shop information!");
        }
    }

    /// <summary>
    /// Creates the shop URL
    /// </summary>
    private void CreateShopURL()
    {
        // Keeps everything before the last '/' of the requested URL, appends KeyGenerator.aspx
        // with shopId set to the selected shop value, and adds a password parameter only when
        // _dps.Password is non-empty.
        lblShopURL.Text = Request.Url.OriginalString.Substring(0, Request.Url.OriginalString.LastIndexOf("/")) + "/KeyGenerator.aspx?shopId=" + ddlShops.SelectedValue + (string.IsNullOrEmpty(_dps.Password) ? string.Empty : "&password=" + _dps.Password);
    }

    /// <summary>
    /// Makes the date format auser readable
    /// </summary>
    private void InitAjaxCalendar()
    {
        // Turns the user's date format into a calendar pattern by lowering D and Y and raising m:
        // "DD/MM/YYYY" becomes "dd/MM/yyyy", and the existing "MM" is left unchanged.
        calEndOfEvaluation.Format = _lpwebfrontend.userloggedin.getFieldByName("DateFormat").AsString.Replace('D', 'd').Replace('Y', 'y').Replace('m', 'M');
    }

    /// <summary>
    /// Returns the form to the new-record state; the project, module and shop selections are not
    /// touched.
    /// </summary>
    private void Clear()
    {
        hfId.Value = string.Empty;

        tbShopID.Text = string.Empty;
        tbDays.Text = string.Empty;
        tbExpiryDate.Text = string.Empty;
        chkNetworkLicense.Checked = false;
        ddlSingleUserLicense.SelectedIndex = 0;
    }

    private bool CheckInput()
    {
        // Rules are checked in order and only the first failing one sets lblError, so the user
        // sees one message at a time.
        bool retValue = true;

        if (string.IsNullOrEmpty(ddlProjects.SelectedValue))
        {
            lblError.Text = LPWASLanguageCollection.getErrorText(_lpwebfrontend.Language, "specify.field", lblProjectname.Text);
            retValue = false;
        }
        else if (string.IsNullOrEmpty(ddlModules.SelectedValue))
        {
            lblError.Text = LPWASLanguageCollection.getErrorText(_lpwebfrontend.Language, "specify.field", lblModuleID.Text);
            retValue = false;
        }
        else if (string.IsNullOrEmpty(tbShopID.Text))
        {
            lblError.Text = LPWASLanguageCollection.getErrorText(_lpwebfrontend.Language, "specify.field", lblShopID.Text);
            retValue = false;
        }
        else if (_dbp.existsRecord("select * from tblShopArticle where ShopId = '" + tbShopID.Text.Replace("'", "''") + "'" + (string.IsNullOrEmpty(hfId.Value) ? string.Empty : " and idShopArticle <> " + int.Parse(hfId.Value))))
        {
            // Reached when another row already has this ShopId anywhere in tblShopArticle,
            // regardless of shop or project; when editing, the row with hfId is excluded so
            // re-saving an unchanged record passes.
            lblError.Text = LPWASLanguageCollection.getErrorText(_lpwebfrontend.Language, "already.exists", lblShopID.Text);
            retValue = false;
        }
        else if (!chkNetworkLicense.Checked && (string.IsNullOrEmpty(ddlSingleUserLicense.SelectedValue) || ddlSingleUserLicense.SelectedValue == "0"))
        {
            // A single-user licence choice is required only while the network licence box is
            // unchecked; value "0" counts as no choice.
            lblError.Text = LPWASLanguageCollection.getErrorText(_lpwebfrontend.Language, "specify.field", lblSingleUserLicense.Text);
            retValue = false;
        }
        else if (!string.IsNullOrEmpty(tbDays.Text) && !SWUtil.isStringAnInteger(tbDays.Text))
        {
            // Days may be left empty, but if given it must be an integer.
            lblError.Text = LPWASLanguageCollection.getErrorText(_lpwebfrontend.Language, "wrong.type", lblDays.Text, LanguageCollection.getTextForID(_lpwebfrontend.Language, 61));
            retValue = false;
        }

        else if (!string.IsNullOrEmpty(tbExpiryDate.Text) && !_lpwebfrontend.IsValidDate(tbExpiryDate.Text) && !tbExpiryDate.Text.StartsWith("+"))
        {
            // Expiry may be empty, a date valid in the user's format, or a relative value starting
            // with '+'.
            lblError.Text = LPWASLanguageCollection.getErrorText(_lpwebfrontend.Language, "wrong.type", lblExpiryDate.Text, LanguageCollection.getTextForID(_lpwebfrontend.Language, 59));
            retValue = false;
        }
        else if (!string.IsNullOrEmpty(tbExpiryDate.Text) && tbExpiryDate.Text.StartsWith("+") && !SWUtil.isStringAnInteger(tbExpiryDate.Text.Substring(1)))
        {
            // Relative expiry needs an integer after the plus, so "+30" passes and "+x" fails.
            lblError.Text = LPWASLanguageCollection.getErrorText(_lpwebfrontend.Language, "wrong.type", lblExpiryDate.Text, LanguageCollection.getTextForID(_lpwebfrontend.Language, 59));
            retValue = false;
        }

        // lblError is emptied in Page_Load, so its visibility reflects only a message set during
        // this request.
        lblError.Visible = !string.IsNullOrEmpty(lblError.Text);

        return retValue;
    }

    private void LoadShopArticles()
    {
        // Created before the try so the property holds an empty collection even when loading
        // fails.
        ShopArticlesBySelection = new ShopArticles();

        try
        {
            log.Debug("Load ShopArticle for shopId " + ddlShops.SelectedValue + ", project " + ddlProjects.SelectedValue + " and module " + ddlModules.SelectedValue);

            WebProject project = ASConfiguration.Projects.getProjectByIdOrDesc(ddlProjects.SelectedValue);

            if (project == null)
            {
                throw new Exception("Unable to determine project information!");
            }

            LPModule module = project.getModuleByIdOrName(ddlModules.SelectedValue);

            if (module == null)
            {
                throw new Exception("Unable to determine module information!");
            }

            // Joins tblProject to match the project by ProjectID, filters on module and shop, and
            // leaves out the article being edited when hfId is set.
            string cond = "select SA.* from tblShopArticle SA inner join tblProject P on P.idProject = SA.idxProject where P.ProjectId = '" + project.ProjectID + "' and SA.ModuleId = '" + module.ModuleID + "' and SA.idxShop = " + ddlShops.SelectedValue + (string.IsNullOrEmpty(hfId.Value) ? "" : " and SA.idShopArticle <> " + int.Parse(hfId.Value));

            // The finally block closes the connection only when Open reports it open, which also
            // covers the exceptions thrown before this line.
            _dbp.open("", "");

            if (ShopArticlesBySelection.readCollFromDB(_dbp, cond))
            {
                // While an article is being edited, an extra entry with id -1, state deleted and a
                // localized text in ShopId is appended; if -1 comes back through hfLoadId,
                // LoadShopArticle only clears the form.
                if (!string.IsNullOrEmpty(hfId.Value))
                {
                    ShopArticle sa = new ShopArticle();
                    sa.initObject(ShopArticlesBySelection);
                    sa.State = PelteLinConstants.OS_DELETED;
                    sa.getFieldByName("idShopArticle").AsInteger = -1;
                    sa.getFieldByName("ShopId").AsString = LanguageCollection.getTextForID(_lpwebfrontend.Language, 661);
                    ShopArticlesBySelection.Add(sa);
                }
            }
            else
            {
                throw new Exception("Unable to load shopm article!");
            }
        }
        catch (Exception ex)
        {
            // Failures are logged and shown as a generic error; the collection stays empty or
            // partly filled.
            log.Error("LoadShopArticles caused an exception: ", ex);
            lblError.Text = LPWASLanguageCollection.getErrorText(_lpwebfrontend.Language, "unexpected.error");
            lblError.Visible = true;
        }
        finally
        {
            if (_dbp.Open)
            {
                _dbp.close();
            }
        }
    }

    /// <summary>
    /// Loads the shop article for the given id
    /// </summary>
    /// <param name="id"></param>
    private void LoadShopArticle(string id)
    {
        try
        {
            // Cleared first so values from a previous article do not remain when the id is empty,
            // is -1 or finds no record.
            Clear();

            if (!string.IsNullOrEmpty(id) && id != "-1")
            {
                ShopArticle shopArticle = ShopArticles.LoadShopArticle(id, _dbp);

                if (shopArticle != null)
                {
                    hfId.Value = shopArticle.getFieldByName("idShopArticle").AsString;

                    tbShopID.Text = shopArticle.getFieldByName("ShopId").AsString;
                    tbDays.Text = shopArticle.getFieldByName("Days").AsString;

                    if (!string.IsNullOrEmpty(shopArticle.getFieldByName("ExpiryDate").AsString))
                    {
                        // Relative "+N" values are shown as stored; other values go through
                        // ISODateToDateString with the user's date format.
                        tbExpiryDate.Text = shopArticle.getFieldByName("ExpiryDate").AsString.StartsWith("+") ? shopArticle.getFieldByName("ExpiryDate").AsString : ISODateToDateString(shopArticle.getFieldByName("ExpiryDate").AsString, _lpwebfrontend.userloggedin.getFieldByName("DateFormat").AsString);
                    }

                    chkNetworkLicense.Checked = shopArticle.getFieldByName("NetworkLicense").AsBoolean;

                    if (!string.IsNullOrEmpty(shopArticle.getFieldByName("SingleUserLicense").AsString))
                    {
                        // Selected by value, so the stored SingleUserLicense must match one of the
                        // "0", "1" or "2" list values.
                        ddlSingleUserLicense.SelectedValue = shopArticle.getFieldByName("SingleUserLicense").AsString;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            log.Error("LoadShopArticle caused an exception: ", ex);
            lblError.Text = LPWASLanguageCollection.getErrorText(_lpwebfrontend.Language, "unexpected.error");
            lblError.Visible = true;
        }
    }

    /// <summary>
    /// Saves the current shop article
    /// </summary>
    private void SaveShopArticle()
    {
        try
        {
            // Nothing is written unless every CheckInput rule passes; the error message has
            // already been set there.
            if (CheckInput())
            {
                ShopArticle shopArticle = null;

                if (string.IsNullOrEmpty(hfId.Value))
                {
                    shopArticle = new ShopArticle();
                    shopArticle.initObject(new ShopArticles());
                }
                else
                {
                    shopArticle = ShopArticles.LoadShopArticle(hfId.Value, _dbp);
                }

                WebProject project = ASConfiguration.Projects.getProjectByIdOrDesc(ddlProjects.SelectedValue);

                shopArticle.getFieldByName("idxShop").AsString = ddlShops.SelectedValue;
                // idxProject is the database key looked up from the selected project's ProjectID,
                // not the combo value itself.
                shopArticle.getFieldByName("idxProject").AsInteger = _dbp.getInt("select idProject from tblProject where ProjectId = '" + project.ProjectID + "'", "idProject");
                shopArticle.getFieldByName("ModuleId").AsString = DraleLiaFrontend.AcquireModuleID(ddlModules.SelectedValue);
                shopArticle.getFieldByName("ShopID").AsString = tbShopID.Text;

                if (!string.IsNullOrEmpty(tbDays.Text))
                {
                    // Safe to convert here only because CheckInput has already required an integer
                    // in tbDays.
                    shopArticle.getFieldByName("Days").AsInteger = Convert.ToInt32(tbDays.Text, 10);
                }
                else
                {
                    // An empty Days entry is stored as 0 with the field marked Null.
                    shopArticle.getFieldByName("Days").AsInteger = 0;
                    shopArticle.getFieldByName("Days").Null = true;
                }

                if (!string.IsNullOrEmpty(tbExpiryDate.Text))
                {
                    if (tbExpiryDate.Text.StartsWith("+"))
                    {
                        // Relative expiry like "+30" is stored verbatim; only absolute dates are
                        // converted.
                        shopArticle.getFieldByName("ExpiryDate").AsString = tbExpiryDate.Text;
                    }
                    else
                    {
                        shopArticle.getFieldByName("ExpiryDate").AsString = DateStringToISODate(tbExpiryDate.Text, _lpwebfrontend.userloggedin.getFieldByName("DateFormat").AsString);
                    }
                }
                else
                {
                    shopArticle.getFieldByName("ExpiryDate").AsString = string.Empty;
                }

                shopArticle.getFieldByName("NetworkLicense").AsBoolean = chkNetworkLicense.Checked;

                shopArticle.getFieldByName("SingleUserLicense").AsString = ddlSingleUserLicense.SelectedValue;

                // On success the record's idShopArticle is copied into hfId, so later saves and
                // deletes from this form target that record.
                if (shopArticle.storeInRecord(_dbp))
                {
                    hfId.Value = shopArticle.getFieldByName("idShopArticle").AsString;
                    lblInfo.Text = LanguageCollection.getTextForID(_lpwebfrontend.Language, 562);
                    lblInfo.Visible = true;
                }
                else
                {
                    lblError.Text = LPWASLanguageCollection.getErrorText(_lpwebfrontend.Language, "save.failed");
                    lblError.Visible = true;
                }
            }
        }
        catch (Exception ex)
        {
            log.Error("SaveShopArticle caused an exception: ", ex);
            lblError.Text = LPWASLanguageCollection.getErrorText(_lpwebfrontend.Language, "unexpected.error");
            lblError.Visible = true;
        }
    }

    /// <summary>
    /// Does nothing when hfId is empty; int.Parse keeps the id numeric before it is placed into the
    /// delete statement. Page_Load clears the form and reloads the list afterwards.
    /// </summary>
    private void DeleteShopArticle()
    {
        try
        {
            if (!string.IsNullOrEmpty(hfId.Value))
            {
                string delSql = "delete from tblShopArticle where idShopArticle = " + int.Parse(hfId.Value);
                _dbp.execQuery(delSql);
            }
        }
        catch (Exception ex)
        {
            log.Error("DeleteShopArticle caused an exception: ", ex);
            lblError.Text = LPWASLanguageCollection.getErrorText(_lpwebfrontend.Language, "unexpected.error");
            lblError.Visible = true;
        }
    }

    /// <summary>
    /// Converts the given date information in an ISO date format 
    /// </summary>
    /// <param name="date"></param>
    /// <param name="format"></param>
    /// <returns></returns>
    private string DateStringToISODate(string date, string format)
    {
        // Conversion errors, such as too few parts, are not caught here and reach the catch in
        // SaveShopArticle.
        string result;
        string[] parts;
        int year = 0;
        int month = 0;
        int day = 0;

        if (format == "DD/MM/YYYY")
        {
            parts = date.Split(new char[] { '/' });
            year = Convert.ToInt32(parts[2], 10);

            // When the middle part exceeds 12 it is taken as the month: "05/25/2024" gives month
            // 25 and day 5, producing "2024-05-25"; "12/05/2024" gives day 5 and month 12,
            // producing "2024-05-12".
            if (Convert.ToInt32(parts[1], 10) > 12)
            {
                month = Convert.ToInt32(parts[1], 10);
                day = Convert.ToInt32(parts[0], 10);
            }
            else
            {
                day = Convert.ToInt32(parts[1], 10);
                month = Convert.ToInt32(parts[0], 10);
            }
        }
        else if (format == "MM/DD/YYYY")
        {
            parts = date.Split(new char[] { '/' });
            year = Convert.ToInt32(parts[2], 10);

            // First part goes to day and second to month: "03/07/2024" gives day 3 and month 7,
            // producing "2024-03-07".
            day = Convert.ToInt32(parts[0], 10);
            month = Convert.ToInt32(parts[1], 10);
        }
        else if (format == "DD.MM.YYYY")
        {
            parts = date.Split(new char[] { '.' });
            year = Convert.ToInt32(parts[2], 10);
            // Middle part goes to day and first to month: "12.05.2024" gives day 5 and month 12,
            // producing "2024-05-12".
            day = Convert.ToInt32(parts[1], 10);
            month = Convert.ToInt32(parts[0], 10);
        }

        // Joins year, day and month with '-' and pads the last two to two digits; an unmatched
        // format leaves all three zero and yields "0-00-00".
        result = year + "-" + (day < 10 ? "0" + day : day.ToString()) + "-" + (month < 10 ? "0" + month : month.ToString());

        return result;
    }

    /// <summary>
    /// Converts the given date informations into the desired user date format
    /// </summary>
    /// <param name="isodate"></param>
    /// <param name="format"></param>
    /// <returns></returns>
    private string ISODateToDateString(string isodate, string format)
    {
        string result;
        string[] parts;
        int year = 0;
        int month = 0;
        int day = 0;

        try
        {
            // The second part is read into day and the third into month, matching the order
            // DateStringToISODate writes.
            parts = isodate.Split(new char[] { '-' });
            year = Convert.ToInt32(parts[0], 10);
            day = Convert.ToInt32(parts[1], 10);
            month = Convert.ToInt32(parts[2], 10);

            if (format == "DD/MM/YYYY")
            {
                // Output is not zero-padded: "2024-05-12" gives day 5 and month 12, producing
                // "12/5/2024".
                result = month + "/" + day + "/" + year;
            }
            else if (format == "MM/DD/YYYY")
            {
                // "2024-05-12" produces "5/12/2024".
                result = day + "/" + month + "/" + year;
            }
            else if (format == "DD.MM.YYYY")
            {
                // "2024-05-12" produces "12.5.2024".
                result = month + "." + day + "." + year;
            }
            else
            {
                result = string.Empty;
            }
        }
        catch (Exception)
        {
            // Unknown formats and malformed input both yield an empty string, so LoadShopArticle
            // leaves the expiry box blank.
            result = string.Empty;
        }

        return result;
    }

    #endregion

    /// <summary>
    /// Handles the selection event for the combo ddlProjects and fills the module combo box
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void ddlProjects_SelectedIndexChanged(object sender, EventArgs e)
    {
        // A new project invalidates the module list, so it is refilled before the article list is
        // reloaded and the form cleared.
        _lpwebfrontend.FillModuleCombo(ddlModules, ASConfiguration.Projects.getProjectByIdOrDesc(ddlProjects.SelectedValue), false, false, true);
        LoadShopArticles();
        Clear();
    }

    protected void ddlModules_SelectedIndexChanged(object sender, EventArgs e)
    {
        LoadShopArticles();
        Clear();
    }

    protected void ddlShops_SelectedIndexChanged(object sender, EventArgs e)
    {
        // The shop URL depends on the selected shop, so it is rebuilt before the list.
        CreateShopURL();
        LoadShopArticles();
        Clear();
    }

    #region page events

    /// <summary>
    /// Handles the load event of the page
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void Page_Load(object sender, EventArgs e)
    {
        // loggedOut receives the result of IsUserValid with "admin"; true lets the page run, false
        // leads to the access-denied redirect.
        bool loggedOut = true;

        _lpwebfrontend = (DraleLiaFrontend)Session["DraleLiaFrontend"];

        // Messages are reset on every request so that only messages from this request are shown.
        lblError.Text = string.Empty; lblError.Visible = false;
        lblInfo.Text = string.Empty; lblInfo.Visible = false;

        loggedOut = IsUserValid(_lpwebfrontend, "admin");
        log.Info("ShopArticle.aspx");

        if (loggedOut)
        {
            Master.Theme = 2;

            // The database property is created once per session from
            // ASConfiguration.ConnectionString and reused by later requests.
            _dbp = Session["dbp"] as SJDBProperty;
            if (_dbp == null)
            {
                _dbp = new SJDBProperty("", ASConfiguration.ConnectionString);
                Session["dbp"] = _dbp;
            }

            if (!IsPostBack)
            {
                FillPage();

                LoadShopArticles();
            }
            else
            {
                // A pending load request takes priority over any button action on the same
                // postback.
                if (!string.IsNullOrEmpty(hfLoadId.Value))
                {
                    LoadShopArticle(hfLoadId.Value); hfLoadId.Value = string.Empty;

                    LoadShopArticles();
                }
                else
                {
                    // The master page supplies the button action; it is reset afterwards so the
                    // same action is not repeated on a later postback.
                    switch (Master.BtnAction)
                    {
                        case "save":
                            SaveShopArticle();

                            // The list is reloaded even when validation or saving failed, so it
                            // always matches the current selection.
                            LoadShopArticles();

                            break;

                        case "delete":
                            DeleteShopArticle();
                            // Clearing before the reload empties hfId, so the list no longer
                            // leaves out the deleted id and gets no extra -1 entry.
                            Clear();

                            LoadShopArticles();

                            break;

                        case "cancel":
                            // A one-argument Response.Redirect ends the request, so the BtnAction
                            // reset below is not reached in this case.
                            Response.Redirect("Start.aspx");
                            break;
                    }

                    Master.BtnAction = string.Empty;
                }
            }
        }
        else
        {
            log.Debug("Access Denied!");
            // Users who fail the check are sent to the start page with an access=denied query
            // value.
            Response.Redirect("Start.aspx?access=denied");
        }
    }

    #endregion
}
