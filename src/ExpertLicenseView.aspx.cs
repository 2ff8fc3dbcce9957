/*
 * Shows and edits the license values of one license value set, found either by a license value set
 * id or, failing that, by a history id taken from the request. On every request Page_Load loads
 * the frontend object from session, checks access and copies both ids into hidden fields. On first
 * load it then translates the labels, styles the grids and binds every SQL data source through
 * FillGrids. Each grid's Edit, Cancel and Update handler sets that grid's EditItemIndex, writes
 * changes through UpdateLicValue or UpdateIsVisible, and ends by calling FillGrids again so every
 * grid rebinds with the same id. Failures map to negative codes that DisplayError turns into text
 * in lblError, while hfScroll carries the section name a handler wants the page to return to.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

public partial class ExpertLicenseView : ActivationServerPage
{
    // General error code
    private const int UNEXPECTED_ERROR = -100;

    // Error codes from overview admin
    private const int SAVE_LICENCE_VALUE_FAILED = -101;
    /// <summary>
    /// The seven save codes from -101 to -107 all show the same save-failed text in DisplayError;
    /// their distinct values only tell apart the handlers that raise them.
    /// </summary>
    private const int SAVE_LICENCE_KEY_VISIBILITY_FAILED = -102;
    private const int SAVE_MODULE_VALUE_FAILED = -103;
    private const int SAVE_MODULE_KEY_VISIBILITY_FAILED = -104;
    private const int SAVE_MODULE_USER_VISIBILITY_FAILED = -105;
    private const int SAVE_CONFIG_VALUE_FAILED = -106;
    private const int SAVE_CONFIG_VISIBILITY_FAILED = -107;
    /// <summary>
    /// These two codes come from the add-configuration-item path rather than from a failed save,
    /// and DisplayError gives each its own message.
    /// </summary>
    private const int NEW_CONFIG_EMPTY = -108;
    private const int NEW_CONFIG_EXISTS = -109;

    /// <summary>
    /// One logger is shared by all page instances and named after the declaring type.
    /// </summary>
    private static log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

    /// <summary>
    /// Reloaded from session at the start of every Page_Load; its Language feeds every text lookup,
    /// so it must be set before FillLabels, FormatGrids, FillGrids or DisplayError run.
    /// </summary>
    private MelriRa.DraleLiaFrontend lpwebfrontend;

    /// <summary>
    /// Fill labels with translated Content
    /// </summary>
    private void FillLabels()
    {
        // Texts from "old" labels
        lblHeader.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 26);
        // First fill my new labels
        lblLicHeader.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 369);
        lblModuleHeader.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 370);
        lblConfigHeader.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 371);
        // Labels that sit in front of a value get a colon after the translated text; DisplayError
        // later strips that colon from lblNewConfigurationItem to reuse the label inside a
        // message.
        lblProductname.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 40) + ":";
        lblKey.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 39) + ":";
        lblLVSName.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 400) + ":";
        lblLVSType.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 171) + ":";
        lblInformation.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 372);
        lblLicKeys.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 374);
        lblNewConfigurationItem.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 382) + ":";
        btnNewConfigurationItem.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 383);

        lbSaveLicInfo.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 72);

        // rest of the labels will be filled within DB-Query
        FillDBLabels();
    }

    /// <summary>
    /// Fill DB Labels with translated Content
    /// </summary>
    private void FillDBLabels()
    {
        string Query;
        string id;

        // A non-empty license value set id takes precedence; otherwise the set is reached through
        // the activation slot row that points at hfIdHistory. Both branches select the same four
        // columns in the same order, so the result is read by position below.
        if (hfIdLicValueSet.Value != "")
        {
            Query = "select Act.Projectname, Act.Entrykey, LVS.LVSName, LVS.Sourcetype " +
                    "from tblLicValueSet LVS " +
                    "inner join tblLVSActivation LVA " +
                    "on LVA.idxLicValueSet = LVS.idLicValueSet " +
                    "inner join tblWASActivation Act " +
                    "on Act.idWASActivation = LVA.idxWASActivation " +
                    "where LVS.idLicValueSet = @Id";
            id = hfIdLicValueSet.Value;
        }
        else
        {
            Query = "select Act.Projectname, Act.Entrykey, LVS.LVSName, LVS.Sourcetype " +
                    "from tblLicValueSet LVS " +
                    "inner join tblLVSActivationSlot LVAS " +
                    "on LVAS.idxLicValueSet = LVS.idLicValueSet " +
                    "where LVAS.idxHistory = @Id";
            id = hfIdHistory.Value;
        }
        // The adapter opens and closes its own connection during Fill, using the connection string
        // of the dsLicenseView data source.
        DataTable labelData = new DataTable();
        SqlDataAdapter tmpAdapter = new SqlDataAdapter(Query, dsLicenseView.ConnectionString);
        tmpAdapter.SelectCommand.Parameters.AddWithValue("Id", id);
        tmpAdapter.Fill(labelData);

        // With no matching row the value labels keep whatever text they already had; when the join
        // yields several rows only the first is used.
        if (labelData.Rows.Count > 0)
        {
            try
            {
                // Column 0 is the project name, looked up in the project configuration to show its
                // description. Any exception from the lookup, including a null project whose
                // description cannot be read, becomes an empty string.
                lblProductnameTxt.Text = MelriRa.ASConfiguration.Projects.getProjectByIdOrDesc(labelData.Rows[0][0].ToString()).ProjectDescription;
            }
            catch (Exception)
            {
                lblProductnameTxt.Text = "";
            }
            // Falls back to the raw project name when the lookup failed or returned an empty
            // description.
            if (lblProductnameTxt.Text == "")
            {
                lblProductnameTxt.Text = labelData.Rows[0][0].ToString();
            }
            lblKeyTxt.Text = labelData.Rows[0][1].ToString();
            lblLVSNameTxt.Text = labelData.Rows[0][2].ToString();
            // Sourcetype is compared as text. Only "1" and "2" have a translation; any other value
            // leaves lblLVSTypeTxt unchanged.
            switch (labelData.Rows[0][3].ToString())
            {
                case "1":
                    lblLVSTypeTxt.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 386);
                    break;
                case "2":
                    lblLVSTypeTxt.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 387);
                    break;
            }
        }
    }

    /// <summary>
    /// Style the datagrids with graphical layout
    /// </summary>
    private void FormatGrids()
    {
        // Master multibox
        ddmbLicenceView.Clear();
        // Four multibox columns match the four strings FillGrids puts into each row: a 0px id
        // column, then caption, current value and new value. The new value column is the only one
        // passed 1 as the third argument.
        ddmbLicenceView.AddColumn("", "0px", 0, "", "");
        ddmbLicenceView.AddColumn("field", "150px", 0, "", "");
        ddmbLicenceView.AddColumn("value", "250px", 0, "", "");
        ddmbLicenceView.AddColumn("newvalue", "auto", 1, "", "");

        // And the 3 datagrids
        // Translations will be filled at start of FillGrids()
        dgLicenseView.EditItemStyle.CssClass = "Basic_EditItem";
        dgLicenseView.ItemStyle.CssClass = "Basic_Item";
        dgLicenseView.AlternatingItemStyle.CssClass = "Basic_AlternateItem";
        dgLicenseView.HeaderStyle.CssClass = "Basic_Header";
        dgLicenseView.FooterStyle.CssClass = "Basic_Footer";
        dgLicenseView.PagerStyle.CssClass = "Basic_Pager";
        dgLicenseView.Columns[2].HeaderText = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 378);
        dgLicenseView.Columns[3].HeaderText = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 379);
        dgLicenseView.Columns[4].HeaderText = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 380);
        // Column 5 is hidden but still read by dgLicenseBasic_ItemDataBound as a true/false flag;
        // when it is true, the value TextBox of the edit row becomes read-only.
        dgLicenseView.Columns[1].Visible = false;
        dgLicenseView.Columns[5].Visible = false;

        dgLicenseKeys.EditItemStyle.CssClass = "Basic_EditItem";
        dgLicenseKeys.ItemStyle.CssClass = "Basic_Item";
        dgLicenseKeys.AlternatingItemStyle.CssClass = "Basic_AlternateItem";
        dgLicenseKeys.HeaderStyle.CssClass = "Basic_Header";
        dgLicenseKeys.FooterStyle.CssClass = "Basic_Footer";
        dgLicenseKeys.PagerStyle.CssClass = "Basic_Pager";
        dgLicenseKeys.Columns[2].HeaderText = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 378);
        dgLicenseKeys.Columns[3].HeaderText = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 379);
        dgLicenseKeys.Columns[4].HeaderText = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 381);
        dgLicenseKeys.Columns[1].Visible = false;
        // The key grids read the hidden column 5 the opposite way: their ItemDataBound handlers
        // enable the visibility checkbox only when it is not "true".
        dgLicenseKeys.Columns[5].Visible = false;

        dgConfiguration.EditItemStyle.CssClass = "Basic_EditItem";
        dgConfiguration.ItemStyle.CssClass = "Basic_Item";
        dgConfiguration.AlternatingItemStyle.CssClass = "Basic_AlternateItem";
        dgConfiguration.HeaderStyle.CssClass = "Basic_Header";
        dgConfiguration.FooterStyle.CssClass = "Basic_Footer";
        dgConfiguration.PagerStyle.CssClass = "Basic_Pager";
        dgConfiguration.Columns[2].HeaderText = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 378);
        dgConfiguration.Columns[3].HeaderText = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 379);
        dgConfiguration.Columns[4].HeaderText = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 380);
        // The configuration grid has one column more than the others. Column 5 is the cell whose
        // controls dgConfiguration_ItemDataBound checks before enabling chkVisibility, and the
        // hidden flag moves to column 6.
        dgConfiguration.Columns[5].HeaderText = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 381);
        dgConfiguration.Columns[1].Visible = false;
        dgConfiguration.Columns[6].Visible = false;

        dgModules.EditItemStyle.CssClass = "Basic_EditItem";
        dgModules.ItemStyle.CssClass = "Basic_Item";
        dgModules.AlternatingItemStyle.CssClass = "Basic_AlternateItem";
        dgModules.HeaderStyle.CssClass = "Basic_Header";
        dgModules.FooterStyle.CssClass = "Basic_Footer";
        dgModules.PagerStyle.CssClass = "Basic_Pager";
        dgModules.Columns[2].HeaderText = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 46);
        // dgModules shows only one visible data column. Hidden column 1 holds the group id that
        // FillGrids passes as @LVG when a module row is in edit mode.
        dgModules.Columns[1].Visible = false;

        dgModuleDetail.EditItemStyle.CssClass = "Basic_EditItem";
        dgModuleDetail.ItemStyle.CssClass = "Basic_Item";
        dgModuleDetail.AlternatingItemStyle.CssClass = "Basic_AlternateItem";
        dgModuleDetail.HeaderStyle.CssClass = "Basic_Header";
        dgModuleDetail.FooterStyle.CssClass = "Basic_Footer";
        dgModuleDetail.PagerStyle.CssClass = "Basic_Pager";
        dgModuleDetail.Columns[2].HeaderText = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 378);
        dgModuleDetail.Columns[3].HeaderText = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 379);
        dgModuleDetail.Columns[4].HeaderText = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 380);
        dgModuleDetail.Columns[1].Visible = false;
        dgModuleDetail.Columns[5].Visible = false;

        dgModuleDetailKeys.EditItemStyle.CssClass = "Basic_EditItem";
        dgModuleDetailKeys.ItemStyle.CssClass = "Basic_Item";
        dgModuleDetailKeys.AlternatingItemStyle.CssClass = "Basic_AlternateItem";
        dgModuleDetailKeys.HeaderStyle.CssClass = "Basic_Header";
        dgModuleDetailKeys.FooterStyle.CssClass = "Basic_Footer";
        dgModuleDetailKeys.PagerStyle.CssClass = "Basic_Pager";
        dgModuleDetailKeys.Columns[2].HeaderText = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 378);
        dgModuleDetailKeys.Columns[3].HeaderText = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 379);
        dgModuleDetailKeys.Columns[4].HeaderText = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 381);
        dgModuleDetailKeys.Columns[1].Visible = false;
        dgModuleDetailKeys.Columns[5].Visible = false;

        dgModuleDetailUsers.EditItemStyle.CssClass = "Basic_EditItem";
        dgModuleDetailUsers.ItemStyle.CssClass = "Basic_Item";
        dgModuleDetailUsers.AlternatingItemStyle.CssClass = "Basic_AlternateItem";
        dgModuleDetailUsers.HeaderStyle.CssClass = "Basic_Header";
        dgModuleDetailUsers.FooterStyle.CssClass = "Basic_Footer";
        dgModuleDetailUsers.PagerStyle.CssClass = "Basic_Pager";
        dgModuleDetailUsers.Columns[2].HeaderText = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 378);
        dgModuleDetailUsers.Columns[3].HeaderText = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 379);
        dgModuleDetailUsers.Columns[4].HeaderText = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 381);
        dgModuleDetailUsers.Columns[1].Visible = false;
        dgModuleDetailUsers.Columns[5].Visible = false;
    }

    /// <summary>
    /// Rebinds every data source from the hidden-field ids and the grids' current EditItemIndex
    /// values, so each edit, cancel and update handler calls it last to redraw the page. The
    /// license values query runs twice: through dsLicenseView for dgLicenseView, and through a
    /// direct adapter that builds the multibox rows.
    /// </summary>
    private void FillGrids()
    {
        string Query;
        string id;
        SqlConnection myConnection = null;
        SqlDataAdapter myAdapter = null;
        DataSet myData = null;
        DataRow myRow = null;
        MelriRa.ddmbRow newboxrow = null;

        // First Grid: License-Values --> Mastermultibox
        Query = @"select LV.*,
                    LVSC.Caption,
                    LVSC.isReadOnly 
                from tblLicValue LV
                inner join tblLicValuePart LVP
                on LV.idxLicValuePart = LVP.idLicValuePart
                and LVP.Parttype = @Parttype 
                inner join tblLicValueGroup LVG
                on LVP.idxLicValueGroup = LVG.idLicValueGroup
                and LVG.Grouptype = @Grouptype 
                inner join tblLicValueSet LVS on LVG.idxLicValueSet = LVS.idLicValueSet ";
        // This branch decides how the value set is reached. The same hidden-field test is repeated
        // for every query below, but id is only assigned here, so later queries reuse it.
        if (hfIdLicValueSet.Value != "")
        {
            Query += @"inner join tblLVSActivation LVA 
                    on LVA.idxLicValueSet = LVS.idLicValueSet 
                    and LVS.idLicValueSet = @Id 
                    inner join tblWASActivation Act 
                    on Act.idWASActivation = LVA.idxWASActivation ";
            id = hfIdLicValueSet.Value;
        }
        else
        {
            Query += @"inner join tblLVSActivationSlot LVA 
                    on LVA.idxLicValueSet = LVS.idLicValueSet 
                    where LVA.idxHistory = @Id ";
            id = hfIdHistory.Value;
        }
        // The control table join keeps only rows marked visible and not internal. If control rows
        // exist for the activation's project name, the subquery returns that name; otherwise only
        // rows with '*' match. Being an inner join, it drops values that have no matching control
        // row.
        Query += @"inner join tblLVSCtrl LVSC 
                    on LVSC.Grouptype = LVG.Grouptype 
                    and LVSC.Projectname = IsNull((select distinct(Projectname) from tblLVSCtrl where Projectname = Act.Projectname), '*')
                    and LVSC.Parttype = LVP.Parttype 
                    and LVSC.Token = LV.LVToken
                    and ISNULL(LVSC.IsVisible, 0) = 1 
                    and ISNULL(LVSC.IsInternal, 0) = 0 
                order by LVSC.Sortorder";
        // Parttype 0 with Grouptype 0 selects the plain license values. Parameters are cleared
        // first because the same data source is reconfigured on every call.
        dsLicenseView.SelectCommand = Query;
        dsLicenseView.SelectParameters.Clear();
        dsLicenseView.SelectParameters.Add("Id", id);
        dsLicenseView.SelectParameters.Add("Parttype", "0");
        dsLicenseView.SelectParameters.Add("Grouptype", "0");
        dgLicenseView.DataBind();
        // The grid is hidden when the query returned no rows, so an empty header does not show on
        // its own.
        dgLicenseView.Visible = (dgLicenseView.Items.Count > 0) ? true : false; //eventually the upper part is hidden --> altes Design!

        try
        {
            // This connection uses the application configuration's connection string, while the
            // data sources use their own.
            myConnection = new SqlConnection(MelriRa.ASConfiguration.ConnectionString);
            myConnection.Open();
            myAdapter = new SqlDataAdapter(Query, myConnection);
            myAdapter.SelectCommand.Parameters.AddWithValue("Id", id);
            myAdapter.SelectCommand.Parameters.AddWithValue("Parttype", "0");
            myAdapter.SelectCommand.Parameters.AddWithValue("Grouptype", "0");
            myData = new DataSet();
            myAdapter.Fill(myData);
            // The translated header row is added only when the box is still empty. Query rows
            // follow it, each holding id, caption, current value and change value in the four
            // columns FormatGrids defined.
            if (ddmbLicenceView.Rows.Count == 0)
            {
                string[] thearray = { "", MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 378), MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 379), MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 380) };
                newboxrow = new MelriRa.ddmbRow(thearray);
                ddmbLicenceView.Rows.Add(newboxrow);
            }
            for (int rows = 0; rows < myData.Tables[0].Rows.Count; rows++)
            {
                myRow = myData.Tables[0].Rows[rows];
                // idLicValue goes into the hidden first column, which lbSaveLicInfo_Click reads
                // back as the update key. LVChangeValue goes into the fourth column as the
                // editable new value.
                string[] thearray = { myRow["idLicValue"].ToString(), myRow["Caption"].ToString(), myRow["LVValue"].ToString(), myRow["LVChangeValue"].ToString() };
                newboxrow = new MelriRa.ddmbRow(thearray);
                ddmbLicenceView.Rows.Add(newboxrow);
            }
            // The box is generated only after all rows are added. Any failure in this block is
            // only logged, so the remaining grids still bind.
            ddmbLicenceView.GenerateMultiBox();
        }
        catch (Exception ex)
        {
            log.Error("Error while filling licence view multi box: ", ex);
        }
        finally
        {
            // The connection is null here only if its constructor threw; otherwise it is closed
            // even after a failed fill.
            if (myConnection != null)
            {
                myConnection.Close();
            }
        }

        // Second: License Keys (Parttype = 3)
        dsLicenseKeys.SelectCommand = Query;
        // License keys reuse the license values query with Parttype 3.
        dsLicenseKeys.SelectParameters.Clear();
        dsLicenseKeys.SelectParameters.Add("Id", id);
        dsLicenseKeys.SelectParameters.Add("Parttype", "3");
        dsLicenseKeys.SelectParameters.Add("Grouptype", "0");
        dsLicenseKeys.DataBind();

        // Configuration
        Query = @"select LV.*, 
                        Caption = case when IsNull(LVP.Partname, '') = N'' then LVSC.Caption else LVP.Partname end,
                        LVSC.isReadOnly 
                from tblLicValue LV
                inner join tblLicValuePart LVP 
                on LV.idxLicValuePart = LVP.idLicValuePart
                and LVP.Parttype = @Parttype 
                inner join tblLicValueGroup LVG
                on LVP.idxLicValueGroup = LVG.idLicValueGroup
                and LVG.Grouptype = @Grouptype 
                inner join tblLicValueSet LVS on LVG.idxLicValueSet = LVS.idLicValueSet ";
        if (hfIdLicValueSet.Value != "")
        {
            Query += @"inner join tblLVSActivation LVA 
                    on LVA.idxLicValueSet = LVS.idLicValueSet 
                    and LVS.idLicValueSet = @Id 
                    inner join tblWASActivation Act 
                    on Act.idWASActivation = LVA.idxWASActivation ";
        }
        else
        {
            Query += @"inner join tblLVSActivationSlot LVA 
                    on LVA.idxLicValueSet = LVS.idLicValueSet 
                    where LVA.idxHistory = @Id ";
        }
        // Unlike the other queries, this one uses a left join on the control table, so
        // configuration values without a control row still appear. Their caption is the part name
        // when that is non-empty, and the control caption otherwise.
        Query += @"left join tblLVSCtrl LVSC 
                    on LVSC.Grouptype = LVG.Grouptype 
                    and LVSC.Projectname = IsNull((select distinct(Projectname) from tblLVSCtrl where Projectname = Act.Projectname), '*')
                    and LVSC.Parttype = LVP.Parttype 
                    and LVSC.Token = LV.LVToken
                    and ISNULL(LVSC.IsVisible, 0) = 1 
                    and ISNULL(LVSC.IsInternal, 0) = 0 
                order by LVSC.Sortorder";
        // Parttype 2 with Grouptype 2 picks the configuration part; id is the value chosen in the
        // first branch.
        dsConfiguration.SelectCommand = Query;
        dsConfiguration.SelectParameters.Clear();
        dsConfiguration.SelectParameters.Add("Id", id);
        dsConfiguration.SelectParameters.Add("Parttype", "2");
        dsConfiguration.SelectParameters.Add("Grouptype", "2");
        dsConfiguration.DataBind();

        // Then fill 4th Grid --> Modules
        Query = @"select LVG.* 
            from tblLicValueGroup LVG inner join tblLicValueSet LVS 
            on LVG.idxLicValueSet = LVS.idLicValueSet ";
        // Lists the module groups of the set. Their idLicValueGroup column is bound into dgModules
        // and read back from Cells[1].
        if (hfIdLicValueSet.Value != "")
        {
            Query += "where LVS.idLicValueSet = @Id ";
        }
        else
        {
            Query += "inner join tblLVSActivationSlot LVA on LVA.idxLicValueSet = LVS.idLicValueSet where LVA.idxHistory = @Id ";
        }
        // The Grouptype filter is appended with "and", so it depends on each branch above ending
        // inside a where clause.
        Query += "and LVG.Grouptype = 1 ";
        dsModules.SelectCommand = Query;
        dsModules.SelectParameters.Clear();
        dsModules.SelectParameters.Add("Id", id);
        dsModules.DataBind();

        // A module row in edit mode acts as the current selection. Its detail values, keys and
        // users are then loaded with one shared query that differs only in Parttype, each filtered
        // by the group id from the row's hidden column 1.
        if (dgModules.EditItemIndex != -1)
        {
            Query = @"select LVG.ModuleId, LV.*,
                        LVSC.Caption, LVSC.isReadOnly
                    from tblLicValue LV
                    inner join tblLicValuePart LVP
                    on LV.idxLicValuePart = LVP.idLicValuePart
                    and LVP.Parttype = @Parttype 
                    inner join tblLicValueGroup LVG
                    on LVP.idxLicValueGroup = LVG.idLicValueGroup
                    and LVG.Grouptype = @Grouptype 
                    inner join tblLicValueSet LVS on LVG.idxLicValueSet = LVS.idLicValueSet ";
            if (hfIdLicValueSet.Value != "")
            {
                Query += @"inner join tblLVSActivation LVA 
                        on LVA.idxLicValueSet = LVS.idLicValueSet 
                        and LVS.idLicValueSet = @Id 
                        inner join tblWASActivation Act 
                        on Act.idWASActivation = LVA.idxWASActivation ";
            }
            else
            {
                Query += @"inner join tblLVSActivationSlot LVA 
                        on LVA.idxLicValueSet = LVS.idLicValueSet 
                        where LVA.idxHistory = @Id ";
            }
            Query += @"inner join tblLVSCtrl LVSC 
                        on LVSC.Grouptype = LVG.Grouptype 
                        and LVSC.Projectname = IsNull((select distinct(Projectname) from tblLVSCtrl where Projectname = Act.Projectname), '*')
                        and LVSC.Parttype = LVP.Parttype 
                        and LVSC.Token = LV.LVToken
                        and ISNULL(LVSC.IsVisible, 0) = 1 
                        and ISNULL(LVSC.IsInternal, 0) = 0 
                    where LVG.idLicValueGroup = @LVG 
                    order by LVSC.Sortorder";

            // The detail header is copied from column 2 of the selected module row.
            lblModuleDetailHeader.Text = dgModules.Items[dgModules.EditItemIndex].Cells[2].Text;

            dsModuleDetail.SelectCommand = Query;
            dsModuleDetail.SelectParameters.Clear();
            dsModuleDetail.SelectParameters.Add("Id", id);
            // Parttype 1 with Grouptype 1 gives the module's own values.
            dsModuleDetail.SelectParameters.Add("Parttype", "1");
            dsModuleDetail.SelectParameters.Add("Grouptype", "1");
            dsModuleDetail.SelectParameters.Add("LVG", dgModules.Items[dgModules.EditItemIndex].Cells[1].Text);
            dsModuleDetail.DataBind();
            // Each detail section is shown only after its data source is bound.
            divModDetails.Visible = true;

            // Module details -> Keys (Parttype = 3)
            lblModuleDetailKeysHeader.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 375);
            dsModuleDetailKeys.SelectCommand = Query;
            dsModuleDetailKeys.SelectParameters.Clear();
            dsModuleDetailKeys.SelectParameters.Add("Id", id);
            dsModuleDetailKeys.SelectParameters.Add("Parttype", "3");
            dsModuleDetailKeys.SelectParameters.Add("Grouptype", "1");
            dsModuleDetailKeys.SelectParameters.Add("LVG", dgModules.Items[dgModules.EditItemIndex].Cells[1].Text);
            dsModuleDetailKeys.DataBind();
            divModDetailKeys.Visible = true;

            // Module details -> Users (Parttype = 4)
            lblModuleDetailUsersHeader.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 376);
            dsModuleDetailUsers.SelectCommand = Query;
            dsModuleDetailUsers.SelectParameters.Clear();
            dsModuleDetailUsers.SelectParameters.Add("Id", id);
            dsModuleDetailUsers.SelectParameters.Add("Parttype", "4");
            dsModuleDetailUsers.SelectParameters.Add("Grouptype", "1");
            dsModuleDetailUsers.SelectParameters.Add("LVG", dgModules.Items[dgModules.EditItemIndex].Cells[1].Text);
            dsModuleDetailUsers.DataBind();
            divModDetailUsers.Visible = true;
        }
        else // no module selected --> Hide details!
        {
            // No module row is in edit mode, so all three detail sections are hidden.
            divModDetails.Visible = false;
            divModDetailKeys.Visible = false;
            divModDetailUsers.Visible = false;
        }
    }

    /// <summary>
    /// Writes the new text into LVChangeValue rather than LVValue and sets Modifier to 1, going
    /// through dsLicenseView's update command. Any exception is logged and returns false, so the
    /// caller can show a save error and still rebind.
    /// </summary>
    private bool UpdateLicValue(string id, string value)
    {
        string Query = "update tblLicValue set LVChangeValue = @Value, Modifier = 1 where idLicValue = @Id";
        try
        {
            log.Debug("LicenseView.UpdateLicValue for " + id);
            // UpdateCommand and its parameters are replaced on each call because UpdateIsVisible
            // reuses the same data source for a different statement.
            dsLicenseView.UpdateCommand = Query;
            dsLicenseView.UpdateParameters.Clear();
            dsLicenseView.UpdateParameters.Add("Id", id);
            dsLicenseView.UpdateParameters.Add("Value", value);
            dsLicenseView.Update();
            return true;
        }
        catch (Exception ex)
        {
            log.Error("LicenseView.UpdateLicValue failed with: ", ex);
            return false;
        }
    }

    /// <summary>
    /// Stores the checkbox state as 1 or 0 in isVisible of the same table and also sets Modifier to
    /// 1. It returns false after logging any exception.
    /// </summary>
    private bool UpdateIsVisible(string id, bool chk)
    {
        string Query = "update tblLicValue set isVisible = @Value, Modifier = 1 where idLicValue = @Id";
        try
        {
            log.Debug("LicenseView.UpdateIsSystem for " + id);
            dsLicenseView.UpdateCommand = Query;
            dsLicenseView.UpdateParameters.Clear();
            dsLicenseView.UpdateParameters.Add("Id", id);
            if (chk)
            {
                dsLicenseView.UpdateParameters.Add("Value", "1");
            }
            else
            {
                dsLicenseView.UpdateParameters.Add("Value", "0");
            }
            dsLicenseView.Update();
            return true;
        }
        catch (Exception ex)
        {
            log.Error("LicenseView.UpdateIsSystem failed with: ", ex);
            return false;
        }
    }

    /// <summary>
    /// Resets lblError, then sets it from the code. Codes without a case, such as the 0 passed on
    /// every Page_Load, leave it empty and so clear any earlier message.
    /// </summary>
    private void DisplayError(int type)
    {
        lblError.Text = "";
        switch (type)
        {
            case SAVE_CONFIG_VISIBILITY_FAILED:
            case SAVE_CONFIG_VALUE_FAILED:
            case SAVE_MODULE_USER_VISIBILITY_FAILED:
            case SAVE_MODULE_KEY_VISIBILITY_FAILED:
            case SAVE_MODULE_VALUE_FAILED:
            case SAVE_LICENCE_KEY_VISIBILITY_FAILED:
            case SAVE_LICENCE_VALUE_FAILED:
                lblError.Text = MelriRa.LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "save.failed");
                break;

            case NEW_CONFIG_EMPTY:
                // The field name in this message is the label text without the colon that
                // FillLabels appended.
                lblError.Text = MelriRa.LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "specify.field", lblNewConfigurationItem.Text.Replace(":", ""));
                break;

            case NEW_CONFIG_EXISTS:
                lblError.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 20);
                break;

            case UNEXPECTED_ERROR:
                lblError.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 348);
                break;
        }

        // Handlers set hfScroll before calling this method, so any error text empties it again and
        // drops the section they chose.
        if (lblError.Text != "")
        {
            hfScroll.Value = "";
        }
    }

    /// <summary>
    /// Calls a stored procedure with the current value set id and the new item name and reads back
    /// a scalar. -1 and -2 show the generic error, -3 shows the already-exists message, and any
    /// other value refreshes the grids. Only 0 makes the method return true, which is what lets the
    /// click handler clear the textbox.
    /// </summary>
    private bool InsertNewConfigurationItem(string item)
    {
        // The connection string is read by the name AS3 from the configuration file, unlike the
        // other methods, which use ASConfiguration or a data source.
        SqlConnection myConnection = new SqlConnection(System.Configuration.ConfigurationManager.ConnectionStrings["AS3"].ToString());
        SqlCommand myCommand = new SqlCommand();
        int retValue;

        try
        {
            log.Debug("LicenseView.InsertNewConfigurationItem called for: " + item);
            myCommand.Connection = myConnection;
            myCommand.CommandType = CommandType.StoredProcedure;
            myCommand.CommandText = "spInsertNewConfigurationItem";
            myCommand.Parameters.AddWithValue("idLicValueSet", hfIdLicValueSet.Value);
            myCommand.Parameters.AddWithValue("Partname", item);
            myConnection.Open();
            // Convert.ToInt32 turns a null scalar into 0, which counts as success; a DBNull result
            // throws and lands in the catch.
            retValue = Convert.ToInt32(myCommand.ExecuteScalar());
            if (retValue == -1)
            {
                log.Error("unexpected error in stored procedure!");
                DisplayError(UNEXPECTED_ERROR);
            }
            else if (retValue == -2)
            {
                log.Error("no LicValueSet found!");
                DisplayError(UNEXPECTED_ERROR);
            }
            else if (retValue == -3)
            {
                log.Debug("item does already exist");
                DisplayError(NEW_CONFIG_EXISTS);
            }
            else
            {
                log.Debug("item successfully added");
                FillGrids();
            }
        }
        catch (Exception ex)
        {
            log.Error("Error in LicenseView.InsertNewConfigurationItem: ", ex);
            // Setting -1 makes the method return false and keeps retValue assigned on the
            // exception path.
            retValue = -1;
            DisplayError(UNEXPECTED_ERROR);
        }
        finally
        {
            // The connection is created before the try, so it is always non-null here and is
            // closed on every path.
            myConnection.Close();
        }
        return (retValue == 0);
    }

    /// <summary>
    /// Runs on every request before any event handler. It reloads the frontend object from session,
    /// clears the error label, checks access for "vam" and refills the ids from the request, so
    /// each handler's FillGrids call sees the same ids.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        // Access management
        bool isOK = true;

        lpwebfrontend = (MelriRa.DraleLiaFrontend)Session["DraleLiaFrontend"];
        DisplayError(0);

        isOK = IsUserValid(lpwebfrontend, "vam");

        log.Info("ExpertLicenseView.aspx");

        if (isOK)
        {
            Master.Theme = 1;
            // The value set id is read again on every request, postbacks included. The history id
            // is read only when the value set id is empty, so if both are given the value set id
            // wins.
            hfIdLicValueSet.Value = Request.Params["BrimeVikRF_idLicValueSet"];
            if (hfIdLicValueSet.Value == "")
            {
                hfIdHistory.Value = Request.Params["BrimeVikRF_idHistory"];
            }
            // The first request formats and fills everything. Postbacks rely on view state, plus
            // the FillGrids call each handler makes.
            if (!IsPostBack) // Is Page shown first time or was it called via postback
            {
                FillLabels();
                FormatGrids();
                FillGrids();
            }
            else //PostBack
            {
                // Event handlers run after Page_Load, so clearing hfScroll here lets a handler set
                // the section afresh on this postback.
                hfScroll.Value = "";
            }
        }
        else
        {
            log.Debug("Access Denied!");
            // Users without access are sent to the start page, and no ids or grids are set up.
            Response.Redirect("Start.aspx?access=denied");
        }
    }

    protected void dgLicenseView_EditCommand(object source, DataGridCommandEventArgs e)
    {
        // Setting EditItemIndex before FillGrids makes the rebind render this row with edit
        // controls.
        dgLicenseView.EditItemIndex = e.Item.ItemIndex;
        FillGrids();
    }

    protected void dgLicenseView_CancelCommand(object source, DataGridCommandEventArgs e)
    {
        dgLicenseView.EditItemIndex = -1;
        FillGrids();
    }

    protected void dgLicenseView_UpdateCommand(object source, DataGridCommandEventArgs e)
    {
        // Column 1 holds idLicValue and the first control in column 4 is the edit TextBox. On
        // failure the error is shown, but edit mode still ends and the grid rebinds.
        if (!UpdateLicValue(e.Item.Cells[1].Text, ((TextBox)e.Item.Cells[4].Controls[0]).Text))
        {
            DisplayError(SAVE_LICENCE_VALUE_FAILED);
        }
        dgLicenseView.EditItemIndex = -1;
        FillGrids();
    }

    protected void dgLicenseBasic_ItemDataBound(object sender, DataGridItemEventArgs e)
    {
        // Only the row in edit mode is changed. The Controls check skips the row when the cell
        // holds no edit control, and a "true" flag in hidden column 5 locks the TextBox.
        if (e.Item.ItemIndex == dgLicenseView.EditItemIndex)
        {
            if (e.Item.Cells[5].Text.ToLower() == "true" && e.Item.Cells[4].Controls.Count > 0)
            {
                ((TextBox)e.Item.Cells[4].Controls[0]).ReadOnly = true;
            }
        }
    }

    protected void dgLicenseKeys_CancelCommand(object source, DataGridCommandEventArgs e)
    {
        dgLicenseKeys.EditItemIndex = -1;
        FillGrids();
    }

    protected void dgLicenseKeys_EditCommand(object source, DataGridCommandEventArgs e)
    {
        dgLicenseKeys.EditItemIndex = e.Item.ItemIndex;
        FillGrids();
    }

    protected void dgLicenseKeys_UpdateCommand(object source, DataGridCommandEventArgs e)
    {
        // The checkbox is found in dgLicenseKeys.Items by the event row's index, so it is the one
        // inside the row being saved.
        if (!UpdateIsVisible(e.Item.Cells[1].Text, ((CheckBox)dgLicenseKeys.Items[e.Item.ItemIndex].FindControl("chkVisibility")).Checked))
        {
            DisplayError(SAVE_LICENCE_KEY_VISIBILITY_FAILED);
        }
        dgLicenseKeys.EditItemIndex = -1;
        FillGrids();
    }

    protected void dgLicenseKeys_ItemDataBound(object sender, DataGridItemEventArgs e)
    {
        if (e.Item.ItemIndex == dgLicenseKeys.EditItemIndex)
        {
            // The checkbox is enabled only in the edit row, and only when the flag in column 5 is
            // not "true"; this handler never disables it.
            if (e.Item.Cells[5].Text.ToLower() != "true" && e.Item.Cells[4].Controls.Count > 0)
            {
                ((CheckBox)e.Item.FindControl("chkVisibility")).Enabled = true;
            }
        }
    }

    protected void dgConfiguration_CancelCommand(object source, DataGridCommandEventArgs e)
    {
        // "config" is the section name the page returns to; Page_Load already cleared hfScroll
        // earlier in the same postback.
        hfScroll.Value = "config";
        dgConfiguration.EditItemIndex = -1;
        FillGrids();
    }

    protected void dgConfiguration_EditCommand(object source, DataGridCommandEventArgs e)
    {
        hfScroll.Value = "config";
        dgConfiguration.EditItemIndex = e.Item.ItemIndex;
        FillGrids();
    }

    protected void dgConfiguration_UpdateCommand(object source, DataGridCommandEventArgs e)
    {
        hfScroll.Value = "config";
        // The value is saved first, and visibility is saved only if that succeeds. A failed value
        // save therefore leaves visibility unchanged and shows only the value error.
        if (!UpdateLicValue(e.Item.Cells[1].Text, ((TextBox)e.Item.Cells[4].Controls[0]).Text))
        {
            DisplayError(SAVE_CONFIG_VALUE_FAILED);
        }
        else if (!UpdateIsVisible(e.Item.Cells[1].Text, ((CheckBox)dgConfiguration.Items[e.Item.ItemIndex].FindControl("chkVisibility")).Checked))
        {
            DisplayError(SAVE_CONFIG_VISIBILITY_FAILED);
        }

        dgConfiguration.EditItemIndex = -1;
        FillGrids();
    }

    protected void dgConfiguration_ItemDataBound(object sender, DataGridItemEventArgs e)
    {
        // Header and footer items have ItemIndex -1, and so does EditItemIndex when nothing is
        // being edited, so the first test stops those items from matching. In the edit row, a
        // "true" flag in column 6 makes the value read-only and leaves the checkbox alone;
        // otherwise the checkbox is enabled.
        if (e.Item.ItemIndex != -1 && e.Item.ItemIndex == dgConfiguration.EditItemIndex)
        {
            if (e.Item.Cells[6].Text.ToLower() == "true")
            {
                if (e.Item.Cells[4].Controls.Count > 0)
                {
                    ((TextBox)e.Item.Cells[4].Controls[0]).ReadOnly = true;
                }
            }
            else if (e.Item.Cells[5].Controls.Count > 0)
            {
                ((CheckBox)e.Item.FindControl("chkVisibility")).Enabled = true;
            }
        }
    }

    protected void dgModules_CancelCommand(object source, DataGridCommandEventArgs e)
    {
        hfScroll.Value = "module";
        dgModules.EditItemIndex = -1;
        FillGrids();
    }

    protected void dgModules_EditCommand(object source, DataGridCommandEventArgs e)
    {
        hfScroll.Value = "module";
        // Putting a module row into edit mode is what makes FillGrids load and show that module's
        // detail sections.
        dgModules.EditItemIndex = e.Item.ItemIndex;
        FillGrids();
    }

    protected void dgModules_UpdateCommand(object source, DataGridCommandEventArgs e)
    {
        hfScroll.Value = "module";
        // Update writes nothing for modules; it only leaves edit mode, which makes FillGrids hide
        // the detail sections.
        dgModules.EditItemIndex = -1;
        FillGrids();
    }

    protected void dgModuleDetail_CancelCommand(object source, DataGridCommandEventArgs e)
    {
        hfScroll.Value = "module";
        dgModuleDetail.EditItemIndex = -1;
        FillGrids();
    }

    protected void dgModuleDetail_EditCommand(object source, DataGridCommandEventArgs e)
    {
        hfScroll.Value = "module";
        dgModuleDetail.EditItemIndex = e.Item.ItemIndex;
        FillGrids();
    }

    protected void dgModuleDetail_UpdateCommand(object source, DataGridCommandEventArgs e)
    {
        hfScroll.Value = "module";
        // Module detail values are saved through the same UpdateLicValue as the license values,
        // reporting -103 on failure.
        if (!UpdateLicValue(e.Item.Cells[1].Text, ((TextBox)e.Item.Cells[4].Controls[0]).Text))
        {
            DisplayError(SAVE_MODULE_VALUE_FAILED);
        }
        dgModuleDetail.EditItemIndex = -1;
        FillGrids();
    }

    protected void dgModuleDetail_ItemDataBound(object sender, DataGridItemEventArgs e)
    {
        if (e.Item.ItemIndex == dgModuleDetail.EditItemIndex)
        {
            if (e.Item.Cells[5].Text.ToLower() == "true" && e.Item.Cells[4].Controls.Count > 0)
            {
                ((TextBox)e.Item.Cells[4].Controls[0]).ReadOnly = true;
            }
        }
    }

    protected void dgModuleDetailKeys_CancelCommand(object source, DataGridCommandEventArgs e)
    {
        hfScroll.Value = "module";
        dgModuleDetailKeys.EditItemIndex = -1;
        FillGrids();
    }

    protected void dgModuleDetailKeys_EditCommand(object source, DataGridCommandEventArgs e)
    {
        hfScroll.Value = "module";
        dgModuleDetailKeys.EditItemIndex = e.Item.ItemIndex;
        FillGrids();
    }

    protected void dgModuleDetailKeys_UpdateCommand(object source, DataGridCommandEventArgs e)
    {
        hfScroll.Value = "module";
        // Only visibility is saved for module keys; the value itself is not written here.
        if (!UpdateIsVisible(e.Item.Cells[1].Text, ((CheckBox)dgModuleDetailKeys.Items[e.Item.ItemIndex].FindControl("chkVisibility")).Checked))
        {
            DisplayError(SAVE_MODULE_KEY_VISIBILITY_FAILED);
        }

        dgModuleDetailKeys.EditItemIndex = -1;
        FillGrids();
    }

    protected void dgModuleDetailKeys_ItemDataBound(object sender, DataGridItemEventArgs e)
    {
        if (e.Item.ItemIndex == dgModuleDetailKeys.EditItemIndex)
        {
            if (e.Item.Cells[5].Text.ToLower() != "true" && e.Item.Cells[4].Controls.Count > 0)
            {
                ((CheckBox)e.Item.FindControl("chkVisibility")).Enabled = true;
            }
        }
    }

    protected void dgModuleDetailUsers_CancelCommand(object source, DataGridCommandEventArgs e)
    {
        hfScroll.Value = "module";
        dgModuleDetailUsers.EditItemIndex = -1;
        FillGrids();
    }

    protected void dgModuleDetailUsers_EditCommand(object source, DataGridCommandEventArgs e)
    {
        hfScroll.Value = "module";
        dgModuleDetailUsers.EditItemIndex = e.Item.ItemIndex;
        FillGrids();
    }

    protected void dgModuleDetailUsers_UpdateCommand(object source, DataGridCommandEventArgs e)
    {
        hfScroll.Value = "module";
        // Module users save only their visibility, in the same way as module keys.
        if (!UpdateIsVisible(e.Item.Cells[1].Text, ((CheckBox)dgModuleDetailUsers.Items[e.Item.ItemIndex].FindControl("chkVisibility")).Checked))
        {
            DisplayError(SAVE_MODULE_USER_VISIBILITY_FAILED);
        }

        dgModuleDetailUsers.EditItemIndex = -1;
        FillGrids();
    }

    protected void dgModuleDetailUsers_ItemDataBound(object sender, DataGridItemEventArgs e)
    {
        if (e.Item.ItemIndex == dgModuleDetailUsers.EditItemIndex)
        {
            if (e.Item.Cells[5].Text.ToLower() != "true" && e.Item.Cells[4].Controls.Count > 0)
            {
                ((CheckBox)e.Item.FindControl("chkVisibility")).Enabled = true;
            }
        }
    }

    protected void btnNewConfigurationItem_Click(object sender, System.EventArgs e)
    {
        hfScroll.Value = "config";
        // Empty text shows the specify-field message without touching the database. The box is
        // cleared only when insertion returns true, so after an error or a duplicate the text
        // stays for another try.
        if (tbNewConfigurationItem.Text != "")
        {
            if (InsertNewConfigurationItem(tbNewConfigurationItem.Text))
            {
                tbNewConfigurationItem.Text = "";
            }
        }
        else
        {
            DisplayError(NEW_CONFIG_EMPTY);
        }
    }

    /// <summary>
    /// Saves edits made in the multibox. For each row whose fourth value reports Changed, the new
    /// value is written to LVChangeValue, keyed by the id stored in the row's first value.
    /// </summary>
    protected void lbSaveLicInfo_Click(object sender, System.EventArgs e)
    {
        int start = 0;
        string myQuery = "update tblLicValue set LVChangeValue = @value where idLicValue = @id";
        MelriRa.ddmbRow changeRow;
        SqlConnection myConnection = null;
        SqlCommand myCommand = null;

        // When the box has a header row, row 0 holds the translated column titles added by
        // FillGrids and must not be written. For example, a header plus three values gives
        // Rows.Count 4, and rows 1 to 3 are checked.
        if (ddmbLicenceView.HeaderRow)
        {
            start = 1; // skip first row!!
        }
        else
        {
            start = 0;
        }

        try
        {
            myConnection = new SqlConnection(MelriRa.ASConfiguration.ConnectionString);
            myCommand = new SqlCommand(myQuery, myConnection);
            // The two parameters are created once and only their values change per row, with id
            // typed as Int. No transaction is used, so rows written before a failing row stay
            // written.
            myCommand.Parameters.Add("id", SqlDbType.Int);
            myCommand.Parameters.Add("value", SqlDbType.VarChar);
            myConnection.Open();
            for (int row = start; row < ddmbLicenceView.Rows.Count; row++)
            {
                changeRow = (MelriRa.ddmbRow)ddmbLicenceView.Rows[row];
                if (changeRow.Values[3].Changed)
                {
                    myCommand.Parameters["id"].Value = changeRow.Values[0].Value;
                    myCommand.Parameters["value"].Value = changeRow.Values[3].Value;
                    myCommand.ExecuteNonQuery();
                }
            }
        }
        catch (Exception ex)
        {
            // A failure is only logged: no error text is shown, and the grids are not refilled.
            log.Error("Error while updating License Values: ", ex);
        }
        finally
        {
            if (myConnection != null)
            {
                myConnection.Close();
            }
        }
    }
}
