/*
 * Drives the user administration pages over HTTP with a Browser and checks both the rendered HTML
 * and the tblUser rows through Db. Each test makes its own users with Db.NewUser, whose argument
 * is the password the test later logs in with, and works on the names it gets back. The helpers
 * read single values (Id, Col), post grid events (Grid), scrape the grid's user links (Rows) and
 * read the selected option of a drop-down list (Selected). The Browser keeps the page it loaded
 * last, and a PostBack or Grid call acts on that page, so each Get must come before the postbacks
 * meant for it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace LPWAS.Tests {
    /// <summary>User administration: the user list, one user, settings, display fields, passwords, e-mail settings.</summary>
    public class UserAdminTests {
        /// <summary>
        /// Looks up the user's key by name for the page URLs; Convert.ToInt32 turns a null scalar
        /// into 0 rather than throwing.
        /// </summary>
        static int Id(string user) {
            return Convert.ToInt32(Db.Scalar("SELECT idUser FROM tblUser WHERE Username = @u", "@u", user));
        }

        static object Col(string col, string user) {
            return Db.Scalar("SELECT " + col + " FROM tblUser WHERE Username = @u", "@u", user);
        }

        /// <summary>a new administrator, logged in</summary>
        static Browser Admin(out string admin) {
            // NewUser returns the new user's name, and admin12 is the password the next lines log
            // in with.
            admin = Db.NewUser("admin12");
            var b = new Browser();
            b.Login(admin, "admin12");
            return b;
        }

        /// <summary>the user names the grid shows, in its order</summary>
        static List<string> Rows(string html) {
            // Each user link carries BrimeVikRF_idUser and PI in its query with the name as link
            // text; group 1 takes that text, so the list has one entry per shown row, in grid
            // order.
            return Regex.Matches(html, "BrimeVikRF_idUser=\\d+&amp;PI=\\d+\">([^<]+)</a>").Cast<Match>().Select(m => m.Groups[1].Value).ToList();
        }

        static string Grid(Browser b, string argument) {
            // Stands for a click in GridViewManageUsers with an argument such as Sort$Username or
            // Page$2; the tests then read the answer from b.Html.
            return b.Post(new Dictionary<string, string> { { "__EVENTTARGET", "GridViewManageUsers" }, { "__EVENTARGUMENT", argument } });
        }

        static string Selected(string html, string select) {
            // The named select is cut out first, with Singleline letting .*? span lines, so a
            // selected option of another list is not picked up; the result is empty when no option
            // is selected or its value is empty.
            string list = Regex.Match(html, "<select[^>]*name=\"" + select + "\".*?</select>", RegexOptions.Singleline).Value;
            return Regex.Match(list, "<option selected=\"selected\" value=\"([^\"]*)\"").Groups[1].Value;
        }

        [Fact]
        public void UsersAreListedPagedAndSorted() {
            // Three extra users plus the admin give more rows than the two per page set below, so
            // the grid has a second page.
            for (int i = 0; i < 3; i++) Db.NewUser("x12345");
            string admin = Db.NewUser("admin12");
            // The admin's rows per page are set before the login.
            Db.Scalar("UPDATE tblUser SET GridRowCount = 2 WHERE Username = @u", "@u", admin);
            var b = new Browser();
            b.Login(admin, "admin12");
            b.Get("LPWASManageUsers.aspx");
            // The supervisor is not listed, which is why the MIN and MAX queries below leave it
            // out as well.
            Assert.DoesNotContain(">supervisor<", b.Html);
            Assert.Contains("pagecontent/img/grid_column/yes.gif", b.Html);
            Assert.Equal(2, Rows(b.Html).Count);

            Grid(b, "Sort$Username");
            // The first click sorts ascending, so the top row must be the smallest name.
            Assert.Equal(Db.Scalar("SELECT MIN(Username) FROM tblUser WHERE Username != 'supervisor'"), Rows(b.Html)[0]);
            Grid(b, "Sort$Username");
            // A second click on the same header turns the order to descending, so the largest name
            // comes first.
            Assert.Equal(Db.Scalar("SELECT MAX(Username) FROM tblUser WHERE Username != 'supervisor'"), Rows(b.Html)[0]);
            // the next page keeps the direction: two names above its first row
            Grid(b, "Page$2");
            // Links on page 2 carry PI=1, while page 1 links use PI=0.
            Assert.Contains("&amp;PI=1\"", b.Html);
            Assert.Equal(2, Convert.ToInt32(Db.Scalar("SELECT COUNT(*) FROM tblUser WHERE Username != 'supervisor' AND Username > @u", "@u", Rows(b.Html)[0])));
            // the same header again turns the order, from page 2 too
            Grid(b, "Sort$Username");
            Assert.Equal(Db.Scalar("SELECT MIN(Username) FROM tblUser WHERE Username != 'supervisor'"), Rows(b.Html)[0]);
        }

        [Fact]
        public void NewUserIsCheckedSavedInactiveAndMustSetAPassword() {
            string admin;
            var b = Admin(out admin);
            b.Get("LPWASManageUser.aspx?option=new&PI=0");
            // A new user's Active box starts ticked in the form.
            Assert.Contains("checked=\"checked\"", Regex.Match(b.Html, "<input[^>]*name=\"chkActive\"[^>]*>").Value);
            // chkActive is not posted, so the save treats it as unticked; the admin's own name is
            // used so the duplicate-name check can fire.
            var f = new Dictionary<string, string> { { "tbLastName", "Last" }, { "tbFirstName", "First" }, { "tbAlias", "al" }, { "tbUsername", admin }, { "tbEmail", "" }, { "chkReports", "on" } };
            b.PostBack("lbSave", f);
            // With both an empty e-mail and a taken name, the e-mail message is the one shown.
            Assert.Contains("Please fill in 'E-mail'.", b.Html);
            f["tbEmail"] = "new@example.com";
            b.PostBack("lbSave", f);
            Assert.Contains("This user name already exists.", b.Html);

            // Eight hex characters of a new GUID give a name no other user has.
            string user = "n" + Guid.NewGuid().ToString("N").Substring(0, 8);
            f["tbUsername"] = user;
            b.PostBack("lbSave", f);
            Assert.Contains("The user has been saved.", b.Html);
            // Saved without chkActive, the user is inactive and must change the password.
            Assert.Equal(false, Col("IsActive", user));
            Assert.Equal(true, Col("ChangePassword", user));
            Assert.Equal(true, Col("Reports", user));

            // Posting again with chkActive saves the same user as active, as the count of one
            // matching active row shows.
            f["chkActive"] = "on";
            b.PostBack("lbSave", f);
            Assert.Equal(1, Convert.ToInt32(Db.Scalar("SELECT COUNT(*) FROM tblUser WHERE Username = @u AND IsActive = 1", "@u", user)));
            var c = new Browser();
            // The new user logs in with an empty password and is sent to the change-password page.
            c.Login(user, "");
            Assert.EndsWith("LPWASChangePassword.aspx", c.Url.AbsolutePath);
        }

        [Fact]
        public void RightsAndNamesAreChanged() {
            string admin;
            var b = Admin(out admin);
            // a user another session adds after the login
            string user = Db.NewUser("x12345");
            // Opening the user by id fills the form with its values, and the page links to the
            // display fields of the same id.
            b.Get("LPWASManageUser.aspx?BrimeVikRF_idUser=" + Id(user) + "&PI=0");
            Assert.Contains("value=\"" + user + "\"", b.Html);
            Assert.Contains("LPWASDisplayFields.aspx?action=manage&amp;idUser=" + Id(user), b.Html);
            // Only names and two checkboxes are posted; IsAdministrator and Tools are expected
            // false afterwards, while Reports is true.
            b.PostBack("lbSave", new Dictionary<string, string> { { "tbFirstName", "Anna" }, { "tbLastName", "Berg" }, { "chkActive", "on" }, { "chkReports", "on" } });
            Assert.Contains("The user has been saved.", b.Html);
            Assert.Equal("Anna Berg", Db.Scalar("SELECT CONCAT(Firstname, ' ', Lastname) FROM tblUser WHERE Username = @u", "@u", user));
            Assert.Equal(false, Col("IsAdministrator", user));
            Assert.Equal(false, Col("Tools", user));
            Assert.Equal(true, Col("Reports", user));
            // ModifiedBy holds the name of the admin who saved.
            Assert.Equal(admin, Col("ModifiedBy", user));
        }

        [Fact]
        public void PasswordIsResetAndUserDeleted() {
            string admin;
            var b = Admin(out admin);
            string user = Db.NewUser("x12345");
            string page = "LPWASManageUser.aspx?BrimeVikRF_idUser=" + Id(user) + "&PI=0";
            b.Get(page);
            // DoReset is posted along with the reset button.
            b.PostBack("lbResetPassword", new Dictionary<string, string> { { "DoReset", "true" } });
            Assert.Contains("The password has been reset.", b.Html);
            // The reset leaves an empty password and sets ChangePassword.
            Assert.Equal("", Col("Password", user));
            Assert.Equal(true, Col("ChangePassword", user));

            // The user page is loaded again so the delete posts back on that user's page.
            b.Get(page);
            b.PostBack("lbDelete", new Dictionary<string, string> { { "DoDelete", "true" } });
            // After the delete the user list is shown, and Col returns null because the row is
            // gone.
            Assert.Contains("GridViewManageUsers", b.Html);
            Assert.Null(Col("idUser", user));
        }

        [Fact]
        public void OwnSettingsAreSavedAndApplied() {
            string user = Db.NewUser("own1234");
            var b = new Browser();
            b.Login(user, "own1234");
            b.Get("LPWASUserSettings.aspx?idUser=" + Id(user));
            // A new user's default project is shown as DEMO.
            Assert.Equal("DEMO", Selected(b.Html, "ddlDefaultProject"));
            // A non-numeric row count is posted first to trip the integer check.
            var f = new Dictionary<string, string> { { "TextBoxGridItemsCount", "two" }, { "DropDownListDateFormat", "MM/DD/YYYY" }, { "ddlLanguages", "en" }, { "ddlDefaultProject", "" } };
            b.PostBack("lbSave", f);
            Assert.Contains("'Rows per page' is not a valid integer.", b.Html);
            f["TextBoxGridItemsCount"] = "2";
            b.PostBack("lbSave", f);
            Assert.Contains("The settings have been saved.", b.Html);
            Assert.Equal("MM/DD/YYYY", Col("DateFormat", user));
            // An empty default project is stored as an empty string, not as NULL.
            Assert.Equal("", Col("DefaultProject", user));
            Assert.Equal("en", Col("Language", user));

            b.Get("LPWASManageUsers.aspx");
            // The grid now uses two rows per page: at most two rows and a link to page 2.
            Assert.True(Rows(b.Html).Count <= 2);
            Assert.Contains("Page$2", b.Html);
            // A LastLogin far ahead of any other puts this user first in descending order, which
            // two clicks on the header give.
            Db.Scalar("UPDATE tblUser SET LastLogin = '2099-01-05 10:20:30' WHERE Username = @u", "@u", user);
            Grid(b, "Sort$LastLogin");
            Grid(b, "Sort$LastLogin");
            // The date appears in the MM/DD/YYYY format saved above.
            Assert.Contains("01/05/2099 10:20:30", b.Html);
        }

        [Fact]
        public void AdministratorChangesAnotherUsersSettings() {
            // third gets an empty default project, so the selected project shows which user's
            // settings are on the page.
            string admin, other = Db.NewUser("x12345"), third = Db.NewUser("x12345");
            Db.Scalar("UPDATE tblUser SET DefaultProject = '' WHERE Username = @u", "@u", third);
            var b = Admin(out admin);
            b.Get("LPWASUserSettings.aspx?action=manage&idUser=" + Id(other));
            Assert.Equal("DEMO", Selected(b.Html, "ddlDefaultProject"));
            // Choosing third in ddlUsers reloads the settings for that user, and the save then
            // goes to third, not to the user in the URL.
            b.PostBack("ddlUsers", new Dictionary<string, string> { { "ddlUsers", third } });
            Assert.Equal("", Selected(b.Html, "ddlDefaultProject"));
            b.PostBack("lbSave", new Dictionary<string, string> { { "TextBoxGridItemsCount", "33" } });
            Assert.Equal(33, Col("GridRowCount", third));
            Assert.Equal("", Col("DefaultProject", third));
            // other keeps 20 rows, so the save did not touch the user the page was opened with.
            Assert.Equal(20, Col("GridRowCount", other));

            // a user who is no administrator manages no one
            Db.Scalar("UPDATE tblUser SET IsAdministrator = 0 WHERE Username = @u", "@u", other);
            var c = new Browser();
            c.Login(other, "x12345");
            c.Get("LPWASUserSettings.aspx?action=manage&idUser=" + Id(third));
            // Without administrator rights the idUser in the URL is ignored and no user list is
            // offered.
            Assert.DoesNotContain(third, c.Html);
            Assert.DoesNotContain("ddlUsers", c.Html);
        }

        [Fact]
        public void AdministratorChangesAnotherUsersDisplayFieldsAndPassword() {
            string other = Db.NewUser("old1234");
            // A semicolon-separated list of activation display fields, so the page opens with some
            // boxes ticked.
            Db.Scalar("UPDATE tblUser SET DisplayFieldsWASActivation = '39;35' WHERE Username = @u", "@u", other);
            string admin;
            var b = Admin(out admin);
            // Opening this user's page first makes it the user opened last, which the check
            // further down must not fall back to.
            b.Get("LPWASManageUser.aspx?BrimeVikRF_idUser=" + Id(other) + "&PI=0");
            b.Get("LPWASDisplayFields.aspx?action=manage&idUser=" + Id(other));
            // Either attribute order of the ticked chkEntrykey input is accepted.
            Assert.Matches("name=\"chkEntrykey\" checked=\"checked\"|checked=\"checked\"[^>]*name=\"chkEntrykey\"", b.Html);
            Assert.DoesNotMatch("name=\"chkTries\" checked|checked=\"checked\"[^>]*name=\"chkTries\"", b.Html);
            // Only three boxes are posted, so every other field is stored unticked and the two
            // lists below hold only these fields.
            b.PostBack("lbSave", new Dictionary<string, string> { { "chkTries", "on" }, { "chkTheKey", "on" }, { "chkRunNo", "on" } });
            Assert.Contains("The settings have been saved.", b.Html);
            Assert.Equal("70", Col("DisplayFieldsWASActivation", other));
            Assert.Equal("99;39", Col("DisplayFieldsWASRequest", other));
            // the user asked for, not the one opened before
            string third = Db.NewUser("x12345");
            b.Get("LPWASDisplayFields.aspx?action=manage&idUser=" + Id(third));
            Assert.Equal(third, Selected(b.Html, "ddlUsers"));

            b.Get("LPWASChangePassword.aspx?action=manage&idUser=" + Id(other));
            // The admin posts the old password too; afterwards the user logs in with the new one
            // and lands on the reports page.
            b.PostBack("lbSave", new Dictionary<string, string> { { "TextBoxOldPassword", "old1234" }, { "TextBoxNewPassword", "new1234" }, { "TextBoxRepetition", "new1234" } });
            Assert.Contains("The password has been changed.", b.Html);
            var c = new Browser();
            c.Login(other, "new1234");
            Assert.EndsWith("LPWASReports.aspx", c.Url.AbsolutePath);
        }

        [Fact]
        public void SmtpSettingsAreSavedAndUsedForTheForgottenPasswordMail() {
            // The settings file is read first and written back in finally, so the changed sender
            // stays inside this test.
            string file = Path.Combine(SiteTests.Root, "web/App_Data/EmailSettings.xml");
            string saved = File.ReadAllText(file);
            try {
                string admin, user = Db.NewUser("x12345");
                var b = Admin(out admin);
                b.Get("LPWASEmailSettings.aspx");
                // The form shows the stored port 2525.
                Assert.Contains("value=\"2525\"", b.Html);
                string sender = "smtp" + Guid.NewGuid().ToString("N").Substring(0, 6) + "@example.org";
                // A non-numeric port fails validation, and the file must stay exactly as it was.
                b.PostBack("lbSave", new Dictionary<string, string> { { "tbPort", "25x" }, { "tbSender", sender } });
                Assert.Contains("'Port' is not a valid integer.", b.Html);
                Assert.Equal(saved, File.ReadAllText(file));
                b.PostBack("lbSave", new Dictionary<string, string> { { "tbPort", "2525" }, { "tbSender", sender } });
                Assert.Contains("The e-mail settings have been saved.", b.Html);

                var c = new Browser();
                c.Get("Login.aspx");
                // An anonymous browser asks for a forgotten-password mail at the new user's
                // address, the name at example.com.
                c.PostBack("lbRequestPassword", new Dictionary<string, string> { { "tbEmail", user + "@example.com" } });
                // Of the captured mails to that address, the last one must come from the sender
                // just saved.
                Assert.Contains("From: " + sender, SiteTests.Mails().Last(m => m.Contains(user + "@example.com")));
            }
            finally {
                File.WriteAllText(file, saved);
            }
        }
    }
}
