/*
 * Checks the SWDataField/SWDataFields record layer directly, without HTTP. It covers how typed
 * getters and setters convert values by data type, how NULL and empty values become SQL text, how
 * changes are tracked against a saved original, and what the SWUtil ticket and text helpers
 * return. The second class stores a ToAcknowledge through its ToAcknowledges collection in the
 * test database, updates it and reads it back. It also reads a literal SELECT row into fields
 * whose function type combines the column with the value already held. The formatting tests pass
 * Dbp only to getQueryString.
 */
using System;
using System.Collections;
using System.Data.SqlClient;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using LpWeb;
using PelteLin.NET;
using Xunit;

namespace LPWAS.Tests {
    /// <summary>PelteLin.NET: SWDataField values, NULLs, change tracking and SQL literals; SWUtil's helpers and tickets.</summary>
    public class PelteLinTests {
        static readonly SJDBProperty Dbp = new SJDBProperty("");

        static SWDataFields Record() {
            return new SWDataFields(new ArrayList {
                new SWDataFieldDef("Id", SWDataFieldDef.INTEGER),
                new SWDataFieldDef("Flag", 11),  // boolean
                new SWDataFieldDef("Name", SWDataFieldDef.VARCHAR, 6),
                new SWDataFieldDef("Amount", 5),  // double
                new SWDataFieldDef("At", SWDataFieldDef.DATETIME),
                new SWDataFieldDef("Code", SWDataFieldDef.VARCHAR, 0, false) });
        }

        [Fact]
        public void TypedValuesConvertByDatatype() {
            SWDataFields r = Record();
            r.getFieldByName("id").AsString = "42";
            // Assigning "Ja" as a string to the boolean field reads back as true, and AsString
            // then gives "true".
            r.getFieldByName("Flag").AsString = "Ja";
            r.getFieldByName("At").AsString = "2026-12-13 15:00:00";
            // Setting an integer on the double field converts it, so AsDouble gives 3.0.
            r.getFieldByName("Amount").AsInteger = 3;
            Assert.Equal(42, r.getFieldByName("Id").AsInteger);
            Assert.True(r.getFieldByName("Flag").AsBoolean);
            Assert.Equal("true", r.getFieldByName("Flag").AsString);
            Assert.Equal(new DateTime(2026, 12, 13, 15, 0, 0), r.getFieldByName("At").AsDate);
            Assert.Equal("2026-12-13 15:00:00", r.getFieldByName("At").AsString);
            Assert.Equal(3.0, r.getFieldByName("Amount").AsDouble);
            Assert.Throws<PelteLinException>(() => r.getFieldByName("Nope"));
        }

        [Fact]
        public void NullIsKeptUntilARealValueAndWrittenAsNull() {
            SWDataField id = Record().getFieldByName("Id");
            Assert.True(id.Null);
            id.AsInteger = 0;
            Assert.True(id.Null);
            Assert.Equal("NULL", id.getQueryString(Dbp));
            id.AsInteger = 5;
            Assert.False(id.Null);
            Assert.Equal("5", id.getQueryString(Dbp));
            // putAsInteger with true as its second argument turns the field back to null: it reads
            // 0 and writes NULL even though 5 was passed.
            id.putAsInteger(5, true);
            Assert.Equal(0, id.AsInteger);
            Assert.Equal("NULL", id.getQueryString(Dbp));

            SWDataFields r = Record();
            r.getFieldByName("Name").putAsString("", false);
            r.getFieldByName("Code").putAsString("", false);
            // Both fields get "" in the same way, but Name writes NULL while Code writes an empty
            // string literal. Passing null to Code still writes ''.
            Assert.Equal("NULL", r.getFieldByName("Name").getQueryString(Dbp));
            Assert.Equal("''", r.getFieldByName("Code").getQueryString(Dbp));
            r.getFieldByName("Code").putAsString(null, false);
            Assert.Equal("''", r.getFieldByName("Code").getQueryString(Dbp));
        }

        [Fact]
        public void ChangesAreTrackedAgainstTheOriginal() {
            SWDataField name = Record().getFieldByName("Name");
            name.AsString = "Anna";
            Assert.True(name.Changed);
            // setOrgData takes the current value as the original, so Changed is false until the
            // value differs from "Anna".
            name.setOrgData();
            Assert.False(name.Changed);
            name.AsString = "Bert";
            Assert.True(name.Changed);
            Assert.Equal("Anna", name.OrgValToLog);
            // resetDataToOrg puts "Anna" back and clears Changed. Making the field null afterwards
            // counts as a change again.
            name.resetDataToOrg();
            Assert.False(name.Changed);
            Assert.Equal("Anna", name.AsString);
            name.Null = true;
            Assert.True(name.Changed);
        }

