/*
 * Gives a list row view of an invoice, with contact and vehicle details. It derives the unpaid
 * amount, the paid flag and the status from TotalPrice, AmountPaid, IsVoided and DueDate. The
 * rules match InvoiceModel, except that the unpaid amount is computed in one lifted expression.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace ValroNix.Models
{
    public class InvoiceSummaryModel: BaseModel
    {
		public override int Id { get; set; }
		public int? ParentId { get; set; }
		public int AccountId { get; set; }
		public int? PayingAccountId { get; set; }
		public int Number { get; set; }
		public int? ParentNumber { get; set; }
		[Obsolete("This isn't being used for creating invoices or PDFs. It shouldn't be used though it won't harm anything.")]
		public double? Discount { get; set; }
		public double? TotalPrice { get; set; }
		public double? AmountPaid { get; set; }
		public bool IsVoided { get; set; }
        public DateTimeOffset? DueDate { get; set; }
        public DateTimeOffset? SentDate { get; set; }

		public int? QuoteId { get; set; }
		public int? EstimateId { get; set; }

		public int? ContactId { get; set; }
		public string ContactCompanyName { get; set; }
		public ContactModel Contact { get; set; }
        public string PdfUrl { get; set; }
		public IList<VehicleModel> Vehicles { get; set; }

		public double? NetTotalPrice => TotalPrice;
		/// <summary>
		/// Null when TotalPrice is null; a null AmountPaid counts as 0, so a total of 250 with
		/// nothing paid gives 250.
		/// </summary>
		public double? AmountUnpaid => NetTotalPrice - (AmountPaid ?? 0);
		public bool IsPaid => (AmountPaid ?? 0) >= (NetTotalPrice ?? 0);

	    public InvoiceStatusType Status
	    {
	        get
	        {
	            // Voided wins over paid, and paid wins over overdue; overdue is judged against the
	            // current clock.
	            if (IsVoided)
	                return InvoiceStatusType.Voided;

	            if (IsPaid)
	                return InvoiceStatusType.Closed;

                if (DueDate != null && DateTimeOffset.Now > DueDate)
	                return InvoiceStatusType.Overdue;

	            return InvoiceStatusType.Open;
	        }
	    }

    }
}
