/*
 * Shows the company logo in the page header and handles logout. The company record is cached in
 * session under "CompanyInformation", so the database is read only until a read succeeds. The DB
 * property object is shared through session key "dbp". Logout clears the whole session, so every
 * session-cached object is gone after it.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using PelteLin.NET;
using System.Reflection;
using log4net;

namespace MelriRa
{
    public partial class LPWASHeader : System.Web.UI.UserControl
    {
        private static ILog log =
               LogManager.GetLogger(MethodBase.GetCurrentMethod().
                                        DeclaringType);

        private DraleLiaFrontend lpwebfrontend = null;
        private SJDBProperty dbp = null;
        private global::CompanyInformation compInfo = null;


        protected void Page_Load(object sender, EventArgs e)
        {
            // Stored for the control's use. Generate does not read it.
            lpwebfrontend = ((DraleLiaFrontend)(Session["DraleLiaFrontend"]));

            Generate();
        }




        private void Generate()
        {

            string path = "";

            global::CompanyInformations ci = new global::CompanyInformations();

            compInfo = Session["CompanyInformation"] as global::CompanyInformation;

            // On a cache miss, the record is loaded from tblCompanyInformation.
            if (compInfo == null)
            {
                dbp = Session["dbp"] as SJDBProperty;
                if (dbp == null)
                {
                    dbp = new SJDBProperty("", ASConfiguration.ConnectionString);
                    Session["dbp"] = dbp;
                }

                try
                {
                    dbp.open("", "");
                    if (ci.readCollFromDB(dbp, "select * from tblCompanyInformation"))
                    {
                        // The logo path is taken only when the table has exactly one row. With
                        // zero or several rows an empty object is cached instead, and no logo is
                        // shown.
                        if (ci.Count == 1)
                        {
                            compInfo = ci[0] as global::CompanyInformation;
                            path = compInfo.getFieldByName("Logo").AsString;
                        }
                        else
                        {
                            compInfo = new global::CompanyInformation();
                            compInfo.initObject(ci);
                        }

                        // The session is filled only when readCollFromDB returns true. Otherwise
                        // the next load tries the database again.
                        Session["CompanyInformation"] = compInfo;
                    }
                }
                catch (Exception) { ; }
                finally
                {
                    // Closes the connection whether the read succeeded or threw.
                    if (dbp.Open)
                    {
                        dbp.close();
                    }
                }
            }
            else
            {
                path = compInfo.getFieldByName("Logo").AsString;
            }

            // An empty path leaves the image at its markup visibility.
            if (!string.IsNullOrEmpty(path))
            {
                imgCompanyLogo.ImageUrl = "../pagecontent/img/" + path;
                imgCompanyLogo.Visible = true;
            }
        }


        protected void Logout_Click(object sender, EventArgs e)
        {
            log.Debug("Logout called");
            Session.Abandon();
            Response.Redirect("Login.aspx?fromLogout=true");
        }
    }
}
