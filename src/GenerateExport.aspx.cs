/*
 * Writes the rows behind a report or grid to a CSV file on the server and returns the relative
 * path the browser can fetch it from. Page_Load reads the frontend object from session, checks the
 * user, copies the request's type parameter into a hidden field and, on the first request, fills
 * the button captions. DoExport is the browser-callable AjaxPro method. It reloads the frontend
 * object and the ExportInformation from session, then lets ExportReport run the stored query,
 * format the table and write the file. A result that starts with '#' carries an error text instead
 * of a path.
 */
using System;
using System.Data;
using log4net;
using System.Reflection;
using System.Data.SqlClient;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using MelriRa;
using MKLanguageCollection;
using PelteLin.NET;
using BrimeVik;
using System.IO;

/// <summary>
/// GenerateExport
/// </summary>
/// 
public class GenerateExport : ActivationServerPage
{
    private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    /// <summary>
    /// Session-held frontend object. DoExport reads it from session itself rather than relying on
    /// Page_Load having set it.
    /// </summary>
    private DraleLiaFrontend lpwebfrontend;

    protected Label lblError;
    protected Image ImageProgressbar;
    protected HtmlInputButton BtnDownload;
    protected HtmlInputButton btnBack;
    protected HyperLink HyperLinkDown;
    protected TextBox TextBoxPath;
    protected Label LabelStatus;
    /// <summary>
    /// Receives the request's type parameter on every load.
    /// </summary>
    protected HiddenField hfExportType;
    protected HtmlForm Form1;

    protected void Page_Load(object sender, EventArgs e)
    {
        // Registers the page type with AjaxPro so that DoExport can be called from the browser.
        AjaxPro.Utility.RegisterTypeForAjax(typeof(GenerateExport));
        lpwebfrontend = (DraleLiaFrontend)Session["DraleLiaFrontend"];
        IsUserValid(lpwebfrontend, "no");

        hfExportType.Value = Request.Params["type"];

        log.Info("GenerateExport.aspx");

        // Captions are set only on the first request, not on postbacks.
        if (!IsPostBack)
        {
            FillLabels();
        }
    }

    /// <summary>
    /// Builds the file name from the export kind and the logged-in user's Alias. For type "report"
    /// and Alias "jdoe", it writes exportpath + "Reportexport_jdoe.csv" and returns
    /// "export/Reportexport_jdoe.csv". Each user therefore has one fixed file per kind, and every
    /// export of that kind replaces it. On any failure it returns '#', localized text 66, a line
    /// break and the exception message.
    /// </summary>
    private string ExportReport(string type, ExportInformation ei)
    {
        string sD = String.Empty;

        // Relative, slash-separated path that is returned to the caller on success.
        string sRelDir = "export/";
        string sDir = SWUtil.getAppConfig("exportpath", "export", true);
        string sRes = String.Empty;
       
        // The connection is never opened here; SqlDataAdapter.Fill opens a closed connection for
        // the query and closes it again.
        SqlConnection sqlConn = new SqlConnection(ASConfiguration.ConnectionString);
        SqlDataAdapter sqlda = new SqlDataAdapter();

        log.Debug("GenExport.ExportReport called");

        try
        {
            // Appends a trailing backslash so the file name can be concatenated, e.g. "D:\exp"
            // becomes "D:\exp\". An empty setting makes the index -1 and throws, which ends up as
            // an error result.
            if (sDir[sDir.Length -1].ToString() != "\\")
                sDir = sDir + "\\";
            
            // A "report" export uses the stored query whatever the GridType is.
            if (type == "report" )
            {                
                sqlda.SelectCommand = new SqlCommand(ei.Query, sqlConn);
                sRelDir = sRelDir + "Reportexport_" + lpwebfrontend.userloggedin.getFieldByName("Alias").AsString + ".csv";
                sD = sDir + "Reportexport_" + lpwebfrontend.userloggedin.getFieldByName("Alias").AsString + ".csv";                
            }
            else
            {                
                // For other types, GridType picks the file prefix. An unknown GridType leaves
                // SelectCommand null, so Fill throws and the caller gets the '#' error result.
                if (ei.GridType == "activation") 
                    {
                        sqlda.SelectCommand = new SqlCommand(ei.Query, sqlConn);
                        sRelDir = sRelDir + "Activationexport_" + lpwebfrontend.userloggedin.getFieldByName("Alias").AsString + ".csv";
                        sD = sDir + "Activationexport_" + lpwebfrontend.userloggedin.getFieldByName("Alias").AsString + ".csv"; 
                    }
                else if (ei.GridType == "licencefiles")
                {                    
                        sqlda.SelectCommand = new SqlCommand(ei.Query, sqlConn);
                        sRelDir = sRelDir + "Licencefilesexport_" + lpwebfrontend.userloggedin.getFieldByName("Alias").AsString + ".csv";
                        sD = sDir + "Licencefilesexport_" + lpwebfrontend.userloggedin.getFieldByName("Alias").AsString + ".csv"; 
                }
                else if (ei.GridType == "request")
                {                    
                        sqlda.SelectCommand = new SqlCommand(ei.Query, sqlConn);
                        sRelDir = sRelDir + "Requestexport_" + lpwebfrontend.userloggedin.getFieldByName("Alias").AsString + ".csv";
                        sD = sDir + "Requestexport_" + lpwebfrontend.userloggedin.getFieldByName("Alias").AsString + ".csv"; 
                }
            }

            DataTable dt = new DataTable();

            // der Dataadapter führt die Datenbankabfrage durch und die Tabelle wird mit 
            // den Ausgabewerten gefüllt.
            sqlda.Fill(dt);

            // Adds a "Notice" field definition, captioned with localized text 252, to the export's
            // field list before the table is formatted.
            ei.DataFields.Add(new DataField(LanguageCollection.getTextForID(lpwebfrontend.Language, 252), "Notice", 1, TypeCode.String, true, false, true));
            
            // The table is first formatted and then manipulated by the field list, in that order,
            // before it is written.
            ei.DataFields.FormatDataTable(dt, true);
            ei.DataFields.ManipulateDataTable(dt);

            // If the configured directory does not exist as a physical path, the target is treated
            // as relative and mapped through Server.MapPath. With the default "export", the file
            // then lands in an export folder resolved from the current request.
            if (!Directory.Exists(sDir))
            {
                sD = Server.MapPath(sD);
            }

            // A false return from Export is turned into an exception so that the catch block
            // builds the error result.
            if (!lpwebfrontend.Export(dt, sD))
            {
                throw new Exception("Unable to export data!");
            }

            // Reached only after the file was written, so the caller gets a path only on success.
            sRes = sRelDir;
        }
        catch (Exception exc)
        {
            log.Error("Error in ExportReport: ", exc);

            // The leading '#' is what separates an error message from a file path in the returned
            // string.
            sRes = "#" + LanguageCollection.getTextForID(lpwebfrontend.Language, 66 ) + "\r\n" + exc.Message;
        }
        finally
        {
            // Runs on success and on failure, so the adapter and the connection are always
            // released.
            sqlda.Dispose();
            sqlConn.Close();
            sqlConn.Dispose();
        }

        return sRes;
    }

