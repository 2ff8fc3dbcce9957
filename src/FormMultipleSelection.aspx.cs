/*
 * Shows a multiple-selection list whose settings come from session state and turns the checked
 * rows into a result string. On first load FillForm runs the configured query, and an optional
 * check query, and stores both tables in session. btnSelect_Click later reads the stored data
 * table back, joins the requested field of each checked row, and sets tbToDo to "close".
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Reflection;
using log4net;
using MelriRa;

public partial class FormMultipleSelection : ActivationServerPage {
    private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    /// <summary>
    /// Settings are read from session on every load; their Result collects the selection.
    /// </summary>
    private clMultipleSelection multipleSelect;

    /// <summary>
    /// Fill the datagrid with the content of the select statement for the multiple selection.
    /// </summary>
    private void FillForm() {
        SqlConnection conn = null;

        SqlDataAdapter SQLAdapter = new SqlDataAdapter();
        DataTable MultiSelDT = new DataTable();
        SqlCommand sqlComm = new SqlCommand();

        DataTable CheckDT = new DataTable();

        try {
            // The connection string is looked up by the name the settings give; an unknown name
            // yields null here, and the resulting exception is logged by the catch below.
            conn = new SqlConnection(ConfigurationManager.ConnectionStrings[multipleSelect.ConnectionStringName].ConnectionString);
            conn.Open();

            sqlComm.CommandText = multipleSelect.SQLStatement;
            sqlComm.Connection = conn;
            SQLAdapter = new SqlDataAdapter(sqlComm);
            SQLAdapter.Fill(MultiSelDT);

            // The check query reuses the same command and open connection; when it is empty, an
            // empty CheckDT is still stored under its key.
            if(!String.IsNullOrEmpty(multipleSelect.CheckSQLStatement)) {
                sqlComm.CommandText = multipleSelect.CheckSQLStatement;
                SQLAdapter = new SqlDataAdapter(sqlComm);
                SQLAdapter.Fill(CheckDT);
            }
            // The tables reach session only if both queries succeed.
            Session.Add("MultipleSelection_Data", MultiSelDT);
            Session.Add("MultipleSelection_CheckData", CheckDT);
        }
        catch (Exception ex) {
            log.Error("Error while filling the MultipleSelection Form: ", ex);
        }
        finally {
            if (conn != null) {
                conn.Close();
            }
        }
    }


    protected void Page_Load(object sender, EventArgs e) {
        // Cleared on each request, so "close" goes out only in the response to a selection.
        this.tbToDo.Text = "";
        this.multipleSelect = Session["MultipleSelectionSettings"] as clMultipleSelection;
        this.IsUserValid(null, "no");
        if (! IsPostBack) {
            FillForm();
        }
    }

    protected void btnSelect_Click(object sender, EventArgs e) {
        // Starting at -2 skips the first two CheckBox controls, so the third maps to data row 0,
        // the fourth to row 1.
        int iSelected = -2;
        DataTable dt = Session["MultipleSelection_Data"] as DataTable;

        for (int i = 0; i < this.multiSel.MultiSelection.Controls.Count; i++) {
            if (this.multiSel.MultiSelection.Controls[i].GetType() == typeof(CheckBox)) {
                iSelected++;
                if (iSelected >= 0) {
                    CheckBox Check = this.multiSel.MultiSelection.Controls[i] as CheckBox;
                    if (Check.Checked == true) {
                        // Rows match checkboxes by position, so the checkbox order must follow the
                        // stored table.
                        String value = dt.Rows[iSelected][this.multipleSelect.RequestedField].ToString();
                        if (value != "") {
                            if (this.multipleSelect.Result != "") {
                                this.multipleSelect.Result += "; ";
                            }
                            this.multipleSelect.Result += value;
                        }
                    }
                }
            }
        }
        this.multipleSelect.Result = "selected#" + this.multipleSelect.Result;
        this.tbToDo.Text = "close";
    }
}
