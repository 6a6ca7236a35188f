using System;
using System.Configuration;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace PelteLin.NET
{
    /// <summary>
    /// Small helpers used all over the application: yes/no texts, paths, settings, ISO dates
    /// and the keyed time stamps that secure the requests (tickets) and the generator calls.
    /// <br/>A ticket is the UTC time "yyyyMMddHHmmss", a '-' and the lower-case hex
    /// HMAC-SHA256 of that time under the key (UTF-8), i.e. "20261213140000-3f2a...".
    /// </summary>
    public static class SWUtil
    {
        ///<summary>The words read as yes and as no; the case does not matter</summary>
        private static readonly string[] YES = { "TRUE", "T", "YES", "Y", "J", "JA", "WAHR", "ON", "1" };
        private static readonly string[] NO = { "FALSE", "F", "NO", "N", "NEIN", "FALSCH", "OFF", "0" };

        ///<summary>The format of the time in tickets and scrambled time stamps (UTC)</summary>
        private const string STAMP = "yyyyMMddHHmmss";

        /// <summary>
        /// Checks whether a text means yes ("true", "yes", "j", "1", "on", ...).
        /// </summary>
        /// <returns>True for a yes word, false for anything else and for null.</returns>
        public static bool isStrYes(string s)
        {
            return s != null && Array.IndexOf(YES, s.Trim().ToUpper()) >= 0;
        }

        /// <summary>
        /// Checks whether a text means no ("false", "no", "n", "0", "off", ...).
        /// </summary>
        /// <returns>True for a no word, false for anything else, "" and null.</returns>
        public static bool isStrNo(string s)
        {
            return s != null && Array.IndexOf(NO, s.Trim().ToUpper()) >= 0;
        }

        /// <summary>
        /// Adds a trailing separator to a folder so that a file name can be appended. A path
        /// with '/' (a URL or a Unix path) gets '/', one with '\' gets '\', any other the
        /// system's separator.
        /// </summary>
        /// <returns>The path with a trailing separator; null and "" give "".</returns>
        public static string fitPath(string path)
        {
            if (String.IsNullOrEmpty(path) || path.EndsWith("/") || path.EndsWith("\\"))
                return path ?? "";
            if (path.IndexOf('/') >= 0)
                return path + "/";
            if (path.IndexOf('\\') >= 0)
                return path + "\\";
            return path + System.IO.Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// Reads an AppSetting of the configuration.
        /// </summary>
        /// <returns>The value, or <code>defaultValue</code> if the setting is missing.</returns>
        public static string getAppConfig(string key, string defaultValue)
        {
            return ConfigurationManager.AppSettings[key] ?? defaultValue;
        }

        /// <summary>
        /// Gives the n-th part of a text split at a delimiter of one or more characters;
        /// for example ("a-+##.#b", "-+##.#", 2) gives "b".
        /// </summary>
        /// <param name="n">The 1-based number of the part.</param>
        /// <returns>The part, or "" if there is no such part.</returns>
        public static string getNthSubstrDelimitedBy(string text, string delimiter, int n)
        {
            if (text == null || n < 1)
                return "";
            string[] parts = text.Split(new string[] { delimiter }, StringSplitOptions.None);
            return (n <= parts.Length) ? parts[n - 1] : "";
        }

        /// <summary>
        /// Parses an ISO date "yyyy-MM-dd", with a time "HH:mm[:ss]" after a blank or a 'T'.
        /// </summary>
        /// <returns>The date, or the zero date (no ticks) if the text is no such date.</returns>
        public static DateTime parseISO(string s)
        {
            DateTime dt;
            string[] formats = { "yyyy-MM-dd HH:mm:ss", "yyyy-MM-ddTHH:mm:ss", "yyyy-MM-dd HH:mm", "yyyy-MM-ddTHH:mm", "yyyy-MM-dd" };
            if (s != null && DateTime.TryParseExact(s.Trim(), formats, CultureInfo.InvariantCulture, DateTimeStyles.None, out dt))
                return dt;
            return new DateTime(0);
        }

        /// <summary>
        /// Makes a ticket of the current time under a key; <code>isTicketValid</code> checks it.
        /// </summary>
        /// <param name="key">The key the client and the server share.</param>
        /// <returns>The ticket text.</returns>
        public static string getTicket(string key)
        {
            return sign(DateTime.UtcNow.ToString(STAMP, CultureInfo.InvariantCulture), key);
        }

        /// <summary>
        /// Checks a ticket: it must be made under <code>key</code> and its time must be less than
        /// <code>validMinutes</code> away from now, either way (clocks differ).
        /// </summary>
        /// <returns>True if the ticket is valid; false if it is not a ticket of this key, is
        /// too old or lies too far ahead.</returns>
        public static bool isTicketValid(string ticket, string key, int validMinutes)
        {
            DateTime dt;
            if (ticket == null || ticket.Length <= STAMP.Length || sign(ticket.Substring(0, STAMP.Length), key) != ticket)
                return false;
            if (!DateTime.TryParseExact(ticket.Substring(0, STAMP.Length), STAMP, CultureInfo.InvariantCulture,
                DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out dt))
                return false;
            return Math.Abs((DateTime.UtcNow - dt).TotalMinutes) < validMinutes;
        }

        /// <summary>
        /// Encodes a time under a key for the key generator: the UTC time, '+', the minutes the
        /// stamp is valid, then as in a ticket '-' and the HMAC of that text, e.g.
        /// "20261213140000+5-3f2a...". It contains no blanks, so it can be a command line argument.
        /// </summary>
        /// <param name="dt">The time to encode.</param>
        /// <param name="key">The key the generator shares.</param>
        /// <param name="n">The minutes the stamp is valid.</param>
        /// <returns>The scrambled time stamp.</returns>
        public static string scrambleTimestamp(DateTime dt, string key, int n)
        {
            return sign(dt.ToUniversalTime().ToString(STAMP, CultureInfo.InvariantCulture) + "+" + n, key);
        }

        /// <summary>
        /// Appends '-' and the hex HMAC-SHA256 of a text under a key to the text.
        /// </summary>
        private static string sign(string text, string key)
        {
            using (HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes(key ?? "")))
            {
                byte[] hash = hmac.ComputeHash(Encoding.UTF8.GetBytes(text));
                return text + "-" + BitConverter.ToString(hash).Replace("-", "").ToLower();
            }
        }
    }
}
