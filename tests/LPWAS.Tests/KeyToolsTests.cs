/*
 * Drives the license web application over HTTP to check serial number creation, manual
 * activations, manual requests and additional keys. Each test logs in through Browser, opens a
 * page, calls its Ajax methods and posts the form, then checks the returned HTML and the rows
 * written, which it reads back through Db. The Ajax module choice has to come before the save,
 * because the saved form never names a module and the stored ModuleID still follows that choice.
 * Entry keys are made unique per run, so the shared database can be reused across runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace LPWAS.Tests {
    /// <summary>Serial numbers, manual activations, manual requests and additional keys through HTTP.</summary>
    public class KeyToolsTests {
        /// <summary>
        /// Five dash-separated groups of five characters each, drawn from A–Z and 2–9. For example,
        /// "ABCDE-FGH23-JKL45-MNP67-QRS89" matches, but a group that contains 0 or 1 does not.
        /// </summary>
        const string Key = "[A-Z2-9]{5}(-[A-Z2-9]{5}){4}";

        /// <summary>saves a manual activation (AK of MAIN) of a new entry key; returns the key</summary>
        static string SaveActivation(Browser b) {
            // "M" followed by 12 uppercase hex digits gives a key that is new in every run. The
            // first save therefore succeeds, and only a repeated save in the same test hits
            // "already exists".
            string key = "M" + Guid.NewGuid().ToString("N").Substring(0, 12).ToUpper();
            b.Get("LPWASManuallyActivation.aspx");
            b.PostBack("lbSave", new Dictionary<string, string> { { "tbEntrykey", key } });
            return key;
        }

        /// <summary>
        /// Posts the manual request form for the given entry key and returns the result page's
        /// HTML. Both tbInstCode and the hidden hfInstCodeInfo are filled here, so a valid key
        /// reaches the service and gets its keys.
        /// </summary>
        static string Request(Browser b, string key) {
            b.Get("LPWASManuallyRequests.aspx");
            return b.PostBack("lbSave", new Dictionary<string, string> { { "tbEntrykey", key }, { "tbCustomername", "Test Ltd" },
                { "ddlInstCodeType", "1" }, { "tbInstCode", "HW123456" }, { "hfInstCodeInfo", "AB123456" } });
        }

        [Fact]
        public void ThreeSerialNumbersAreStoredAsActivationsAndNegativeDaysRefused() {
            var b = Browser.LoggedIn();
            b.Get("LPWASCreateSerialnumber.aspx");
            // The module list is "|"-separated, with spaces URL-encoded as %20, and is followed by
            // "##Amount:". Choosing EXTRA afterwards answers "#Amount:".
            Assert.Equal("{\"value\":\"MAIN%20-%20Main%20module|EXTRA%20-%20Extra%20module##Amount:\",\"error\":null}",
                b.Ajax("LPWASInterface.LPWASCreateSerialnumber", "DetermineModules", "[\"DEMO\"]"));
            Assert.Contains("\"#Amount:\"", b.Ajax("LPWASInterface.LPWASCreateSerialnumber", "ModuleChange", "[\"DEMO\",\"EXTRA\"]"));
            // The same dictionary is reused for three saves. Only tbAdditionalDays changes between
            // the refused save and the accepted one, so the error message comes from that value
            // alone.
            var form = new Dictionary<string, string> { { "ddlNumberOfSNs", "3" }, { "tbAdditionalDays", "-1" }, { "tbMaxTries", "4" }, { "tbExternalID", "X1" } };
            b.PostBack("lbSave", form);
            Assert.Contains("'Additional days' must be greater than -1.", b.Html);

            form["tbAdditionalDays"] = "5";
            // The text of the lblKeys span is cut out, and every key-shaped run in it is
            // collected. Distinct makes sure a key shown twice still counts once toward the three.
            string keys = Regex.Match(b.PostBack("lbSave", form), "<span id=\"lblKeys\">(.*?)</span>").Groups[1].Value;
            string[] serials = Regex.Matches(keys, Key).Cast<Match>().Select(m => m.Value).Distinct().ToArray();
            Assert.Equal(3, serials.Length);
            foreach (string s in serials)
                Assert.Equal("EXTRA 2 4 X1 0", Db.Scalar("SELECT CONCAT(ModuleID, ' ', Keytype, ' ', MaxTries, ' ', ExternalID, ' ', Tries) FROM tblWASActivation WHERE Entrykey = @k", "@k", s));

            // an order file that can't be written is an error, not an empty key
            Directory.Delete(Path.Combine(SiteTests.Root, "web/pagecontent/UserDirectories", b.SessionID), true);
            // The save is repeated with valid input after the session's user directory is deleted,
            // so writing the order file is the only step that can fail.
            b.PostBack("lbSave", form);
            Assert.Contains("Creating the order file failed.", b.Html);
            // The error page's lblKeys span must not contain any key-shaped text.
            Assert.DoesNotMatch(Key, Regex.Match(b.Html, "<span id=\"lblKeys\">(.*?)</span>").Groups[1].Value);

            // a project without modules: the page still comes back after choosing it
            string projects = Path.Combine(SiteTests.Root, "web/App_Data/LPWASProjects.xml"), saved = File.ReadAllText(projects);
            try {
                // A project with no modules is spliced into the projects file just before its
                // closing tag. The finally block restores the saved text, so tests that follow see
                // the original project list.
                File.WriteAllText(projects, saved.Replace("</projects>", "\t<project id=\"NOMOD\" description=\"No modules\" generatorpath=\"bin/alg\" generatorapp=\"KeyGenerator.exe\" generatorconfig=\"../../App_Data/DEMO-generator.xml\" />\n</projects>"));
                // The page is opened in a new logged-in session only after the projects file has
                // been changed.
                var c = Browser.LoggedIn();
                c.Get("LPWASCreateSerialnumber.aspx");
                c.Ajax("LPWASInterface.LPWASCreateSerialnumber", "DetermineModules", "[\"NOMOD\"]");
                // The only assertion is that the result page still renders its lblKeys span after
                // saving with the module-less project.
                Assert.Contains("<span id=\"lblKeys\">", c.PostBack("lbSave", new Dictionary<string, string> { { "ddlProjects", "NOMOD" } }));
            } finally {
                File.WriteAllText(projects, saved);
            }
        }

        [Fact]
        public void ManualActivationIsSavedOnceAndSaveAndShowOpensIt() {
            var b = Browser.LoggedIn();
            string key = SaveActivation(b);
            Assert.Contains("Saved successfully.", b.Html);
            // A plain save stores the row for module MAIN with key type 1.
            Assert.Equal("MAIN 1", Db.Scalar("SELECT CONCAT(ModuleID, ' ', Keytype) FROM tblWASActivation WHERE Entrykey = @k", "@k", key));
            // No MaxTries was entered, so the column stays NULL (DBNull) rather than holding a
            // default number.
            Assert.Equal(DBNull.Value, Db.Act(key, "MaxTries"));
            b.PostBack("lbSave", new Dictionary<string, string> { { "tbEntrykey", key } });
            Assert.Contains("This key already exists.", b.Html);

            b.PostBack("ddlActivation", new Dictionary<string, string> { { "ddlActivation", "MA" } });
            b.Ajax("LPWASInterface.LPWASManuallyActivation", "ModuleChange", "[\"EXTRA\"]");
            string key2 = key + "B";
            // Appending "B" gives a second key that is not in the table yet. Unlike Additional
            // days on the serial number page, a Check licence days value of -1 is accepted and
            // stored unchanged.
            b.PostBack("lbSaveAndShow", new Dictionary<string, string> { { "tbEntrykey", key2 }, { "tbMaxTries", "5" }, { "tbCheckLicenceDays", "-1" } });
            Assert.Equal("EXTRA 2 5 -1", Db.Scalar("SELECT CONCAT(ModuleID, ' ', Keytype, ' ', MaxTries, ' ', CheckLicenceDays) FROM tblWASActivation WHERE Entrykey = @k", "@k", key2));
            // Save-and-show ends on the edit page, whose query string carries the new row's
            // idWASActivation, and that page shows the key.
            Assert.Contains("LPWASEditActivation.aspx?BrimeVikRF_idWASActivation=" + Db.Act(key2, "idWASActivation"), b.Url.ToString());
            Assert.Contains(key2, b.Html);

            // a session whose user name is empty gets the login page once
            Db.Scalar("UPDATE tblUser SET Username = '' WHERE Username = @u", "@u", Db.NewUser("pass123"));
            var e = new Browser();
            e.Login("", "pass123");
            Db.Scalar("DELETE FROM tblUser WHERE Username = ''");
            // Exactly one tbUsername field appears in the page, meaning the login form is rendered
            // a single time.
            Assert.Single(Regex.Matches(e.Get("LPWASManuallyActivation.aspx"), "id=\"tbUsername\""));
        }

        [Fact]
        public void ManualRequestShowsTheKeysOrTheServiceError() {
            var b = Browser.LoggedIn();
            string key = SaveActivation(b);
            string keys = Regex.Match(Request(b, key), "<span id=\"lblKeys\">(.*?)</span>").Groups[1].Value;
            // The whole span must be exactly one key.
            Assert.Matches("^" + Key + "$", keys);
            // Answering the request raised the activation's Tries from 0 to 1.
            Assert.Equal(1, Convert.ToInt32(Db.Act(key, "Tries")));
            // The key shown on the page must equal the SentKey stored in tblAnswer for this entry
            // key's request.
            Assert.Equal(keys, Db.Scalar("SELECT A.SentKey FROM tblAnswer A INNER JOIN tblWASRequest R ON A.idxWASRequest = R.idWASRequest WHERE R.TheKey = @k", "@k", key));
            // No tblToAcknowledge row may be linked to this request.
            Assert.Equal(0L, Convert.ToInt64(Db.Scalar("SELECT count(*) FROM tblToAcknowledge T INNER JOIN tblWASRequest R ON T.idxWASRequest = R.idWASRequest WHERE R.TheKey = @k", "@k", key)));

            // An unknown entry key (the saved key plus "X") comes back as the service's error
            // text, with its code in parentheses.
            Assert.Contains("The request failed: The entry key is unknown. (3003)", Request(b, key + "X"));
            // the project's check type 4 needs its code in the extra box too
            Assert.Contains("Not enough valid installation codes.", b.PostBack("lbSave", new Dictionary<string, string> { { "tbEntrykey", key }, { "tbCustomername", "Test Ltd" },
                { "tbInstCode", "HW123456" }, { "hfInstCodeInfo", "" } }));
        }

        [Fact]
        public void AdditionalKeyComesWithItsMailtoLink() {
            var b = Browser.LoggedIn();
            // The tools page links to the additional key page in lower case, and the test then
            // opens it by that same path.
            Assert.Contains("href=\"lpwascreateadditionalkey.aspx\"", b.Get("LPWASTools.aspx"));
            b.Get("lpwascreateadditionalkey.aspx");
            // The module list is followed by "#" and then a "|"-separated list.
            Assert.Contains("\"value\":\"MAIN%20-%20Main%20module|EXTRA%20-%20Extra%20module#1|2|3\"",
                b.Ajax("LPWASInterface.LPWASCreateAdditionalKey", "DetermineModules", "[\"DEMO\"]"));
            var form = new Dictionary<string, string> { { "tbRegistrationName", "Test Ltd" }, { "tbInstCode", "hw12" } };
            b.PostBack("lbSave", form);
            Assert.Contains("'Installation code' is not a valid installation code.", b.Html);

            form["tbInstCode"] = "hw123456";
            form["tbValidUntilDay"] = "2030-12-31";
            // This pattern only matches if the span holds exactly one key followed by <br/>.
            // Otherwise key stays "" and the next assertion fails.
            string key = Regex.Match(b.PostBack("lbSave", form), "<span id=\"lblKeys\">(" + Key + ")<br/></span>").Groups[1].Value;
            Assert.NotEqual("", key);
            // The mailto link carries a URL-encoded subject and a body that ends with the key and
            // %0D%0A. The "&" between them appears as &amp; because it sits inside an HTML
            // attribute.
            Assert.Contains("href=\"mailto:the.customer@company.example?subject=DEMO%3A%20Additional%20key&amp;body=Your%20additional%20key:%0A" + key + "%0D%0A\"", b.Html);
        }
    }
}
