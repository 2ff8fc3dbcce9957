// Stand-in for the HTTP handler factory of the AjaxPro.2 library (registered in web/Web.config for
// ajaxpro/*.ashx). A GET of ajaxpro/<Namespace.Class>,<Assembly>.ashx answers the client proxy script of the
// class's [AjaxMethod]s; a POST to the same address with header X-AjaxPro-Method and the arguments as a JSON
// object calls that method on a new instance, with the session its attribute asks for, and answers
// {"value":...} or {"error":{"Message":...,"Type":...}}.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.SessionState;

namespace AjaxPro
{
    public class AjaxHandlerFactory : IHttpHandlerFactory
    {
        public IHttpHandler GetHandler(HttpContext context, string requestType, string url, string pathTranslated)
        {
            string typeKey = VirtualPathUtility.GetFileName(context.Request.FilePath);
            typeKey = typeKey.Substring(0, typeKey.Length - VirtualPathUtility.GetExtension(typeKey).Length);
            Type type = Type.GetType(typeKey, false);
            // Only class addresses are answered: ajaxpro/core.ashx and the other script files that
            // AjaxPro itself serves name no type, so they get 404 here.
            if (type == null)
                throw new HttpException(404, "AjaxPro: unknown type " + typeKey);

            string methodName = context.Request.Headers["X-AjaxPro-Method"];
            if (methodName == null)
                return new AjaxHandler(type, null);

            MethodInfo method = AjaxHandler.FindMethod(type, methodName);
            AjaxMethodAttribute attr = method == null ? null
                : (AjaxMethodAttribute)Attribute.GetCustomAttribute(method, typeof(AjaxMethodAttribute));
            switch (attr == null ? HttpSessionStateRequirement.None : attr.RequireSessionState)
            {
                case HttpSessionStateRequirement.ReadWrite:
                    return new AjaxSessionHandler(type, methodName);
                case HttpSessionStateRequirement.Read:
                    return new AjaxReadOnlySessionHandler(type, methodName);
                default:
                    return new AjaxHandler(type, methodName);
            }
        }

        public void ReleaseHandler(IHttpHandler handler)
        {
        }
    }

    public class AjaxHandler : IHttpHandler
    {
        private readonly Type type;
        private readonly string methodName;

        public AjaxHandler(Type type, string methodName)
        {
            this.type = type;
            this.methodName = methodName;
        }

        public bool IsReusable
        {
            get { return false; }
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            foreach (MethodInfo m in type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static))
                if (m.Name == name && Attribute.IsDefined(m, typeof(AjaxMethodAttribute)))
                    return m;
            return null;
        }

        public void ProcessRequest(HttpContext context)
        {
            context.Response.ContentEncoding = Encoding.UTF8;
            if (methodName == null)
            {
                context.Response.ContentType = "text/javascript";
                context.Response.Write(ClientScript(context.Request.FilePath));
                return;
            }

            JavaScriptSerializer serializer = new JavaScriptSerializer();
            serializer.MaxJsonLength = int.MaxValue;
            Dictionary<string, object> answer = new Dictionary<string, object>();
            try
            {
                MethodInfo method = FindMethod(type, methodName);
                if (method == null)
                    throw new MissingMethodException(type.FullName, methodName);

                string body;
                using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    body = reader.ReadToEnd();
                IDictionary<string, object> values = (body.Trim().Length == 0 ? null
                    : serializer.DeserializeObject(body) as IDictionary<string, object>) ?? new Dictionary<string, object>();

                ParameterInfo[] parameters = method.GetParameters();
                object[] args = new object[parameters.Length];
                for (int i = 0; i < parameters.Length; i++)
                {
                    object value;
                    values.TryGetValue(parameters[i].Name, out value);
                    args[i] = ToParameterType(value, parameters[i].ParameterType);
                }

                object target = method.IsStatic ? null : Activator.CreateInstance(type);
                answer["value"] = method.Invoke(target, args);
            }
            catch (Exception ex)
            {
                if (ex is TargetInvocationException && ex.InnerException != null)
                    ex = ex.InnerException;
                answer["error"] = new Dictionary<string, object> { { "Message", ex.Message }, { "Type", ex.GetType().FullName } };
            }
            context.Response.ContentType = "application/json";
            // Values are written by JavaScriptSerializer, so a DateTime comes out as a
            // "/Date(ms)/" string rather than the JavaScript Date that AjaxPro's own converter
            // writes.
            context.Response.Write(serializer.Serialize(answer));
        }

