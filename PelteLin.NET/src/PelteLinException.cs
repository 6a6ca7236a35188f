using System;

namespace PelteLin.NET
{
    /// <summary>
    /// The exception the PelteLin classes throw for their own errors, i.e. an unsupported
    /// datatype or an unknown field name.
    /// </summary>
    public class PelteLinException : Exception
    {
        /// <summary>
        /// Constructor with the error message.
        /// </summary>
        /// <param name="message">The text of the error.</param>
        public PelteLinException(string message) : base(message)
        {
        }
    }
}
