/*
 * Page exposing two AjaxPro methods to client script. ShowSideBar stores a sidebar flag string in
 * session. CreateXML4InfoBox takes a page URL and picks a request or activation id out of its
 * query string. It then loads the matching data, install codes through the PelteLin collection or
 * one activation row through a direct SqlCommand, and returns whatever that object's XML writer
 * returns, using the session's frontend and user directory. Failures are logged and become a no-op
 * or an empty string instead of reaching the client.
 */
namespace MelriRa
{
    using DraleLia;
    using AjaxPro;
    using System;
    using System.Web;
    using System.Web.UI;
    using System.Data.SqlClient;
    using PelteLin.NET;
    using log4net;

    public partial class LPWASAjaxHandler : Page
    {
        //======================
		private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
		//======================

        #region Private
        #endregion

        #region Protected
        #endregion

        #region Public
        #endregion

        #region [AjaxMethod()]
        [AjaxMethod(HttpSessionStateRequirement.ReadWrite)]
        public void ShowSideBar(string show)
        {
            // The value is stored as given, including null. The ReadWrite requirement on the
            // attribute is what makes Session writable here.
            try
            {
                this.Session["ShowLPWASSidebar"] = show;
            }
            catch (Exception e)
            {
                log.Error("Error in ShowSideBar (Ajax): ", e);
            }
        }

        /// <summary>
        /// Read access is enough because this method only reads session values.
        /// </summary>
        [AjaxMethod(HttpSessionStateRequirement.Read)]
        public string CreateXML4InfoBox(string url, string browser)
        {
            string returnString = "";
            try
            {
                // Example: "x.aspx?a=1&BrimeVikRF_idWASRequest=42" gives pairs ["a=1",
                // "BrimeVikRF_idWASRequest=42"], so RequestID is "42" and DBTable is 0. A URL
                // without '?' makes urlParts[1] throw; the catch below handles it and the result
                // is empty.
                string[] urlParts = url.Split(new char[] { '?' });
                // Only the text between the first and second '?' is searched.
                urlParts = urlParts[1].ToString().Split(new char[] { '&' });
                string RequestID = "-1";
                int DBTable = -1;
                for (int i = 0; i < urlParts.Length; i++)
                {
                    // IndexOf matches the key anywhere in the pair, and the first pair holding
                    // either key ends the loop. DBTable 0 leads to the install-code query and 1 to
                    // the activation query.
                    if (urlParts[i].IndexOf("BrimeVikRF_idWASRequest") != -1)
                    {
                        // Takes the text after the first '='. A matching pair with no '=' throws,
                        // which yields an empty result.
                        RequestID = urlParts[i].ToString().Split(new char[] { '=' })[1];
                        DBTable = 0;
                        break;
                    }
                    else
                        if (urlParts[i].IndexOf("BrimeVikRF_idWASActivation") != -1)
                        {
                            RequestID = urlParts[i].ToString().Split(new char[] { '=' })[1];
                            DBTable = 1;
                            break;
                        }
                }
                // When neither key is found, RequestID stays "-1" and the empty string is returned
                // without touching the session or the database.
                if (RequestID != "-1")
                {
                    // The session must hold "DraleLiaFrontend" and "UserDirectory"; if either is
                    // missing, the call throws into the catch and returns an empty string.
                    DraleLiaFrontend frontend = (DraleLiaFrontend) this.Session["DraleLiaFrontend"];
                    // Uses the session's database properties when present; otherwise builds them
                    // from the configured connection string.
                    SJDBProperty properties = this.Session["dbp"] as SJDBProperty;
                    if (properties == null)
                    {
                        properties = new SJDBProperty("", ASConfiguration.ConnectionString);
                    }
                    if (DBTable == 0)
                    {
                        int requestNumber;
                        // A non-numeric id silently returns the empty string. Parsing to int means
                        // only a number reaches the concatenated SQL below.
                        if (int.TryParse(RequestID, out requestNumber))
                        {
                            string exp = "select * from tblInstCode where idxWASRequest = " + requestNumber;
                            Instcodes codes = new Instcodes();
                            // If the read reports failure, nothing is written and the empty string
                            // is returned.
                            if (codes.readCollFromDB(properties, exp))
                            {
                                string directory = this.Session["UserDirectory"].ToString();
                                returnString = codes.WriteInfoBoxXMLFile(RequestID, frontend.Language, directory);
                            }
                        }
                    }
                    else if (DBTable == 1)
                    {
                        // Here the id is passed as a parameter, as the raw string, and SQL Server
                        // converts it to the column type.
                        string exp = "SELECT A.idWASActivation, A.Projectname, A.ModuleId, A.KeyType, A.EntryKey, A.IsLocked, A.Tries, A.MaxTries, A.CheckLicenceDays, A.ExternalGroup, A.ExternalId, A.Notice FROM tblWASActivation A WHERE A.idWASActivation = @idWASActivation";
                        SqlConnection sqlitem = new SqlConnection(ASConfiguration.ConnectionString);
                        // Created up front so the finally block can dispose it even when Open
                        // throws.
                        SqlCommand myCommand = new SqlCommand();
                        try
                        {
                            sqlitem.Open();
                            myCommand = new SqlCommand(exp, sqlitem);
                            myCommand.Parameters.AddWithValue("@idWASActivation", RequestID);
                            // The reader is handed over while the connection is open; the
                            // connection closes in finally only after WriteXMLFile returns.
                            LPWASActivationInfo activationInfo = new LPWASActivationInfo(myCommand.ExecuteReader());
                            string directory = this.Session["UserDirectory"].ToString();
                            returnString = activationInfo.WriteXMLFile(frontend, directory);
                        }
                        finally
                        {
                            myCommand.Dispose();
                            sqlitem.Close();
                            sqlitem.Dispose();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception, including missing session entries or a malformed URL, ends here
                // and returns whatever returnString held, normally empty.
                log.Error("Error in CreateXML4INfoBox (Ajax): ", e);
            }
            return returnString;
        }
        #endregion
    }
}
