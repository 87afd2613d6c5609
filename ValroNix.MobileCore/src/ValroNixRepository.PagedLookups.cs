using System;
using System.Net;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Reactive.Linq;
using Splat;
using ValroNix.Models;
using ValroNix.Models.Enums;
using ValroNix.API.Client.Requests;
using ValroNix.MobileCore.Maps.ModelToViewModel;
using ValroNix.MobileCore.Maps.ModelToViewModel.Accounting;
using ValroNix.MobileCore;
using Newtonsoft.Json;
using ValroNix.API.Client;
using Akavache;
using AutoMapper;
using ValroNix.MobileCore.Exceptions;
using ValroNix.MobileCore.ViewModels.Commissions;
using ValroNix.MobileCore.ViewModels.Projects;
using ValroNix.MobileCore.ViewModels.Quotes;
using ValroNix.MobileCore.ViewModels.Accounting;
using ValroNix.MobileCore.ViewModels.Vehicles;
using ValroNix.MobileCore.ViewModels.Sites;
using ValroNix.MobileCore.ViewModels.ProjectSiteUsers;
using ModernHttpClient;
using System.Net.Http.Headers;
using EightBot.BigBang.Interfaces;
using ValroNix.MobileCore.ViewModels.Invoicing;

namespace ValroNix.MobileCore
{
    public partial class ValroNixRepository
    {
		public async Task<IEnumerable<VehicleColor>> GetVehicleColors(
            CancellationToken cancellationToken)
        {
            var success = true;
            // The colour list is read from the local machine cache under the "VehicleColorList"
            // key and fetched from the API only when no entry exists or the stored one is older
            // than the week-long cache span. A failed fetch propagates out of this await, so
            // nothing is stored for that call and the next call tries the API again.
            var dataFromCache = await BlobCache.LocalMachine.GetOrFetchObject("VehicleColorList",
                        () => LoadAllVehicleColorMapFromAPI(cancellationToken), Constants.Caching.CacheTimeSpanWeekLong);

            if (!success) {
                await BlobCache.LocalMachine.Invalidate("VehicleColorList");
            }

            return dataFromCache;
        }

		private async Task<IEnumerable<VehicleColor>> LoadAllVehicleColorMapFromAPI(CancellationToken cancellationToken)
        {
            // The client list is converted to VehicleColor through the global AutoMapper
            // configuration, and the result is what gets cached.
            return AutoMapper.Mapper.Map<IEnumerable<VehicleColor>>(await Client.GetAllVehicleColorMapList(cancellationToken));
        }

		/// <summary>
		/// Gets the projects asynchronous.
		/// </summary>
		/// <returns>The projects asynchronous.</returns>
		/// <param name="cancellationToken">Cancellation token.</param>
		public async Task<IEnumerable<Project>> GetProjectsAsync(string projectNumberStartsWith, int? projectPage, int? projectPageSize, int? projectSort, CancellationToken cancellationToken)
		{
			var response = await Client.GetProjectsAsync(projectNumberStartsWith, projectPage, projectPageSize, projectSort, cancellationToken).ConfigureAwait(false);
			// The Select is lazy, so each project is mapped when the result is enumerated, and
			// mapped again on every later enumeration. Materialise the result before iterating it
			// more than once.
			return response.Result.Select(Mapper.Map<Project>);
		}

		/// <summary>
		/// Gets the project by project number async.
		/// </summary>
		/// <returns>The project by project number async.</returns>
		/// <param name="projectNumber">Project number.</param>
		/// <param name="cancellationToken">Cancellation token.</param>
		public async Task<Project> GetProjectByProjectNumberAsync(string projectNumber, CancellationToken cancellationToken)
		{
			var response = await Client.GetProjectByProjectNumberAsync(projectNumber, cancellationToken).ConfigureAwait(false);
			return Mapper.Map<Project>(response.Result);
		}

