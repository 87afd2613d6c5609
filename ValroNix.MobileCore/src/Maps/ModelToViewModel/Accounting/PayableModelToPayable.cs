/*
 * Copies a server payable into the payable view model. The new-object Map creates a Payable and
 * fills it through the existing-object Map. A null source gives an empty Payable, or leaves an
 * existing one untouched.
 */
using ValroNix.MobileCore.ViewModels.Accounting;
using ValroNix.Models;

namespace ValroNix.MobileCore.Maps.ModelToViewModel.Accounting
{
    /// <summary>
    /// Maps a payable; its owner is the account that receives the payment.
    /// </summary>
    public class
        PayableModelToPayable :
            IMapToNew<PayableModel, Payable>,
            IMapToExisting<PayableModel, Payable>
    {

        public Payable Map(PayableModel source)
        {
            var entity = new Payable();

            if (source != null)
                Map(source, entity);

            return entity;
        }

        public void Map(PayableModel source, Payable target)
        {
            if (source == null)
                return;

            // The payable's own id is stored as InvoiceId.
            target.InvoiceId = source.Id;
            target.ParentInvoiceId = source.ParentInvoiceId;
            // A missing parent number becomes 0 rather than null.
            target.ParentInvoiceNumber = source.ParentInvoiceNumber ?? 0;
            target.ReceivingAccountId = source.ReceivingAccountId;
            target.OwnerFirstName = source.ReceivingAccountFirstName;
            target.OwnerLastName = source.ReceivingAccountLastName;
            target.Number = source.Number;
            target.Discount = source.Discount;
            target.TotalPrice = source.TotalPrice;
            target.AmountPaid = source.AmountPaid;
            target.IsVoided = source.IsVoided;
            target.DueDate = source.DueDate;
            target.CreatedDate = source.CreatedDate;
            // Derived rather than copied: a payable that is neither voided nor paid is open, and a
            // paid or voided one is not. IsPaid itself is not stored on the target.
            target.IsOpen = !source.IsVoided && !source.IsPaid;
            target.PdfUrl = source.PdfUrl;
        }
    }
}
