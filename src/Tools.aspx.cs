/*
 * Runs the tools page: a table of links built from the session frontend's ToolsMenu, a localized
 * header, and two admin-only downloads chosen by the "action" query value. The log file is copied
 * to lpwslfdwn.txt in the application root before it is served. A later postback with the hidden
 * field set to "cleanup" deletes that copy. The backup download serves a copy of the newest .bak
 * file from the configured backup folder. Separately, the AjaxPro method XML4Link writes an
 * info-box XML file for the logged-in user and returns its relative path.
 */
using System;
using System.Web;
using System.Web.Profile;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.SessionState;
using MelriRa;
using System.Reflection;
using System.IO;


using log4net;
using PelteLin.NET;

public partial class Tools : ActivationServerPage, IRequiresSessionState
{
   
    private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    /// <summary>
    /// Read from the session in Page_Load or XML4Link. The helper methods use it without checking
    /// it themselves.
    /// </summary>
    private DraleLiaFrontend lpwebfrontend;
    /// <summary>
    /// Counts FillTable calls on this page instance. Only the call made while it is still zero adds
    /// rows.
    /// </summary>
    private int iReqCount;

    protected Image imgHeader;
    protected Label lblHeader;
    protected Label lblError;
    protected HtmlTable tblTools;
    protected HiddenField hfAction;


