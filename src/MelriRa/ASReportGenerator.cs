/*
 * Exports the rows of a grid frame's DataTable into a one-sheet .xlsx workbook, written to a given
 * path with the Open XML SDK. The short GenerateReport overload passes every filter string as
 * empty to the full one. The full one builds the whole sheet in memory as rows of inline-string
 * cells: a heading block, an optional filter summary, a caption row, then one row per table row.
 * The frame's DataFields decide which columns appear and how values are formatted, so the caption
 * row and every data row use the same visible, captioned fields in the same order. The worksheet
 * part is saved before the workbook's Sheets entry is added to point at it, and any exception is
 * logged and reported as a false return.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Spreadsheet;
using DocumentFormat.OpenXml.Packaging;
using PelteLin.NET;
using MKLanguageCollection;
using ZaldeTro;
using BrimeVik;

namespace MelriRa
{
    /// <summary>
    /// Holds no instance fields, only the shared static logger, so one instance can produce any
    /// number of reports.
    /// </summary>
    public class ASReportGenerator
    {

        /// <summary>
        /// Logger named after the declaring type, found by reflection when the class loads; only
        /// the catch block below writes to it.
        /// </summary>
        private static log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The eight trailing empty strings make every filter test below fail, so sheets from this
        /// overload have no filter section.
        /// </summary>
        public bool GenerateReport(string filename, string reportName, GridViewFrame frame, DraleLiaFrontend lpwebfrontend, SJDBProperty dbp)
        {
            return GenerateReport(filename, reportName, frame, lpwebfrontend, dbp, "", "", "", "", "", "", "", "");
        }

        /// <summary>
        /// Returns true when the workbook was written and false when anything threw. prj, key,
        /// cust, from and to are each shown with a localized label. field and cond are printed only
        /// beside val and never make the filter section appear on their own.
        /// </summary>
        public bool GenerateReport(string filename, string reportName, GridViewFrame frame, 
                                    DraleLiaFrontend lpwebfrontend, SJDBProperty dbp, 
                                    string prj, string key, string from, string to, string field, string cond, string val, string cust)
        {

            bool ret = true;
            string str;
            string companyName, employee;

            try
            {
                // The as cast yields null when the grid is bound to anything other than a
                // DataTable; the loop over table.Rows further down then throws, and the catch
                // turns that into a false return.
                DataTable table = frame.Grid.DataSource as DataTable;

                // Create makes the package at filename; leaving the using block closes it, which
                // writes the parts saved below to disk.
                using (SpreadsheetDocument document = SpreadsheetDocument.Create(filename, SpreadsheetDocumentType.Workbook))
                {
                    // Add a WorkbookPart
                    WorkbookPart workbookPart = document.AddWorkbookPart();

                    // Add a WorksheetPart to the WorkbookPart
                    WorksheetPart worksheetPart = workbookPart.AddNewPart<WorksheetPart>();

                    //Write Data to Worksheet
                    workbookPart.Workbook = new Workbook();
                    // Rows are appended without RowIndex or cell references, so each row lands
                    // below the previous one and each cell in the next column, starting at A1.
                    SheetData sheetData = new SheetData();
                    Row row = new Row();

                    row = new Row();
                    // Every cell in the sheet is an inline string, so numbers and dates from the
                    // table arrive as text, not as numeric cells.
                    Cell cell = new Cell(new InlineString(new Text(reportName))) { DataType = CellValues.InlineString };
                    row.Append(cell);
                    sheetData.Append(row);

                    row = new Row();
                    // Empty cell used as a spacer row between the title and the rest of the
                    // heading block.
                    cell = new Cell(new InlineString(new Text(""))) { DataType = CellValues.InlineString };
                    row.Append(cell);
                    sheetData.Append(row);

                    row = new Row();
                    // Text ID 472 is looked up for the frontend's language. The other IDs below
                    // work the same way and get a colon appended.
                    cell = new Cell(new InlineString(new Text(LanguageCollection.getTextForID(lpwebfrontend.Language, 472)))) { DataType = CellValues.InlineString };
                    row.Append(cell);
                    sheetData.Append(row);

                    // Name of the logged-in user: Firstname A and Lastname B give A B.
                    employee = lpwebfrontend.userloggedin.getFieldByName("Firstname").AsString + " " +
                               lpwebfrontend.userloggedin.getFieldByName("Lastname").AsString;
                    // Single-value lookup of the company name. It is appended only when non-empty,
                    // so with company C the line reads A B, C, and without one just A B.
                    companyName = dbp.getStr("select Companyname from tblCompanyinformation", "Companyname");
                    str = employee;
                    if (!String.IsNullOrEmpty(companyName))
                    {
                        str += ", " + companyName;
                    }

                    row = new Row();
                    cell = new Cell(new InlineString(new Text(str))) { DataType = CellValues.InlineString };
                    row.Append(cell);
                    sheetData.Append(row);

                    row = new Row();
                    // The current local time, in the current culture's "G" general format, goes
                    // through DB2DisplayValue with an empty second argument, as the data cells
                    // below do for fields without a dependency.
                    cell = new Cell(new InlineString(new Text(lpwebfrontend.DataManipulation.DateTime.DB2DisplayValue(DateTime.Now.ToString("G"), "")))) { DataType = CellValues.InlineString };
                    row.Append(cell);
                    sheetData.Append(row);

                    row = new Row();
                    // Blank row closing the heading block; it is written with or without a filter.
                    cell = new Cell(new InlineString(new Text(""))) { DataType = CellValues.InlineString };
                    row.Append(cell);
                    sheetData.Append(row);

                    // field and cond are left out of this test because they only describe val.
                    if (!String.IsNullOrEmpty(prj) || !String.IsNullOrEmpty(key) || !String.IsNullOrEmpty(cust) || 
                        !String.IsNullOrEmpty(from) || !String.IsNullOrEmpty(to) || !String.IsNullOrEmpty(val))
                    {

                        row = new Row();
                        // This caption is a literal, not localized like the labels below.
                        cell = new Cell(new InlineString(new Text("Filter:"))) { DataType = CellValues.InlineString };
                        row.Append(cell);
                        sheetData.Append(row);

                        if (!String.IsNullOrEmpty(prj))
                        {
                            row = new Row();
                            // Each filter row starts with an empty cell, so its label and value
                            // sit one column in from the Filter: caption.
                            cell = new Cell(new InlineString(new Text(""))) { DataType = CellValues.InlineString };
                            row.Append(cell);
                            cell = new Cell(new InlineString(new Text(LanguageCollection.getTextForID(lpwebfrontend.Language, 40) + ":"))) { DataType = CellValues.InlineString };
                            row.Append(cell);
                            cell = new Cell(new InlineString(new Text(prj))) { DataType = CellValues.InlineString };
                            row.Append(cell);
                            sheetData.Append(row);
                        }

                        if (!String.IsNullOrEmpty(key))
                        {
                            row = new Row();
                            cell = new Cell(new InlineString(new Text(""))) { DataType = CellValues.InlineString };
                            row.Append(cell);
                            cell = new Cell(new InlineString(new Text(LanguageCollection.getTextForID(lpwebfrontend.Language, 39) + ":"))) { DataType = CellValues.InlineString };
                            row.Append(cell);
                            cell = new Cell(new InlineString(new Text(key))) { DataType = CellValues.InlineString };
                            row.Append(cell);
                            sheetData.Append(row);
                        }

                        if (!String.IsNullOrEmpty(cust))
                        {
                            row = new Row();
                            cell = new Cell(new InlineString(new Text(""))) { DataType = CellValues.InlineString };
                            row.Append(cell);
                            cell = new Cell(new InlineString(new Text(LanguageCollection.getTextForID(lpwebfrontend.Language, 38) + ":"))) { DataType = CellValues.InlineString };
                            row.Append(cell);
                            cell = new Cell(new InlineString(new Text(cust))) { DataType = CellValues.InlineString };
                            row.Append(cell);
                            sheetData.Append(row);
                        }

                        if (!String.IsNullOrEmpty(val))
                        {
                            row = new Row();
                            cell = new Cell(new InlineString(new Text(""))) { DataType = CellValues.InlineString };
                            row.Append(cell);
                            // The condition row prints field and cond as given, with no label and
                            // no colon. For example, field F, cond = and val 5 give the cells F, =
                            // and 5 in columns B to D.
                            cell = new Cell(new InlineString(new Text(field))) { DataType = CellValues.InlineString };
                            row.Append(cell);
                            cell = new Cell(new InlineString(new Text(cond))) { DataType = CellValues.InlineString };
                            row.Append(cell);
                            cell = new Cell(new InlineString(new Text(val))) { DataType = CellValues.InlineString };
                            row.Append(cell);
                            sheetData.Append(row);
                        }

                        if (!String.IsNullOrEmpty(from) || !String.IsNullOrEmpty(to))
                        {
                            // When both bounds are set, one row holds label 51, from, label 52 and
                            // to in columns B to E. When only one is set, the matching two-cell
                            // row from the else branch is written instead.
                            if (!String.IsNullOrEmpty(from) && !String.IsNullOrEmpty(to))
                            {
                                row = new Row();
                                cell = new Cell(new InlineString(new Text(""))) { DataType = CellValues.InlineString };
                                row.Append(cell);
                                cell = new Cell(new InlineString(new Text(LanguageCollection.getTextForID(lpwebfrontend.Language, 51) + ":"))) { DataType = CellValues.InlineString };
                                row.Append(cell);
                                cell = new Cell(new InlineString(new Text(from))) { DataType = CellValues.InlineString };
                                row.Append(cell);
                                cell = new Cell(new InlineString(new Text(LanguageCollection.getTextForID(lpwebfrontend.Language, 52) + ":"))) { DataType = CellValues.InlineString };
                                row.Append(cell);
                                cell = new Cell(new InlineString(new Text(to))) { DataType = CellValues.InlineString };
                                row.Append(cell);
                                sheetData.Append(row);
                            }
                            else
                            {
                                if (!String.IsNullOrEmpty(from))
                                {
                                    row = new Row();
                                    cell = new Cell(new InlineString(new Text(""))) { DataType = CellValues.InlineString };
                                    row.Append(cell);
                                    cell = new Cell(new InlineString(new Text(LanguageCollection.getTextForID(lpwebfrontend.Language, 51) + ":"))) { DataType = CellValues.InlineString };
                                    row.Append(cell);
                                    cell = new Cell(new InlineString(new Text(from))) { DataType = CellValues.InlineString };
                                    row.Append(cell);
                                    sheetData.Append(row);
                                }
                                else
                                {
                                    row = new Row();
                                    cell = new Cell(new InlineString(new Text(""))) { DataType = CellValues.InlineString };
                                    row.Append(cell);
                                    cell = new Cell(new InlineString(new Text(LanguageCollection.getTextForID(lpwebfrontend.Language, 52) + ":"))) { DataType = CellValues.InlineString };
                                    row.Append(cell);
                                    cell = new Cell(new InlineString(new Text(to))) { DataType = CellValues.InlineString };
                                    row.Append(cell);
                                    sheetData.Append(row);
                                }
                            }
                        }

                        row = new Row();
                        // Blank spacer row separating the filter summary from the column captions;
                        // it is written only together with the filter section.
                        cell = new Cell(new InlineString(new Text(""))) { DataType = CellValues.InlineString };
                        row.Append(cell);
                        sheetData.Append(row);

                    }

                    // Caption row: a field gets a column only if it is visible in the grid and has
                    // a caption. The data loop below uses the same test, so captions and values
                    // stay aligned.
                    row = new Row();
                    for (int i = 0; i < frame.DataFields.Count; i++)
                    {
                        // The cast throws InvalidCastException for any entry that is not a
                        // BrimeVik.DataField, which ends the export through the catch.
                        BrimeVik.DataField df = (BrimeVik.DataField)frame.DataFields[i];
                        if (df.VisibleInGrid && !String.IsNullOrEmpty(df.Caption))
                        {
                            cell = new Cell(new InlineString(new Text(df.Caption))) { DataType = CellValues.InlineString };
                            row.Append(cell);
                        }
                    }
                    sheetData.Append(row);

                    // One sheet row per DataTable row, in table order. Each cell reads the column
                    // named by df.Field, so a field whose column is absent from the table throws
                    // and the report fails.
                    for (int r = 0; r < table.Rows.Count; r++)
                    {
                        row = new Row();
                        for (int i = 0; i < frame.DataFields.Count; i++)
                        {
                            BrimeVik.DataField df = (BrimeVik.DataField)frame.DataFields[i];
                            if (df.VisibleInGrid && !String.IsNullOrEmpty(df.Caption))
                            {
                                if (df.Manipulate)
                                {
                                    if (df.ManipulationData.IsDepending == true)
                                    {
                                        // Looks up a column index from the table's columns and the
                                        // raw cell text. The branch below takes -1 to mean that no
                                        // column holds the depending value.
                                        int ind_gridfield = df.ManipulationData.GetDepGridIndex(table.Columns, table.Rows[r][df.Field].ToString());

                                        if (ind_gridfield != -1)
                                        {
                                            // The depending value is read by position from the
                                            // same row's ItemArray and passed as the second
                                            // argument of the conversion.
                                            str = df.ManipulationData.DB2DisplayValue(table.Rows[r][df.Field].ToString(), table.Rows[r].ItemArray.GetValue(ind_gridfield).ToString());
                                        }
                                        else
                                        {
                                            // no column holds the depending value: the value is shown without it, as in the grid
                                            str = df.ManipulationData.DB2DisplayValue(table.Rows[r][df.Field].ToString(), "");
                                        }

                                    }
                                    else
                                    {
                                        // Manipulated fields without a dependency get the same
                                        // conversion with an empty second argument.
                                        str = df.ManipulationData.DB2DisplayValue(table.Rows[r][df.Field].ToString(), "");
                                    }

                                }
                                else
                                {
                                    // Fields without manipulation are written as the raw value's
                                    // text; a DBNull gives an empty string.
                                    str = table.Rows[r][df.Field].ToString();
                                }

                                cell = new Cell(new InlineString(new Text(str))) { DataType = CellValues.InlineString };
                                row.Append(cell);
                            }
                        }
                        sheetData.Append(row);
                    }

                    // The worksheet is set and saved into its part before the Sheets entry below
                    // refers to that part.
                    worksheetPart.Worksheet = new Worksheet(sheetData);
                    worksheetPart.Worksheet.Save();

                    //Open Workbook to Append new sheet
                    Sheets sheets = new Sheets();
                    // The workbook was just created, so this Sheets element is its first child and
                    // GetFirstChild returns the one appended here.
                    workbookPart.Workbook.AppendChild(sheets);
                    sheets = workbookPart.Workbook.GetFirstChild<Sheets>();

                    //Write Workbook Data
                    sheets.AppendChild(new Sheet()
                    {
                        Id = workbookPart.GetIdOfPart(workbookPart.WorksheetParts.First()),
                        SheetId = 1,
                        Name = reportName
                    });
                    // Id is the relationship ID linking the Sheet entry to the only worksheet
                    // part, and the report name also serves as the tab name. Saving here completes
                    // the workbook before the using block closes the file.
                    workbookPart.Workbook.Save();
                }
            }
            catch (Exception ex)
            {
                // Any failure, from the database lookup, the Open XML calls or an absent column,
                // is logged with its exception and turned into false. Nothing is rethrown to the
                // caller.
                ret = false;
                log.Error("ASReportGenerator.GenerateReport causes an exception: ", ex);
            }
            return ret;
        }
    }
}
