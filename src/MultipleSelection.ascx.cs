/*
 * Builds a checkbox list from a DataTable kept in session, pre-checking the entries that also
 * appear in a second session table. Page_Load calls Generate only when "MultipleSelection_Data" is
 * set. It then also needs "MultipleSelectionSettings" for the display and key column names, and
 * "DraleLiaFrontend" for the language. Generate clears the container and rebuilds the controls on
 * each such load.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using MelriRa;

public partial class MultipleSelection : System.Web.UI.UserControl
{
    public HtmlGenericControl MultiSelection
    {
        get { return divMultiSel; }         
    }

    /// <summary>
    /// DraleLiaFrontend object which contains instances for a lot of functions
    /// </summary>
    private DraleLiaFrontend lpwebfrontend = null;

    /// <summary>
    /// Contains the multiple selection settings in it.
    /// </summary>
    private clMultipleSelection multipleSelect = null;

    protected void Page_Load(object sender, EventArgs e)
    {        
        lpwebfrontend = (DraleLiaFrontend)(Session["DraleLiaFrontend"]);
        // A null result leads to a failure in Generate when column names are read from it.
        multipleSelect = Session["MultipleSelectionSettings"] as clMultipleSelection;
        if (Session["MultipleSelection_Data"] != null)
        {      
            Generate(Session["MultipleSelection_Data"] as DataTable);
        }        
    }

    private void Generate(DataTable dtData)
    {
        DataTable dtChecks = null;
        divMultiSel.Controls.Clear();

        if (Session["MultipleSelection_CheckData"] != null)
        {
            dtChecks = Session["MultipleSelection_CheckData"] as DataTable;            
        }

        // Clickable label with localized text 537. Clicking it calls the client function
        // selectAll().
        HtmlGenericControl span = new HtmlGenericControl("span");
        span.ID = "spanAll";
        span.InnerText = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 537);
        span.Attributes.Add("onclick", "selectAll()");
        span.Style.Add("text-decoration", "underline");
        span.Style.Add("cursor", "pointer");
        divMultiSel.Controls.Add(span);

        CheckBox chkAll = new CheckBox();
        chkAll.ID = "chkAll";
        chkAll.Text = "*";
        // Compares only the row counts, not the values. For example, 5 data rows and 5 check rows
        // give a checked hidden box even if the keys differ. It is unchecked whenever no check
        // table is in session.
        chkAll.Checked = dtChecks != null && dtData.Rows.Count == dtChecks.Rows.Count; 
        chkAll.Style.Add("display", "none");
        divMultiSel.Controls.Add(chkAll);
        divMultiSel.Controls.Add(new HtmlGenericControl("br"));

        for (int i = 0; i < dtData.Rows.Count; i++)
        {
            chkAll = new CheckBox();            
            // IDs follow the data row index, for example chk0, chk1, chk2 for three rows.
            chkAll.ID = "chk" + i;
            chkAll.Text = dtData.Rows[i][multipleSelect.DisplayField].ToString();
            if (dtChecks != null)
            {
                // A row is checked as soon as any check row has the same CheckField value,
                // compared as strings. The cost is data rows times check rows.
                for (int j = 0; j < dtChecks.Rows.Count; j++)
                {
                    if (dtData.Rows[i][multipleSelect.CheckField].ToString() == dtChecks.Rows[j][multipleSelect.CheckField].ToString())
                    {
                        chkAll.Checked = true;
                        break;
                    }
                }
            }
            
            divMultiSel.Controls.Add(chkAll);
            divMultiSel.Controls.Add(new HtmlGenericControl("br"));
        }
    }

    private HtmlTableCell EmptyCell()
    {
        HtmlTableCell cell = new HtmlTableCell("td");
        cell.InnerHtml = "&nbsp;";

        return cell;
    }

    /// <summary>
    /// Builds a row of cols cells, each holding a non-breaking space. For example, 3 gives three
    /// cells, and 0 or less gives an empty row.
    /// </summary>
    private HtmlTableRow EmptyRow(int cols)
    {
        HtmlTableRow tr = new HtmlTableRow();
        for (int i = 0; i < cols; i++)
        {
            tr.Cells.Add(EmptyCell());
        }

        return tr;
    }
}