		/// <summary>
		/// Gets the site by site number async.
		/// </summary>
		/// <returns>The site by site number async.</returns>
		/// <param name="siteNumber">Site number.</param>
		/// <param name="cancellationToken">Cancellation token.</param>
		public async Task<Site> GetSiteBySiteNumberAsync(string siteNumber, CancellationToken cancellationToken)
		{
			var response = await Client.GetSiteBySiteIdAsync(siteNumber, cancellationToken).ConfigureAwait(false);
			return Mapper.Map<Site>(response.Result);
		}

		/// <summary>
		/// Gets the sites by site number starts with async.
		/// </summary>
		/// <returns>The sites by site number starts with async.</returns>
		/// <param name="siteNumberStartsWith">Site number starts with.</param>
		/// <param name="page">Page.</param>
		/// <param name="pageSize">Page size.</param>
		/// <param name="cancellationToken">Cancellation token.</param>
		public async Task<IEnumerable<Site>> GetSitesBySiteNumberStartsWithAsync(string siteNumberStartsWith, int page, int pageSize, CancellationToken cancellationToken)
		{
			// Only the number prefix, the page and the page size are sent; the other filters and
			// the sort are null.
			var response = await Client.GetSitesAsync(siteNumberStartsWith, null, null, page, pageSize, null, cancellationToken).ConfigureAwait(false);
			// The result is mapped lazily; enumerating it again maps the sites again.
			return response.Result.Select(Mapper.Map<Site>);
		}

		/// <summary>
		/// Gets the project site users by site number async.
		/// </summary>
		/// <returns>The project site users by site number async.</returns>
		/// <param name="siteNumber">Site number.</param>
		/// <param name="cancellationToken">Cancellation token.</param>
		/// <param name="pageSize">Page size.</param>
		/// <param name="page">Page.</param>
		public async Task<IEnumerable<ProjectSiteUser>> GetProjectSiteUsersBySiteNumberAsync(string siteNumber, int page, int pageSize, CancellationToken cancellationToken)
		{
			// The request object carries the cancellation token itself, so this client call takes
			// no separate token argument.
			var response = await Client.SearchProjectSiteAccounts(
				new ProjectSiteAccountsSearchSiteRequest(siteNumber, null, page, pageSize, cancellationToken)).ConfigureAwait(false);
			// The result is mapped lazily, so each enumeration repeats the AutoMapper calls.
			return response.Result.Select(Mapper.Map<ProjectSiteUser>);
		}

		/// <summary>
		/// Gets the project site users by employee code async.
		/// </summary>
		/// <returns>The project site users by employee code async.</returns>
		/// <param name="employeeCode">Employee code.</param>
		/// <param name="cancellationToken">Cancellation token.</param>
		/// <param name="page"></param>
		/// <param name="pageSize"></param>
		public async Task<IEnumerable<ProjectSiteUser>> GetProjectSiteUsersByEmployeeCodeAsync(string employeeCode,
		                                                                                       int page, int pageSize,
		                                                                                       CancellationToken cancellationToken)
		{
			// The employee-code request has the same shape as the site search, with the same null
			// second argument and paging.
			var response = await Client.SearchProjectSiteAccounts(
				new ProjectSiteAccountsSearchEmployeeCodeRequest(employeeCode, null, page, pageSize, cancellationToken)).ConfigureAwait(false);
			return response.Result.Select(Mapper.Map<ProjectSiteUser>);
		}

		/// <summary>
		/// Gets the tech commissions.
		/// </summary>
		/// <returns>The tech commissions.</returns>
		/// <param name="startDate">Start date.</param>
		/// <param name="endDate">End date.</param>
		/// <param name="cancellationToken">Cancellation token.</param>
		public async Task<List<CommissionTech>> GetTechCommissionsAsync(DateTimeOffset? startDate, DateTimeOffset? endDate, CancellationToken cancellationToken)
		{
			// This await resumes on the captured context rather than opting out of it, unlike the
			// other calls in this class.
			var techCommissionResponse = await Client.GetTechCommissionsAsync(startDate, endDate, cancellationToken).ConfigureAwait(true);
			var techCommissionMapper = new Maps.ModelToViewModel.Commissions.TechCommissionModelToCommissionTech();
			// The list is built with ToList, so the mapping runs once here and not on each later
			// enumeration.
			var commissionTechs = techCommissionResponse.Result.Select(techCommissionMapper.Map).ToList();
			return commissionTechs;
		}