        private static object ToParameterType(object value, Type parameterType)
        {
            if (value == null)
                return parameterType.IsValueType ? Activator.CreateInstance(parameterType) : null;
            if (parameterType.IsInstanceOfType(value))
                return value;
            // A JSON array or object reaches only a parameter of type object or of the type the
            // serializer produced. For any other type this throws, and the caller gets an error
            // answer, whereas AjaxPro converts such values with its own converters.
            return Convert.ChangeType(value, parameterType, CultureInfo.InvariantCulture);
        }

        // AjaxPro.invoke (defined once per page) posts the call; each registered type gets an object under its
        // full name (and its class name, when that is still free) with one function per [AjaxMethod]:
        // Method(args..., callback, context). The callback gets {value, error, context, request}; without a
        // callback the call is synchronous and returns that object.
        private string ClientScript(string url)
        {
            StringBuilder js = new StringBuilder();
            js.Append("if(typeof AjaxPro==\"undefined\")AjaxPro={invoke:function(url,method,args,callback,context){\n");
            js.Append("var x=new XMLHttpRequest(),async=typeof callback==\"function\";\n");
            js.Append("x.open(\"POST\",url,async);x.setRequestHeader(\"Content-Type\",\"application/json; charset=utf-8\");\n");
            js.Append("x.setRequestHeader(\"X-AjaxPro-Method\",method);\n");
            js.Append("var done=function(){var r;try{r=JSON.parse(x.responseText);}catch(e){r={error:{Message:x.status+\" \"+x.statusText}};}\n");
            js.Append("if(r.value===undefined)r.value=null;if(r.error===undefined)r.error=null;r.context=context;r.request=x;\n");
            js.Append("if(async)callback(r);return r;};\n");
            js.Append("if(async)x.onreadystatechange=function(){if(x.readyState==4)done();};\n");
            js.Append("x.send(JSON.stringify(args));return async?null:done();}};\n");

            string[] names = type.FullName.Split('.');
            js.Append("(function(){var o=window,n=" + new JavaScriptSerializer().Serialize(names) + ";\n");
            js.Append("for(var i=0;i<n.length;i++)o=o[n[i]]=o[n[i]]||{};\n");
            List<string> done = new List<string>();
            foreach (MethodInfo m in type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static))
            {
                if (!Attribute.IsDefined(m, typeof(AjaxMethodAttribute)) || done.Contains(m.Name))
                    continue;
                done.Add(m.Name);
                List<string> ps = new List<string>();
                List<string> fields = new List<string>();
                foreach (ParameterInfo p in m.GetParameters())
                {
                    ps.Add(p.Name);
                    fields.Add("\"" + p.Name + "\":" + p.Name);
                }
                ps.Add("callback");
                ps.Add("context");
                js.Append("o." + m.Name + "=function(" + string.Join(",", ps.ToArray()) + "){return AjaxPro.invoke(\""
                    + url + "\",\"" + m.Name + "\",{" + string.Join(",", fields.ToArray()) + "},callback,context);};\n");
            }
            js.Append("if(n.length>1&&!window[n[n.length-1]])window[n[n.length-1]]=o;})();\n");
            return js.ToString();
        }
    }

    public class AjaxReadOnlySessionHandler : AjaxHandler, IReadOnlySessionState
    {
        public AjaxReadOnlySessionHandler(Type type, string methodName) : base(type, methodName)
        {
        }
    }

    public class AjaxSessionHandler : AjaxHandler, IRequiresSessionState
    {
        public AjaxSessionHandler(Type type, string methodName) : base(type, methodName)
        {
        }
    }
}
