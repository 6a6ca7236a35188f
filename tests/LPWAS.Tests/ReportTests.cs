/*
 * Drives the report pages over HTTP against rows the tests insert straight into the database. Each
 * test creates a random tag and builds keys and customer names from it, so searching for the tag
 * isolates its rows from everything else in the shared tables. Activation and Request insert the
 * rows: Request also adds a tblHistory row that links the request to the activation. The report,
 * search, grid paging and sorting and the PDF export are then run through the same postbacks and
 * Ajax calls the pages use.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Xunit;

namespace LPWAS.Tests {
    /// <summary>The report grids (LPWASReport.aspx), their PDF export and the list Reports.aspx, through HTTP.</summary>
    public class ReportTests {
        static string Tag() {
            // "R" plus 8 uppercase hex digits.
            return "R" + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpper();
        }

        static void Activation(string key, string project = "DEMO", int keytype = 1) {
            // Inserts an unlocked activation with 0 tries and MaxTries 3 for module MAIN.
            Db.Scalar("INSERT INTO tblWASActivation (Projectname, ModuleID, Keytype, Entrykey, IsLocked, Tries, MaxTries) VALUES (@p, 'MAIN', @t, @k, 0, 0, 3)",
                "@p", project, "@t", keytype, "@k", key);
        }

        /// <summary>a successful request of the activation with its history</summary>
        static void Request(string key, string customer, DateTime time) {
            // The history insert finds the request by customer name and the activation by entry
            // key. Both subselects must return one row, so the customer names and keys passed in
            // have to be unique, which the tag ensures.
            Db.Scalar("INSERT INTO tblWASRequest (Projectname, Customername, TheKey, ModuleID, RequestTime, Requesttype, Result) VALUES ('DEMO', @c, @k, 'MAIN', @t, 1, 0)",
                "@c", customer, "@k", key, "@t", time);
            Db.Scalar("INSERT INTO tblHistory (idxWASRequest, idxWASActivation, Result) VALUES ((SELECT idWASRequest FROM tblWASRequest WHERE Customername = @c), " +
                "(SELECT idWASActivation FROM tblWASActivation WHERE Entrykey = @k), 0)", "@c", customer, "@k", key);
        }

        static void Search(Browser b, Dictionary<string, string> fields) {
            b.PostBack("lbSearch", fields);
        }

        static void GridEvent(Browser b, string argument) {
            // Posts the GridView postback that a grid link would send, such as "Sort$Entrykey" or
            // "Page$2".
            b.Post(new Dictionary<string, string> { { "__EVENTTARGET", "GridViewReports" }, { "__EVENTARGUMENT", argument } });
        }

        [Fact]
        public void EveryReportOpensWithItsRowCount() {
            var b = Browser.LoggedIn();
            var reports = new Dictionary<string, string> {
                { "activation", "Licence activations" }, { "requests", "Licence requests" }, { "addresslist", "Address list" },
                { "erractivations", "Erroneous activations" }, { "errrequests", "Erroneous requests" }, { "lockedlicences", "Locked licences" },
                { "licverchecks", "Licence verification checks" }, { "movedlics", "Moved licences" }, { "succactivations", "Successful activations" },
                { "succrequests", "Successful requests" }, { "reactivations", "Reactivations" }, { "reusedactivations", "Reused activation keys" } };
            foreach (var r in reports) {
                b.Get("LPWASReport.aspx?openreport=" + r.Key);
                // Each report's header shows its title followed by a row count in parentheses, for
                // example "Licence activations (25)".
                Assert.Matches("id=\"lblGridHeader\">" + r.Value + " \\(\\d+\\)<", b.Html);
            }
        }

        [Fact]
        public void ReportsPageListsTheReports() {
            var b = Browser.LoggedIn();
            b.Get("Reports.aspx");
            string table = Regex.Match(b.Html, "tblReports\".*?</table>", RegexOptions.Singleline).Value;
            Assert.Equal(12, Regex.Matches(table, "href=\"LPWASReport.aspx\\?openreport=\\w+\"").Count);
            Assert.Contains(">Reactivations<", table);
            // A postback with no fields must still render all 12 report links.
            b.Post(new Dictionary<string, string>());
            table = Regex.Match(b.Html, "tblReports\".*?</table>", RegexOptions.Singleline).Value;
            Assert.Equal(12, Regex.Matches(table, "href=\"LPWASReport.aspx\\?openreport=\\w+\"").Count);
        }

        [Fact]
        public void RequestsAreFilteredByProjectAndDateRange() {
            string tag = Tag();
            Activation(tag + "-1");
            Activation(tag + "-2", "OTHER");
            // Request stores DEMO as the project for both rows, yet the DEMO filter keeps only the
            // request whose activation is in DEMO.
            Request(tag + "-1", tag + "-JAN", new DateTime(2001, 1, 15, 10, 0, 0));
            Request(tag + "-2", tag + "-MAR", new DateTime(2001, 3, 15, 10, 0, 0));
            var b = Browser.LoggedIn();
            b.Get("LPWASReport.aspx?openreport=requests");
            Assert.Contains("AjaxCalendar.attach('TextBoxStartDate','dd/MM/yyyy')", b.Html);
            var f = new Dictionary<string, string> { { "tbCustomername", tag }, { "ddlProjects", "%" } };
            Search(b, f);
            Assert.Contains("Licence requests (2)", b.Html);
            f["ddlProjects"] = "DEMO";
            Search(b, f);
            Assert.Contains("Licence requests (1)", b.Html);
            Assert.Contains(tag + "-JAN", b.Html);

            f["ddlProjects"] = "%";
            // The start date is given without leading zeros and is still accepted, so only the
            // later request remains.
            f["TextBoxStartDate"] = "1/3/2001";
            f["TextBoxEndDate"] = "31/03/2001";
            Search(b, f);
            Assert.Contains("Licence requests (1)", b.Html);
            Assert.Contains(tag + "-MAR", b.Html);
            f["TextBoxStartDate"] = "";
            // An end date alone still filters. It is the day of the earlier request, which at
            // 10:00 is still listed, so that day counts in full.
            f["TextBoxEndDate"] = "15/01/2001";
            Search(b, f);
            Assert.Contains(tag + "-JAN", b.Html);
            Assert.DoesNotContain(tag + "-MAR", b.Html);

            f["TextBoxStartDate"] = "32/01/2001";
            Search(b, f);
            Assert.Contains("is not a valid date", b.Html);
        }

        [Fact]
        public void ReportGridPagesAndSorts() {
            string tag = Tag();
            // Numbers are zero-padded to "00".."24" so that text sorting matches numeric order.
            for (int i = 0; i < 25; i++) Activation(tag + "-" + i.ToString("00"));
            var b = Browser.LoggedIn();
            b.Get("LPWASReport.aspx?openreport=activation");
            Search(b, new Dictionary<string, string> { { "tbEntrykey", tag } });
            Assert.Contains("Licence activations (25)", b.Html);
            GridEvent(b, "Sort$Entrykey");
            // The first sort is ascending and the second one descending. After it, page 2 holds
            // the lowest keys, so -00 shows there and -24 does not.
            Assert.Contains(tag + "-00<", b.Html);
            Assert.DoesNotContain(tag + "-24<", b.Html);
            GridEvent(b, "Sort$Entrykey");
            Assert.Contains(tag + "-24<", b.Html);
            Assert.DoesNotContain(tag + "-00<", b.Html);
            GridEvent(b, "Page$2");
            Assert.Contains(tag + "-00<", b.Html);
            Assert.DoesNotContain(tag + "-24<", b.Html);
        }

        [Fact]
        public void FieldSearchTakesTheShownTextOfACode() {
            string tag = Tag();
            Activation(tag + "-AK", keytype: 1);
            Activation(tag + "-MA", keytype: 2);
            var b = Browser.LoggedIn();
            b.Get("LPWASReport.aspx?openreport=activation");
            // The search value is matched against the shown text of the key type, so "module
            // activation" finds only the type-2 row.
            var f = new Dictionary<string, string> { { "tbEntrykey", tag }, { "ddlSearchField", "Keytype" }, { "ddlSearchCondition", "=" }, { "TextBoxSearchValue", "module activation" } };
            Search(b, f);
            Assert.Contains("Licence activations (1)", b.Html);
            Assert.Contains(tag + "-MA", b.Html);
            f["TextBoxSearchValue"] = "no such type";
            Search(b, f);
            Assert.Contains("'Keytype' is not a valid integer", b.Html);
            // A comma list of column=value pairs matches either code, giving both rows.
            f["TextBoxSearchValue"] = "Keytype=1,Keytype=2";
            Search(b, f);
            Assert.Contains("Licence activations (2)", b.Html);
            // a name before '=' is one of the code fields' columns, no other
            f["TextBoxSearchValue"] = "2,Tries=0";
            Search(b, f);
            Assert.Contains("'Keytype' is not a valid integer", b.Html);
        }

        /// <summary>opens the report, exports it as the export page's script does and returns the PDF</summary>
        static string ExportPdf(Browser b, string report) {
            b.Get("LPWASReport.aspx?openreport=" + report);
            string id = Regex.Match(b.Html, "\"hfReportId\" value=\"(\\w+)\"").Groups[1].Value;
            b.Get("LPWASGenerateReport.aspx?id=" + id);
            Assert.Contains("LPWASGenerateReport.DoReport(", b.Html);
            string answer = b.Ajax("LPWASInterface.LPWASGenerateReport", "DoReport", "[\"" + id + "\"]");
            string url = Regex.Match(answer, "\"value\":\"(reports/[^\"#]+\\.pdf)#").Groups[1].Value;
            Assert.True(url != "", answer);
            return b.Get(url);
        }

        [Fact]
        public void ActivationsAndAddressesAreExportedToPdf() {
            string tag = Tag();
            Activation(tag + "-PDF");
            Db.Scalar("INSERT INTO tblCustomerInfo (CompanyName, LastName, City, Projectname) VALUES (@c, 'Smith', @t, 'DEMO')", "@c", tag + " Ltd", "@t", tag + "-CITY");
            var b = Browser.LoggedIn();
            string pdf = ExportPdf(b, "activation");
            Assert.StartsWith("%PDF", pdf);
            // The text is found inside parentheses because the PDF stores strings that way.
            Assert.Contains("(" + tag + "-PDF)", pdf);
            Assert.Contains("(Activation key)", pdf);
            pdf = ExportPdf(b, "addresslist");
            Assert.Contains("(" + tag + " Ltd)", pdf);
            Assert.Contains("(" + tag + "-CITY)", pdf);

            // reused keys: two activations whose requests gave one installation code; the newer one's key
            foreach (string key in new[] { tag + "-R1", tag + "-R2" }) {
                Activation(key);
                Request(key, key + " Ltd", DateTime.Now);
                // Both requests get an installation code whose InstCode is the tag, so the two
                // activations share one code. The report then lists the newer activation's key,
                // R2.
                Db.Scalar("INSERT INTO tblInstCode (idxWASRequest, Code, InstCode) VALUES ((SELECT idWASRequest FROM tblWASRequest WHERE TheKey = @k), 2, @i)", "@k", key, "@i", tag);
            }
            pdf = ExportPdf(b, "reusedactivations");
            Assert.Contains("(" + tag + "-R2)", pdf);
        }
    }
}