        [Fact]
        public void QueryStringsAreSqlServerLiterals() {
            CultureInfo old = Thread.CurrentThread.CurrentCulture;
            // German culture formats 2.5 as "2,5". Switching to it shows that the literals do not
            // depend on the thread's culture, and the finally block restores the old culture for
            // other tests.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try {
                SWDataFields r = Record();
                r.getFieldByName("Name").AsString = "O'Neil Jr";
                r.getFieldByName("Flag").AsBoolean = true;
                r.getFieldByName("Amount").AsDouble = 2.5;
                r.getFieldByName("At").AsDate = new DateTime(2026, 12, 13, 15, 0, 0);
                // "O'Neil Jr" is cut to the field's 6 characters, giving "O'Neil". Its quote is
                // then doubled, producing 'O''Neil'.
                Assert.Equal("'O''Neil'", r.getFieldByName("Name").getQueryString(Dbp));
                Assert.Equal("1", r.getFieldByName("Flag").getQueryString(Dbp));
                Assert.Equal("2.5", r.getFieldByName("Amount").getQueryString(Dbp));
                // Dates are written as quoted ISO text with a "T" separator, and booleans as 1.
                Assert.Equal("'2026-12-13T15:00:00'", r.getFieldByName("At").getQueryString(Dbp));
            } finally {
                Thread.CurrentThread.CurrentCulture = old;
            }
        }

