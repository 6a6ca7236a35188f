/*
 * Checks user input strings against a TypeCode and collects failures into one HTML message; it
 * also percent-encodes text for the body of a mailto link. IsUserInputValid adds to a per-instance
 * error string through the private Error setter, so messages pile up across calls until
 * GetErrors(true) empties it. ValidateEmailBody is static and uses no instance state.
 */
using System;

namespace DraveMex {

    /// <summary>
    /// Summary description for clValidate.
    /// </summary>
    public class clValidate {
        private string error;
        /// <summary>
        /// Setting Error appends rather than replaces. The first message stands alone and each
        /// later one is joined with "&lt;br /&gt;", so two failures read "msg1&lt;br /&gt;msg2".
        /// </summary>
        private string Error {
            get { return error; }
            set {
                if (!String.IsNullOrEmpty(error))
                    error += "<br />";
                error += value;
            }
        }

        /// <summary>
        /// Gets the internal error string message.
        /// </summary>
        /// <param name="clearErrors">if set to <c>true</c> [clear errors].</param>
        /// <returns></returns>
        public string GetErrors(bool clearErrors) {
            // Clearing sets the text to "", which IsUserInputValid also counts as no errors.
            // Without clearing, the old text stays and keeps later checks failing.
            if (clearErrors) {
                string retval = error;
                error = "";
                return retval;
            }
            return error;
        }

        /// <summary>
        /// Validates a string value to a System.TypeCode
        /// </summary>
        /// <param name="val">The value.</param>
        /// <param name="type">The type.</param>
        /// <returns>Returns true if the validation succeded, otherwise false.</returns>
        public bool IsUserInputValid(string val, System.TypeCode type) {
            // Types without a case here, for example Boolean, Byte or Single, add no message.
            switch (type) {
                case TypeCode.Char:
                case TypeCode.String:
                    // Rejects any value containing an apostrophe, "<" or ">". A null value throws
                    // NullReferenceException at this point.
                    if (!((val.ToLower().IndexOf("'") == -1) && (val.ToLower().IndexOf("<") == -1) && (val.ToLower().IndexOf(">") == -1)))
                        Error = "The input contains forbidden data(',&gt,&lt)!";
                    break;

                case TypeCode.Int16:
                    try {
                        // Convert throws FormatException for non-numeric text and
                        // OverflowException for an out-of-range value, so "40000" fails the Int16
                        // check. A null string converts to 0 and passes.
                        Convert.ToInt16(val);
                    } catch (Exception) {
                        Error = "The input is not a valid integer(16 bit)!";
                    }
                    break;

                case TypeCode.Int32:
                    try {
                        Convert.ToInt32(val);
                    } catch (Exception) {
                        Error = "The input is not a valid integer(32 bit)!";
                    }
                    break;

                case TypeCode.Int64:
                    try {
                        Convert.ToInt64(val);
                    } catch (Exception) {
                        Error = "The input is not a valid integer(64 bit)!";
                    }
                    break;

                case TypeCode.UInt16:
                    try {
                        Convert.ToUInt16(val);
                    } catch (Exception) {
                        Error = "The input is not a valid unsigned integer(16 bit)!";
                    }
                    break;

                case TypeCode.UInt32:
                    try {
                        Convert.ToUInt32(val);
                    } catch (Exception) {
                        Error = "The input is not a valid unsigned integer(32 bit)!";
                    }
                    break;

                case TypeCode.UInt64:
                    try {
                        Convert.ToUInt64(val);
                    } catch (Exception) {
                        Error = "The input is not a valid unsigned integer(64 bit)!";
                    }
                    break;

                // Date, decimal and double parsing follow the current culture, so a value like
                // "1,5" or a day-first date may pass under one culture and fail under another.
                case TypeCode.DateTime:
                    try {
                        Convert.ToDateTime(val);
                    } catch (Exception) {
                        Error = "The input is not a valid date!";
                    }
                    break;

                case TypeCode.Decimal:
                    try {
                        Convert.ToDecimal(val);
                    } catch (Exception) {
                        Error = "The input is not a valid decimal!";
                    }
                    break;

                case TypeCode.Double:
                    try {
                        Convert.ToDouble(val);
                    } catch (Exception) {
                        Error = "The input is not a valid double!";
                    }
                    break;
            }

            // The result reflects every message since the last GetErrors(true), not just this
            // call. After "abc" fails as Int32, a following valid "5" still returns false.
            return String.IsNullOrEmpty(error);
        }

        /// <summary>
        /// Validates an email body to be used in a mailto statement.
        /// </summary>
        /// <param name="message">The message to be set as email body.</param>
        /// <returns>The corrected message.</returns>
        public static string ValidateEmailBody(string message) {
            // "%" is encoded first so the "%" of later escapes is not encoded again. "50% off!"
            // becomes "50%25%20off%21".
            message = message.Replace("%", "%25");
            message = message.Replace("&", "%26");
            message = message.Replace("\n", "%0A");
            message = message.Replace("\r", "%0D");
            message = message.Replace(" ", "%20");
            message = message.Replace("!", "%21");
            message = message.Replace("#", "%23");
            message = message.Replace("*", "%2A");
            message = message.Replace("/", "%2F");
            message = message.Replace("<", "%3C");
            message = message.Replace(">", "%3E");
            message = message.Replace("?", "%3F");

            // Umlauts and ß are written as their single Latin-1 byte codes, so ä becomes %E4
            // rather than a UTF-8 byte pair.
            message = message.Replace("ä", "%E4");
            message = message.Replace("Ä", "%C4");
            message = message.Replace("ü", "%FC");
            message = message.Replace("Ü", "%DC");
            message = message.Replace("ö", "%F6");
            message = message.Replace("Ö", "%D6");
            message = message.Replace("ß", "%DF");

            return message;
        }
    }
}
