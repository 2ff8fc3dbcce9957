/*
 * Wraps an ASP.NET GridView so that its columns come from a DataFields list and its cells are
 * rewritten while rows bind. The constructor sets up paging and attaches OnRowDataBound and
 * OnDataBound. OnSorting and OnPageIndexChanging are public but are not attached here.
 * GenerateColumns builds or re-shows the columns so that grid column i belongs to DataFields[i],
 * the positional pairing that OnRowDataBound depends on. Each data cell is passed through its
 * field's ManipulationData to become display text, images, a script call or a link. Image fields
 * record in DisplayImage whether any row showed an image, and OnDataBound reads and resets that
 * flag.
 */
using System;
using ZaldeTro;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;

namespace BrimeVik {
    public class GridViewFrame {

        private GridView gv;

        /// <summary>
        /// Column definitions in grid order. Starts empty and can be replaced through the
        /// DataFields property, including with null, which GenerateColumns treats as nothing to do.
        /// </summary>
        private DataFields dfColumns = new DataFields();

        public DataFields DataFields {
            get {
                return dfColumns;
            }
            set {
                dfColumns = value;
            }
        }

        public GridView Grid {
            get {
                return gv;
            }
        }

        /// <summary>
        /// When the grid already has exactly DataFields.Count columns, only their Visible flags are
        /// refreshed from VisibleInGrid. Any other count clears the grid and adds one column per
        /// field in list order. Either way, column i afterwards belongs to field i, so call this
        /// before binding.
        /// </summary>
        public void GenerateColumns() {
            if (DataFields != null) {
                if (gv.Columns.Count == DataFields.Count) {
                    // Hide Columns
                    for (int i = 0; i < DataFields.Count; i++) {
                        gv.Columns[i].Visible = DataFields[i].VisibleInGrid;
                    }
                } else {
                    gv.Columns.Clear();
                    for (int i = 0; i < DataFields.Count; i++) {
                        DataField df = DataFields[i];
                        // The ControlType picks which column object the field supplies. Any type
                        // not listed, including plain text, becomes a BoundField.
                        switch (df.ControlType) {
                            case ControlType.HyperLinkField:
                                gv.Columns.Add(df.AsHyperLinkField);
                                break;
                            case ControlType.EmailField:
                                gv.Columns.Add(df.AsEmailField);
                                break;
                            case ControlType.ImageField:
                                gv.Columns.Add(df.AsImageField);
                                break;
                            case ControlType.ImageJSField:
                                gv.Columns.Add(df.AsImageJSField);
                                break;
                            case ControlType.ImageLinkField:
                                gv.Columns.Add(df.AsImageLinkField);
                                break;
                            case ControlType.CheckBoxField:
                                gv.Columns.Add(df.AsCheckBoxField);
                                break;
                            default:
                                gv.Columns.Add(df.AsBoundField);
                                break;
                        }
                    }
                    // Set again after rebuilding so the GridView shows only these columns and adds
                    // none from the data source.
                    gv.AutoGenerateColumns = false;
                }
            }
        }

        /// <summary>
        /// Paging shows numeric buttons with first and last links above and below the rows. A
        /// second frame built on the same grid would attach a second pair of binding handlers.
        /// </summary>
        public GridViewFrame(GridView gridview) {
            gv = gridview;
            gv.AutoGenerateColumns = false;
            gv.PagerSettings.Mode = PagerButtons.NumericFirstLast;
            gv.PagerSettings.Position = PagerPosition.TopAndBottom;
            gv.RowDataBound += new GridViewRowEventHandler(OnRowDataBound);
            gv.DataBound += new EventHandler(OnDataBound);
        }

        /// <summary>
        /// Passes the requested expression and direction to GridView.Sort. The constructor does not
        /// attach this handler.
        /// </summary>
        public void OnSorting(object sender, GridViewSortEventArgs e) {
            gv.Sort(e.SortExpression, e.SortDirection);
        }

        /// <summary>
        /// Runs once the whole grid has bound. It walks the DataTable's columns from last to first
        /// and finds the DataField with the same column name. That field's Index selects the grid
        /// column, and columns without a matching field are left alone. The cast expects DataSource
        /// to be a DataTable.
        /// </summary>
        public void OnDataBound(object sender, EventArgs e) {
            DataTable dgSource = gv.DataSource as DataTable;
            for (int i = dgSource.Columns.Count - 1; i >= 0; i--) {
                DataField df = DataFields[dgSource.Columns[i].ColumnName];
                if (df != null) {
                    // DisplayImage is true only if some row rendered an image for this field. An
                    // unset flag hides the column here, and a set flag is cleared so the next
                    // binding starts from false.
                    if (df.IsImageField) {
                        if (!df.DisplayImage) {
                            Grid.Columns[df.Index].Visible = false;
                        } else {
                            df.DisplayImage = false;
                        }
                    }
                    Grid.Columns[df.Index].Visible = df.VisibleInGrid;

                }
            }
        }

