using System;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Reflection;
using log4net;
using PelteLin.NET;
using MelriRa;

public partial class DropDownMultiBox : System.Web.UI.UserControl
{
    #region Properties

    private static ILog log = LogManager.GetLogger
                                      (MethodBase.GetCurrentMethod().
                                           DeclaringType);

    /// <summary>
    /// The columns of the multibox.
    /// </summary>
    private ArrayList alColumns = new ArrayList();
    /// <summary>
    /// Returns or sets the columns of the multibox.
    /// </summary>
    public System.Collections.ArrayList Columns
    {
        get { return alColumns; }
        set { alColumns = value; }
    }

    /// <summary>
    /// The rows of the multibox.
    /// </summary>
    private ArrayList alRows = new ArrayList();
    /// <summary>
    /// Returns or sets the rows of the multibox.
    /// </summary>
    public System.Collections.ArrayList Rows
    {
        get { return alRows; }
        set { alRows = value; }
    }

    /// <summary>
    /// Stores the header text of the multibox.
    /// </summary>
    private string sHeaderText = "";
    /// <summary>
    /// Gets or sets the header text of the multibox.
    /// </summary>
    public string HeaderText
    {
        get { return sHeaderText; }
        set { sHeaderText = value; }
    }

    /// <summary>
    /// Stores the style of the show/hide label.
    /// </summary>
    private string sHeaderStyle = "";
    /// <summary>
    /// Gets or sets the style of the show/hide label.
    /// </summary>
    public string HeaderStyle
    {
        get { return sHeaderStyle; }
        set { sHeaderStyle = value; }
    }

    /// <summary>
    /// Stores the style of the table.
    /// </summary>
    private string sTableStyle = "";
    /// <summary>
    /// Gets or sets the style of the table.
    /// </summary>
    public string TableStyle
    {
        get 
        {
            // An empty table style falls back to the default, which starts hidden and absolutely
            // positioned, so the header span has to be clicked to show it.
            if (string.IsNullOrEmpty(sTableStyle))
            {
                return sDefaultStyle;
            }
            else
            {
                return sTableStyle;
            }
        }
        set { sTableStyle = value; }
    }

    /// <summary>
    /// Stores the style of a row.
    /// </summary>
    private string sRowStyle = "";
    /// <summary>
    /// Gets or sets the style of a row.
    /// </summary>
    public string RowStyle
    {
        get { return sRowStyle; }
        set { sRowStyle = value; }
    }

    /// <summary>
    /// Stores the style of an even numbered row.
    /// </summary>
    private string sAlternateRowStyle = "";
    /// <summary>
    /// Gets or sets the style of an even numbered row.
    /// </summary>
    public string AlternateRowStyle
    {
        get { return sAlternateRowStyle; }
        set { sAlternateRowStyle = value; }
    }

    /// <summary>
    /// Stores the style of the header row.
    /// </summary>
    private string sHeaderRowStyle = "";
    /// <summary>
    /// Gets or sets the style of the header row.
    /// </summary>
    public string HeaderRowStyle
    {
        get { return sHeaderRowStyle; }
        set { sHeaderRowStyle = value; }
    }

    /// <summary>
    /// Stores the style of the header row's columns.
    /// </summary>
    private string sHeaderColumnStyle = "";
    /// <summary>
    /// Gets or sets the style of the header row's columns.
    /// </summary>
    public string HeaderColumnStyle
    {
        get { return sHeaderColumnStyle; }
        set { sHeaderColumnStyle = value; }
    }

    /// <summary>
    /// Stores the default style of the multibox.
    /// </summary>
    private string sDefaultStyle = "display: none; border: solid 1px #aaaaaa; position: absolute; background-color: #FFFFFF;";

    /// <summary>
    /// Stores if the multibox has a header row.
    /// </summary>
    private bool bHeaderRow = false;
    /// <summary>
    /// Gets or sets if the multibox has a header row.
    /// </summary>
    public bool HeaderRow
    {
        get { return bHeaderRow; }
        set { bHeaderRow = value; }
    }
    #endregion Properties

