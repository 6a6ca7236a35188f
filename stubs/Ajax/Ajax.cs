// Stand-in for the Ajax.NET library (Ajax.dll, namespace Ajax), written for this project from the
// callers in this repository; it is not the maker's code. It offers what the pages use:
// [AjaxMethod(HttpSessionStateRequirement)], Utility.RegisterTypeForAjax(Type) and the handler
// factory that web.config maps to ajax/*.ashx.
//
// URL: <app>/ajax/<Namespace.Class>,<Assembly>.ashx
//   GET                 the client proxy script: an object named after the class's short name (and
//                       the same object under its full name, e.g. LPWASInterface.LPWASAjaxHandler)
//                       with one function per [AjaxMethod]: Class.Method(arg1, ..., [callback]).
//                       With a callback the call is asynchronous and callback(res) gets the answer;
//                       without one it is synchronous and returns it. res.value is the result,
//                       res.error the error text (null when ok), res.request the XMLHttpRequest.
//   POST ?_method=Name  body: the arguments as a JSON array. The [AjaxMethod] runs on a fresh
//                       instance of the class with the session the attribute asks for; the answer
//                       is {"value":...,"error":null} or {"value":null,"error":"text"}.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.SessionState;
using System.Web.UI;

namespace Ajax
{
    /// <summary>
    /// Session access that an [AjaxMethod] needs while it runs.
    /// </summary>
    public enum HttpSessionStateRequirement
    {
        None,
        Read,
        ReadWrite
    }

    /// <summary>
    /// Marks a public method of a registered class as callable from the browser.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class AjaxMethodAttribute : Attribute
    {
        private HttpSessionStateRequirement requirement;

        public AjaxMethodAttribute(HttpSessionStateRequirement requireSessionState)
        {
            requirement = requireSessionState;
        }

        public HttpSessionStateRequirement RequireSessionState
        {
            get { return requirement; }
        }
    }

    public static class Utility
    {
        /// <summary>
        /// Adds the script tag of the type's client proxy to the page being processed. Each type is
        /// included once per page however often it is registered (page and master page). The tag
        /// is rendered with the page's server form.
        /// </summary>
        public static void RegisterTypeForAjax(Type type)
        {
            Page page = HttpContext.Current == null ? null : HttpContext.Current.Handler as Page;
            if (page != null)
                page.ClientScript.RegisterClientScriptInclude(typeof(Utility), type.FullName, GetUrl(type));
        }

        internal static string GetUrl(Type type)
        {
            return VirtualPathUtility.ToAbsolute("~/ajax/" + type.FullName + "," + type.Assembly.GetName().Name + ".ashx");
        }
    }

    /// <summary>
    /// The handler factory for ajax/*.ashx. The handler it returns for a POST implements the
    /// session marker interface the method's attribute asks for, because ASP.NET hands out session
    /// state by the handler's type.
    /// </summary>
    public class PageHandlerFactory : IHttpHandlerFactory
    {
        public IHttpHandler GetHandler(HttpContext context, string requestType, string url, string pathTranslated)
        {
            string name = VirtualPathUtility.GetFileName(context.Request.FilePath);
            Type type = Type.GetType(name.Substring(0, name.Length - ".ashx".Length), false);
            if (type == null)
                throw new HttpException(404, "Unknown Ajax type " + name);
            if (requestType == "GET")
                return new ScriptHandler(type);

            string methodName = context.Request.QueryString["_method"];
            MethodInfo method = methodName == null ? null : type.GetMethod(methodName);
            AjaxMethodAttribute attribute = method == null ? null : (AjaxMethodAttribute)Attribute.GetCustomAttribute(method, typeof(AjaxMethodAttribute));
            if (attribute == null)
                throw new HttpException(404, "Unknown Ajax method " + methodName);
            switch (attribute.RequireSessionState)
            {
                case HttpSessionStateRequirement.ReadWrite: return new SessionMethodHandler(type, method);
                case HttpSessionStateRequirement.Read: return new ReadOnlySessionMethodHandler(type, method);
                default: return new MethodHandler(type, method);
            }
        }

        public void ReleaseHandler(IHttpHandler handler)
        {
        }
    }

    /// <summary>
    /// Calls one [AjaxMethod] with the arguments of the request and writes the JSON answer.
    /// </summary>
    internal class MethodHandler : IHttpHandler
    {
        private Type type;
        private MethodInfo method;

        public MethodHandler(Type type, MethodInfo method)
        {
            this.type = type;
            this.method = method;
        }

