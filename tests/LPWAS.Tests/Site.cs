using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Web.Security;

namespace LPWAS.Tests {
    /// <summary>
    /// A browser against the running site: keeps the session cookie and posts WebForms forms back
    /// with their hidden fields, as a browser does.
    /// </summary>
    public class Browser {
        public const string Root = "http://127.0.0.1:8080/";
        readonly HttpClient client;
        readonly CookieContainer cookies = new CookieContainer();
        public string Html = "";
        public Uri Url;

        public Browser() {
            client = new HttpClient(new HttpClientHandler { CookieContainer = cookies });
            client.Timeout = TimeSpan.FromMinutes(2);
        }

        public string Get(string path) {
            return Take(client.GetAsync(new Uri(new Uri(Root), path)).Result);
        }

        /// <summary>posts the page's form with its hidden fields, the given fields and the button</summary>
        public string Post(Dictionary<string, string> fields, string button = null) {
            var form = new Dictionary<string, string>();
            foreach (Match m in Regex.Matches(Html, "<input[^>]*>", RegexOptions.IgnoreCase)) {
                string type = Attr(m.Value, "type").ToLower(), name = Attr(m.Value, "name");
                if (name != "" && (type == "hidden" || type == "text" || type == "password"))
                    form[name] = WebUtility.HtmlDecode(Attr(m.Value, "value"));
            }
            foreach (Match m in Regex.Matches(Html, "<select[^>]*name=\"([^\"]+)\"[^>]*>(.*?)</select>", RegexOptions.Singleline | RegexOptions.IgnoreCase)) {
                Match o = Regex.Match(m.Groups[2].Value, "<option[^>]*selected[^>]*value=\"([^\"]*)\"|<option[^>]*value=\"([^\"]*)\"[^>]*selected", RegexOptions.IgnoreCase);
                if (o.Success) form[m.Groups[1].Value] = WebUtility.HtmlDecode(o.Groups[1].Value + o.Groups[2].Value);
            }
            // a browser drops the newline that opens a textarea's text
            foreach (Match m in Regex.Matches(Html, "<textarea[^>]*name=\"([^\"]+)\"[^>]*>(.*?)</textarea>", RegexOptions.Singleline | RegexOptions.IgnoreCase))
                form[m.Groups[1].Value] = WebUtility.HtmlDecode(Regex.Replace(m.Groups[2].Value, "^\r?\n", ""));
            foreach (var f in fields) form[f.Key] = f.Value;
            if (button != null) form[button] = "x";
            Match action = Regex.Match(Html, "<form[^>]*action=\"([^\"]*)\"", RegexOptions.IgnoreCase);
            var target = new Uri(Url, WebUtility.HtmlDecode(action.Groups[1].Value));
            return Take(client.PostAsync(target, new FormUrlEncodedContent(form)).Result);
        }

        /// <summary>the postback of a LinkButton or an AutoPostBack control</summary>
        public string PostBack(string eventTarget, Dictionary<string, string> fields = null) {
            var all = new Dictionary<string, string>(fields ?? new Dictionary<string, string>());
            all["__EVENTTARGET"] = eventTarget;
            all["__EVENTARGUMENT"] = "";
            return Post(all);
        }

        string Take(HttpResponseMessage r) {
            Url = r.RequestMessage.RequestUri;
            Html = r.Content.ReadAsStringAsync().Result;
            return Html;
        }

        /// <summary>calls an [AjaxMethod] as the page's script does; returns the JSON answer</summary>
        public string Ajax(string type, string method, string jsonArgs) {
            var uri = new Uri(new Uri(Root), "ajax/" + type + ",LPWASInterface.ashx?_method=" + method);
            return client.PostAsync(uri, new StringContent(jsonArgs, System.Text.Encoding.UTF8, "application/json")).Result.Content.ReadAsStringAsync().Result;
        }

        public string SessionID {
            get { return cookies.GetCookies(new Uri(Root))["ASP.NET_SessionId"].Value; }
        }

        static string Attr(string tag, string name) {
            Match m = Regex.Match(tag, "\\s" + name + "=\"([^\"]*)\"", RegexOptions.IgnoreCase);
            return m.Success ? m.Groups[1].Value : "";
        }

        /// <summary>a browser logged in as a new user with every right</summary>
        public static Browser LoggedIn() {
            var b = new Browser();
            b.Login(Db.NewUser("pass123"), "pass123");
            return b;
        }

        /// <summary>logs in and lands on the page the login leads to</summary>
        public string Login(string user, string password) {
            Get("Login.aspx");
            return Post(new Dictionary<string, string> { { "tbUsername", user }, { "tbPassword", password } }, "Login");
        }
    }

    /// <summary>The test database behind the site, through the SQL Server stand-in.</summary>
    public static class Db {
        public const string Conn = "Data Source=127.0.0.1,1433;Initial Catalog=lpwas;User ID=lpwas;Password=lpwas";

        public static object Scalar(string sql, params object[] nameValues) {
            using (var c = new SqlConnection(Conn)) {
                c.Open();
                var cmd = new SqlCommand(sql, c);
                for (int i = 0; i < nameValues.Length; i += 2) cmd.Parameters.AddWithValue((string)nameValues[i], nameValues[i + 1]);
                return cmd.ExecuteScalar();
            }
        }

        /// <summary>a column of the activation of the entry key</summary>
        public static object Act(string key, string column) {
            return Scalar("SELECT " + column + " FROM tblWASActivation WHERE Entrykey = @k", "@k", key);
        }

        /// <summary>a new user with every right and the given password; returns his name</summary>
        public static string NewUser(string password, bool active = true, bool changePassword = false) {
            string name = "u" + Guid.NewGuid().ToString("N").Substring(0, 8);
            Scalar("INSERT INTO tblUser (Username, Password, Firstname, Lastname, Alias, email, IsAdministrator, ViewAndModify, Tools, IsActive, ChangePassword, CreateKeys, Reports, Language, DateFormat, GridRowCount, DefaultProject) " +
                "VALUES (@u, @p, 'Test', @u, @u, @m, 1, 1, 1, @a, @c, 1, 1, 'en', 'DD/MM/YYYY', 20, 'DEMO')",
                "@u", name, "@p", password == "" ? "" : FormsAuthentication.HashPasswordForStoringInConfigFile(password, "sha1"),
                "@m", name + "@example.com", "@a", active, "@c", changePassword);
            return name;
        }
    }
}
