/*
 * Holds per-account labor, paint and tax rates plus invoice and quote number seeds with their
 * update times. Nullable members can stay unset, while TaxLabor and DaysUntilLateInvoice fall back
 * to false and 0.
 */
using System;

namespace ValroNix.Models
{
    public class AccountSettingsModel
    {
        public int? RateMatrixId { get; set; }

        public double? LaborRate { get; set; }

        public double? PaintLaborRate { get; set; }

        public double? PMRate { get; set; }

        public double? TaxRate { get; set; }

        public double? TaxRateLabor { get; set; }

        public bool TaxLabor { get; set; }

        public int DaysUntilLateInvoice { get; set; }

        public int? InvoiceNumberSeed { get; set; }

        public int? QuoteNumberSeed { get; set; }

        public DateTimeOffset? InvoiceNumberUpdatedDate { get; set; }

        public DateTimeOffset? QuoteNumberUpdatedDate { get; set; }
    }
}
