/*
 * An exception that carries only a message and no inner exception.
 */
using System;

namespace ValroNix.API.Client
{
    public class PayInvoicesBulkOperationException : Exception
    {
        public PayInvoicesBulkOperationException(string message) : base(message)
        {
        }
    }
}