		/// <summary>
		/// Gets the payables.
		/// </summary>
		/// <returns>The payables.</returns>
		/// <param name="pageSize">Page size.</param>
		/// <param name="page">Page.</param>
		/// <param name="cancellationToken">Cancellation token.</param>
		public async Task<IEnumerable<Payable>> GetPayablesAsync(int? pageSize, int? page, CancellationToken cancellationToken)
		{
			// A null page size or page is passed through to the request for the client to handle.
			var response = await Client.GetPayablesAsync(new PayablesRequest(pageSize, page), cancellationToken).ConfigureAwait(false);
			var payableModelToPayable = new PayableModelToPayable();
			// This is a lazy projection over the response, using a single mapper instance for
			// every item.
			return response.Result.Select(payableModelToPayable.Map);
		}

		/// <summary>
		/// Gets the quote summaries by project number async.
		/// </summary>
		/// <returns>The quote summaries by project number async.</returns>
		/// <param name="projectNumber">Project number.</param>
		/// <param name="page">Page.</param>
		/// <param name="pageSize">Page size.</param>
		/// <param name="cancellationToken">Cancellation token.</param>
		public async Task<IEnumerable<QuoteSummary>> GetQuoteSummariesByProjectNumberAsync(string projectNumber, int page, int pageSize, CancellationToken cancellationToken)
		{
			// The project number narrows the search; GetQuoteSummariesAsync passes null here to
			// list quotes across all projects.
			var response = await Client.SearchQuotesSummariesAsync(
				new QuoteSearchRequest(projectNumber, page, pageSize, cancellationToken)).ConfigureAwait(false);
			var quoteMap = new Maps.ModelToViewModel.Accounting.QuoteSummaryModelToQuoteSummary();
			// The mapper instance is captured by the lazy Select and used whenever the result is
			// enumerated.
			return response.Result.Select(quoteMap.Map);
		}

		/// <summary>
		/// Gets the quote summaries async.
		/// </summary>
		/// <returns>The quote summaries async.</returns>
		/// <param name="page">Page.</param>
		/// <param name="pageSize">Page size.</param>
		/// <param name="cancellationToken">Cancellation token.</param>
		public async Task<IEnumerable<QuoteSummary>> GetQuoteSummariesAsync(int page, int pageSize, CancellationToken cancellationToken)
		{
			// A null project number removes the project filter, so quotes from all projects are
			// listed.
			var response = await Client.SearchQuotesSummariesAsync(
				new QuoteSearchRequest(null, page, pageSize, cancellationToken)).ConfigureAwait(false);
			var quoteMap = new Maps.ModelToViewModel.Accounting.QuoteSummaryModelToQuoteSummary();
			return response.Result.Select(quoteMap.Map);
		}

		/// <summary>
		/// Gets the draft quote async.
		/// </summary>
		/// <returns>The draft quote async.</returns>
		/// <param name="id">Identifier.</param>
		/// <param name="cancellationToken">Cancellation token.</param>
		public async Task<Quote> GetDraftQuoteAsync(int id, CancellationToken cancellationToken)
		{
			// Draft quotes are fetched through their own endpoint but share the QuoteModelToQuote
			// mapping with issued quotes.
			var response = await Client.GetDraftQuoteAsync(id, cancellationToken).ConfigureAwait(false);
			var quoteMap = new Maps.ModelToViewModel.Accounting.QuoteModelToQuote();
			return quoteMap.Map(response.Result);
		}

