/*
 * Copies a server invoice into the invoice view model, field by field. The new-object Map creates
 * an Invoice and delegates to the existing-object Map. Nested objects (accounts, parent invoice,
 * quote, estimate, items) are each handled by their own mapper, and the parent invoice is mapped
 * by this same class.
 */
using System.Linq;
using ValroNix.MobileCore.ViewModels.Invoicing;
using ValroNix.Models;

namespace ValroNix.MobileCore.Maps.ModelToViewModel.Accounting
{
    /// <summary>
    /// Maps an invoice with its accounts, parent invoice, quote, estimate and selected items, the
    /// reverse of InvoiceToInvoiceModel.
    /// </summary>
    public class
        InvoiceModelToInvoice :
            IMapToNew<InvoiceModel, Invoice>,
            IMapToExisting<InvoiceModel, Invoice>
    {

        /// <summary>
        /// A null source gives an empty Invoice, never null.
        /// </summary>
        public Invoice Map(InvoiceModel source)
        {
            var entity = new Invoice();

            if (source != null)
                Map(source, entity);

            return entity;
        }

        public void Map(InvoiceModel source, Invoice target)
        {
            // With a null source the target is left exactly as it was.
            if (source == null)
                return;

            // One account mapper serves both the owning account and the paying account.
            var accountMapper = new AccountModelToAccount();

            target.InvoiceId = source.Id;
            target.ParentInvoiceId = source.ParentId;
            // The parent is mapped recursively through this class, so a chain of parents becomes a
            // chain of invoices. ParentNumber is read from the Parent object, so it is null when
            // the model carries only ParentId.
            target.ParentInvoice = source.Parent != null ? Map(source.Parent) : null;
            target.ParentNumber = source.Parent?.Number;
            target.AccountId = source.AccountId;
            target.Account = source.Account != null ? accountMapper.Map(source.Account) : null;
            target.PayingAccountId = source.PayingAccountId;
            target.PayingAccount = source.PayingAccount != null ? accountMapper.Map(source.PayingAccount) : null;
            target.Number = source.Number;
            target.Discount = source.Discount;
            target.Tax = source.Tax;
            target.SubtotalPrice = source.SubtotalPrice;
            target.TotalPrice = source.TotalPrice;
            target.TotalDiscountPrice = source.TotalDiscountPrice;
            target.TotalTaxesPrice = source.TotalTaxesPrice;
            target.AmountPaid = source.AmountPaid;
            target.AmountUnpaid = source.AmountUnpaid;
            target.IsPaid = source.IsPaid;
            target.IsVoided = source.IsVoided;
            // Only whether an override exists is kept; the override amount itself is not copied.
            target.IsTotalPriceOverridden = source.SubtotalOverridePrice.HasValue;
            target.HasCommissions = source.HasCommissions;
            target.SentDate = source.SentDate;
            target.DueDate = source.DueDate;
            target.LastPaymentDate = source.LastPaymentDate;
            target.QuoteId = source.QuoteId;
            target.Quote = source.Quote != null ? new QuoteModelToQuote().Map(source.Quote) : null;
            target.QuoteEstimateIds = source.QuoteEstimateIds;
            target.EstimateId = source.EstimateId;

            // The invoice's own estimate, when the model carries it, gives the account and
            // project the estimate belongs to.
            var estimate = source.Estimates?.FirstOrDefault(e => e.Id == source.EstimateId);
            // When no estimate in the list matches EstimateId, Estimate, EstimateAccountId and
            // EstimateProjectId all become null.
            target.Estimate = estimate != null ? new Estimates.EstimateModelToEstimate().Map(estimate) : null;
            target.EstimateAccountId = estimate?.AccountId;
            target.EstimateProjectId = estimate?.ProjectId;

            var estimateItemMapper = new Vehicles.EstimateItemModelToEstimateItem();
            // Clearing first means mapping onto an existing invoice replaces its items instead of
            // appending to them. A null or empty selection leaves the list empty.
            target.EstimateItems.Clear();

            if (source.SelectedEstimateItems != null && source.SelectedEstimateItems.Any())
                target.EstimateItems.AddRange(source.SelectedEstimateItems.Select(estimateItemMapper.Map));

            target.PdfUrl = source.PdfUrl;
            target.PdfContent = source.PdfContent;
        }
    }
}
