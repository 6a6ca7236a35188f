/*
 * Exercises the site's login, password change, password mail, logout, tools list, sidebar state
 * and application start through Browser, checking pages and database rows via Db. Some tests also
 * read files that the running site and its SMTP sink write under Root, three folders above the
 * test binaries. Most tests make a fresh user with Db.NewUser. The first test instead logs in as
 * supervisor with an empty password and expects to be sent to the password change page.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace LPWAS.Tests {
    /// <summary>Login, passwords, the reports and tools lists and the frame, through HTTP.</summary>
    public class SiteTests {
        /// <summary>
        /// Three levels up from the test binaries' folder; the web folder and .run/smtp.log are
        /// found under it.
        /// </summary>
        public static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../.."));

        [Fact]
        public void SupervisorMustSetAPasswordAtFirstLogin() {
            var b = new Browser();
            // An empty password leads to the change page rather than to the reports.
            b.Login("supervisor", "");
            Assert.Contains("LPWASChangePassword.aspx", b.Url.ToString());
            var pwd = new Dictionary<string, string> { { "TextBoxOldPassword", "" }, { "TextBoxNewPassword", "abcd" }, { "TextBoxRepetition", "abcd" } };
            // The four-character password is refused with the length message. secret1 is then
            // saved, and ChangePassword is cleared.
            b.PostBack("lbSave", pwd);
            Assert.Contains("at least 5 characters", b.Html);
            pwd["TextBoxNewPassword"] = pwd["TextBoxRepetition"] = "secret1";
            b.PostBack("lbSave", pwd);
            Assert.Equal(false, Db.Scalar("SELECT ChangePassword FROM tblUser WHERE Username='supervisor'"));

            var c = new Browser();
            c.Login("supervisor", "secret1");
            // A fresh browser using the new password lands on the reports page.
            Assert.EndsWith("LPWASReports.aspx", c.Url.AbsolutePath);
            Assert.Contains("openreport=activation", c.Html);
            // After SetProjectName through the Ajax handler, reloading the reports page shows DEMO
            // as the selected option.
            c.Ajax("LPWASInterface.LPWASReports", "SetProjectName", "[\"DEMO\"]");
            c.Get("LPWASReports.aspx");
            Assert.Matches("<option selected=\"selected\" value=\"DEMO\"", c.Html);
        }

        [Fact]
        public void WrongPasswordAndInactiveUserAreRefused() {
            string user = Db.NewUser("right12");
            var b = new Browser();
            // A wrong password gives the wrong user name or password message. An inactive user
            // gets Access denied and stays on Login.aspx.
            b.Login(user, "wrong12");
            Assert.Contains("wrong user name or password", b.Html);
            string inactive = Db.NewUser("right12", active: false);
            b.Login(inactive, "right12");
            Assert.Contains("Access denied", b.Html);
            Assert.EndsWith("Login.aspx", b.Url.AbsolutePath);

            // no stored password: in only with an empty one, to set it
            string unset = Db.NewUser("");
            // With Password NULL, a non-empty password is refused. An empty one leads to the
            // change page and sets LastLogin, and saving then stores a password string.
            Db.Scalar("UPDATE tblUser SET Password = NULL WHERE Username = @u", "@u", unset);
            b.Login(unset, "any1234");
            Assert.Contains("wrong user name or password", b.Html);
            b.Login(unset, "");
            Assert.Contains("LPWASChangePassword.aspx", b.Url.ToString());
            Assert.IsType<DateTime>(Db.Scalar("SELECT LastLogin FROM tblUser WHERE Username = @u", "@u", unset));
            b.PostBack("lbSave", new Dictionary<string, string> { { "TextBoxOldPassword", "" }, { "TextBoxNewPassword", "secret1" }, { "TextBoxRepetition", "secret1" } });
            Assert.IsType<string>(Db.Scalar("SELECT Password FROM tblUser WHERE Username = @u", "@u", unset));
        }

        [Fact]
        public void ForgottenPasswordIsMailedAndLogsIn() {
            string user = Db.NewUser("old1234");
            var b = new Browser();
            b.Get("Login.aspx");
            b.PostBack("lbRequestPassword", new Dictionary<string, string> { { "tbEmail", user + "@example.com" } });
            Assert.Contains("A new password has been sent", b.Html);
            string mail = Mails().Last(m => m.Contains(user + "@example.com"));
            // The mailed password is the word after "your new password:", and it must be 10
            // characters long.
            string password = Regex.Match(mail, "your new password:\\s*(\\w+)").Groups[1].Value;
            Assert.Equal(10, password.Length);
            var c = new Browser();
            c.Login(user, password);
            Assert.EndsWith("LPWASReports.aspx", c.Url.AbsolutePath);
        }

        /// <summary>the mails the SMTP sink received, bodies decoded</summary>
        public static List<string> Mails() {
            string log = File.ReadAllText(Path.Combine(Root, ".run/smtp.log"));
            var mails = new List<string>();
            // The log separates messages with dashed MESSAGE FOLLOWS lines. Each chunk counts as
            // one mail, including any text before the first separator.
            foreach (string m in Regex.Split(log, "-+ MESSAGE FOLLOWS -+")) {
                string text = m;
                // Base64 parts are decoded as UTF-8 and appended to the raw chunk, so a search
                // finds text whether it was sent encoded or plain.
                foreach (Match b64 in Regex.Matches(m, "Content-Transfer-Encoding: base64.*?\\n\\r?\\n([A-Za-z0-9+/=\\s]+)", RegexOptions.Singleline))
                    text += Encoding.UTF8.GetString(Convert.FromBase64String(Regex.Replace(b64.Groups[1].Value, "\\s", "")));
                mails.Add(text);
            }
            return mails;
        }

        [Fact]
        public void LogoutRemovesTheSessionsDirectory() {
            var b = new Browser();
            b.Login(Db.NewUser("pass123"), "pass123");
            // Each session has a folder named by its session ID under
            // web/pagecontent/UserDirectories.
            string dir = Path.Combine(Root, "web/pagecontent/UserDirectories", b.SessionID);
            Assert.True(Directory.Exists(dir));
            b.PostBack("tabs$lbLogout");
            // The folder may be removed after the postback returns, so this polls every 250 ms for
            // up to 20 × 250 = 5000 ms.
            for (int i = 0; i < 20 && Directory.Exists(dir); i++) Thread.Sleep(250);
            Assert.False(Directory.Exists(dir));
        }

        [Fact]
        public void WorkerIsCreatedAtApplicationStart() {
            // Any request brings the application up; the log must then report the worker with one
            // project.
            new Browser().Get("Login.aspx");
            string log;
            // ReadWrite sharing lets the file be read while the site still holds it open for
            // writing.
            using (var s = new FileStream(Path.Combine(Root, "web/logs/lpws.log"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                log = new StreamReader(s).ReadToEnd();
            Assert.Contains("WSWorker created with 1 project(s)", log);
        }

        [Fact]
        public void ToolsListsWhatTheUserMayUse() {
            string user = Db.NewUser("pass123");
            // Without the Tools and administrator rights the page shows Access denied. It still
            // links to serial number creation, but not to import or user management.
            Db.Scalar("UPDATE tblUser SET Tools = 0, IsAdministrator = 0 WHERE Username = @u", "@u", user);
            var b = new Browser();
            b.Login(user, "pass123");
            b.Get("LPWASTools.aspx?access=denied");
            Assert.Contains("Access denied", b.Html);
            Assert.Contains("href=\"LPWASCreateSerialnumber.aspx\"", b.Html);
            Assert.DoesNotContain("href=\"LPWASImport.aspx\"", b.Html);
            Assert.DoesNotContain("href=\"LPWASManageUsers.aspx\"", b.Html);
        }

        [Fact]
        public void CollapsedSidebarIsRemembered() {
            var b = new Browser();
            // The page after login shows the menu. After ShowSideBar with false, reloading the
            // same address shows menuhidden instead.
            string user = Db.NewUser("pass123", changePassword: true);
            b.Login(user, "pass123");
            Assert.Contains("class=\"menu\"", b.Html);
            b.Ajax("LPWASInterface.LPWASAjaxHandler", "ShowSideBar", "[\"false\"]");
            b.Get(b.Url.PathAndQuery);
            Assert.Contains("class=\"menuhidden\"", b.Html);
        }
    }
}
