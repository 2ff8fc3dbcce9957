/*
 * Serves the logged-in user's menu tabs as JSON. It reads the frontend object from session state,
 * builds the tabs for that user and language, and serializes them; without such a user it writes
 * the plain text "unauthorized" instead.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.Script.Serialization;
using System.Web.Script.Services;
using MelriRa;

public partial class ASMenuPage : System.Web.UI.Page  {
    protected void Page_Load(object sender, EventArgs e) {
        DraleLiaFrontend lpwebfrontend = (DraleLiaFrontend)Session["DraleLiaFrontend"];
        try {
            // Both the session object and its logged-in user must be present; a missing or expired
            // session entry falls through to the unauthorized reply.
            if (lpwebfrontend != null && lpwebfrontend.userloggedin != null) {
                ASMenu obj = new ASMenu(lpwebfrontend.Language, lpwebfrontend.userloggedin);
                JavaScriptSerializer js = new JavaScriptSerializer();
                // Only the tabs collection is serialized, not the whole menu object.
                string jsontabs = js.Serialize(obj.tabs);
                Response.Clear();
                Response.AddHeader("Content-type", "application/json");
                Response.Write(jsontabs);
                Response.Flush();
                Response.End();
                Response.Close();
            } else {
                Response.Clear();
                Response.Write("unauthorized");
                Response.Flush();
                Response.End();
                Response.Close();
            }
        } catch (Exception) {
        }
    }
}
