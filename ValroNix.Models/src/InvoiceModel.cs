/*
 * Represents an invoice with its links to accounts, a quote and estimates, and computes its totals
 * and status. RefreshTotals walks the estimates, applies Discount, the tax rates and any site
 * admin fee, and writes the discount, tax, subtotal and total fields. AmountUnpaid, IsPaid and
 * Status are read-only and derive from TotalPrice and AmountPaid, so they reflect the totals only
 * after RefreshTotals has run or TotalPrice has been set. An invoice with a positive
 * PayingAccountId is a commission invoice, which changes both the RENTAREL sum and the admin fee
 * step.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace ValroNix.Models
{
    public class InvoiceModel : BaseModel
    {
        public override int Id { get; set; }

        public int? ParentId { get; set; }
        public InvoiceModel Parent { get; set; }
        
        public int AccountId { get; set; }
        public AccountModel Account { get; set; }

		public int? PayingAccountId { get; set; }
		public AccountModel PayingAccount { get; set; }

		public int Number { get; set; }

		/// <summary>
		/// Used as a fraction, so 0.1 takes 10 percent off labor, paint and RENTAREL.
		/// </summary>
		public double? Discount { get; set; }
        public bool? HasLaborTax { get; set; }
        public double? TotalPrice { get; set; }
	    public double? SubtotalOverridePrice { get; set; }
		public double? SubtotalPrice { get; set; }
		public double? TotalDiscountPrice { get; set; }
		public double? TotalTaxesPrice { get; set; }
		public double? AmountPaid { get; set; }
		public bool IsVoided { get; set; }
        public bool HasCommissions { get; set; }
        public DateTimeOffset? DueDate { get; set; }
        public DateTimeOffset? SentDate { get; set; }
		public DateTimeOffset? LastPaymentDate { get; set; }

        public int? QuoteId { get; set; }
        public QuoteModel Quote { get; set; }

        public int? EstimateId { get; set; }
        public IList<EstimateModel> Estimates { get; set; }
        public IList<EstimateItemModel> SelectedEstimateItems { get; set; }
        public IList<int> QuoteEstimateIds { get; set; }
		public double? Tax { get; set; }

		/// <summary>
		/// Null unless Estimates is set and every estimate has a PerVehiclePrice; an empty list
		/// gives 0.
		/// </summary>
		public double? PerVehicleSubtotalPrice => Estimates != null && Estimates.All(x => x.PerVehiclePrice != null) ? Estimates.Sum(x => x.PerVehiclePrice ?? 0) : (double?)null;
        /// <summary>
        /// Takes the discount off the per-vehicle subtotal without rounding; for example, 1000 with
        /// Discount 0.1 gives 900.
        /// </summary>
        public double? PerVehicleTotalPrice { get { if (PerVehicleSubtotalPrice == null) return null; return PerVehicleSubtotalPrice - (PerVehicleSubtotalPrice * (Discount ?? 0)); } }

		/// <summary>
		/// A null or zero PayingAccountId makes a regular invoice.
		/// </summary>
		public bool IsCommissionInvoice => PayingAccountId != null && PayingAccountId > 0;
		public bool IsInvoice => !IsCommissionInvoice;

		/// <summary>
		/// Null when TotalPrice is null; a null AmountPaid leaves the whole total unpaid, so a
		/// total of 297 with 100 paid gives 197.
		/// </summary>
		public double? AmountUnpaid { get { if (TotalPrice == null) return null; if (AmountPaid == null) return TotalPrice; return TotalPrice - AmountPaid; } }
		/// <summary>
		/// Null amounts count as 0, so an invoice with no total and no payment counts as paid.
		/// </summary>
		public bool IsPaid => (AmountPaid ?? 0) >= (TotalPrice ?? 0);

		[Obsolete("This isn't being used for creating invoices or PDFs. It shouldn't be set though it won't harm anything.")]
		public double PriceOverrideRentarelAdjustment { get; set; }

        public InvoiceStatusType Status
        {
            get
            {
                // The order of checks matters: a voided invoice stays Voided even when paid, and a
                // paid one is Closed even past its due date. Overdue is judged against the current
                // clock, so the status can change between reads.
                if (IsVoided)
                    return InvoiceStatusType.Voided;

                if (IsPaid)
                    return InvoiceStatusType.Closed;

                if (DueDate != null && DateTimeOffset.Now > DueDate)
                    return InvoiceStatusType.Overdue;

                return InvoiceStatusType.Open;
            }
        }

		public string PdfUrl { get; set; }
		public byte[] PdfContent { get; set; }

        /// <summary>
        /// Estimates must be set, since the loop enumerates it directly. For example, take Discount
        /// 0.1 and one estimate with parts 100, labor 200, TaxRate 0.08, TaxRateLabor 0.05 and
        /// TaxLabor true. The discount is 20, the tax is 8 + 9 = 17, the subtotal is 300, and the
        /// total is 300 - 20 + 17 = 297.
        /// </summary>
        public void RefreshTotals()
        {
			double runningDiscounts = 0;
		    double runningSubtotals = 0;
		    double runningTax = 0;

			// Loop through the estimates to calculate the discounts, subtotals, totals, and total taxes
	        foreach ( var estimate in Estimates )
	        {
		        // Get the base totals per line items
		        double partsPrice = estimate.TotalPriceParts ?? 0;
		        double laborPrice = estimate.TotalPriceLabor ?? 0;
		        double paintPrice = estimate.TotalPricePaintLabor ?? 0;
		        // Only regular invoices add the full-vehicle price to RENTAREL; commission invoices
		        // leave it out.
		        var rentarelPrice = IsInvoice ? ( estimate.TotalPriceRentarel ?? 0 ) + ( estimate.FullVehiclePrice ?? 0 ) : estimate.TotalPriceRentarel ?? 0;
		        var subletPrice = estimate.TotalPriceSubl ?? 0;
		        // Multiplies the PM rate by the paint labor hours; when the hours are null, the
		        // product is null and falls back to 0.
		        var pmPrice = ( estimate.PMRate ?? 0 ) * estimate.TotalPaintLaborHours ?? 0;

		        // Calculate the discounts per line item
		        double laborDiscount = Math.Round( laborPrice * Discount ?? 0, 2 );
		        double paintDiscount = Math.Round( paintPrice * Discount ?? 0, 2 );
		        double rentarelDiscount = Math.Round( rentarelPrice * Discount ?? 0, 2 );

		        runningDiscounts = runningDiscounts + Math.Round( laborDiscount + paintDiscount + rentarelDiscount, 2 );

		        // Calculate the taxes per line item
		        double partTax = 0;
		        double laborTax = 0;
		        double paintTax = 0;
		        double rentarelTax = 0;

		        double partTaxRate = estimate.TaxRate ?? 0;
		        double laborTaxRate = estimate.TaxRateLabor ?? 0;

		        // Parts are always taxed
		        partTax = partTax + Math.Round( ( partsPrice ) * partTaxRate, 2 );

		        // Add labor taxes if they exist
		        if ( estimate.TaxLabor == true )
		        {
			        // Labor, paint and RENTAREL are taxed on their price after discount, all at
			        // TaxRateLabor; sublet and PM never add tax.
			        laborTax = laborTax + Math.Round( ( laborPrice - laborDiscount ) * laborTaxRate, 2 );
			        paintTax = paintTax + Math.Round( ( paintPrice - paintDiscount ) * laborTaxRate, 2 );
			        rentarelTax = rentarelTax + Math.Round( ( rentarelPrice - rentarelDiscount ) * laborTaxRate, 2 );
		        }

		        runningTax = runningTax + Math.Round( partTax + laborTax + paintTax + rentarelTax, 2 );

		        // Calculate the subtotal per line item
		        var itemSubtotal = Math.Round( partsPrice + laborPrice + paintPrice + rentarelPrice + subletPrice + pmPrice, 2 );

				double adminFee = 0;
				if (IsCommissionInvoice)
					adminFee = GetAdminFee( estimate.Site, itemSubtotal );
				// For commission invoices, the site's admin fee comes off each estimate's
				// subtotal, and it leaves the discounts and taxes unchanged.
				runningSubtotals = runningSubtotals + Math.Round(itemSubtotal - adminFee, 2);
	        }

	        TotalDiscountPrice = runningDiscounts;
	        TotalTaxesPrice = runningTax;
	        SubtotalPrice = runningSubtotals;
			TotalPrice = Math.Round((SubtotalPrice ?? 0) - (TotalDiscountPrice ?? 0) + (TotalTaxesPrice ?? 0), 2);
		}

		private double GetAdminFee(SiteModel site, double price)
		{
			// No site means no fee. The fee applies only when the threshold is strictly above the
			// subtotal: with a threshold of 500, a subtotal of 400 gets the fee and a subtotal of
			// 500 gets 0. A null threshold counts as 0, so no positive subtotal gets a fee.
			if (site == null)
				return 0;

			if (!((site.FacilityAdminFeeThreshold ?? 0) > price))
				return 0;

			return site.FacilityAdminFee ?? 0;
		}
    }
}
