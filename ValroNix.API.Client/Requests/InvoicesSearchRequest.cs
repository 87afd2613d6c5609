/*
 * Carries the filters and paging of one invoice search as settable properties; the constructor
 * fills all ten from its arguments in the same order, so callers set everything at once and may
 * still change a property afterwards.
 */
using System;
using ValroNix.Models.Enums;

namespace ValroNix.API.Client.Requests
{
    /// <summary>
    /// Filters and page of an invoice search; a null filter is left out.
    /// </summary>
    public class InvoicesSearchRequest
    {
        /// <summary>
        /// Page and pageSize are the only non-nullable arguments, so every search states which page
        /// it wants and how large that page is.
        /// </summary>
        public InvoicesSearchRequest(int? customerId, int? customerContactId, int? stationId, string invoiceNo, string projectNumber,
                                     DateTimeOffset? start, DateTimeOffset? end, InvoiceStatus? status, int page, int pageSize)
        {
            CustomerId = customerId;
            CustomerContactId = customerContactId;
            StationId = stationId;
            InvoiceNo = invoiceNo;
            ProjectNumber = projectNumber;
            Start = start;
            End = end;
            Status = status;
            Page = page;
            PageSize = pageSize;
        }

        public int? CustomerId { get; set; }
        public int? CustomerContactId { get; set; }
        public int? StationId { get; set; }
        public string InvoiceNo { get; set; }
        public string ProjectNumber { get; set; }
        public DateTimeOffset? Start { get; set; }
        public DateTimeOffset? End { get; set; }
        public InvoiceStatus? Status { get; set; }
        public int Page { get; set; }
        public int PageSize { get; set; }
    }
}