        /// <summary>
        /// Tabellenzeile wird bearbeitet und formatiert
        /// </summary>
        public void OnRowDataBound(object sender, GridViewRowEventArgs e) {
            // Used only by depending text fields, which read sibling values from the underlying
            // DataTable row.
            DataTable dgSource = gv.DataSource as DataTable;
            // Header, footer and pager rows pass through untouched. Manipulated fields are
            // converted by kind: image, script image, image link or text. For fields that are not
            // manipulated, only email, info-box and hyperlink fields have their first HyperLink
            // adjusted. Cells are handled left to right, so when a later cell reads an earlier
            // one, that cell already holds converted text.
            if (e.Row.RowType == DataControlRowType.DataRow) {
                for (int iCol = 0; iCol < e.Row.Cells.Count; iCol++) {
                    DataField df;
                    // Cells past the configured fields are looked up by the text of the row's data
                    // item instead of by position.
                    if (iCol < dfColumns.Count) {
                        df = dfColumns[iCol];
                    } else {
                        df = dfColumns[e.Row.DataItem.ToString()];
                    }
                    if (df.Manipulate) {
                        if (df.IsImageField) {
                            // Only the first Image control in the cell is handled, and its
                            // ImageUrl still holds the raw stored value. An empty value removes
                            // the image. A value containing ';' is split: '1;3' reuses the
                            // existing image for 1 and appends a new one for 3. Each image gets
                            // ImageURL plus the mapped display value, with alt text and tooltip
                            // taken from DB2ImageText.
                            for (int j = 0; j < e.Row.Cells[iCol].Controls.Count; j++) {
                                if (e.Row.Cells[iCol].Controls[j].ToString() == "System.Web.UI.WebControls.Image") {
                                    if ((e.Row.Cells[iCol].Controls[j] as Image).ImageUrl != "") {
                                        if ((e.Row.Cells[iCol].Controls[j] as Image).ImageUrl.IndexOf(";") != -1) {
                                            System.Collections.ArrayList al = String2ArrayList((e.Row.Cells[iCol].Controls[j] as Image).ImageUrl, ";");
                                            for (int k = 0; k < al.Count; k++) {
                                                if (k == 0) {
                                                    Image i1 = e.Row.Cells[iCol].Controls[j] as Image;
                                                    i1.AlternateText = df.ManipulationData.DB2ImageText((al[k]).ToString());
                                                    i1.ToolTip = i1.AlternateText;
                                                    i1.ImageUrl = df.ImageURL + df.ManipulationData.DB2DisplayValue((al[k]).ToString(), "");
                                                } else {
                                                    Image i2 = new Image();
                                                    i2.AlternateText = df.ManipulationData.DB2ImageText((al[k]).ToString());
                                                    i2.ToolTip = i2.AlternateText;
                                                    i2.ImageUrl = df.ImageURL + df.ManipulationData.DB2DisplayValue((al[k]).ToString(), "");
                                                    e.Row.Cells[iCol].Controls.Add(i2);
                                                }
                                            }
                                            df.DisplayImage = true;
                                        } else {
                                            Image i = e.Row.Cells[iCol].Controls[j] as Image;
                                            i.AlternateText = df.ManipulationData.DB2ImageText(i.ImageUrl);
                                            i.ToolTip = i.AlternateText;
                                            i.ImageUrl = df.ImageURL + df.ManipulationData.DB2DisplayValue(i.ImageUrl, "");
                                            df.DisplayImage = true;
                                        }
                                    } else {
                                        // The break straight after keeps the shifted control
                                        // indexes from being visited.
                                        e.Row.Cells[iCol].Controls.RemoveAt(j);
                                    }
                                    break;
                                }
                            }
                        } else if (df.IsImageJSField) {
                            // Builds the argument list for df.JSFunction from the parent's
                            // DataNavigateUrlFields, finding each named field's cell through its
                            // Index. A hyperlink cell contributes its first control's Text, or ''
                            // when it has no controls; other cells contribute their Text. Each
                            // value is JavaScript-encoded and single-quoted: with texts x and a'b
                            // and function Show, the script is Show('x', 'a\'b').
                            string[] sColSources = df.Parent.DataNavigateUrlFields;
                            string sFunctionParameter = "";
                            for (int i = 0; i < sColSources.Length; i++) {
                                TableCell tc = e.Row.Cells[df.Parent[sColSources[i]].Index];
                                if (!string.IsNullOrEmpty(sFunctionParameter))
                                    sFunctionParameter += ", ";
                                if (df.Parent[sColSources[i]].IsHyperLinkField) {
                                    if (tc.Controls.Count > 0)
                                        sFunctionParameter += "'" + HttpUtility.JavaScriptStringEncode((tc.Controls[0] as HyperLink).Text) + "'";
                                    else
                                        sFunctionParameter += "''";
                                } else {
                                    sFunctionParameter += "'" + HttpUtility.JavaScriptStringEncode(tc.Text) + "'";
                                }
                            }
                            string script = df.JSFunction + "(" + sFunctionParameter + ")";

                            // Same handling as the plain image field, except that every resulting
                            // image also gets the script as onclick and a pointer cursor.
                            for (int j = 0; j < e.Row.Cells[iCol].Controls.Count; j++) {
                                if (e.Row.Cells[iCol].Controls[j].ToString() == "System.Web.UI.WebControls.Image") {
                                    if ((e.Row.Cells[iCol].Controls[j] as Image).ImageUrl != "") {
                                        if ((e.Row.Cells[iCol].Controls[j] as Image).ImageUrl.IndexOf(";") != -1) {
                                            System.Collections.ArrayList al = String2ArrayList((e.Row.Cells[iCol].Controls[j] as Image).ImageUrl, ";");
                                            for (int k = 0; k < al.Count; k++) {
                                                if (k == 0) {
                                                    Image i1 = e.Row.Cells[iCol].Controls[j] as Image;
                                                    i1.AlternateText = df.ManipulationData.DB2ImageText((al[k]).ToString());
                                                    i1.ToolTip = i1.AlternateText;
                                                    i1.ImageUrl = df.ImageURL + df.ManipulationData.DB2DisplayValue((al[k]).ToString(), "");
                                                    i1.Attributes.Add("onclick", script);
                                                    i1.Attributes.Add("style", "cursor: pointer;");
                                                } else {
                                                    Image i2 = new Image();
                                                    i2.AlternateText = df.ManipulationData.DB2ImageText((al[k]).ToString());
                                                    i2.ToolTip = i2.AlternateText;
                                                    i2.ImageUrl = df.ImageURL + df.ManipulationData.DB2DisplayValue((al[k]).ToString(), "");
                                                    i2.Attributes.Add("onclick", script);
                                                    i2.Attributes.Add("style", "cursor: pointer;");
                                                    e.Row.Cells[iCol].Controls.Add(i2);
                                                }
                                            }
                                            df.DisplayImage = true;
                                        } else {
                                            Image i = e.Row.Cells[iCol].Controls[j] as Image;
                                            i.AlternateText = df.ManipulationData.DB2ImageText((e.Row.Cells[iCol].Controls[j] as Image).ImageUrl);
                                            i.ToolTip = i.AlternateText;
                                            i.ImageUrl = df.ImageURL + df.ManipulationData.DB2DisplayValue((e.Row.Cells[iCol].Controls[j] as Image).ImageUrl, "");
                                            i.Attributes.Add("onclick", script);
                                            i.Attributes.Add("style", "cursor: pointer;");
                                            df.DisplayImage = true;
                                        }
                                    } else {
                                        e.Row.Cells[iCol].Controls.RemoveAt(j);
                                    }
                                    break;
                                }
                            }
                        } else if (df.IsImageLinkField) {
                            // The first HyperLink gets the page index appended as &PI=. An image
                            // made from ImageURL plus the mapped link text is placed inside the
                            // link, with the caption as alt text and tooltip. If that URL ends in
                            // '/', as when the mapped text is empty and ImageURL ends with a
                            // slash, no image is added.
                            for (int j = 0; j < e.Row.Cells[iCol].Controls.Count; j++) {
                                if (e.Row.Cells[iCol].Controls[j].ToString() == "System.Web.UI.WebControls.HyperLink") {
                                    (e.Row.Cells[iCol].Controls[j] as HyperLink).NavigateUrl += "&PI=" + gv.PageIndex;
                                    Image i1 = new Image();
                                    i1.AlternateText = df.Caption;
                                    i1.ToolTip = i1.AlternateText;
                                    i1.ImageUrl = df.ImageURL + df.ManipulationData.DB2DisplayValue((e.Row.Cells[iCol].Controls[j] as HyperLink).Text, "");
                                    if (!i1.ImageUrl.EndsWith("/")) {
                                        (e.Row.Cells[iCol].Controls[j] as HyperLink).Controls.Add(i1);
                                    }
                                    break;
                                }
                            }
                        } else {
                            if (df.ManipulationData.IsDepending) {
                                string dbval = e.Row.Cells[iCol].Text;
                                string dependval = e.Row.Cells[0].Text;
                                // Turns the page-relative row into a DataTable row: row 3 on page
                                // 2 with PageSize 10 gives 3 + 2*10 = 23. This requires the
                                // DataTable rows to be in the order the grid pages through them.
                                int iIndex = e.Row.RowIndex + gv.PageIndex * gv.PageSize;
                                // Finds the DataTable column whose Caption names the depending
                                // field of the item matching this value. A result of -1 maps the
                                // value without a depending value.
                                int depCol = df.ManipulationData.GetDepGridIndex(dgSource.Columns, dbval);
                                if (depCol != -1) {
                                    string dependingValue = dgSource.Rows[iIndex].ItemArray.GetValue(depCol).ToString();
                                    e.Row.Cells[iCol].Text = df.ManipulationData.DB2DisplayValue(e.Row.Cells[iCol].Text, dependingValue);
                                } else {
                                    e.Row.Cells[iCol].Text = df.ManipulationData.DB2DisplayValue(e.Row.Cells[iCol].Text, "");
                                }
                            } else {
                                e.Row.Cells[iCol].Text = df.ManipulationData.DB2DisplayValue(e.Row.Cells[iCol].Text, "");
                            }
                        }
                    } else if (df.IsEmailField) {
                        for (int i = 0; i < e.Row.Cells[iCol].Controls.Count; i++) {
                            if (e.Row.Cells[iCol].Controls[i].ToString() == "System.Web.UI.WebControls.HyperLink") {
                                (e.Row.Cells[iCol].Controls[i] as HyperLink).NavigateUrl = "mailto:" + (e.Row.Cells[iCol].Controls[i] as HyperLink).Text;
                                break;
                            }
                        }
                    } else if (df.IsInfoBox) {
                        // Adds mouse handlers that call the client functions ShowInfoBox and
                        // CloseInfoBox, and appends the page index.
                        for (int i = 0; i < e.Row.Cells[iCol].Controls.Count; i++) {
                            if (e.Row.Cells[iCol].Controls[i].ToString() == "System.Web.UI.WebControls.HyperLink") {
                                (e.Row.Cells[iCol].Controls[i] as HyperLink).Attributes.Add("onmouseover", "ShowInfoBox('InfoBoxPlaceholder', this)");
                                (e.Row.Cells[iCol].Controls[i] as HyperLink).Attributes.Add("onmouseout", "CloseInfoBox()");
                                (e.Row.Cells[iCol].Controls[i] as HyperLink).NavigateUrl += "&PI=" + gv.PageIndex;
                                break;
                            }
                        }
                    } else if (df.IsHyperLinkField) {
                        for (int i = 0; i < e.Row.Cells[iCol].Controls.Count; i++) {
                            if (e.Row.Cells[iCol].Controls[i].ToString() == "System.Web.UI.WebControls.HyperLink") {
                                (e.Row.Cells[iCol].Controls[i] as HyperLink).NavigateUrl += "&PI=" + gv.PageIndex;
                                // Turns every '?' except the first into '&', working back from the
                                // last: a.aspx?x=1?y=2&PI=0 becomes a.aspx?x=1&y=2&PI=0.
                                while ((e.Row.Cells[iCol].Controls[i] as HyperLink).NavigateUrl.IndexOf("?") != (e.Row.Cells[iCol].Controls[i] as HyperLink).NavigateUrl.LastIndexOf("?")) {
                                    (e.Row.Cells[iCol].Controls[i] as HyperLink).NavigateUrl = (e.Row.Cells[iCol].Controls[i] as HyperLink).NavigateUrl.Substring(0, (e.Row.Cells[iCol].Controls[i] as HyperLink).NavigateUrl.LastIndexOf("?")) + "&" + (e.Row.Cells[iCol].Controls[i] as HyperLink).NavigateUrl.Substring((e.Row.Cells[iCol].Controls[i] as HyperLink).NavigateUrl.LastIndexOf("?") + 1);
                                }
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebinding runs OnRowDataBound and OnDataBound again, so DataSource must still hold the
        /// DataTable here. The constructor does not attach this handler.
        /// </summary>
        public void OnPageIndexChanging(object sender, GridViewPageEventArgs e) {
            gv.PageIndex = e.NewPageIndex;
            gv.DataBind();
        }

        /// <summary>
        /// Walks the string, comparing each position with the separator, and collects the
        /// characters between matches as tokens. 'a;b' gives a and b, and 'a;;b' gives a, an empty
        /// token and b. An empty final token is not added.
        /// </summary>
        private System.Collections.ArrayList String2ArrayList(string sString, string sSeperator) {
            System.Collections.ArrayList al = new System.Collections.ArrayList();
            string sToken = "";
            string sCheck = "";
            for (int i = 0; i < sString.Length; i++) {
                sCheck = "";
                if (i + sSeperator.Length < sString.Length) {
                    for (int j = 0; j < sSeperator.Length; j++) {
                        sCheck += sString[i + j];
                    }
                }
                if (sCheck == sSeperator) {
                    al.Add(sToken);
                    sToken = "";
                } else {
                    sToken += sString[i];
                }
            }
            if (sToken != "") {
                al.Add(sToken);
            }
            return al;
        }
    }
}