        /// <summary>
        /// Builds a ticket by hand at any chosen time: a 14-digit UTC stamp, a dash, then the
        /// lowercase hex HMAC-SHA256 of that stamp keyed with key. This lets the tests check
        /// tickets that are too old or too new. Because isTicketValid accepts these hand-made
        /// tickets, it reads the same layout.
        /// </summary>
        static string Ticket(DateTime utc, string key) {
            string stamp = utc.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture);
            using (HMACSHA256 h = new HMACSHA256(Encoding.UTF8.GetBytes(key)))
                return stamp + "-" + BitConverter.ToString(h.ComputeHash(Encoding.UTF8.GetBytes(stamp))).Replace("-", "").ToLower();
        }

        [Fact]
        public void TicketIsValidWithinItsMinutesAndItsKeyOnly() {
            string key = "TICKET_KEY_PART";
            string t = SWUtil.getTicket(key);
            Assert.True(SWUtil.isTicketValid(t, key, 5));
            Assert.False(SWUtil.isTicketValid(t, "other", 5));
            // Character 13 is switched to '8' if it is '9' and to '9' otherwise, so it always
            // changes. Even a one-character change makes the ticket invalid.
            Assert.False(SWUtil.isTicketValid(t.Substring(0, 13) + (t[13] == '9' ? "8" : "9") + t.Substring(14), key, 5));
            Assert.False(SWUtil.isTicketValid("", key, 5));

            // A ticket stamped 6 minutes ago passes with a 10-minute window and fails with a
            // 5-minute one. A stamp 6 minutes ahead also fails with 5, so the window is checked in
            // both directions.
            string old = Ticket(DateTime.UtcNow.AddMinutes(-6), key);
            Assert.True(SWUtil.isTicketValid(old, key, 10));
            Assert.False(SWUtil.isTicketValid(old, key, 5));
            Assert.False(SWUtil.isTicketValid(Ticket(DateTime.UtcNow.AddMinutes(6), key), key, 5));

            DateTime now = DateTime.Now;
            string tck = SWUtil.scrambleTimestamp(now, key, 5);
            // scrambleTimestamp starts with the UTC stamp followed by "+5-", where 5 is the
            // minutes argument. The rest contains no spaces and depends on the key.
            Assert.StartsWith(now.ToUniversalTime().ToString("yyyyMMddHHmmss") + "+5-", tck);
            Assert.DoesNotContain(" ", tck);
            Assert.NotEqual(tck, SWUtil.scrambleTimestamp(now, "other", 5));
        }

        [Fact]
        public void TextHelpers() {
            Assert.Equal(new DateTime(2026, 12, 13, 15, 0, 0), SWUtil.parseISO("2026-12-13T15:00:00"));
            Assert.Equal(new DateTime(2026, 12, 13), SWUtil.parseISO("2026-12-13"));
            // A date that is not in ISO form is not parsed, and the result is a DateTime with 0
            // ticks.
            Assert.Equal(0, SWUtil.parseISO("13.12.2026").Ticks);

            // Parts are counted from 1, and the whole string "-+##.#" is the delimiter. A part
            // that does not exist (part 2 of "OEM") returns "".
            Assert.Equal("OEM", SWUtil.getNthSubstrDelimitedBy("OEM-+##.#host", "-+##.#", 1));
            Assert.Equal("host", SWUtil.getNthSubstrDelimitedBy("OEM-+##.#host", "-+##.#", 2));
            Assert.Equal("", SWUtil.getNthSubstrDelimitedBy("OEM", "-+##.#", 2));

            // A trailing separator is added in the path's own style: "/" for Unix paths and URLs,
            // "\" for drive paths. A path that already ends with a separator is left unchanged.
            Assert.Equal("/srv/gen/", SWUtil.fitPath("/srv/gen"));
            Assert.Equal("http://host/backup/", SWUtil.fitPath("http://host/backup"));
            Assert.Equal("C:\\gen\\", SWUtil.fitPath("C:\\gen"));
            Assert.Equal("/srv/gen/", SWUtil.fitPath("/srv/gen/"));

            // Leading spaces are ignored, and the English words, "nein" and the digits 1 and 0 are
            // recognised. null, "" and "maybe" are neither yes nor no.
            Assert.True(SWUtil.isStrYes("True") && SWUtil.isStrYes(" yes") && SWUtil.isStrYes("1"));
            Assert.True(SWUtil.isStrNo("False") && SWUtil.isStrNo("nein") && SWUtil.isStrNo("0"));
            Assert.False(SWUtil.isStrYes(null) || SWUtil.isStrNo(null) || SWUtil.isStrYes("") || SWUtil.isStrNo("maybe"));
        }
    }

    /// <summary>PelteLin's data layer with the project's own collection, against the test database.</summary>
    public class PelteLinDbTests {
        [Fact]
        public void ObjectIsStoredChangedAndReadBack() {
            SJDBProperty dbp = new SJDBProperty(Db.Conn);
            ToAcknowledges acks = new ToAcknowledges();
            ToAcknowledge a = new ToAcknowledge();
            // initObject ties the object to its collection before it is added. storeCollInDB then
            // inserts it and fills idToAcknowledge with the new identity.
            a.initObject(acks);
            acks.Add(a);
            a.getFieldByName("AckType").AsInteger = 6;
            a.getFieldByName("idxHistory").AsInteger = 11;
            a.getFieldByName("idxWASActivation").AsInteger = 12;
            Assert.True(acks.storeCollInDB(dbp));
            // The id is read before the try block, so the finally block deletes exactly this row
            // even if a later assertion fails.
            int id = a.getFieldByName("idToAcknowledge").AsInteger;
            Assert.True(id > 0);
            try {
                a.getFieldByName("AckType").AsInteger = 3;
                // The second store writes only the changed AckType, and the object ends in
                // STATE_STORED.
                Assert.True(acks.storeCollInDB(dbp));
                Assert.Equal(PelteLinObject.STATE_STORED, a.State);

                ToAcknowledges read = new ToAcknowledges();
                // loadCollFromDB returns the number of rows read, here 1. A freshly loaded field
                // does not count as changed.
                Assert.Equal(1, read.loadCollFromDB(dbp, "idToAcknowledge = @id", new SqlParameter("@id", id)));
                Assert.Equal(3, read[0].getFieldByName("AckType").AsInteger);
                Assert.Equal(11, read[0].getFieldByName("idxHistory").AsInteger);
                Assert.Equal(12, read[0].getFieldByName("idxWASActivation").AsInteger);
                Assert.False(read[0].getFieldByName("AckType").Changed);
            } finally {
                Db.Scalar("DELETE FROM tblToAcknowledge WHERE idToAcknowledge = @id", "@id", id);
            }

            // Function types combine the column with what the field holds: divide, invert.
            SWDataFields r = new SWDataFields(new ArrayList {
                new SWDataFieldDef("Id", SWDataFieldDef.INTEGER) { FktType = 5 },
                new SWDataFieldDef("Flag", 11) { FktType = 1 },
                new SWDataFieldDef("Amount", 5) { FktType = 5 } });
            // With function type 5, the value held (40) is divided by the column (8), so Id
            // becomes 5. Amount becomes 5.0 / 2.0 = 2.5. With function type 1, Flag's column 0 is
            // inverted to true.
            r.getFieldByName("Id").AsInteger = 40;
            r.getFieldByName("Amount").AsDouble = 5.0;
            using (var c = new SqlConnection(Db.Conn)) {
                c.Open();
                SqlDataReader rd = new SqlCommand("SELECT 8 AS Id, 0 AS Flag, 2.0 AS Amount", c).ExecuteReader();
                Assert.True(rd.Read());
                foreach (string f in new[] { "Id", "Flag", "Amount" })
                    r.getFieldByName(f).readFromRecord(rd);
            }
            Assert.Equal(5, r.getFieldByName("Id").AsInteger);
            Assert.True(r.getFieldByName("Flag").AsBoolean);
            Assert.Equal(2.5, r.getFieldByName("Amount").AsDouble);
        }
    }
}