    /// <summary>
    /// If the page is post back, initialize the control.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // On the first request the host page has to add columns and rows and call
            // GenerateMultiBox itself. Postbacks rebuild everything from session.
            if (IsPostBack)
            {
                Initialize();
            }            
        }
        catch (Exception err)
        {
            // The error is logged and not rethrown, so the page still renders with whatever state
            // was reached.
            log.Error("DropDownMultiBox.Page_Load caused an exception:", err);
        }
    }

    /// <summary>
    /// This method initializes the user control.
    /// </summary>
    public void Initialize()
    {
        // GenerateMultiBox always writes every one of these keys together. So once the columns key
        // exists, the other keys are expected to be there too.
        if (Session[this.UniqueID + "_ddmb_columns"] != null)
        {
            alColumns = Session[this.UniqueID + "_ddmb_columns"] as ArrayList;
            alRows = Session[this.UniqueID + "_ddmb_rows"] as ArrayList;
            sHeaderText = Session[this.UniqueID + "_ddmb_header"].ToString();
            sHeaderStyle = Session[this.UniqueID + "_ddmb_headerStyle"].ToString();
            sRowStyle = Session[this.UniqueID + "_ddmb_rowStyle"].ToString();
            sAlternateRowStyle = Session[this.UniqueID + "_ddmb_alternateRowStyle"].ToString();
            sHeaderRowStyle = Session[this.UniqueID + "_ddmb_headerRowStyle"].ToString();
            sHeaderColumnStyle = Session[this.UniqueID + "_ddmb_headerColumnStyle"].ToString();
            sDefaultStyle = Session[this.UniqueID + "_ddmb_defaultStyle"].ToString();
            sTableStyle = Session[this.UniqueID + "_ddmb_tableStyle"].ToString();
            // The flag is stored as a bool and read back here through its string form.
            bHeaderRow = SWUtil.isStrYes(Session[this.UniqueID + "_ddmb_headerRow"].ToString());                
        }
        // State must be restored before AnalyseData, because posted values are written into the
        // restored rows by index. Regenerating afterwards makes the markup show the edited values.
        AnalyseData();
        GenerateMultiBox();            
    }

    /// <summary>
    /// This method analyses the data which comes with PostBack.
    /// </summary>
    private void AnalyseData()
    {
        // Format of the hidden field: rows are split by "#r_r#" and cells by "#c_c#". The first
        // cell is the row index, and each later cell is "column#v_v#value". Example:
        // "2#c_c#1#v_v#abc" sets row 2, column 1 to "abc".
        string[] sRowSeperator = { "#r_r#" };
        string[] sColSeperator = { "#v_v#" };
        string[] sCellSeperator = { "#c_c#" };
        string[] sTemp = ddmbHF.Value.Split(sRowSeperator, StringSplitOptions.RemoveEmptyEntries);
        int iRowIndex = -1;
        int iColIndex = -1;
        for (int i = 0; i < sTemp.Length; i++)
        {
            string[] sRow = sTemp[i].Split(sCellSeperator, StringSplitOptions.RemoveEmptyEntries);
            iRowIndex = System.Convert.ToInt32(sRow[0]);
            for (int j = 1; j < sRow.Length; j++)
            {
                // Using None keeps an empty value, so "1#v_v#" still yields sCol[1] as "".
                string[] sCol = sRow[j].Split(sColSeperator, StringSplitOptions.None);
                iColIndex = System.Convert.ToInt32(sCol[0]);
                // Only textbox (1) and checkbox (3) columns take posted values. Entries for text
                // or image columns are ignored.
                if ((alColumns[iColIndex] as ddmbColumn).Type == 1 ||
                    (alColumns[iColIndex] as ddmbColumn).Type == 3)
                {
                    // A posted row index past the end of the list is logged and skipped instead of
                    // throwing.
                    if (alRows.Count > iRowIndex)
                    {
                        (alRows[iRowIndex] as ddmbRow).Values[iColIndex].Value = sCol[1];
                    }
                    else
                    {
                        log.Warn("DropDownMultiBox.AnalyseData: The row number " +
                            iRowIndex + " doesn't exist!");
                    }
                }
            }
        }        
    }

    /// <summary>
    /// This method adds columns to the multibox row.
    /// </summary>
    /// <param name="name">name of the column</param>
    /// <param name="width">width of the column</param>
    /// <param name="type">type of the input field. 0 for only text, 1 for textbox, 2 for image, 3 for checkbox</param>
    /// <param name="style"> style of the input field</param>
    /// <param name="taginfo">tag information of the input field</param>
    public void AddColumn(string name, string width, int type, string style, string taginfo)
    {
        // Type codes are 0 text, 1 textbox, 2 image and 3 checkbox. Any other value renders as
        // text.
        alColumns.Add(new ddmbColumn(name, width, type, style, taginfo));            
    }

    /// <summary>
    /// Adds a column to the columns.
    /// </summary>
    /// <param name="column">the column to add</param>
    public void AddColumn(ddmbColumn column)
    {
        alColumns.Add(column);
    }

    /// <summary>
    /// Adds a row to the rows.
    /// </summary>
    /// <param name="values">values as string which will be added</param>
    public void AddRow(params string[] values)
    {
        // Rendering reads Values[j] for every column, so each row needs at least as many values as
        // there are columns.
        ddmbValue[] ddmbv = new ddmbValue[values.Length];
        for (int i = 0; i < ddmbv.Length; i++)
        {
            ddmbv[i] = new ddmbValue(values[i]);                
        }
        alRows.Add(new ddmbRow(ddmbv));    
    }

    /// <summary>
    /// Adds a row to the rows.
    /// </summary>
    /// <param name="row">the row which will be added</param>
    public void AddRow(ddmbRow row)
    {
        alRows.Add(row);
    }

    /// <summary>
    /// This method generates the multibox using the columns and rows.
    /// </summary>
    public void GenerateMultiBox()
    {
        string html = "";
        // The header span calls ddmbSH() on click to show or hide the table.
        html += "<span style=\"cursor: pointer; " + sHeaderStyle + "\"" + " onclick=\"ddmbSH()\">" + sHeaderText + "</span>";

        // The table id is fixed, so client script finds it by this name.
        html += "<table id=\"ddmbDataTable\" style=\"" + TableStyle + "\" cellpadding=\"0\" cellspacing=\"0\">";            
        for (int i = 0; i < alRows.Count; i++)
        {
            ddmbRow row = alRows[i] as ddmbRow;

            // Once filled in here, the fallback stays in the field and is stored in session with
            // the other styles.
            if (string.IsNullOrEmpty(sAlternateRowStyle))
            {
                sAlternateRowStyle = sRowStyle;
            }
            if (bHeaderRow && i == 0)
            {
                html += "<tr style=\"" + sHeaderRowStyle + "\">";
            }
            else
            {
                // Striping counts data rows only. With a header and four data rows, i = 1..4 gives
                // ind 0,1,2,3, which renders row, alternate, row, alternate.
                int ind;
                if (bHeaderRow)
                {
                    ind = i - 1;
                }
                else
                {
                    ind = i;
                }
                if (ind % 2 > 0)
                {
                    html += "<tr style=\"" + sAlternateRowStyle + "\">";
                }
                else
                {
                    html += "<tr style=\"" + sRowStyle + "\">";
                }
            }
            for (int j = 0; j < alColumns.Count; j++)
            {
                ddmbColumn col = alColumns[j] as ddmbColumn;
                // Column widths are written only on the first rendered row, which is the header
                // row when there is one.
                if (i == 0)
                {
                    html += "<td style=\"width: " + col.HtmlWidth + ";\">";
                }
                else
                {
                    html += "<td>";
                }

                int type;
                // The header row always renders as plain text, whatever the column type.
                if (bHeaderRow && i == 0)
                {
                    type = 0;
                }
                else
                {
                    type = col.Type;
                }
                switch (type)
                {
                    // 3 for checkbox
                    case 3:
                        if (SWUtil.isStrYes(row.Values[j].Value))
                        {
                            // Ids carry i, the index into the row list (including the header row),
                            // and j, the column index. storeUserData is wired to every editable
                            // input.
                            html += "<input type=\"checkbox\" id=\"ddmb_checkbox_" + i + "_" + j + "\" style=\"" + col.Style + "\" " + col.TagInfo +
                            " onclick=\"storeUserData()\" checked=\"checked\"/>";    
                        }
                        else
                        {
                            html += "<input type=\"checkbox\" id=\"ddmb_checkbox_" + i + "_" + j + "\" style=\"" + col.Style + "\" " + col.TagInfo +
                            " onclick=\"storeUserData()\"/>";                        
                        }
                        break;
                    // 2 for image
                    case 2:
                        html += "<img src=\"" + row.Values[j].Value + "\" style=\"" + col.Style + "\" " + col.TagInfo + " />";
                        break;
                    // 1 for textbox
                    case 1:
                        // The value is attribute-encoded, so quotes in it cannot end the value
                        // attribute early.
                        html += "<input type=\"text\" id=\"ddmb_textbox_" + i + "_" + j + "\" style=\"" + col.Style + "\" " + col.TagInfo + 
                            " value=\"" + HttpUtility.HtmlAttributeEncode(row.Values[j].Value) +"\" onkeyup=\"storeUserData()\"/>";
                        break;                
                    // 0 for default, only text
                    case 0:
                    default:
                        if (bHeaderRow && i == 0)
                        {
                            // This makes the header column style start as its own declaration. It
                            // changes col.Style itself, and the column is kept in session, so the
                            // EndsWith check stops a ';' being added again on every postback.
                            if (!col.Style.EndsWith(";"))
                            {
                                col.Style += ";";
                            }
                            html += "<span style=\"" + col.Style + this.sHeaderColumnStyle + "\" " + col.TagInfo + " >" + row.Values[j].Value + "</span>";
                        }
                        else
                        {
                            html += "<span style=\"" + col.Style + "\" " + col.TagInfo + " >" + row.Values[j].Value + "</span>";
                        }
                        break;
                }                                    
                html += "</td>";
            }
            html += "</tr>";
        }            
        html += "</table>";


        // Create a text field with id=ddmb_rowcount and value = alRows.Count.
        // Create a text field with id=ddmb_columncount and value = alColumns.Count.
        // These fields will be used to get the checkbox values.
        html += "<input type=\"text\" id=\"ddmb_rowcount\" style=\"display: none;\" value=\"" + alRows.Count + "\" />";
        html += "<input type=\"text\" id=\"ddmb_columncount\" style=\"display: none;\"value=\"" + alColumns.Count + "\" />";
        // This field is used for client clientID of the hidden field which will be sent with js calls back.
        html += "<input type=\"text\" id=\"ddmb_dataClientId\" style=\"display: none;\"value=\"" + ddmbHF.ClientID + "\" />"; 
        
        // Keys are prefixed with UniqueID so several instances keep separate state. Session.Add
        // replaces any value already stored under the key.
        Session.Add(this.UniqueID + "_ddmb_columns", alColumns);
        Session.Add(this.UniqueID + "_ddmb_rows", alRows);
        Session.Add(this.UniqueID + "_ddmb_header", sHeaderText);
        Session.Add(this.UniqueID + "_ddmb_headerStyle", sHeaderStyle);
        Session.Add(this.UniqueID + "_ddmb_rowStyle", sRowStyle);
        Session.Add(this.UniqueID + "_ddmb_alternateRowStyle", sAlternateRowStyle);
        Session.Add(this.UniqueID + "_ddmb_headerRowStyle", sHeaderRowStyle);
        Session.Add(this.UniqueID + "_ddmb_headerColumnStyle", sHeaderColumnStyle);
        Session.Add(this.UniqueID + "_ddmb_defaultStyle", sDefaultStyle);
        Session.Add(this.UniqueID + "_ddmb_tableStyle", sTableStyle);
        Session.Add(this.UniqueID + "_ddmb_headerRow", bHeaderRow);
        // The markup is assigned only after session is updated.
        ddmbContainer.InnerHtml = html;
    }

    /// <summary>
    /// Clears the columns and rows of the multibox.
    /// </summary>
    public void Clear()
    {
        // Only columns and rows are reset. The style and header entries stay in session and are
        // still restored by Initialize.
        alColumns = new System.Collections.ArrayList();
        alRows = new System.Collections.ArrayList();

        Session[this.UniqueID + "_ddmb_columns"] = alColumns;
        Session[this.UniqueID + "_ddmb_rows"] = alRows;
    }
  
}
