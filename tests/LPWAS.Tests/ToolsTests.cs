/*
 * Runs the Tools pages of the site through HTTP: CSV import, application restart, log file
 * download, backup download, licence information and info boxes. Helpers find the site's files
 * under SiteTests.Root/web. Log and WaitForWorker count "creating WSWorker" lines in the site's
 * log to tell when the application has started again. Tests that change App_Data/local.config
 * restore its old text and restart once more in finally, so later tests see the usual settings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace LPWAS.Tests {
    /// <summary>The Tools jobs through HTTP: import, restart, log file, backup, info boxes.</summary>
    public class ToolsTests {
        /// <summary>
        /// Path of a file under the site's web folder.
        /// </summary>
        static string Web(string path) { return Path.Combine(SiteTests.Root, "web", path); }

        /// <summary>posts the import form as a browser does (multipart, with the file); returns the page</summary>
        static string Import(Browser b, string type, string csv) {
            // The import needs a multipart post with a file, which Browser.Post cannot send
            // because it url-encodes, so the hidden fields are copied from the page here.
            var form = new MultipartFormDataContent();
            // Only hidden inputs written with type, then name, then value match this pattern.
            foreach (Match m in Regex.Matches(b.Html, "<input type=\"hidden\" name=\"([^\"]+)\"[^>]*value=\"([^\"]*)\""))
                form.Add(new StringContent(WebUtility.HtmlDecode(m.Groups[2].Value)), m.Groups[1].Value);
            form.Add(new StringContent("DEMO"), "ddlProjects");
            form.Add(new StringContent(type), "ddlImporttype");
            form.Add(new StringContent("x"), "ButtonStartImport");
            var file = new ByteArrayContent(Encoding.UTF8.GetBytes(csv ?? ""));
            // A null csv sends an empty file part with an empty file name, which the page answers
            // with "Select a file".
            file.Headers.Add("Content-Disposition", "form-data; name=\"uploadCSV\"; filename=\"" + (csv == null ? "" : "keys.csv") + "\"");
            form.Add(file);
            // A separate client carries only the browser's session cookie. Its answer is not
            // stored in b, so b.Html stays the import page for the next Import.
            var cookies = new CookieContainer();
            cookies.Add(new Uri(Browser.Root), new Cookie("ASP.NET_SessionId", b.SessionID));
            using (var c = new HttpClient(new HttpClientHandler { CookieContainer = cookies }))
                return c.PostAsync(Browser.Root + "LPWASImport.aspx", form).Result.Content.ReadAsStringAsync().Result;
        }

        static string Log() {
            // ReadWrite sharing lets the log be read while the site has it open.
            using (var s = new FileStream(Web("logs/lpws.log"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                return new StreamReader(s).ReadToEnd();
        }

        /// <summary>waits until the log holds more workers than before, and returns their count</summary>
        static int WaitForWorker(int before) {
            // Polls once a second for up to 30 passes. Each pass requests Login.aspx so that the
            // restarting application receives a request.
            for (int i = 0; i < 30 && Regex.Matches(Log(), "creating WSWorker").Count == before; i++) {
                Thread.Sleep(1000);
                new Browser().Get("Login.aspx");
            }
            return Regex.Matches(Log(), "creating WSWorker").Count;
        }

        /// <summary>starts the application again, as a change of web.config does, and waits for it</summary>
        static void Restart() {
            int before = Regex.Matches(Log(), "creating WSWorker").Count;
            // Touching web.config's write time makes ASP.NET restart the application; the worker
            // count in the log then shows when it is back.
            File.SetLastWriteTime(Web("web.config"), DateTime.Now);
            WaitForWorker(before);
        }

        [Fact]
        public void ImportStoresKeysAndListsTheDuplicateInErrorsCsv() {
            var b = Browser.LoggedIn();
            b.Get("LPWASImport.aspx");
            Assert.Contains("Select a file", Import(b, "key", null));
            string k1 = "K" + Guid.NewGuid().ToString("N"), k2 = "K" + Guid.NewGuid().ToString("N");
            // a ProjectName column must not shift the cells after it
            string html = Import(b, "key", "ProjectName;EntryKey;IsLocked;MaxTries\nX;" + k1 + ";yes;7\nX;" + k2 + ";no;\nX;" + k1 + ";no;5\n");
            Assert.Contains("2 entries imported&nbsp;&nbsp;1 errors", html);
            // The project stored is DEMO from the form, not the X from the ProjectName column.
            Assert.Equal("DEMO 1 1 7", Db.Scalar("SELECT CONCAT(Projectname, ' ', Keytype, ' ', IsLocked, ' ', MaxTries) FROM tblWASActivation WHERE Entrykey = @k", "@k", k1));
            Assert.Equal(3, Db.Scalar("SELECT MaxTries FROM tblWASActivation WHERE Entrykey = @k", "@k", k2));
            // A fresh browser fetches the errors file by its link. The file repeats the header
            // plus an Errors column, followed by the refused row and its reason.
            string errors = new Browser().Get(Regex.Match(html, "href=\"([^\"]*errors.csv)\"").Groups[1].Value);
            Assert.Equal("ProjectName;EntryKey;IsLocked;MaxTries;Errors\nX;" + k1 + ";no;5;The entry already exists.\n", errors);
            // an empty cell of a column the import does not know
            Assert.Contains("1 entries imported&nbsp;&nbsp;0 errors", Import(b, "key", "EntryKey;Notice\nK" + Guid.NewGuid().ToString("N") + ";\n"));

            // an export folder set without its closing backslash is still the folder of the link
            string local = Web("App_Data/local.config"), config = File.ReadAllText(local);
            try {
                // Adds exportpath with backslashes and no closing backslash. The link must still
                // be exports/errors.csv.
                File.WriteAllText(local, config.Replace("</appSettings>", "\t<add key=\"exportpath\" value=\"" + Web("exports").Replace('/', '\\') + "\" />\n</appSettings>"));
                // Settings are read when the application starts, so the site is restarted before a
                // fresh login.
                Restart();
                b = Browser.LoggedIn();
                b.Get("LPWASImport.aspx");
                Assert.Contains("href=\"exports/errors.csv\"", Import(b, "key", "EntryKey\n" + k1 + "\n"));
            } finally {
                // The original config is written back and the site restarted even when an
                // assertion fails.
                File.WriteAllText(local, config);
                Restart();
            }
        }

        [Fact]
        public void ImportRefusesBadRowsAndModulesWithoutModuleID() {
            var b = Browser.LoggedIn();
            b.Get("LPWASImport.aspx");
            string k = "K" + Guid.NewGuid().ToString("N");
            // A module import row with an empty ModuleID is refused with this message.
            Assert.Contains("No entry key or module ID found", Import(b, "module", "EntryKey;ModuleID\n" + k + ";\n"));
            // Three bad rows: a non yes/no IsLocked, an empty EntryKey, and a value in an unknown
            // column. The LIKE count over k's prefix then checks that none was stored.
            string html = Import(b, "key", "EntryKey;IsLocked;Colour\n" + k + ";maybe;\n;no;\n" + k + "x;no;red\n");
            Assert.Contains("0 entries imported&nbsp;&nbsp;3 errors", html);
            string errors = File.ReadAllText(Web("exports/errors.csv"));
            Assert.Contains(k + ";maybe;;'IsLocked' is not a valid yes/no value.", errors);
            Assert.Contains(";no;;Please fill in 'EntryKey'.", errors);
            Assert.Contains(k + "x;no;red;Unknown column.", errors);
            Assert.Equal(0L, Convert.ToInt64(Db.Scalar("SELECT COUNT(*) FROM tblWASActivation WHERE Entrykey LIKE @k", "@k", k + "%")));
        }

        [Fact]
        public void RestartCreatesTheWorkerAgain() {
            var b = Browser.LoggedIn();
            int before = Regex.Matches(Log(), "creating WSWorker").Count;
            b.Get("LPWASRestartService.aspx");
            // The restart button switches whether bin/lpwas.rs exists, and the log must then show
            // exactly one more worker.
            bool marker = File.Exists(Web("bin/lpwas.rs"));
            b.Post(new Dictionary<string, string>(), "ButtonRestart");
            Assert.NotEqual(marker, File.Exists(Web("bin/lpwas.rs")));
            Assert.Equal(before + 1, WaitForWorker(before));
        }

        [Fact]
        public void LogFileIsDownloadedAndItsCopyRemoved() {
            var b = Browser.LoggedIn();
            // The log arrives as the body of this response.
            string log = b.Get("LPWASTools.aspx?action=logfile");
            Assert.Contains("creating WSWorker", log);
            // the copy is for the user who asked, not at a URL for anyone
            Assert.DoesNotContain("creating WSWorker", new Browser().Get("lpwslfdwn.txt"));
            // Browsers without a session get no log text, whether they ask for the copy's name at
            // the root, the copy in logs, or the log itself.
            Assert.DoesNotContain("creating WSWorker", new Browser().Get("logs/lpwslfdwn.txt"));
            Assert.DoesNotContain("creating WSWorker", new Browser().Get("logs/lpws.log"));
            b.Get("LPWASTools.aspx");
            // The cleanup action removes the copy logs/lpwslfdwn.txt.
            b.Post(new Dictionary<string, string> { { "TextBoxAction", "cleanup" } });
            Assert.False(File.Exists(Web("logs/lpwslfdwn.txt")));

            // a user without the tools right does not get the log
            string user = Db.NewUser("pass123");
            // Only Tools is cleared; the same request then shows Access denied and no log.
            Db.Scalar("UPDATE tblUser SET Tools = 0 WHERE Username = @u", "@u", user);
            var c = new Browser();
            c.Login(user, "pass123");
            Assert.DoesNotContain("creating WSWorker", c.Get("LPWASTools.aspx?action=logfile"));
            Assert.Contains("Access denied.", c.Html);
        }

        [Fact]
        public void NewestBackupIsDownloaded() {
            string older = Web("backup/" + Guid.NewGuid().ToString("N") + ".bak"), newest = Web("backup/" + Guid.NewGuid().ToString("N") + ".bak");
            File.WriteAllText(older, "older");
            File.WriteAllText(newest, "newest");
            // An hour ahead, this file is the newest by write time. It must be served from a URL
            // that ends in its own name under /backup/.
            File.SetLastWriteTime(newest, DateTime.Now.AddHours(1));
            try {
                var b = Browser.LoggedIn();
                Assert.Equal("newest", b.Get("LPWASTools.aspx?action=backup"));
                Assert.EndsWith("/backup/" + Path.GetFileName(newest), b.Url.AbsolutePath);
            } finally {
                // Both files are removed even if an assertion fails.
                File.Delete(older);
                File.Delete(newest);
            }
        }

        [Fact]
        public void LicenceInformationShowsWhatHoldsTheKey() {
            string key = "LI" + Guid.NewGuid().ToString("N").Substring(0, 10).ToUpper();
            // A locked module-activation key with MaxTries left unset, whose one request has an
            // answer that sent key-SENT. The page shows 3 as its max tries.
            Db.Scalar("INSERT INTO tblWASActivation (Projectname, ModuleID, Keytype, Entrykey, IsLocked, Tries, CheckLicenceDays) VALUES ('DEMO', 'MAIN', 2, @k, 1, 1, 30)", "@k", key);
            Db.Scalar("INSERT INTO tblWASRequest (Projectname, TheKey, Customername, ModuleID, RequestTime, Requesttype, Result) VALUES ('DEMO', @k, 'LI Ltd', 'MAIN', getdate(), 2, 0)", "@k", key);
            Db.Scalar("INSERT INTO tblAnswer (idxWASRequest, SentKey) VALUES ((SELECT idWASRequest FROM tblWASRequest WHERE TheKey = @k), @s)", "@k", key, "@s", key + "-SENT");
            var b = Browser.LoggedIn();
            b.Get("LPWASLicenceInformation.aspx");
            // The entry key shows its activation data but no request type. The sent key shows
            // Requesttype 2 as lock application along with the entry key, and any other key gets
            // the not-found text.
            b.Post(new Dictionary<string, string> { { "tbKey", key } }, "btnAnalyseKey");
            Assert.Contains("Key type:</td><td>Module activation</td>", b.Html);
            Assert.Contains("Locked:</td><td>yes</td>", b.Html);
            Assert.Contains("Max tries:</td><td>3</td>", b.Html);
            Assert.DoesNotContain("Request type:", b.Html);
            b.Post(new Dictionary<string, string> { { "tbKey", key + "-SENT" } }, "btnAnalyseKey");
            Assert.Contains("Request type:</td><td>lock application</td>", b.Html);
            Assert.Contains("Key:</td><td>" + key + "</td>", b.Html);
            b.Post(new Dictionary<string, string> { { "tbKey", "NO-" + key } }, "btnAnalyseKey");
            Assert.Contains("This key is neither an entry key nor a key the service issued.", b.Html);
        }

        [Fact]
        public void ToolsInfoBoxesShowTheirTexts() {
            var b = Browser.LoggedIn();
            // The tools page registers the Ajax proxy for LPWASTools.
            Assert.Contains("ajax/LPWASInterface.LPWASTools,LPWASInterface.ashx", b.Get("LPWASTools.aspx"));
            // XML4Link answers with JSON whose value is the path of an info box page; that page is
            // fetched and its header and detail cells are checked.
            string path = Regex.Match(b.Ajax("LPWASInterface.LPWASTools", "XML4Link", "[\"Logfile\"]"), "\"value\":\"([^\"]+)\"").Groups[1].Value;
            string box = b.Get(path);
            Assert.Contains("<td id='InfoBoxHeader'>Log file</td>", box);
            Assert.Contains("<td colspan='2' id='InfoBoxDetail'>Download the log file of the site and the web service.</td>", box);
            // An unknown link name gives an empty value.
            Assert.Contains("\"value\":\"\"", b.Ajax("LPWASInterface.LPWASTools", "XML4Link", "[\"Unknown\"]"));
        }
    }
}