		/// <summary>
		/// Gets the quote async.
		/// </summary>
		/// <returns>The quote async.</returns>
		/// <param name="id">Identifier.</param>
		/// <param name="cancellationToken">Cancellation token.</param>
		public async Task<Quote> GetQuoteAsync(int id, CancellationToken cancellationToken)
		{
			var response = await Client.GetQuoteAsync(id, cancellationToken).ConfigureAwait(false);
			var quoteMap = new Maps.ModelToViewModel.Accounting.QuoteModelToQuote();
			return quoteMap.Map(response.Result);
		}

		/// <summary>
		/// Gets all invoices by quote async.
		/// </summary>
		/// <returns>The all invoices by quote async.</returns>
		/// <param name="quoteId">Quote identifier.</param>
		/// <param name="cancellationToken">Cancellation token.</param>
		public async Task<List<Invoice>> GetAllInvoicesByQuoteAsync(int quoteId, CancellationToken cancellationToken)
		{
			var response = await Client.GetAllInvoicesByQuoteAsync(quoteId, cancellationToken).ConfigureAwait(false);
			var mapper = new Maps.ModelToViewModel.Accounting.InvoiceModelToInvoice();
			// The list is built here, so all invoices for the quote are mapped once.
			return response.Result.Select(mapper.Map).ToList();
		}

		/// <summary>
		/// Searches the invoice summaries async.
		/// </summary>
		/// <returns>The invoice summaries async.</returns>
		/// <param name="page">Page.</param>
		/// <param name="pageSize">Page size.</param>
		/// <param name="invoiceNo">Invoice no.</param>
		/// <param name="projectNumber">Project number.</param>
		/// <param name="start">Start.</param>
		/// <param name="end">End.</param>
		/// <param name="status">Status.</param>
		/// <param name="stationId">Station identifier.</param>
		/// <param name="cancellationToken">Cancellation token.</param>
		public async Task<PagedInvoiceList> SearchInvoiceSummariesAsync(int page, int pageSize, string invoiceNo,
            string projectNumber, DateTimeOffset? start, DateTimeOffset? end, InvoiceStatus? status, int? stationId, CancellationToken cancellationToken)
		{
            // The customer-related first two filters are always null; the station, number,
            // project, date and status filters pass straight through.
            var response = await Client.SearchInvoiceSummariesAsync(new InvoicesSearchRequest(null, null, stationId, invoiceNo, projectNumber, start, end, status, page, pageSize), cancellationToken).ConfigureAwait(false);

			var mapper = new InvoiceSummaryModelToInvoiceSummary();
			// The totals and TotalCount come from the response's Summary block, not from the
			// mapped page. The late and open totals can therefore cover more invoices than the
			// page size. For example, with pageSize 20 the Invoices list holds at most 20 items
			// while TotalCount may be 57.
			var pagedInvoiceSummary = new PagedInvoiceList
			{
				Invoices = response.Result.Data.Select(mapper.Map).ToList(),
				LateInvoiceTotalPrice = response.Result.Summary.LateInvoiceTotalPrice,
				OpenInvoiceTotalPrice = response.Result.Summary.OpenInvoiceTotalPrice,
				TotalCount = response.Result.Summary.TotalCount
			};

			return pagedInvoiceSummary;
		}

		/// <summary>
		/// Searches the closed invoice summaries async.
		/// </summary>
		/// <returns>The closed invoice summaries async.</returns>
		/// <param name="page">Page.</param>
		/// <param name="pageSize">Page size.</param>
		/// <param name="invoiceNo">Invoice no.</param>
		/// <param name="projectNumber">Project number.</param>
		/// <param name="start">Start.</param>
		/// <param name="end">End.</param>
		/// <param name="cancellationToken">Cancellation token.</param>
		public async Task<List<InvoiceSummary>> SearchClosedInvoiceSummariesAsync(int page, int pageSize, string invoiceNo, string projectNumber, DateTimeOffset? start, DateTimeOffset? end, CancellationToken cancellationToken)
		{
			// The status is fixed to Closed and the station filter is left null, so this search
			// spans all stations. Only the mapped page is returned, and the summary totals are
			// dropped.
			var response = await Client.SearchInvoiceSummariesAsync(new InvoicesSearchRequest(null, null, null, invoiceNo, projectNumber, start, end, InvoiceStatus.Closed, page, pageSize), cancellationToken).ConfigureAwait(false);
			var mapper = new InvoiceSummaryModelToInvoiceSummary();
			return response.Result.Data.Select(mapper.Map).ToList();
		}

