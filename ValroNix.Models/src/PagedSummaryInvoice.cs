/*
 * Extends the paged summary with price totals for open and late invoices.
 */
namespace ValroNix.Models
{
    public class PagedSummaryInvoice : PagedSummaryBase
    {
        public double OpenInvoiceTotalPrice { get; set; }
        public double LateInvoiceTotalPrice { get; set; }
    }
}
