// Stand-in for AjaxPro.Utility of the AjaxPro.2 library: RegisterTypeForAjax puts a script reference on the
// page; AjaxHandlerFactory answers it with the client proxy of the type's [AjaxMethod]s.
using System;
using System.Web;
using System.Web.UI;

namespace AjaxPro
{
    public static class Utility
    {
        public const string HandlerPath = "ajaxpro/";

        public static void RegisterTypeForAjax(Type type)
        {
            RegisterTypeForAjax(type, HttpContext.Current.Handler as Page);
        }

        public static void RegisterTypeForAjax(Type type, Page page)
        {
            string url = VirtualPathUtility.ToAbsolute("~/" + HandlerPath + GetTypeKey(type) + ".ashx");
            page.ClientScript.RegisterClientScriptInclude(typeof(Utility), type.FullName, url);
        }

        // "Namespace.Class,Assembly": what the handler is given back to find the type.
        internal static string GetTypeKey(Type type)
        {
            return type.FullName + "," + type.Assembly.GetName().Name;
        }
    }
}