		/// <summary>
		/// Searches the voided invoice summaries async.
		/// </summary>
		/// <returns>The voided invoice summaries async.</returns>
		/// <param name="page">Page.</param>
		/// <param name="pageSize">Page size.</param>
		/// <param name="invoiceNo">Invoice no.</param>
		/// <param name="projectNumber">Project number.</param>
		/// <param name="start">Start.</param>
		/// <param name="end">End.</param>
		/// <param name="cancellationToken">Cancellation token.</param>
		public async Task<List<InvoiceSummary>> SearchVoidedInvoiceSummariesAsync(int page, int pageSize, string invoiceNo, string projectNumber, DateTimeOffset? start, DateTimeOffset? end, CancellationToken cancellationToken)
		{
			// This is the same as the closed search but fixed to the Voided status.
			var response = await Client.SearchInvoiceSummariesAsync(new InvoicesSearchRequest(null, null, null, invoiceNo, projectNumber, start, end, InvoiceStatus.Voided, page, pageSize), cancellationToken).ConfigureAwait(false);
			var mapper = new InvoiceSummaryModelToInvoiceSummary();
			return response.Result.Data.Select(mapper.Map).ToList();
		}

        #region Invoices

        /// <summary>
        /// Loads the invoice summaries.
        /// </summary>
        /// <returns>The invoice summaries.</returns>
        /// <param name="page">Page.</param>
        /// <param name="pageSize">Page size.</param>
        /// <param name="stationId">Station identifier.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        public async Task<List<InvoiceSummary>> LoadInvoiceSummaries(int page, int pageSize, int? stationId, CancellationToken cancellationToken)
		{
			// Only ongoing invoices are listed, with no date bound. The station id may be null to
			// search across all stations.
			var response = await Client.SearchInvoiceSummariesAsync(new InvoicesSearchRequest(null, null, stationId, null, null, null, null, InvoiceStatus.Ongoing, page, pageSize), cancellationToken).ConfigureAwait(false);
			var mapper = new InvoiceSummaryModelToInvoiceSummary();
			return response.Result.Data.Select(mapper.Map).ToList();
		}

		/// <summary>
		/// Loads the late invoice summaries.
		/// </summary>
		/// <returns>The late invoice summaries.</returns>
		/// <param name="page">Page.</param>
		/// <param name="pageSize">Page size.</param>
		/// <param name="stationId">Station identifier.</param>
		/// <param name="cancellationToken">Cancellation token.</param>
		public async Task<List<InvoiceSummary>> LoadLateInvoiceSummaries(int page, int pageSize, int? stationId, CancellationToken cancellationToken)
		{
			// "Late" is expressed only as an end bound of the current time on ongoing invoices.
			// The start bound stays null, and the server decides which date field the bound is
			// compared with. The same request shape is used by LoadLateInvoices, so the two lists
			// stay in step.
			var response = await Client.SearchInvoiceSummariesAsync(new InvoicesSearchRequest(null, null, stationId, null, null, null, DateTimeOffset.Now, InvoiceStatus.Ongoing, page, pageSize), cancellationToken).ConfigureAwait(false);
			var mapper = new InvoiceSummaryModelToInvoiceSummary();
			return response.Result.Data.Select(mapper.Map).ToList();
		}

