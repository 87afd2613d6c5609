/*
 * Declares an exception type that adds no data of its own; each constructor only forwards its
 * arguments to Exception.
 */
using System;

namespace ValroNix.MobileCore.Exceptions
{
    public class DuplicateInvoiceNumberException : Exception
    {
        public DuplicateInvoiceNumberException() { }

        public DuplicateInvoiceNumberException(string message)
            : base(message) { }

        /// <summary>
        /// Keeps the causing exception as InnerException so the original failure stays attached.
        /// </summary>
        public DuplicateInvoiceNumberException(string message, Exception innerException)
            : base(message, innerException) { }
    }
}