    /// <summary>
    /// Walks the columns backwards so that RemoveAt does not shift columns not yet visited. The
    /// match is a case-insensitive substring of the caption, so a caption such as
    /// "IDXWasRequest_Ref" is removed too.
    /// </summary>
    private void RemovePKnFKFields(DataTable dt)
    {
        // es werden alle PK und FK Felder entfernt
        for (int i = dt.Columns.Count - 1; i >= 0 ; i--)
        {
            if (dt.Columns[i].Caption.ToLower().IndexOf("idwasrequest") != -1 ||
                dt.Columns[i].Caption.ToLower().IndexOf("idxwasrequest") != -1 ||
                dt.Columns[i].Caption.ToLower().IndexOf("idwasactivation") != -1 ||
                dt.Columns[i].Caption.ToLower().IndexOf("idxwasactivation") != -1 ||
                dt.Columns[i].Caption.ToLower().IndexOf("idhistory") != -1 ||
                dt.Columns[i].Caption.ToLower().IndexOf("idcustomerinfo") != -1)
                dt.Columns.RemoveAt(i);
        }
    }

    

    /// <summary>
    /// Wraps the table overload for the first table only; a DataSet with no tables makes Tables[0]
    /// throw.
    /// </summary>
    private DataSet formatDataSet(DataSet ds, string sType)
    {
        DataSet ds2 = new DataSet();
        ds2.Tables.Clear();
        
        ds2.Tables.Add(formatDataSet(ds.Tables[0], sType));

        return ds2;
    }

    /// <summary>
    /// Copies the table, then removes from the copy each column whose caption is not found in
    /// sXmlOutput. Indices line up because Copy keeps the column order, and the backward loop keeps
    /// them valid after each RemoveAt.
    /// </summary>
    private DataTable formatDataSet(DataTable dt, string sType)
    {
        log.Debug("GenExport.formatDataSet called");

        DataTable dt2 = new DataTable();
       
        string sXmlOutput = "";

        dt2 = dt.Copy();

        for (int i = dt.Columns.Count - 1; i >= 0; i--)
        {
            if (sXmlOutput.IndexOf(dt.Columns[i].Caption) == -1)
            {
                dt2.Columns.RemoveAt(i);
            }
        }        

 
        return dt2;
    }
         

    /// <summary>
    /// ReadWrite session access lets the AJAX call read the frontend and ExportInformation objects
    /// from session.
    /// </summary>
    [AjaxPro.AjaxMethod(AjaxPro.HttpSessionStateRequirement.ReadWrite)]
    public string DoExport(string type)
    {
        lpwebfrontend = (DraleLiaFrontend)Session["DraleLiaFrontend"];
        ExportInformation exInfo = (ExportInformation)Session["ExportInformation"];

        // Returns either the relative file path or the '#'-prefixed error text from ExportReport.
        return ExportReport(type, exInfo);

    }

    private void FillLabels()
    {
        log.Debug("GenExport.FillLabels called");


        // Button captions come from localized texts 57 and 118 in the user's language.
        BtnDownload.Value = LanguageCollection.getTextForID(lpwebfrontend.Language, 57);
        btnBack.Value = LanguageCollection.getTextForID(lpwebfrontend.Language, 118);
    }
}
