/*
 * Groups a list of invoice summaries with a total count and two price totals, one for open and one
 * for late invoices.
 */
using System.Collections.Generic;

namespace ValroNix.MobileCore.ViewModels.Invoicing
{
    public class PagedInvoiceList
    {
        public IList<InvoiceSummary> Invoices { get; set; }
        
        public int TotalCount { get; set; }

        public double OpenInvoiceTotalPrice { get; set; }

        public double LateInvoiceTotalPrice { get; set; }
    }
}
