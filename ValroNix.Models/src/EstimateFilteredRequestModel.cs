/*
 * Carries the filters and paging for an estimate list request, plus a separate pair of warning and
 * limit counts. Every filter is nullable or a flag, so criteria that are not set read as null or
 * false.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace ValroNix.Models
{
    public class EstimateFilteredRequestModel
    {
        public DateTime? FromDate { get; set; }
        public DateTime? ToDate { get; set; }
        public InvoiceFilterStatusType? InvoiceStatus { get; set; }
        public ROStatusType? RepairOrderStatus { get; set; }
        public int? EstimatorAccountId { get; set; }
        public int? ProjectId { get; set; }
        public IList<int> SiteIds { get; set; }
        public bool IsFilteringSupplement { get; set; }
        public string SearchString { get; set; }
        public bool TechUnassignedOnly { get; set; }
        /// <summary>
        /// Skip and Take are plain ints and read as 0 when not sent.
        /// </summary>
        public int Skip { get; set; }
        public int Take { get; set; }
    }

    public class EstimateLimit
    {
        public int WarningCount { get; set; }
        public int LimitCount { get; set; }
    }
}