        public bool IsReusable
        {
            get { return false; }
        }

        public void ProcessRequest(HttpContext context)
        {
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            Dictionary<string, object> answer = new Dictionary<string, object>();
            answer["value"] = null;
            answer["error"] = null;
            try
            {
                string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                object[] values = body.Trim() == "" ? new object[0] : serializer.Deserialize<object[]>(body);
                ParameterInfo[] parameters = method.GetParameters();
                object[] arguments = new object[parameters.Length];
                for (int i = 0; i < parameters.Length; i++)
                {
                    Type parameterType = parameters[i].ParameterType;
                    object value = i < values.Length ? values[i] : null;
                    if (value == null)
                        arguments[i] = parameterType.IsValueType ? Activator.CreateInstance(parameterType) : null;
                    else if (parameterType == typeof(string) && !(value is string))
                        arguments[i] = Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
                    else
                        arguments[i] = serializer.ConvertToType(value, parameterType);
                }
                object instance = Activator.CreateInstance(type);
                // A page's Request, Response and Server are set only when its life cycle runs,
                // which it does not here; Mono's Page.SetContext sets them alone.
                MethodInfo setContext = instance is Page ? typeof(Page).GetMethod("SetContext", BindingFlags.Instance | BindingFlags.NonPublic, null, new Type[] { typeof(HttpContext) }, null) : null;
                if (setContext != null)
                    setContext.Invoke(instance, new object[] { context });
                answer["value"] = method.Invoke(instance, arguments);
            }
            catch (Exception ex)
            {
                Exception cause = ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex;
                answer["error"] = cause.Message;
            }
            context.Response.ContentType = "application/json";
            context.Response.ContentEncoding = Encoding.UTF8;
            context.Response.Write(serializer.Serialize(answer));
        }
    }

    internal class ReadOnlySessionMethodHandler : MethodHandler, IReadOnlySessionState
    {
        public ReadOnlySessionMethodHandler(Type type, MethodInfo method) : base(type, method)
        {
        }
    }

    internal class SessionMethodHandler : MethodHandler, IRequiresSessionState
    {
        public SessionMethodHandler(Type type, MethodInfo method) : base(type, method)
        {
        }
    }

    /// <summary>
    /// Writes the client proxy of one type, preceded by the shared call function.
    /// </summary>
    internal class ScriptHandler : IHttpHandler
    {
        private const string Core =
            "if(typeof AjaxStub=='undefined')AjaxStub={\n" +
            "invoke:function(u,m,n,a){\n" +
            " var cb=typeof a[n]=='function'?a[n]:null,x=new XMLHttpRequest();\n" +
            " function done(){var r;try{r=JSON.parse(x.responseText);}catch(e){r={value:null,error:'HTTP '+x.status+' '+x.statusText};}r.request=x;return r;}\n" +
            " x.open('POST',u+'?_method='+m,cb!=null);\n" +
            " x.setRequestHeader('Content-Type','application/json; charset=utf-8');\n" +
            " if(cb)x.onreadystatechange=function(){if(x.readyState==4)cb(done());};\n" +
            " x.send(JSON.stringify(Array.prototype.slice.call(a,0,n)));\n" +
            " return cb?null:done();},\n" +
            "ns:function(p,o){var s=p.split('.'),w=window;for(var i=0;i<s.length-1;i++)w=w[s[i]]=w[s[i]]||{};w[s[s.length-1]]=o;}};\n";

        private Type type;

        public ScriptHandler(Type type)
        {
            this.type = type;
        }

        public bool IsReusable
        {
            get { return false; }
        }

        public void ProcessRequest(HttpContext context)
        {
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            string url = serializer.Serialize(Utility.GetUrl(type));
            StringBuilder script = new StringBuilder(Core);
            script.Append("var ").Append(type.Name).Append("={");
            string separator = "";
            foreach (MethodInfo method in type.GetMethods())
            {
                if (Attribute.IsDefined(method, typeof(AjaxMethodAttribute)))
                {
                    script.Append(separator).Append(method.Name).Append(":function(){return AjaxStub.invoke(")
                        .Append(url).Append(",'").Append(method.Name).Append("',")
                        .Append(method.GetParameters().Length).Append(",arguments);}");
                    separator = ",\n";
                }
            }
            script.Append("};\nAjaxStub.ns('").Append(type.FullName).Append("',").Append(type.Name).Append(");\n");
            context.Response.ContentType = "text/javascript";
            context.Response.Write(script.ToString());
        }
    }
}
