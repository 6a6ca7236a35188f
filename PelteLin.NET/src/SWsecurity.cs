using System;
using System.Text;

namespace PelteLin.NET
{
    /// <summary>
    /// Reversible obfuscation of the text of coded fields (<code>SWDataFieldDef.Coded</code>).
    /// It hides a value from a casual look at the table, it is no encryption.
    /// </summary>
    public static class SWsecurity
    {
        /// <summary>
        /// Scrambles a text: its UTF-8 bytes are mixed with a position-dependent pattern and
        /// written as Base64, so the result fits a text column.
        /// </summary>
        /// <param name="text">The plain text.</param>
        /// <returns>The scrambled text; null stays null.</returns>
        /// <seealso cref="unscramble(string)"/>
        public static string scramble(string text)
        {
            if (text == null)
                return null;
            return Convert.ToBase64String(mix(Encoding.UTF8.GetBytes(text)));
        }

        /// <summary>
        /// Gives back the plain text of a text made by <code>scramble</code>.
        /// </summary>
        /// <param name="text">The scrambled text.</param>
        /// <returns>The plain text; null, "" and a text that is no Base64 stay as they are.</returns>
        public static string unscramble(string text)
        {
            try
            {
                return Encoding.UTF8.GetString(mix(Convert.FromBase64String(text)));
            }
            catch
            {
                return text;
            }
        }

        /// <summary>
        /// XORs each byte with a pattern of its position; applied twice it gives the input back.
        /// </summary>
        private static byte[] mix(byte[] data)
        {
            for (int i = 0; i < data.Length; i++)
                data[i] ^= (byte)(0x5A + 7 * i);
            return data;
        }
    }
}
