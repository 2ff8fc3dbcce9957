/*
 * Answers a license check over HTTPS: on a first, non-postback request it reads the project, type,
 * entry key, system id, customer, email and version parameters, passes them with the caller's
 * address and host name and a new id to the application-wide WSWorker, and writes its result as
 * the entire response. Plain HTTP calls are logged and answered with a fixed text, and other
 * exceptions are logged without a response body.
 */
using DraleLia;
using DraleLia.CZLPBase;
using log4net;
using System;
using System.Reflection;

public partial class ChkLic : System.Web.UI.Page
{
    private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            if (Request.IsSecureConnection)
            {
                if (!IsPostBack)
                {
                    // The entry key is logged only as "***" or an empty string, never its value.
                    log.Debug("ChkLic.aspx called with projectname='" + Request.Params["projectname"] + "', ctype='" + Request.Params["ctype"] + "', entrykey='" + (string.IsNullOrEmpty(Request.Params["entrykey"]) ? "" : "***") + "', sysid='" + Request.Params["sysid"] + "', customer='" + Request.Params["customer"] + "', email='" + Request.Params["email"] + "', version='" + Request.Params["version"] + "', ip='" + Request.UserHostAddress + "'");

                    string sProjectName = Request.Params["projectname"];
                    string sCType = Request.Params["ctype"];
                    // An empty or missing ctype falls back to CTypes.eSWM; non-numeric text makes
                    // Convert.ToInt32 throw, which the general catch logs.
                    int iCType = string.IsNullOrEmpty(sCType) ? (int)CTypes.eSWM : Convert.ToInt32(sCType);
                    string sEntyKey = Request.Params["entrykey"];
                    string sSysId = Request.Params["sysid"];
                    string sCustomer = Request.Params["customer"];
                    string sEmail = Request.Params["email"];
                    string sVersion = Request.Params["version"];

                    Response.Clear();
                    // The WSWorker must be stored in application state beforehand.
                    Response.Write((Application["wsworker"] as WSWorker).ChkLic(sProjectName, iCType, sEntyKey, sSysId, sCustomer, sEmail, sVersion, Request.UserHostAddress, Request.UserHostName, LPUtils.GetNewID()));
                    Response.End();
                }
            }
            else
            {
                log.Error("ChkLic.aspx called with no secure connection.");
                Response.Clear();
                // The message is always taken in English, whatever language the caller uses.
                Response.Write(MKLanguageCollection.LanguageCollection.getTextForID("english", (int)MKLanguageCollection.mltexts.webnetfwk_nosecureconnection));
                Response.Flush();
                Response.End();
            }
        }
        catch (System.Threading.ThreadAbortException)
        {
            // the Response.End after the answer: the request ends with it
            throw;
        }
        catch (Exception ex)
        {
            log.Error("ChkLic.aspx caused an exception:", ex);
        }
    }
}
