/*
 * Quote and invoice calls of the repository. Each method opens an API client with
 * BuildApiClientAsync, disposes it when the call returns, and turns the response into the caller's
 * type. In most read and save methods, a failed or empty response gives null, while the email
 * methods return the response's Success flag. Quotes, invoice summaries and invoices cross the
 * boundary through the project's hand-written mappers, and previews and invoice models come back
 * as the API sends them. Some methods only hand fixed arguments to the repository's other Get and
 * Search helpers.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ValroNix.MobileCore.Maps.ModelToViewModel.Accounting;
using ValroNix.MobileCore.Maps.ViewModelToModel.Accounting;
using ValroNix.MobileCore.ViewModels.Accounting;
using ValroNix.MobileCore.ViewModels.Invoicing;
using ValroNix.MobileCore.ViewModels.Quotes;
using ValroNix.Models;
using ValroNix.Models.Enums;

namespace ValroNix.MobileCore
{
    public partial class ValroNixRepository
    {
        #region Quotes

        public async Task<Quote> LoadQuote(int quoteId, CancellationToken cancellationToken)
        {
            // Whatever GetQuoteAsync returns passes through unchanged.
            return await GetQuoteAsync(quoteId, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Every quote of the account, as one page.
        /// </summary>
        public async Task<IEnumerable<QuoteSummary>> LoadQuotes(CancellationToken cancellationToken)
        {
            // Asking for page 1 with a page size of int.MaxValue makes the single page hold every
            // summary.
            return await GetQuoteSummariesAsync(1, int.MaxValue, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Adds a quote without an id, updates one with an id; returns the stored quote, or null on
        /// failure.
        /// </summary>
        public async Task<Quote> SaveQuote(Quote quote, CancellationToken cancellationToken)
        {
            // The view model becomes the API model before the client is opened, so a throw in the
            // mapper opens no client.
            var model = new QuoteToQuoteModel().Map(quote);

            using (var apiClient = await BuildApiClientAsync(false).ConfigureAwait(false))
            {
                // An id above 0 means the quote already exists and is updated; an id of 0 or below
                // adds a new quote.
                var response = model.Id > 0
                    ? await apiClient.UpdateQuote(model, cancellationToken).ConfigureAwait(false)
                    : await apiClient.AddQuote(model, cancellationToken).ConfigureAwait(false);

                // A null response, a failed call and a response without a result all give null.
                if (response == null || !response.Success || !response.HasResult())
                    return null;

                // The result is rebuilt from what the API returned rather than from the caller's
                // object, so the caller gets the stored values.
                return new QuoteModelToQuote().Map(response.Result);
            }
        }

        /// <summary>
        /// Marks the stored quote as invoiced.
        /// </summary>
        public async Task<Quote> SaveQuoteIsInvoiced(int quoteId, CancellationToken cancellationToken)
        {
            // The quote is reloaded first, so only IsInvoiced changes and everything else is sent
            // as it is stored.
            var quote = await LoadQuote(quoteId, cancellationToken).ConfigureAwait(false);
            quote.IsInvoiced = true;

            // SaveQuote's result is returned as is, so a failed save gives null here too.
            return await SaveQuote(quote, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// The quote as a PDF, or null when there is none.
        /// </summary>
        public async Task<byte[]> GetQuoteReport(int quoteId, bool includePhotos, CancellationToken cancellationToken = default(CancellationToken))
        {
            using (var apiClient = await BuildApiClientAsync(false).ConfigureAwait(false))
            {
                var response = await apiClient.GetQuoteReport(quoteId, includePhotos, cancellationToken).ConfigureAwait(false);
                // The null check comes first, so a missing response gives null instead of a throw.
                return response != null && response.SuccessfulWithResult() ? response.Result : null;
            }
        }

        public async Task<bool> EmailQuote(int quoteId, IList<string> emailAddresses, CancellationToken cancellationToken)
        {
            // The email calls use BuildApiClientAsync's default argument, while the loads and
            // saves pass false.
            using (var apiClient = await BuildApiClientAsync().ConfigureAwait(false))
            {
                var emailResponse = await apiClient.EmailQuote(quoteId, emailAddresses, cancellationToken).ConfigureAwait(false);
                return emailResponse.Success;
            }
        }

        #endregion

        #region Invoices

        public async Task<bool> EmailInvoiceEstimateContacts(int invoiceId, IList<string> emailAddresses, CancellationToken cancellationToken)
        {
            using (var apiClient = await BuildApiClientAsync().ConfigureAwait(false))
            {
                var emailResponse = await apiClient.EmailInvoice(invoiceId, emailAddresses, cancellationToken).ConfigureAwait(false);
                return emailResponse.Success;
            }
        }

        /// <summary>
        /// One page of the invoice list, skip and take counted in invoices; the search text is
        /// matched against the invoice number.
        /// </summary>
        public async Task<PagedInvoiceList> LoadInvoicesForListAsync(int skip, int take, InvoiceStatus status, string searchFilter, CancellationToken cancellationToken)
        {
            // skip and take become a one-based page: skip 40 with take 20 gives 40 / 20 + 1 = 3,
            // and skip 30 with take 20 gives page 2, because integer division rounds down. take
            // must not be 0, or the division throws. An empty search text is sent as null, like
            // the other unused arguments.
            return await SearchInvoiceSummariesAsync(skip / take + 1, take, string.IsNullOrEmpty(searchFilter) ? null : searchFilter,
                null, null, null, status, null, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// The summaries of the given invoices, or null when the call fails.
        /// </summary>
        public async Task<List<InvoiceSummary>> LoadInvoiceSummaries(IEnumerable<int> invoiceIds, CancellationToken cancellationToken)
        {
            using (var apiClient = await BuildApiClientAsync(false).ConfigureAwait(false))
            {
                // The ids are copied into a list for the client call; a null sequence throws in
                // ToList.
                var response = await apiClient.GetInvoiceSummaries(invoiceIds.ToList(), cancellationToken).ConfigureAwait(false);
                if (response == null || !response.Success || !response.HasResult())
                    return null;

                // One mapper instance serves every summary through its Map method group.
                return response.Result.Select(new InvoiceSummaryModelToInvoiceSummary().Map).ToList();
            }
        }

        public async Task<InvoiceModel> LoadInvoiceModel(int invoiceId, CancellationToken cancellationToken)
        {
            using (var apiClient = await BuildApiClientAsync(false).ConfigureAwait(false))
            {
                // The client's Result is returned directly, with no success check in between.
                return (await apiClient.GetInvoiceAsync(invoiceId, cancellationToken).ConfigureAwait(false)).Result;
            }
        }

        /// <summary>
        /// The invoice the estimate's repair operations would make, not stored; null on failure.
        /// The other previews behave the same.
        /// </summary>
        public async Task<InvoiceModel> PreviewInvoiceFromEstimate(int estimateId, CancellationToken cancellationToken = default(CancellationToken))
        {
            using (var apiClient = await BuildApiClientAsync(false).ConfigureAwait(false))
            {
                var response = await apiClient.PreviewInvoiceFromEstimate(estimateId, cancellationToken).ConfigureAwait(false);
                // Same null-or-result rule as the quote report.
                return response != null && response.SuccessfulWithResult() ? response.Result : null;
            }
        }

        public async Task<InvoiceModel> PreviewInvoiceFromEstimateItems(Dictionary<int, SelectedRepairOperationsModel> estimateItems, CancellationToken cancellationToken)
        {
            using (var apiClient = await BuildApiClientAsync(false).ConfigureAwait(false))
            {
                var response = await apiClient.PreviewInvoiceFromEstimateItems(estimateItems, cancellationToken).ConfigureAwait(false);
                // The dictionary goes to the API as given; the preview is built from the selected
                // repair operations of each estimate in it.
                return response != null && response.SuccessfulWithResult() ? response.Result : null;
            }
        }

        public async Task<InvoiceModel> PreviewInvoiceFromQuote(int quoteId, CancellationToken cancellationToken)
        {
            using (var apiClient = await BuildApiClientAsync(false).ConfigureAwait(false))
            {
                var response = await apiClient.PreviewInvoiceFromQuote(quoteId, cancellationToken).ConfigureAwait(false);
                // The quote's preview follows the same null-or-result rule as the estimate
                // previews.
                return response != null && response.SuccessfulWithResult() ? response.Result : null;
            }
        }

        /// <summary>
        /// One unsaved invoice per estimate of the quote, with the discount taken off.
        /// </summary>
        public async Task<IList<Invoice>> PreviewInvoicesFromEstimates(int quoteId, double? discount, List<int> estimateIds, CancellationToken cancellationToken)
        {
            using (var apiClient = await BuildApiClientAsync(false).ConfigureAwait(false))
            {
                // The discount and estimate ids are passed to the API unchanged, including a null
                // discount.
                var response = await apiClient.PreviewInvoicesFromEstimates(quoteId, discount, estimateIds, cancellationToken).ConfigureAwait(false);
                if (response == null || !response.Success || !response.HasResult())
                    return null;

                // Each returned model becomes an Invoice through one shared mapper instance.
                return response.Result.Select(new InvoiceModelToInvoice().Map).ToList();
            }
        }

        /// <summary>
        /// Every payable of the account.
        /// </summary>
        public async Task<IEnumerable<Payable>> LoadPayables(CancellationToken cancellationToken)
        {
            // Both filter arguments are passed as null, which this method's summary describes as
            // every payable.
            return await GetPayablesAsync(null, null, cancellationToken).ConfigureAwait(false);
        }

        #endregion
    }
}