    private string CreateXML(string link)
    {
        log.Debug("Tools.CreateXML called");

        int code;
        int code2;
        string filePath;
        string filePath2;

        // Maps each link name to a pair of text IDs: one for the box header and one for the detail
        // text. Any other name returns an empty string and writes no file.
        switch (link)
        {
            case "UserSettings":
                code = 82; //menu-ID
                code2 = 151; //text-ID
                break;
            case "ManuallyRequests":
                code = 257; //menu-ID
                code2 = 259; //text-ID
                break;
            case "ManuallyActivation":
                code = 276; //menu-ID
                code2 = 278; //text-ID
                break;
            case "Import":
                code = 9; //menu-ID
                code2 = 263; //text-ID
                break;
            case "ManageUsers":
                code = 221;
                code2 = 270;
                break;
            case "RestartService":
                code = 298;
                code2 = 299;
                break;
            case "Logfile":
                code = 302;
                code2 = 270;
                break;
            default:
                return "";
        }

        filePath = lpwebfrontend.ApplicationPath + "/pagecontent/InfoBox/";
        filePath2 = "pagecontent/InfoBox/";
        // The file name is the username, an underscore and the link name. For example, user
        // "admin" with link "Import" gives admin_Import.xml. The physical path is used for
        // writing, and the relative path in filePath2 is returned to the browser.
        filePath = Server.MapPath(filePath) + lpwebfrontend.userloggedin.getFieldByName("Username").AsString + "_" + link + ".xml";
        filePath2 = filePath2 + lpwebfrontend.userloggedin.getFieldByName("Username").AsString + "_" + link + ".xml";

        //##### write the XML File #####
        StreamWriter XmlStreamWriter = new StreamWriter(filePath, false);
        // Write rather than WriteLine, so "<InfoBoxes>" follows the declaration on the same line.
        XmlStreamWriter.Write("<?xml version='1.0' encoding='utf-8' ?>");
        XmlStreamWriter.WriteLine("<InfoBoxes>");
        XmlStreamWriter.WriteLine("<InfoBox>");
        XmlStreamWriter.WriteLine("<table id='InfoBoxTable'>");
        XmlStreamWriter.WriteLine("<tbody>");
        XmlStreamWriter.WriteLine("<tr><td id='InfoBoxHeader'>" + MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, code) + "</td><td><img id='closex' src='pagecontent/InfoBox/InfoBoxClose.gif'/></td></tr>");
        XmlStreamWriter.WriteLine("<tr><td colspan='2' id='InfoBoxDetail'>" + MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, code2) + "</td></tr>");
        XmlStreamWriter.WriteLine("<tr><td> </td></tr>");
        XmlStreamWriter.WriteLine("</tbody>");
        XmlStreamWriter.WriteLine("</table>");
        XmlStreamWriter.WriteLine("</InfoBox>");
        XmlStreamWriter.WriteLine("</InfoBoxes>");
        XmlStreamWriter.Close();


        // An exception thrown above is not caught here. It reaches XML4Link, which logs it and
        // returns an empty string.
        return filePath2;
    }


    private void LogFile()
    {
        // The log is copied rather than served directly, and the copy is deleted by the "cleanup"
        // postback in Page_Load.
        string LogFileName = Server.MapPath("logs") + "\\lpws.log";
        string LogDownload = Server.MapPath("") + "\\lpwslfdwn.txt";

        if (File.Exists(LogFileName))
        {
            try
            {
                // A failed copy is only logged. The download below is still attempted with
                // whatever file is already at LogDownload.
                File.Copy(LogFileName, LogDownload, true);
            }
            catch (Exception ex)
            {
                log.Error("Tools: ", ex);
            }

            // Serve file for download
            DraleLiaFrontend.ForceDownload(Response, LogDownload, "ActivationServer.log");
        }
    }

    private void Backup()
    {

        // Generate random file name
        string RandomFileName = DraleLiaFrontend.GenerateGenericString(12);

        string DownloadDir = SWUtil.fitPath(Session["UserDirectory"].ToString()) + RandomFileName + ".bak";

        // Create relative path to file
        string SelectBackupFileName = "pagecontent/UserDirectories/" + Session.SessionID + "/" + RandomFileName + ".bak";

        FileInfo newestFile = null;

        // Get the latest binary backup file
        if (System.IO.Directory.Exists(ASConfiguration.BackupPath))
        {
            DirectoryInfo BackupDirectory = new DirectoryInfo(ASConfiguration.BackupPath);
            FileInfo[] fInfo = BackupDirectory.GetFiles("*.bak");
            // The first file seeds the search, and a later file replaces it only if its write time
            // is strictly newer. On a tie the earlier file in the listing stays.
            foreach (FileInfo f in fInfo)
            {
                if (newestFile == null)
                {
                    newestFile = f;
                }
                if (f.LastWriteTime > newestFile.LastWriteTime)
                {
                    newestFile = f;
                }
            }
        }

        if (newestFile != null)
        {
            System.IO.File.Copy(newestFile.FullName, DownloadDir, true);

            log.Debug("Download the latest backup file: " + SelectBackupFileName);
            DraleLiaFrontend.ForceDownload(Response, DownloadDir, RandomFileName + ".bak");   
           
        }
        else
        {
            // Reached when the backup folder is missing or holds no .bak files.
            Response.Redirect("Start.aspx?backup=nofile");
        }
    }

    #region Ajax uebergabe
    [AjaxPro.AjaxMethod(AjaxPro.HttpSessionStateRequirement.ReadWrite)]
    public string XML4Link(string link)
    {
        string xmlfile = "";

        try
        {
            lpwebfrontend = (DraleLiaFrontend)(Session["DraleLiaFrontend"]);

            // Any exception leaves xmlfile empty, so the client receives "" both on failure and
            // for an unknown link.
            xmlfile = CreateXML(link);
        }
        catch (Exception ex)
        {
            log.Error("Error while creating the xml file: ", ex);
        }
        return xmlfile;
    }
    #endregion

    private void FillLabels()
    {
        log.Debug("Tools.FillLabels called");

        lblHeader.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 28);
        
    }



    private void FillTable()
    {
        // Table is only filled on the first call

        if (iReqCount == 0)
        {
            LPWASMenuItems items = lpwebfrontend.ToolsMenu;
            
            for (int i = 0; i < items.Count; i++)
            {
                LPWASMenuItem item = items.Get(i);

                HtmlTableRow r = new HtmlTableRow();

                HtmlTableCell cr = new HtmlTableCell("td");

                cr.InnerHtml = "&nbsp;";

                r.Cells.Add(cr);

                HtmlTableCell c = new HtmlTableCell("td");

                HyperLink hlLink = new HyperLink();
                hlLink.Text = item.Text;
                hlLink.NavigateUrl = item.Url;
                hlLink.Target = item.Target;

                c.Controls.Add(hlLink);

                r.Cells.Add(c);

                HtmlTableCell c1 = new HtmlTableCell("td");

                Label lDescription = new Label();

                lDescription.Text = item.Description;

                c1.Controls.Add(lDescription);
                r.Cells.Add(c1);

                tblTools.Rows.Add(r);
            }
        }

        iReqCount++;

    }


    protected void Page_Load(object sender, EventArgs e)
    {
        AjaxPro.Utility.RegisterTypeForAjax(typeof(Tools));


        lpwebfrontend = (DraleLiaFrontend)(Session["DraleLiaFrontend"]);

        // Reset error label
        lblError.Visible = false;
        lblError.Text = "";

        // If no user logged in test if security is on. 
        // If user logged in test his grants
        base.IsUserValid(lpwebfrontend, "no");

        log.Info("Tools.aspx");

        // A request with access=denied in its query shows localized error text 228.
        if (Request.Params["access"] == "denied")
        {
            lblError.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 228);
            lblError.Visible = true;
        }

        Master.Theme = (int)(MenuTheme.Violet);
        Session["ShowLPWASSidebar"] = "false";

        if (!IsPostBack)
        {
            //log with administrator rights - logfile, backup
            if (Request.Params["action"] != null)
            {
                // Both actions first check the admin grant. A user without it is logged by
                // username and redirected to the start page.
                if (Request.Params["action"] == "logfile")
                {

                    if (base.IsUserValid(lpwebfrontend, "admin"))
                    {
                        LogFile();
                    }
                    else
                    {
                        log.Info("The user " + lpwebfrontend.userloggedin.getFieldByName("Username").AsString + " wants to download the logfile but is not allowed to!");
                        Response.Redirect("Start.aspx?access=denied");
                    }
                }
                else if (Request.Params["action"] == "backup")
                {

                    if (base.IsUserValid(lpwebfrontend, "admin"))
                    {
                        Backup();
                    }
                    else
                    {
                        log.Info("The user " + lpwebfrontend.userloggedin.getFieldByName("Username").AsString + " wants to download the backup but is not allowed to!");
                        Response.Redirect("Start.aspx?access=denied");
                    }
                }
            }

            // On an action request these run only if the download code did not end the response.
            FillTable();
            FillLabels();
        }
        else
        {

            if (hfAction.Value == "cleanup")
            {

                // Clearing the field stops later postbacks from repeating the cleanup.
                hfAction.Value = "";

                // Delete log file in application folder
                // It's only valid for a single download
                // If there are any other downloads the user
                // will have to download the log file again
                try
                {
                    // This is the single-download copy that LogFile creates.
                    if (File.Exists(Server.MapPath("") + "\\lpwslfdwn.txt"))
                    {
                        File.Delete(Server.MapPath("") + "\\lpwslfdwn.txt");
                    }
                }
                catch (Exception ex)
                {
                    log.Error("Tools: ", ex);
                }
            }
        }
    }

    protected void lbLogout_Click(object sender, EventArgs e)
    {
        log.Debug("Tools.Logout called");

        Session.Abandon();

        Response.Redirect("Login.aspx");
    }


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
        // The master page is cast to ASMaster so Page_Load can set its Theme.
        get { return (ASMaster)((System.Web.UI.Page)this).Master; }
    }
}