        /// <summary>
        /// Loads the invoice.
        /// </summary>
        /// <returns>The invoice.</returns>
        /// <param name="invoiceId">Invoice identifier.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        public async Task<Invoice> LoadInvoice(int invoiceId, CancellationToken cancellationToken)
        {
            try
            {
                var response = await Client.GetInvoiceAsync(invoiceId, cancellationToken).ConfigureAwait(false);
                var mapper = new InvoiceModelToInvoice();
                return mapper.Map(response.Result);
            }
            catch (ApiResponseException ex)
            {
				// Every IAnalytics registered with the Splat locator receives the event. If none
				// are registered, the loop does nothing, and the exception is still rethrown.
				foreach (var service in Locator.Current.GetServices<IAnalytics>()) {
					service.LogEvent("Invoice Event",
									 $"{nameof(ValroNixRepository)}.{nameof(LoadInvoice)}.{nameof(LoadInvoice)}",
                                   $"Exception thrown in {nameof(LoadInvoice)}",
                                   $"Message: {ex.Response.Message} \n\n HTTP Status Code: {ex.Response.Code}");
				}
                // The API exception is wrapped, so callers catch APIErrorException. The original
                // exception is kept as the inner exception, and the server message becomes the new
                // message.
                throw new APIErrorException(ex.Response.Message, ex);
            }
        }

        /// <summary>
        /// Voids the invoice asynchronous.
        /// </summary>
        /// <returns>The invoice asynchronous.</returns>
        /// <param name="invoiceId">Invoice identifier.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        public async Task VoidInvoiceAsync(int invoiceId, CancellationToken cancellationToken)
		{
			try
			{
				await Client.VoidInvoiceAsync(invoiceId, cancellationToken).ConfigureAwait(false);
			}
			catch (ApiResponseException ex)
			{
				// This runs the same log-then-wrap sequence as LoadInvoice. ApiResponseException
				// is the only exception type converted here; cancellation and other exceptions
				// pass through unchanged.
				foreach (var service in Locator.Current.GetServices<IAnalytics>()) {
					service.LogEvent("Invoice Event",
									 $"{nameof(ValroNixRepository)}.{nameof(LoadInvoice)}.{nameof(LoadInvoice)}",
					                 $"Exception thrown in {nameof(LoadInvoice)}",
					                 $"Message: {ex.Response.Message} \n\n HTTP Status Code: {ex.Response.Code}");
				}
				throw new APIErrorException(ex.Response.Message, ex);
			}
		}

		/// <summary>
		/// Loads the late invoices.
		/// </summary>
		/// <returns>The late invoices.</returns>
		/// <param name="page">Page.</param>
		/// <param name="pageSize">Page size.</param>
		/// <param name="stationId">Station identifier.</param>
		/// <param name="cancellationToken">Cancellation token.</param>
		public async Task<List<Invoice>> LoadLateInvoices(int page, int pageSize, int? stationId, CancellationToken cancellationToken)
		{
            // This uses the same filter as LoadLateInvoiceSummaries, but it calls
            // SearchInvoicesAsync. That returns full invoice models as a plain list, with no Data
            // or Summary wrapper, so no totals are available here.
            var response = await Client.SearchInvoicesAsync(new InvoicesSearchRequest(null, null, stationId, null, null, null, DateTimeOffset.Now, InvoiceStatus.Ongoing, page, pageSize), cancellationToken).ConfigureAwait(false);
			var mapper = new InvoiceModelToInvoice();
			return response.Result.Select(mapper.Map).ToList();
		}

		/// <summary>
		/// Loads the invoices.
		/// </summary>
		/// <returns>The invoices.</returns>
		/// <param name="page">Page.</param>
		/// <param name="pageSize">Page size.</param>
		/// <param name="stationId">Station identifier.</param>
		/// <param name="cancellationToken">Cancellation token.</param>
		public async Task<List<Invoice>> LoadInvoices(int page, int pageSize, int? stationId, CancellationToken cancellationToken)
		{
            // This is the same filter as LoadInvoiceSummaries but returns full invoices instead of
            // summaries.
            var response = await Client.SearchInvoicesAsync(new InvoicesSearchRequest(null, null, stationId, null, null, null, null, InvoiceStatus.Ongoing, page, pageSize), cancellationToken).ConfigureAwait(false);
			var mapper = new InvoiceModelToInvoice();
			return response.Result.Select(mapper.Map).ToList();
        }

