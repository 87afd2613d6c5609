/*
 * Records an amount one account owes another for an estimate, optionally under a parent invoice.
 * It derives the unpaid amount, the paid flag and the status. The receiving account's names are
 * held as plain strings beside the account reference.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ValroNix.Models
{
    public class PayableModel : BaseModel
    {
        public override int Id { get; set; }

        public int? ParentInvoiceId { get; set; }

		public int PayingAccountId { get; set; }
		public AccountModel PayingAccount { get; set; }

		public int ReceivingAccountId { get; set; }
		public AccountModel ReceivingAccount { get; set; }
		public string ReceivingAccountFirstName { get; set; }
		public string ReceivingAccountLastName { get; set; }

        public int? ParentInvoiceNumber { get; set; }
        public int Number { get; set; }
        public double? Discount { get; set; }
        public double? TotalPrice { get; set; }
        public double? AmountPaid { get; set; }
        public bool IsVoided { get; set; }
        public DateTimeOffset? SentDate { get; set; }
        public DateTimeOffset? DueDate { get; set; }
        public DateTimeOffset CreatedDate { get; set; }

        public int EstimateId { get; set; }
        public EstimateModel Estimate { get; set; }

        public string PdfUrl { get; set; }

        /// <summary>
        /// Simply returns TotalPrice, including when it is null.
        /// </summary>
        public double? NetTotalPrice { get { if (TotalPrice == null) return null; return TotalPrice; } }
        public double? AmountUnpaid { get { if (NetTotalPrice == null) return null; if (AmountPaid == null) return NetTotalPrice; return NetTotalPrice - AmountPaid; } }
		/// <summary>
		/// A null or zero total counts as paid; otherwise a null payment counts as unpaid. For
		/// example, a total of 80 is paid when 80 has been paid and not when 50 has.
		/// </summary>
		public bool IsPaid { get { if (NetTotalPrice == null || NetTotalPrice == 0) return true; if (AmountPaid == null) return false; return AmountPaid >= NetTotalPrice; } }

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
