/*
 * Drives the web service LpWs.asmx end to end. Each test seeds or reads rows in the test database
 * through Db, posts hand-built SOAP 1.1 envelopes with Call, and checks both the result element
 * and what the service wrote to tblWASActivation, tblWASRequest, tblHistory and related tables.
 * Activate wraps the ActivateModule call with fixed customer, installation and host data, and
 * Acknowledge confirms or refuses the ack ID it returned. The usual order is therefore
 * NewActivation, then Activate, then Acknowledge. Entry keys come from fresh GUIDs, so tests keep
 * to their own rows, but all of them use the same running site at Browser.Root and the same
 * database.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Xml.Linq;
using PelteLin.NET;
using Xunit;

namespace LPWAS.Tests {
    /// <summary>The SOAP service LpWs.asmx as a client calls it: raw SOAP 1.1 over HTTP.</summary>
    public class ServiceTests {
        /// <summary>
        /// Namespace of the service's elements. Call uses it for the request element, for the
        /// SOAPAction header and to find the result element.
        /// </summary>
        const string Ns = "http://www.licence-vendor.example/";
        /// <summary>ManualActivation.sKey1 + "TICKET_KEY_PART" + ManualActivation.sKey3; both parts are empty</summary>
        const string TicketKey = "TICKET_KEY_PART";
        /// <summary>
        /// Shared by all tests. Calls block on .Result, so a service that does not answer fails the
        /// test after two minutes instead of hanging it.
        /// </summary>
        static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromMinutes(2) };

        /// <summary>
        /// The ticket these tests pass where the service checks the caller; tests swap in other
        /// ticket strings to get 3014.
        /// </summary>
        static string Ticket() { return SWUtil.getTicket(TicketKey); }

        /// <summary>calls a web method with its parameters (name, value in turn); returns its result element</summary>
        static XElement Call(string method, params string[] args) {
            // args holds names and values in turn, so each pass takes one pair, and an odd count
            // throws on the last name. Values are appended as they are, which lets Activate pass
            // nested XML as the value of request.
            var body = new StringBuilder();
            for (int i = 0; i < args.Length; i += 2)
                body.Append("<" + args[i] + ">" + args[i + 1] + "</" + args[i] + ">");
            // The method element declares the service namespace as default, so the parameter
            // elements inside it fall into that namespace too.
            string env = "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body><"
                + method + " xmlns=\"" + Ns + "\">" + body + "</" + method + "></soap:Body></soap:Envelope>";
            var content = new StringContent(env, Encoding.UTF8, "text/xml");
            // ASMX picks the SOAP 1.1 operation from this quoted header, which is the namespace
            // followed by the method name.
            content.Headers.Add("SOAPAction", "\"" + Ns + method + "\"");
            // The HTTP status is not checked: the body is parsed anyway, and a fault answer then
            // fails the assertion below.
            string answer = Client.PostAsync(Browser.Root + "LpWs.asmx", content).Result.Content.ReadAsStringAsync().Result;
            // The answer element is the method name plus Result in the service namespace, e.g.
            // ActivateModuleResult. Descendants finds it whatever wraps it.
            XElement result = XDocument.Parse(answer).Descendants(XName.Get(method + "Result", Ns)).FirstOrDefault();
            // The raw answer becomes the failure message, so a SOAP fault shows its text.
            Assert.True(result != null, answer);
            return result;
        }

        /// <summary>
        /// A missing element reads as "", the same as an empty one, so tests can compare absent
        /// fields against "".
        /// </summary>
        static string Get(XElement e, string name) { return (string)e.Element(XName.Get(name, Ns)) ?? ""; }

        /// <summary>
        /// Sends an ActivateModule request of the given Requesttype for module MAIN, using Ticket()
        /// unless a ticket is given. InstCodes and OEMName are fixed so tests can check what the
        /// service parsed from them: the first test finds HW123456 and host1.
        /// </summary>
        static XElement Activate(string entryKey, int type, string project = "DEMO", string ticket = null) {
            return Call("ActivateModule", "request",
                "<Requesttype>" + type + "</Requesttype><Customername>Test Ltd</Customername><EntryKey>" + entryKey +
                "</EntryKey><InstCodes>;HW123456;;</InstCodes><Modulename>MAIN</Modulename><OEMName>OEM-+##.#host1</OEMName><Projectname>"
                + project + "</Projectname><Ticket>" + (ticket ?? Ticket()) + "</Ticket>");
        }

        /// <summary>
        /// Returns the service's integer answer: 0 where the tests expect acceptance, and codes
        /// such as 3007 or 3014 where they expect refusal.
        /// </summary>
        static int Acknowledge(string ticket, string ack, bool ok) {
            return int.Parse(Call("Acknowledge", "ticket", ticket, "ackID", ack, "ok", ok ? "true" : "false").Value);
        }

        /// <summary>an activation of MAIN in DEMO; returns its entry key</summary>
        static string NewActivation(int tries, object maxTries, bool locked = false, int keyType = 2) {
            // T plus the first 12 hex digits of a fresh GUID in upper case, so each test gets its
            // own activation row.
            string key = "T" + Guid.NewGuid().ToString("N").Substring(0, 12).ToUpper();
            // Seeds the activation row directly with its used tries and its limit. A null maxTries
            // is stored as SQL NULL, and RefusedRequestsGetTheirCodes pairs that with 3 tries and
            // expects 3005.
            Db.Scalar("INSERT INTO tblWASActivation (Projectname, ModuleID, Keytype, Entrykey, IsLocked, Tries, MaxTries, CheckLicenceDays) VALUES ('DEMO', 'MAIN', @t, @k, @l, @n, @m, 30)",
                "@t", keyType, "@k", key, "@l", locked, "@n", tries, "@m", maxTries ?? DBNull.Value);
            return key;
        }

        static object Hist(string key, string column) {
            // column is pasted into the SQL, so only plain column names go here. The row is found
            // through the request whose TheKey is the entry key; ExecuteScalar gives the first
            // match, or null when there is none.
            return Db.Scalar("SELECT H." + column + " FROM tblHistory H INNER JOIN tblWASRequest R ON H.idxWASRequest = R.idWASRequest WHERE R.TheKey = @k", "@k", key);
        }

        [Fact]
        public void ActivationWithStoredEntryKeyGivesKeysAndAcknowledgedItStays() {
            // 0 tries used out of 2 allowed, so one activation fits within the limit.
            string key = NewActivation(0, 2);
            XElement res = Activate(key, 2);
            Assert.Equal("0", Get(res, "Returncode"));
            // Keys is five groups of five characters from A-Z and 2-9, followed by ;MAIN for the
            // module.
            Assert.Matches("^[A-Z2-9]{5}(-[A-Z2-9]{5}){4};MAIN$", Get(res, "Keys"));
            Assert.Equal("3", Get(res, "NewWebActivationState"));
            string ack = Get(res, "Ack");
            Assert.True(int.Parse(ack) > 0);
            // The activation used a try: Tries goes from 0 to 1.
            Assert.Equal(1, Convert.ToInt32(Db.Act(key, "Tries")));
            Assert.Equal(0, Convert.ToInt32(Db.Scalar("SELECT Result FROM tblWASRequest WHERE TheKey = @k", "@k", key)));
            Assert.Equal("host1", Db.Scalar("SELECT Hostname FROM tblWASRequest WHERE TheKey = @k", "@k", key));
            Assert.Equal("HW123456", Db.Scalar("SELECT I.InstCode FROM tblInstCode I INNER JOIN tblWASRequest R ON I.idxWASRequest = R.idWASRequest WHERE R.TheKey = @k AND I.Code = 2", "@k", key));
            // The sent key, without its ;MAIN part, is logged in tblAnswer for the request.
            Assert.Equal(Get(res, "Keys").Split(';')[0], Db.Scalar("SELECT A.SentKey FROM tblAnswer A INNER JOIN tblWASRequest R ON A.idxWASRequest = R.idWASRequest WHERE R.TheKey = @k", "@k", key));
            Assert.Equal(Db.Act(key, "idWASActivation"), Hist(key, "idxWASActivation"));

            // Confirming with an empty ticket keeps the try. Tries stays at 1, the history entry
            // turns active and the pending tblToAcknowledge row is gone.
            Assert.Equal(0, Acknowledge("", ack, true));
            Assert.Equal(1, Convert.ToInt32(Db.Act(key, "Tries")));
            Assert.True(Convert.ToBoolean(Hist(key, "Active")));
            Assert.Equal(0, Convert.ToInt32(Db.Scalar("SELECT count(*) FROM tblToAcknowledge WHERE idToAcknowledge = @a", "@a", int.Parse(ack))));
            // -1, the Ack value when nothing waits, is accepted with 0. The same ack ID sent a
            // second time gives 3007.
            Assert.Equal(0, Acknowledge("", "-1", true));
            Assert.Equal(3007, Acknowledge("", ack, true));
        }

        [Fact]
        public void RefusedAcknowledgeUndoesTheActivation() {
            // 1 try used out of 3 allowed; the activation below raises it to 2.
            string key = NewActivation(1, 3);
            XElement res = Activate(key, 2);
            string ack = Get(res, "Ack");
            Assert.Equal(2, Convert.ToInt32(Db.Act(key, "Tries")));
            // A refusal carrying a ticket other than the answer's is rejected with 3014 and leaves
            // Tries at 2.
            Assert.Equal(3014, Acknowledge("20200101000000-00", ack, false));
            Assert.Equal(2, Convert.ToInt32(Db.Act(key, "Tries")));

            // With the answer's own ticket the refusal is accepted. The try is given back (2 to
            // 1), the history entry turns inactive and its Result becomes 101.
            Assert.Equal(0, Acknowledge(Get(res, "Ticket"), ack, false));
            Assert.Equal(1, Convert.ToInt32(Db.Act(key, "Tries")));
            Assert.False(Convert.ToBoolean(Hist(key, "Active")));
            Assert.Equal(101, Convert.ToInt32(Hist(key, "Result")));
            Assert.Equal(3007, Acknowledge(Ticket(), ack, false));
        }

        /// <summary>
        /// Counts the entry key's active history rows, joined through tblWASActivation rather than
        /// through the request.
        /// </summary>
        static int ActiveHistory(string key) {
            return Convert.ToInt32(Db.Scalar("SELECT count(*) FROM tblHistory H INNER JOIN tblWASActivation A ON H.idxWASActivation = A.idWASActivation WHERE A.Entrykey = @k AND H.Active = 1", "@k", key));
        }

        [Fact]
        public void RefusedExternalActivationUndoesOnlyWhatItGaveBack() {
            // A normal activation, once confirmed, takes Tries from 1 to 2 and leaves one active
            // history row.
            string key = NewActivation(1, 3);
            Assert.Equal(0, Acknowledge("", Get(Activate(key, 2), "Ack"), true));
            // Requesttype 5 gives a try back: Tries drops to 1 and no history row stays active.
            XElement res = Activate(key, 5);
            Assert.Equal("0", Get(res, "Returncode"));
            Assert.Equal(1, Convert.ToInt32(Db.Act(key, "Tries")));
            Assert.Equal(0, ActiveHistory(key));
            // Refusing that answer undoes only the give-back: Tries returns to 2 and one history
            // row is active again.
            Assert.Equal(0, Acknowledge(Get(res, "Ticket"), Get(res, "Ack"), false));
            Assert.Equal(2, Convert.ToInt32(Db.Act(key, "Tries")));
            Assert.Equal(1, ActiveHistory(key));

            // no try to give back: nothing to acknowledge, a refusal changes nothing
            string none = NewActivation(0, 3);
            // With Tries already at 0, the service still answers 0 but has nothing to acknowledge.
            // Ack is -1.
            res = Activate(none, 5);
            Assert.Equal("0", Get(res, "Returncode"));
            Assert.Equal("-1", Get(res, "Ack"));
            Assert.Equal(0, Acknowledge(Get(res, "Ticket"), Get(res, "Ack"), false));
            Assert.Equal(0, Convert.ToInt32(Db.Act(none, "Tries")));
            Assert.Equal(0, ActiveHistory(none));
        }

        [Fact]
        public void NewActivationOfAnUnstoredKeyIsStoredAndRefusedItIsDeleted() {
            // An N-prefixed key that was never inserted, so Requesttype 1 makes the service create
            // the activation row itself.
            string key = "N" + Guid.NewGuid().ToString("N").Substring(0, 12).ToUpper();
            XElement res = Activate(key, 1);
            Assert.Equal("0", Get(res, "Returncode"));
            Assert.Equal(1, Convert.ToInt32(Db.Act(key, "Tries")));
            // Refusing deletes that row again. Act returns null because no row matches, and the
            // history entry's link to the activation is DBNull.
            Assert.Equal(0, Acknowledge(Ticket(), Get(res, "Ack"), false));
            Assert.Null(Db.Act(key, "Tries"));
            Assert.Equal(DBNull.Value, Hist(key, "idxWASActivation"));
        }

        [Fact]
        public void RefusedRequestsGetTheirCodes() {
            // Three keys: a locked one with 5 allowed, one with 3 tries used and MaxTries NULL,
            // and an open one.
            string locked = NewActivation(0, 5, true), exhausted = NewActivation(3, null), open = NewActivation(0, 5);
            Assert.Equal("3004", Get(Activate(locked, 2), "Returncode"));
            Assert.Equal("3005", Get(Activate(exhausted, 2), "Returncode"));
            Assert.Equal("3003", Get(Activate("UNKNOWN-" + Guid.NewGuid().ToString("N"), 2), "Returncode"));
            // A stored key with an unknown project gives 3011. A ticket made from another key
            // gives 3014, with Ack -1 and no keys.
            Assert.Equal("3011", Get(Activate(open, 2, "NOPROJECT"), "Returncode"));
            XElement res = Activate(open, 2, "DEMO", SWUtil.getTicket("another key"));
            Assert.Equal("3014", Get(res, "Returncode"));
            Assert.Equal("-1", Get(res, "Ack"));
            Assert.Equal("", Get(res, "Keys"));
            // Refused requests use no try: the exhausted key stays at 3 and the open key at 0. The
            // locked key's history records 3004 and stays inactive.
            Assert.Equal(3, Convert.ToInt32(Db.Act(exhausted, "Tries")));
            Assert.Equal(0, Convert.ToInt32(Db.Act(open, "Tries")));
            Assert.Equal(3004, Convert.ToInt32(Hist(locked, "Result")));
            Assert.False(Convert.ToBoolean(Hist(locked, "Active")));
        }

        [Fact]
        public void VersionTestConfigurationAndRefreshAnswer() {
            // With fullInfo false the answer is just a four-part version number; with true it
            // includes the DEMO project.
            Assert.Matches("^\\d+\\.\\d+\\.\\d+\\.\\d+$", Call("Version", "fullInfo", "false").Value);
            Assert.Contains("DEMO", Call("Version", "fullInfo", "true").Value);
            Assert.Equal("OK", Call("TestConfiguration", "project", "DEMO", "moduleID", "MAIN").Value);
            // An unknown module is quoted in the message, and an unknown project gives a not-found
            // message.
            Assert.Contains("'NOPE'", Call("TestConfiguration", "project", "DEMO", "moduleID", "NOPE").Value);
            Assert.Contains("could not be found", Call("TestConfiguration", "project", "NOPROJECT", "moduleID", "MAIN").Value);
            Assert.Equal("0", Call("Refresh", "ticket", Ticket()).Value);
        }

        [Fact]
        public void CustomerinfoIsStoredForTheActivation() {
            string key = NewActivation(1, 3);
            // Posts customer fields for the entry key with the given ticket and returns the result
            // text.
            Func<string, string> send = ticket => Call("SendCustomerinfo", "cust", "<Ticket>" + ticket + "</Ticket><Projectname>DEMO</Projectname><EntryKey>" + key +
                "</EntryKey><CompanyName>Test Ltd</CompanyName><LastName>Miller</LastName><eMail>miller@example.com</eMail><Newsletter2>true</Newsletter2>").Value;
            // A ticket other than the current one is refused with 3014. The current one is
            // accepted twice.
            Assert.Equal("3014", send("20200101000000-00"));
            Assert.Equal("0", send(Ticket()));
            Assert.Equal("0", send(Ticket()));
            Assert.Equal("Miller", Db.Scalar("SELECT C.LastName FROM tblCustomerInfo C INNER JOIN tblWASActivation A ON C.idxWASActivation = A.idWASActivation WHERE A.Entrykey = @k AND C.CompanyName = 'Test Ltd' AND C.Newsletter2 = 1", "@k", key));
            // After two sends there is still one tblCustomerInfo row for the key.
            Assert.Equal(1, Convert.ToInt32(Db.Scalar("SELECT count(*) FROM tblCustomerInfo WHERE EntryKey = @k", "@k", key)));
        }
    }
}
