/*
 * Code-behind for a lookup page that takes its settings from a clLookup object and a frontend
 * object held in session. Page_Load first checks whether a posted field already carries a picked
 * value; if so it stores it on the settings and marks the status "done". Otherwise, on the first
 * non-postback request, it fills labels, runs the configured SQL into the grid and builds the
 * new-entry box, in that order because FillGrid reads the project dropdown that FillLabels fills.
 * Search clicks refill the grid with a LIKE pattern, and saving copies the edited rows back into
 * the settings.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using MelriRa;
using System.Web.Configuration;
using BrimeVik;

public class Lookup : ActivationServerPage, System.Web.SessionState.IRequiresSessionState
{
    private static log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

    /// <summary>
    /// A page instance is created per request, so this command starts each request without
    /// parameters; FillGrid adds a parameter only when it is absent, so a value set earlier in the
    /// same request wins.
    /// </summary>
    SqlCommand lookupSelect = new SqlCommand();
    private MKValidate.clValidate validate = new MKValidate.clValidate();

    private clLookup lookup;
    private GridViewFrame gvfLookup;

    private DraleLiaFrontend lpwebfrontend;

    protected Label lblSearchInformation;
    protected TextBox tbSearchvalue;
    protected ImageButton imgbtnSearch;
    protected HtmlTableRow trSearch;
    protected Label lblProject;
    protected DropDownList ddlProject;
    protected HtmlTableRow trProject;
    protected RadioButtonList rblKeys;
    protected HtmlTableRow trKeys;
    protected Label lblError;
    protected Image imgAdd;
    protected Label lblNewCustomer;
    protected HtmlTableRow trAdd;
    protected GridView gvLookup;
    protected HtmlTableRow trGrid;
    protected DropDownMultiBox ddmbNewFields;
    protected HtmlTableRow trNew;
    protected LinkButton lbSave;
    protected LinkButton lbCancel;
    protected HtmlTableRow trNewOkCancel;
    protected TextBox txtStatus;
    protected HiddenField hfType;
    protected HtmlForm frmLookup;

    /// <summary>
    /// Sets captions from language ids and the settings. For type 0 it also shows the project and
    /// key rows, preselects the second key option and fills the project combo. FillGrid depends on
    /// both of those.
    /// </summary>
    private void FillLabels()
    {
        lbSave.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 72);
        lbCancel.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 34);

        if (!string.IsNullOrEmpty(lookup.AddImageURL))
        {
            imgAdd.ImageUrl = lookup.AddImageURL;
        }
        else
        {
            imgAdd.ImageUrl = "pagecontent/img/add.png";
        }

        if (!string.IsNullOrEmpty(lookup.AddText))
        {
            lblNewCustomer.Text = lookup.AddText;
        }
        else
        {
            lblNewCustomer.Text = "";
        }

        lblSearchInformation.Text = lookup.SearchInformation;

        if (lookup.Type == 0) {
            lblProject.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 85);

            rblKeys.Items[0].Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 601);
            rblKeys.Items[1].Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 602);
            rblKeys.Items[1].Selected = true;

            lpwebfrontend.FillProjectCombo(ddlProject, false, true, true, false, lpwebfrontend.userloggedin);

            try
            {
                if (!string.IsNullOrEmpty(lookup.Projectname))
                {
                    // If the name is not an item value, the loop below selects the item whose text
                    // or value matches it. Exceptions from selecting are swallowed so the page
                    // still renders.
                    ddlProject.SelectedValue = lookup.Projectname;

                    if (ddlProject.SelectedValue != lookup.Projectname)
                    {
                        foreach(ListItem li in ddlProject.Items)
                        {
                            if (li.Text == lookup.Projectname || li.Value == lookup.Projectname) {
                                li.Selected = true;
                            } else {
                                li.Selected = false;
                            }
                        }
                    }

                    // "%" stands for all projects, so the combo is locked only when one concrete
                    // project is selected.
                    if (!string.IsNullOrEmpty(ddlProject.SelectedValue) && ddlProject.SelectedValue != "%")
                    {
                        ddlProject.Enabled = false;
                    }
                }
            }
            catch (Exception)
            { }

            trProject.Style[HtmlTextWriterStyle.Display] = "inherit";
            trKeys.Style[HtmlTextWriterStyle.Display] = "inherit";
        }
        else
        {
            trProject.Style[HtmlTextWriterStyle.Display] = "none";
            trKeys.Style[HtmlTextWriterStyle.Display] = "none";
        }
    }
    
    /// <summary>
    /// Opens a connection named in the settings, binds the parameters and adds the tries filter
    /// when it applies. It fills a DataTable and binds it to a grid whose columns come from the
    /// settings' search fields. Errors are logged rather than thrown.
    /// </summary>
    private void FillGrid()
    {
        string csstheme = "";
        SqlConnection myConnection = null;
        try
        {
            SqlDataAdapter myCommand = new SqlDataAdapter();
            DataTable dt = new DataTable();

            gvfLookup = new GridViewFrame(gvLookup);

            gvfLookup.DataFields = lookup.SearchFields;

            myConnection = new SqlConnection(
                WebConfigurationManager.ConnectionStrings[
                    lookup.ConnectionStringName].ConnectionString);

            myConnection.Open();

            lookupSelect.CommandText = lookup.SQLStatement;

            // The default pattern wraps DefaultSearch in wildcards, so "abc" becomes "%abc%". With
            // no default it is "%", which matches every row.
            if (!lookupSelect.Parameters.Contains("Lookup"))
            {
                lookupSelect.Parameters.Add("Lookup", SqlDbType.VarChar);

                if (!string.IsNullOrEmpty(lookup.DefaultSearch))
                {
                    lookupSelect.Parameters["Lookup"].SqlValue = "%" + lookup.DefaultSearch + "%";
                }
                else
                {
                    lookupSelect.Parameters["Lookup"].SqlValue = "%";
                }
            }

            // ProjectId is bound only when the statement uses @ProjectId. Type 0 takes the combo's
            // value, while other types resolve the settings' project name to an id or fall back to
            // "%".
            if (lookupSelect.CommandText.IndexOf("@ProjectId") != -1 && !lookupSelect.Parameters.Contains("ProjectId"))
            {
                lookupSelect.Parameters.Add("ProjectId", SqlDbType.VarChar);

                if (lookup.Type == 0)
                {
                    lookupSelect.Parameters["ProjectId"].SqlValue = ddlProject.SelectedValue;
                } else
                {
                    if (!string.IsNullOrEmpty(lookup.Projectname))
                    {
                        lookupSelect.Parameters["ProjectId"].SqlValue = ASConfiguration.Projects.getProjectByIdOrDesc(lookup.Projectname).ProjectID;
                    } else
                    {
                        lookupSelect.Parameters["ProjectId"].SqlValue = "%";
                    }
                }
            }

            // With the second key option selected, rows are kept when Tries is null or 0, or when
            // MaxTries is greater than Tries. For example, Tries 2 with MaxTries 3 is kept, and
            // Tries 1 with a null MaxTries (treated as 1) is dropped. The text starts with AND, so
            // the statement needs a WHERE clause before the point where it is inserted.
            if (lookup.Type == 0 && rblKeys.Items[1].Selected)
            {
                if (lookupSelect.CommandText.IndexOf("group by") != -1)
                {
                    // Replace is case-sensitive and affects every occurrence of "group by", so the
                    // condition is inserted before each one.
                    lookupSelect.CommandText = lookupSelect.CommandText.Replace("group by", "AND (isnull(A.Tries, 0) = 0 or isnull(A.MaxTries, 1) > isnull(A.Tries, 0)) group by");
                }
                else if (lookupSelect.CommandText.IndexOf("ORDER BY") != -1)
                {
                    lookupSelect.CommandText = lookupSelect.CommandText.Replace("ORDER BY", "AND (isnull(A.Tries, 0) = 0 or isnull(A.MaxTries, 1) > isnull(A.Tries, 0)) ORDER BY");
                }
                else
                {
                    // With no exact-case "group by" or "ORDER BY", the condition is appended at
                    // the end of the statement.
                    lookupSelect.CommandText += " AND (isnull(A.Tries, 0) = 0 or isnull(A.MaxTries, 1) > isnull(A.Tries, 0))";
                }
            }

            lookupSelect.Connection = myConnection;
                        
            myCommand = new SqlDataAdapter(lookupSelect);
            myCommand.Fill(dt);

            if (lookup.Type == 0)
            {
                lpwebfrontend.UpdateMaxTries(dt);
            }

            // Paging is off and the page size equals the row count, so all rows show on one page.
            // An empty result uses 10.
            gvfLookup.Grid.AllowPaging = false;

            if (dt.Rows.Count > 0)
            {
                gvfLookup.Grid.PageSize = dt.Rows.Count;
            }
            else
            {
                gvfLookup.Grid.PageSize = 10;
            }
                       
            gvfLookup.GenerateColumns();
            gvfLookup.Grid.DataSource = dt;
            gvfLookup.Grid.DataBind();

            // Theme 1 gives "_Blue", theme 2 gives "_Red" and any other value gives no suffix. For
            // example, theme 1 yields "BasicGrid_Blue" and "Basic_Blue_Item".
            switch (lookup.Theme)
            {
                case 1:
                    csstheme = "_Blue";
                    break;
                case 2:
                    csstheme = "_Red";
                    break;
            }
            gvfLookup.Grid.CssClass = "BasicGrid" + csstheme;
            gvfLookup.Grid.EditRowStyle.CssClass = "Basic" + csstheme + "_EditItem";
            gvfLookup.Grid.RowStyle.CssClass = "Basic" + csstheme + "_Item";
            gvfLookup.Grid.AlternatingRowStyle.CssClass = "Basic" + csstheme + "_AlternateItem";
            gvfLookup.Grid.HeaderStyle.CssClass = "Basic" + csstheme + "_Header";
            gvfLookup.Grid.FooterStyle.CssClass = "Basic" + csstheme + "_Footer";
            gvfLookup.Grid.PagerStyle.CssClass = "Basic" + csstheme + "_Pager";

        }
        catch (Exception e)
        {
            log.Error("Error while filling the LookUp Grid: ", e);
            // Setting the status to "done" here also covers a missing connection string name,
            // which fails when it is indexed above.
            txtStatus.Text = "done";
        }
        finally
        {
            // Closing in finally releases the connection whether the fill succeeded or not.
            if (myConnection != null)
            {
                myConnection.Close();
            }
        }
    }

    /// <summary>
    /// When the settings define no columns, the add row is hidden. Otherwise every configured
    /// column and row is loaded before GenerateMultiBox builds the box.
    /// </summary>
    private void FillNew()
    {
        if (lookup.Columns != null)
        {
            ddmbNewFields.Clear();
            ddmbNewFields.HeaderText = "";

            ddmbNewFields.RowStyle = "height: 18px;";
            ddmbNewFields.AlternateRowStyle = "height: 18px;";
            ddmbNewFields.TableStyle = "vertical-align: top; overflow: hidden;";
            
            foreach (ddmbColumn col in lookup.Columns)
            {
                ddmbNewFields.AddColumn(col);    
            }

            foreach (ddmbRow row in lookup.Rows)
            {
                ddmbNewFields.AddRow(row);
            }

            ddmbNewFields.GenerateMultiBox();
        }
        else
        {
            trAdd.Style.Add("display", "none");
        }
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        // The settings may be missing from session. Every use below is guarded by the null check,
        // except in the click handlers.
        lookup = this.Session["LookupSettings"] as clLookup;

        lpwebfrontend = (DraleLiaFrontend)this.Session["DraleLiaFrontend"];

        lblError.Visible = false;

        IsUserValid(lpwebfrontend, "no");

        if (lpwebfrontend != null)
        {
            // The picked value and its display value are read from posted fields named
            // "BrimeVikRF_" plus the configured field names.
            if (lookup != null)
            {

                // A posted field named "BrimeVikRF_" plus the requested field carries the picked
                // value. Marking the status "done" skips the grid setup below.
                if (!string.IsNullOrEmpty(Request.Params["BrimeVikRF_" + lookup.RequestedField]))
                {
                    lookup.Result = Request.Params["BrimeVikRF_" + lookup.RequestedField].ToString();
                    txtStatus.Text = "done";
                }
                if (!string.IsNullOrEmpty(Request.Params["BrimeVikRF_" + lookup.DisplayField]))
                {
                    lookup.DisplayResult = Request.Params["BrimeVikRF_" + lookup.DisplayField].ToString();
                }
            }

            // Setup runs only on the first request, only when the settings exist and only when no
            // value was picked in this request.
            if (!IsPostBack && txtStatus.Text != "done" && lookup != null)
            {
                txtStatus.Text = "select";

                FillLabels();
                FillGrid();
                FillNew();

                // hfType exposes the lookup type in the rendered page.
                hfType.Value = lookup.Type.ToString();
            }

            // This runs on every request that has a frontend, postbacks included.
            lpwebfrontend.PrepareJSWithClientIds(Page);
        }
        else
        {
            // Without a frontend in session the page marks itself done and skips all setup.
            txtStatus.Text = "done";
        }
    }

    /// <summary>
    /// Trims the input and, if it validates, binds it as "%value%", so " Smith " searches
    /// "%Smith%". If it fails validation, FillGrid falls back to the default pattern, because the
    /// command is fresh on this postback. The combo and key choices come from the posted state.
    /// </summary>
    protected void imgbtnSearch_Click(object sender, ImageClickEventArgs e)
    {
        string returnvalue = tbSearchvalue.Text.Trim();

        if (validate.IsUserInputValid(returnvalue, "Suche", TypeCode.String))
        {
            if (!lookupSelect.Parameters.Contains("Lookup"))
            {
                lookupSelect.Parameters.Add("Lookup", SqlDbType.VarChar);
            }
            lookupSelect.Parameters["Lookup"].SqlValue = "%" + returnvalue + "%";
        }

        // FillGrid sets the same text before it adds the tries filter, so the filter is applied
        // once per request.
        lookupSelect.CommandText = lookup.SQLStatement;

        try
        {
            FillGrid();
        }
        catch (Exception ex)
        {
            log.Error("Error while executing the search statement: " + lookup.SQLStatement);
            log.Error("", ex);
            lblError.Text = "Fehler beim ausführen der SQL Anweisung: " + lookup.SQLStatement;
            lblError.Visible = true;
        }
    }

    /// <summary>
    /// Copies each edited row back by index, so lookup.Rows must hold at least as many entries as
    /// the box. It then marks the request field "newitem" and the status "done".
    /// </summary>
    protected void lbSave_Click(object sender, EventArgs e)
    {
        for (int i = 0; i < ddmbNewFields.Rows.Count; i++)
        {
            lookup.Rows[i] = (ddmbNewFields.Rows[i] as ddmbRow);
        }

        lookup.RequestedField = "newitem";
        txtStatus.Text = "done";
    }
    
    /// <summary>
    /// These typed accessors cast the base master page, the context profile and the application
    /// instance to this site's concrete types. Each cast fails if the runtime object is of another
    /// type.
    /// </summary>
    public new global::ASMaster Master
    {
        get
        {
            return ((global::ASMaster)(base.Master));
        }
    }
    protected new global::System.Web.Profile.DefaultProfile Profile
    {
        get
        {
            return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
        }
    }
    protected global::ASP.global_asax ApplicationInstance
    {
        get
        {
            return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
        }
    }
}