		/// <summary>
		/// Pays the invoice in part.
		/// </summary>
		/// <returns>The invoice in part.</returns>
		/// <param name="invoiceId">Invoice identifier.</param>
		/// <param name="amount">Amount.</param>
		/// <param name="addInterestCharge">If set to <c>true</c> add interest charge.</param>
		/// <param name="cancellationToken">Cancellation token.</param>
		public async Task<Invoice> PayInvoiceInPart(int invoiceId, decimal amount, bool addInterestCharge, CancellationToken cancellationToken)
		{
			try
			{
				// The partial amount and the interest flag are sent as given. No range check is
				// made here, so zero, negative or overpaying amounts are left for the server to
				// accept or reject.
				var response = await Client.PayInvoiceInPartAsync(invoiceId, new PayInvoicePartModel { Amount = amount, AddInterestCharge = addInterestCharge }, cancellationToken).ConfigureAwait(false);
				var mapper = new InvoiceModelToInvoice();
				return mapper.Map(response.Result);
			}
			catch (ApiResponseException ex)
			{
				foreach (var service in Locator.Current.GetServices<IAnalytics>()) {
					service.LogEvent("Invoice Event",
									 $"{nameof(ValroNixRepository)}.{nameof(PayInvoiceInPart)}",
					                 $"Exception thrown in {nameof(PayInvoiceInPart)}",
					                 $"Message: {ex.Response.Message} \n\n HTTP Status Code: {ex.Response.Code}");
				}
				throw new APIErrorException(ex.Response.Message, ex);
			}
		}

		/// <summary>
		/// Downloads the invoice PDF.
		/// </summary>
		/// <returns>The invoice PDF.</returns>
		/// <param name="invoiceId">Invoice id.</param>
		/// <param name="cancellationToken">Cancellation token.</param>
		public async Task<Invoice> DownloadInvoicePdf(int invoiceId, CancellationToken cancellationToken)
		{
			var response = await Client.DownloadInvoicePdf(invoiceId, cancellationToken).ConfigureAwait(false);
			// A null or empty URI from the client yields null rather than an Invoice. When an
			// Invoice is returned, only PdfUrl is set on it.
			if (!string.IsNullOrEmpty(response))
				return new Invoice { PdfUrl = response };
			else
				return null;
		}

        #endregion

		/// <summary>
		/// Gets the invoice report.
		/// </summary>
		/// <returns>The invoice report.</returns>
		/// <param name="invoiceId">Invoice id.</param>
		/// <param name="cancellationToken">Cancellation token.</param>
		public async Task<InvoicePreview> GetInvoiceReport(int invoiceId, CancellationToken cancellationToken)
		{
			try
			{
				// The preview model is returned as the API produced it, with no mapping step.
				var response = await Client.GetInvoicePreviewAsync(invoiceId, cancellationToken).ConfigureAwait(false);
				return response.Result;
			}
			catch (ApiResponseException ex)
			{
				// This uses the same log-then-wrap sequence as the other invoice operations, so
				// callers catch APIErrorException.
				foreach (var service in Locator.Current.GetServices<IAnalytics>()) {
					service.LogEvent("Invoice Event",
					                 $"{nameof(ValroNixRepository)}.{nameof(GetInvoiceReport)}",
					                 $"Exception thrown in {nameof(GetInvoiceReport)}",
					                 $"Message: {ex.Response.Message} \n\n HTTP Status Code: {ex.Response.Code}");
				}
				throw new APIErrorException(ex.Response.Message, ex);
			}
		}
    }
}
