/*
 * Tests the View & Modify pages over HTTP by inserting activations, requests, history rows,
 * answers, installation codes and licence values straight into the database, then logging in a
 * fresh user and reading the pages. Each test tags its keys and names with a random string so it
 * finds its own rows among any others. User fixes the grid columns and rows per page before the
 * login, Event and PostBackLink replay the __doPostBack calls the pages render, and each postback
 * acts on the page the Browser loaded last.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace LPWAS.Tests {
    /// <summary>View &amp; Modify: the activation and request grids, the info box, the activation and
    /// request pages and the licence view, through HTTP.</summary>
    public class ViewAndModifyTests {
        /// <summary>
        /// Eight hex characters of a new GUID keep each test's keys and names apart from other
        /// rows.
        /// </summary>
        static string Tag() { return Guid.NewGuid().ToString("N").Substring(0, 8); }

        static int Insert(string sql, params object[] nameValues) {
            // SELECT SCOPE_IDENTITY() is appended so the same batch returns the new row's
            // identity; nameValues alternates parameter names and values.
            return Convert.ToInt32(Db.Scalar(sql + "; SELECT SCOPE_IDENTITY()", nameValues));
        }

        static int NewActivation(string key, int keyType = 1, int tries = 0) {
            // Notice starts equal to the key, so a later test can see whether saving changed it.
            return Insert("INSERT INTO tblWASActivation (Projectname, ModuleID, Keytype, Entrykey, Tries, Notice) VALUES ('DEMO', 'MAIN', @t, @k, @n, @k)",
                "@t", keyType, "@k", key, "@n", tries);
        }

        /// <summary>a request of the activation with its history row; returns the request's id</summary>
        static int NewRequest(int activation, string customer, int type = 1, int result = 0, int historyResult = 0) {
            // The customer string goes into both TheKey and Customername; result is stored on the
            // request, and historyResult on the tblHistory row below.
            int id = Insert("INSERT INTO tblWASRequest (Projectname, LicenceID, eMail, TheKey, Customername, ModuleID, RequestTime, Requesttype, Result) VALUES ('DEMO', '1F', 'c@example.com', @c, @c, 'MAIN', getdate(), @t, @r)",
                "@c", customer, "@t", type, "@r", result);
            // The active history row ties the request to the activation.
            Db.Scalar("INSERT INTO tblHistory (idxWASRequest, idxWASActivation, Result, Active) VALUES (@q, @a, @r, 1)", "@q", id, "@a", activation, "@r", historyResult);
            return id;
        }

        /// <summary>a browser logged in as a new user with these grid columns and rows per page</summary>
        static Browser User(string activationFields, string requestFields, int rows = 20) {
            string user = Db.NewUser("pass123");
            // Display fields are stored as semicolon-separated lists, and rows becomes
            // GridRowCount; all are set before the login.
            Db.Scalar("UPDATE tblUser SET DisplayFieldsWASActivation = @a, DisplayFieldsWASRequest = @r, GridRowCount = @n WHERE Username = @u",
                "@a", activationFields, "@r", requestFields, "@n", rows, "@u", user);
            var b = new Browser();
            b.Login(user, "pass123");
            return b;
        }

        static string Event(Browser b, string target, string argument) {
            return b.Post(new Dictionary<string, string> { { "__EVENTTARGET", target }, { "__EVENTARGUMENT", argument } });
        }

        /// <summary>the target and argument of the first postback link whose argument or target matches</summary>
        static string[] PostBackLink(string html, string pattern) {
            // Entities are decoded first so &#39; becomes the quote the pattern needs; target and
            // argument are joined by a space, so the pattern may hit either.
            foreach (Match m in Regex.Matches(WebUtility.HtmlDecode(html), @"__doPostBack\('([^']+)','([^']*)'\)"))
                if (Regex.IsMatch(m.Groups[1].Value + " " + m.Groups[2].Value, pattern))
                    return new[] { m.Groups[1].Value, m.Groups[2].Value };
            // The message carries the page HTML so a failing test shows what was rendered.
            throw new Exception("no postback link " + pattern + " in " + html);
        }

        [Fact]
        public void GridsListSortAndPage() {
            string tag = Tag();
            // '~' sorts after letters and digits: sorted twice (descending) these rows come first
            int a1 = NewActivation("~" + tag + "1"), a2 = NewActivation("~" + tag + "2");
            NewActivation("~" + tag + "3");
            // Two rows per page: in descending order the first page holds keys 3 and 2, and key 1
            // falls to page 2.
            var b = User("39;46", "38;69", 2);
            b.Get("LPWASViewAndModify.aspx?showgrid=activations");
            Assert.Contains("Licence activations", b.Html);
            Assert.Contains("LPWASEditActivation.aspx?BrimeVikRF_idWASActivation=", b.Html);
            Event(b, "GridViewViewAndModify", "Sort$Entrykey");
            Event(b, "GridViewViewAndModify", "Sort$Entrykey");
            Assert.True(b.Html.IndexOf("~" + tag + "3") < b.Html.IndexOf("~" + tag + "2"), b.Html);
            Assert.DoesNotContain("~" + tag + "1", b.Html);
            Event(b, "GridViewViewAndModify", "Page$2");
            // Links on page 2 carry PI=1; &amp; is undone before the search.
            Assert.Contains("BrimeVikRF_idWASActivation=" + a1 + "&PI=1", b.Html.Replace("&amp;", "&"));
            Assert.DoesNotContain("~" + tag + "2", b.Html);

            // the translated result with its history's result, taken from the row on page 2
            NewRequest(a1, "~" + tag + "c");
            NewRequest(a1, "~" + tag + "b");
            // Only this request has result 3009 and history result 101, and its row is expected to
            // read pending / rolled back.
            NewRequest(a2, "~" + tag + "a", 1, 3009, 101);
            b.Get("LPWASViewAndModify.aspx?showgrid=requests");
            Assert.Contains("Licence requests", b.Html);
            Event(b, "GridViewViewAndModify", "Sort$Customername");
            Event(b, "GridViewViewAndModify", "Sort$Customername");
            Assert.Contains("~" + tag + "c", b.Html);
            Event(b, "GridViewViewAndModify", "Page$2");
            // \s* allows whitespace between the link and the next cell.
            Assert.Matches("~" + tag + "a</a>\\s*</td>\\s*<td>pending / rolled back</td>", b.Html);
        }

        [Fact]
        public void InfoBoxShowsTheFieldsTheGridDoesNot() {
            string key = "IB" + Tag();
            // Four tries on an activation whose grid shows a single column, so Tries only appears
            // in the info box.
            int act = NewActivation(key, 1, 4);
            int req = NewRequest(act, key, 1, 3009, 0);
            var b = User("39", "38;69");
            b.Get("LPWASViewAndModify.aspx?showgrid=activations");
            // Single quotes become &#39; so either encoding of the onmouseover handler matches.
            Assert.Contains("onmouseover=\"ShowInfoBox(&#39;InfoBoxPlaceholder&#39;, this)\"", b.Html.Replace("'", "&#39;"));

            // The Ajax call builds an XML file for the row's edit URL and returns its path as the
            // JSON value: the session's folder, then A and the activation id.
            string file = Regex.Match(b.Ajax("LPWASInterface.LPWASAjaxHandler", "CreateXML4InfoBox",
                "[\"" + Browser.Root + "LPWASEditActivation.aspx?BrimeVikRF_idWASActivation=" + act + "&PI=0\", \"\"]"), "\"value\":\"([^\"]+)\"").Groups[1].Value;
            Assert.Equal("pagecontent/UserDirectories/" + b.SessionID + "/A" + act + ".xml", file);
            string box = b.Get(file);
            Assert.Contains("<td>Tries:</td>", box);
            Assert.Contains("<td>4</td>", box);
            Assert.Contains("<td>Notice:</td>", box);
            Assert.DoesNotContain("<td>Key:</td>", box);

            file = Regex.Match(b.Ajax("LPWASInterface.LPWASAjaxHandler", "CreateXML4InfoBox",
                "[\"" + Browser.Root + "LPWASEditRequest.aspx?BrimeVikRF_idWASRequest=" + req + "&PI=0\", \"\"]"), "\"value\":\"([^\"]+)\"").Groups[1].Value;
            // For the request, Key is expected in the box while Customer name and Result are not,
            // in line with the test's name.
            box = b.Get(file);
            Assert.Contains("<td>Key:</td>", box);
            Assert.DoesNotContain("<td>Customer name:</td>", box);
            Assert.DoesNotContain("<td>Result:</td>", box);
        }

        [Fact]
        public void ActivationIsLockedAndItsMaxTriesChanged() {
            string key = "EA" + Tag();
            int act = NewActivation(key);
            var b = User("39", "38");
            b.Get("LPWASEditActivation.aspx?BrimeVikRF_idWASActivation=" + act + "&PI=0");
            Assert.Contains(key, b.Html);
            // its licence view link, though no licence value is set
            b.Get(Regex.Match(b.Html, "LicenseView.aspx\\?id=\\d+").Value);
            Assert.Contains("lblLVSNameTxt\"></span>", b.Html);
            // The edit page is loaded again so the save posts back on it, not on the licence view.
            b.Get("LPWASEditActivation.aspx?BrimeVikRF_idWASActivation=" + act + "&PI=0");
            // A non-numeric max tries stops the save, so IsLocked stays false despite the ticked
            // box.
            b.PostBack("lbSave", new Dictionary<string, string> { { "tbMaxTries", "abc" }, { "chkIsLocked", "on" } });
            Assert.Contains("'Max tries' is not a valid integer.", b.Html);
            Assert.Equal(false, Db.Scalar("SELECT IsLocked FROM tblWASActivation WHERE idWASActivation = @a", "@a", act));

            // A valid save stores both values and returns to the activations grid.
            b.PostBack("lbSave", new Dictionary<string, string> { { "tbMaxTries", "7" }, { "chkIsLocked", "on" } });
            Assert.Contains("Licence activations", b.Html);
            Assert.Equal(7, Db.Scalar("SELECT MaxTries FROM tblWASActivation WHERE idWASActivation = @a", "@a", act));
            Assert.Equal(true, Db.Scalar("SELECT IsLocked FROM tblWASActivation WHERE idWASActivation = @a", "@a", act));
        }

        [Fact]
        public void CheckedDeactivationIsDeactivated() {
            string key = "DA" + Tag();
            // With key type 3, two tries and a request of type 4, the page is expected to list one
            // deactivation check.
            int act = NewActivation(key, 3, 2);
            int req = NewRequest(act, key, 4);
            var b = User("39", "38");
            b.Get("LPWASEditActivation.aspx?BrimeVikRF_idWASActivation=" + act + "&PI=0");
            Assert.Contains("1 deactivation checks", b.Html);
            // The link whose target or argument contains Deaktivate is found and fired as a
            // postback.
            string[] link = PostBackLink(b.Html, "Deaktivate");
            Event(b, link[0], link[1]);
            // The deactivation lowers Tries from 2 to 1 and sets the history row inactive, after
            // which no checks are listed.
            Assert.Equal(1, Db.Scalar("SELECT Tries FROM tblWASActivation WHERE idWASActivation = @a", "@a", act));
            Assert.Equal(false, Db.Scalar("SELECT Active FROM tblHistory WHERE idxWASRequest = @r", "@r", req));
            Assert.DoesNotContain("deactivation checks", b.Html);
        }

        [Fact]
        public void RequestShowsItsAnswersAndInstallationCodes() {
            string key = "ER" + Tag();
            int req = NewRequest(NewActivation(key), key);
            Db.Scalar("INSERT INTO tblAnswer (idxWASRequest, SentKey) VALUES (@r, @k)", "@r", req, "@k", "SENT-" + key);
            for (int i = 1; i <= 3; i++)
                Db.Scalar("INSERT INTO tblInstCode (idxWASRequest, Code, InstCode) VALUES (@r, @c, @i)", "@r", req, "@c", i, "@i", "IC" + i + "-" + key);
            // Two rows per page apply to the installation codes too, so the third code is only on
            // page 2.
            var b = User("39", "38", 2);
            b.Get("LPWASEditRequest.aspx?BrimeVikRF_idWASRequest=" + req + "&PI=0");
            Assert.Contains("SENT-" + key, b.Html);
            Assert.Contains("3 installation codes", b.Html);
            Assert.Contains("LPWASEditActivation.aspx?BrimeVikRF_idWASActivation=", b.Html);
            Assert.DoesNotContain("IC3-" + key, b.Html);
            // paging posts back: the request's id must still be known
            Event(b, "GridViewInstCodes", "Page$2");
            Assert.Contains("IC3-" + key, b.Html);
        }

        [Fact]
        public void EditRequestLeadsBackToTheRequestsPageAndKeepsTheNotice() {
            string key = "RS" + Tag();
            int act = NewActivation(key);
            NewRequest(act, key);
            int req = NewRequest(act, key);
            var b = User("39", "38", 1);
            // Two saves and one cancel must each lead back to the requests grid on the page given
            // by PI=1.
            foreach (string button in new[] { "lbSave", "lbSave", "lbCancel" }) {
                // Each round walks grid, activation and request, so every button starts from the
                // same page sequence.
                b.Get("LPWASViewAndModify.aspx?showgrid=activations");
                b.Get("LPWASEditActivation.aspx?BrimeVikRF_idWASActivation=" + act + "&PI=0");
                b.Get("LPWASEditRequest.aspx?BrimeVikRF_idWASRequest=" + req + "&PI=1");
                // No fields are posted with the button.
                b.PostBack(button);
                Assert.Contains("LabelViewHeader\">Licence requests<", b.Html);
                Assert.Contains("&amp;PI=1\"", b.Html);
            }
            // After both saves the notice still equals the key NewActivation stored.
            Assert.Equal(key, Db.Scalar("SELECT Notice FROM tblWASActivation WHERE idWASActivation = @a", "@a", act));
        }

        [Fact]
        public void LicenceValueIsChanged() {
            string tag = Tag();
            int act = NewActivation("LV" + tag);
            // A licence value set, tied to the activation through tblLVSActivation.
            int set = Insert("INSERT INTO tblLicValueSet (LVSName) VALUES (@n)", "@n", "Set " + tag);
            Db.Scalar("INSERT INTO tblLVSActivation (idxLicValueSet, idxWASActivation) VALUES (@s, @a)", "@s", set, "@a", act);
            int value = 0;
            // a value of the licence (configuration group 1, licence part 1) and a module (group 3)
            foreach (int group in new[] { 1, 3 }) {
                int g = Insert("INSERT INTO tblLicValueGroup (idxLicValueSet, Grouptype, LVGName) VALUES (@s, @g, @n)", "@s", set, "@g", group, "@n", "Group" + group + tag);
                int p = Insert("INSERT INTO tblLicValuePart (idxLicValueGroup, Parttype) VALUES (@g, 1)", "@g", g);
                // After the loop value holds the group 3 module value, the one edited below.
                value = Insert("INSERT INTO tblLicValue (idxLicValuePart, LVToken, LVValue) VALUES (@p, @t, 'old')", "@p", p, "@t", "T" + group + tag);
                // tblLVSCtrl gives each token a caption for project '*', and the captions are what
                // the page is checked for.
                Db.Scalar("INSERT INTO tblLVSCtrl (Projectname, Grouptype, Parttype, Token, Caption) VALUES ('*', @g, 1, @t, @c)", "@g", group, "@t", "T" + group + tag, "@c", "Caption" + group + tag);
            }
            var b = User("39", "38");
            b.Get("LicenseView.aspx?id=" + act);
            Assert.Contains("Set " + tag, b.Html);
            Assert.Contains("Caption1" + tag, b.Html);
            Assert.Contains("Group3" + tag, b.Html);

            // Opens the module row, then the edit of its detail row.
            string[] edit = PostBackLink(b.Html, "dgModules");
            Event(b, edit[0], edit[1]);
            Assert.Contains("Caption3" + tag, b.Html);
            edit = PostBackLink(b.Html, "dgModuleDetail\\$");
            Event(b, edit[0], edit[1]);
            string box = "";
            // The detail grid's text input is found so the new value can be posted under its name.
            foreach (Match m in Regex.Matches(b.Html, "<input[^>]*>"))
                if (m.Value.Contains("type=\"text\"") && m.Value.Contains("dgModuleDetail$"))
                    box = Regex.Match(m.Value, "name=\"([^\"]+)\"").Groups[1].Value;
            // The link of the edited detail row ending in $ctl00 is taken as the update button.
            string[] update = PostBackLink(b.Html, "dgModuleDetail\\$.*\\$ctl00");
            b.Post(new Dictionary<string, string> { { "__EVENTTARGET", update[0] }, { "__EVENTARGUMENT", update[1] }, { box, "new-" + tag } });
            // The edit is stored in LVChangeValue of the group 3 value.
            Assert.Equal("new-" + tag, Db.Scalar("SELECT LVChangeValue FROM tblLicValue WHERE idLicValue = @v", "@v", value));
        }

        [Fact]
        public void ViewAndModifyNeedsItsRight() {
            string user = Db.NewUser("pass123");
            // With ViewAndModify cleared, the grid, both edit pages and the licence view must each
            // answer Access denied.
            Db.Scalar("UPDATE tblUser SET ViewAndModify = 0 WHERE Username = @u", "@u", user);
            var b = new Browser();
            b.Login(user, "pass123");
            foreach (string page in new[] { "LPWASViewAndModify.aspx?showgrid=requests", "LPWASEditActivation.aspx?BrimeVikRF_idWASActivation=1&PI=0",
                "LPWASEditRequest.aspx?BrimeVikRF_idWASRequest=1&PI=0", "LicenseView.aspx?id=1" }) {
                b.Get(page);
                Assert.Contains("Access denied", b.Html);
            }
        }
    }
}
