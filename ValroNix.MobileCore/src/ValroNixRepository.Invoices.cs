/*
 * Wraps the remote API for invoices, estimates, payments, invoice PDFs and previews, and vehicle
 * makes and models. Almost every method builds a fresh API client with BuildApiClientAsync, makes
 * one call, and disposes the client when it returns. Results are converted between API models and
 * view models by mapper classes or by copying fields by hand. Failed calls usually raise an
 * AppCenter tracking event, then return null, false or an empty list instead of throwing. A
 * duplicate invoice number is the main exception the caller is expected to handle.
 */
using AutoMapper;
using EightBot.BigBang.Interfaces;
using FluentValidation;
using FluentValidation.Results;
using Humanizer;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using ValroNix.API.Client;
using ValroNix.MobileCore.Exceptions;
using ValroNix.MobileCore.Maps.ModelToViewModel;
using ValroNix.MobileCore.Maps.ModelToViewModel.Accounting;
using ValroNix.MobileCore.Maps.ModelToViewModel.Estimates;
using ValroNix.MobileCore.Maps.ViewModelToModel.Accounting;
using ValroNix.MobileCore.Maps.ViewModelToModel.Estimates;
using ValroNix.MobileCore.ViewModels;
using ValroNix.MobileCore.ViewModels.Accounting;
using ValroNix.MobileCore.ViewModels.Estimates;
using ValroNix.MobileCore.ViewModels.Invoicing;
using ValroNix.Models;
using ValroNix.Models.Enums;
using ValroNix.MobileCore.Services;
using ValroNix.MobileCore.ViewModels.Vehicles;
using VehicleModel = ValroNix.MobileCore.ViewModels.Vehicles.VehicleModel;
using Plugin.Share;
using Plugin.Share.Abstractions;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using ReactiveUI;
using Splat;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reactive.Concurrency;
using System.Threading;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using ValroNix.API.Client.Exceptions;
using Akavache;
using System.Reactive.Linq;
using Acr.UserDialogs;

namespace ValroNix.MobileCore
{
    public partial class ValroNixRepository
    {
        #region Invoices

        /// <summary>
        /// Saving is one round trip. An Id above zero means an existing invoice and goes to
        /// UpdateInvoice; zero or less goes to AddInvoice. For example, Id 0 adds and Id 42
        /// updates. The API's returned InvoiceModel is mapped back to an Invoice, so the caller
        /// gets the server's copy, including any Id it assigned.
        /// </summary>
        public async Task<Invoice> SaveInvoice(InvoiceModel invoiceModel, CancellationToken cancellationToken)
        {
            // The using declaration keeps the client alive until the method returns, which covers
            // both awaited calls and the mapping.
            using var apiClient = await BuildApiClientAsync().ConfigureAwait(false);
            try
            {
                var result = invoiceModel.Id > 0
                           ? await apiClient.UpdateInvoice(invoiceModel, cancellationToken).ConfigureAwait(false)
                           : await apiClient.AddInvoice(invoiceModel, cancellationToken).ConfigureAwait(false);

                // duplicate invoice number
                if (result is null || !result.Success || !result.HasResult())
                {
                    // The body must equal this fixed JSON message apart from letter case. Any
                    // other failure body, including one that differs only in spacing, falls
                    // through to the null return.
                    if (result.Response.Equals("{\"Message\":\"Error duplicate.\"}", StringComparison.OrdinalIgnoreCase))
                    {
                        // The catch below lets this exception through, so the caller learns of
                        // the duplicate; any other failure gives null.
                        throw new DuplicateInvoiceNumberException();
                    }

                    return null;
                }

                // Mapping happens inside the try, so a mapping exception also ends in the catch
                // below and yields null.
                var mapper = new InvoiceModelToInvoice();
                return mapper.Map(result.Result);
            }
            catch (Exception e) when (!(e is DuplicateInvoiceNumberException))
            {
                // Any exception other than the duplicate one is swallowed here, whether it came
                // from the client call or from mapping. The when filter leaves the duplicate
                // exception uncaught, so it reaches the caller.
                return null;
            }
        }

        /// <summary>
        /// Converts every view model to an API model and sends them all in one AddInvoices batch,
        /// with no update path for existing Ids. There is no try/catch, so exceptions from the
        /// client or the mappers reach the caller. A duplicate number anywhere in the batch throws
        /// for the whole batch.
        /// </summary>
        public async Task<IList<Invoice>> SaveInvoices(IList<Invoice> viewModels, CancellationToken cancellationToken = default)
        {
            using var apiClient = await BuildApiClientAsync().ConfigureAwait(false);

            var mapper = new InvoiceToInvoiceModel();
            // ToList runs the mapping once, before the request is sent. An empty input list still
            // sends an empty batch.
            var models = viewModels.Select(mapper.Map).ToList();

            var response = await apiClient.AddInvoices(models, cancellationToken).ConfigureAwait(false);

            // duplicate invoice number
            if (response is null || !response.Success || !response.HasResult())
            {
                // This is the same exact-text duplicate check as in SaveInvoice. It throws
                // directly because no catch surrounds it here.
                if (response.Response.Equals("{\"Message\":\"Error duplicate.\"}", StringComparison.OrdinalIgnoreCase))
                {
                    throw new DuplicateInvoiceNumberException();
                }

                return null;
            }

            var invoiceModelToInvoiceMapper = new InvoiceModelToInvoice();
            // The returned invoices are mapped on a thread-pool thread and turned into a list
            // there. The token only stops the work if it is cancelled before the task starts.
            return await Task.Run(() => response.Result.Select(invoiceModelToInvoiceMapper.Map).ToList(), cancellationToken).ConfigureAwait(false);
        }

        #endregion

        #region Estimates

        /// <summary>
        /// Fetches the technician's estimate summaries and maps each one to an Estimate. An
        /// unsuccessful or empty response becomes an empty list, so the caller gets an empty
        /// sequence rather than null.
        /// </summary>
        public async Task<IEnumerable<Estimate>> LoadTechEstimates(CancellationToken cancellationToken)
        {
            IList<EstimateSummaryModel> estimatesSummaryModels;
            // The block-scoped using disposes the client before mapping begins, because mapping
            // needs only the fetched list.
            using (var apiClient = await BuildApiClientAsync().ConfigureAwait(false))
            {
                var response = await apiClient.GetTechEstimates(cancellationToken).ConfigureAwait(false);
                estimatesSummaryModels = response.Success && response.HasResult()
                                       ? response.Result.ToList()
                                       : Enumerable.Empty<EstimateSummaryModel>().ToList();
            }

            var estimateMap = new EstimateSummaryModelToEstimate();
            // Task.Run hands back an unevaluated Select, so the mapping actually runs when the
            // caller enumerates the result, not on the pool thread. It runs again on each
            // enumeration and produces new Estimate objects each time.
            return await Task.Run(() => estimatesSummaryModels.Select(estimate => estimateMap.Map(estimate)), cancellationToken).ConfigureAwait(false);
        }

        #endregion

        #region Invoice Methods

        /// <summary>
        /// This method pays an Invoice in full.
        /// </summary>
        /// <returns>A bool that indicates if the Invoice was successfully paid in full.</returns>
        /// <param name="id">The id of the Invoice to pay in full.</param>
        /// <param name="cancellationToken">Cancellation Token.</param>
        public async Task<bool> PayInvoiceInFull(int id, CancellationToken cancellationToken = default)
        {
            // The call counts as successful only when the response is successful and also carries
            // a result. A successful response with no result still returns false, but it is not
            // tracked.
            using var apiClient = await BuildApiClientAsync().ConfigureAwait(false);
            var response = await apiClient.PayInvoiceInFull(id, cancellationToken).ConfigureAwait(false);
            if (!response.Success)
            {
                // Tracking runs on the thread pool and is awaited, so the method returns only
                // after the event call has finished. All of these methods report under the same
                // map-failed event name and tell calls apart only by the Error and Stack Trace
                // values.
                await Task.Run(() =>
                {
                    AppCenterTrack.TrackEvent(Analytics.EventMessage.ValroNixRepository_ModelToViewModelMapFailed,
                     new Dictionary<string, string> { { "Error", response.Error }, { "Stack Trace", response.StackTrace } });
                });
            }

            return response != null && response.Success && response.HasResult();
        }

        /// <summary>
        /// This method pays a Payable (M2M payment) in full.
        /// </summary>
        /// <returns>A bool that indicates if the Payable was successfully paid in full.</returns>
        /// <param name="id">The id of the Invoice to pay in full.</param>
        /// <param name="cancellationToken">Cancellation Token.</param>
        public async Task<bool> PayPayableInFull(int id, CancellationToken cancellationToken = default)
        {
            // Follows the same pattern as PayInvoiceInFull, but calls the payable endpoint with
            // the given id.
            using var apiClient = await BuildApiClientAsync().ConfigureAwait(false);
            var response = await apiClient.PayPayableInFull(id, cancellationToken).ConfigureAwait(false);
            if (!response.Success)
            {
                await Task.Run(() =>
                {
                    AppCenterTrack.TrackEvent(Analytics.EventMessage.ValroNixRepository_ModelToViewModelMapFailed,
                     new Dictionary<string, string> { { "Error", response.Error }, { "Stack Trace", response.StackTrace } });
                });
            }

            return response != null && response.Success && response.HasResult();
        }

        /// <summary>
        /// This method pays an Invoice in part.
        /// </summary>
        /// <returns>A bool that indicates if the Invoice was successfully paid in part.</returns>
        /// <param name="id">The id of the Invoice to pay in part.</param>
        /// <param name="amount">The amount of the Invoice to pay.</param>
        /// <param name="paymentDate">The date the Invoice was paid.</param>
        /// <param name="cancellationToken">Cancellation Token.</param>
        public async Task<Invoice> PayInvoiceInPart(int id, double amount, DateTimeOffset paymentDate, CancellationToken cancellationToken = default)
        {
            // Sends the id, amount and payment date to the server unchanged. On success it returns
            // the server's updated invoice, mapped to a view model. On failure or when there is no
            // result it returns null after tracking.
            using var apiClient = await BuildApiClientAsync().ConfigureAwait(false);
            var response = await apiClient.PayInvoiceInPart(id, amount, paymentDate, cancellationToken).ConfigureAwait(false);
            // The mapper is created before the outcome is known, but it is used only when the
            // response succeeds and has a result.
            var mapper = new InvoiceModelToInvoice();

            if (!response.Success)
            {
                await Task.Run(() =>
                {
                    AppCenterTrack.TrackEvent(Analytics.EventMessage.ValroNixRepository_ModelToViewModelMapFailed,
                     new Dictionary<string, string> { { "Error", response.Error }, { "Stack Trace", response.StackTrace } });
                });
            }

            return response != null && response.Success && response.HasResult() ?
                mapper.Map(response.Result) : null;
        }

        /// <summary>
        /// This method pays multiple Invoices in full. It does not return an Invoice. If there is a failure then it will return false
        /// otherwise it returns true after sucessfull payment of the invoices.
        /// </summary>
        /// <returns>A bool that indicates if the Invoices were successfully paid in full.</returns>
        /// <param name="ids">The id of the Invoices to pay in full.</param>
        /// <param name="cancellationToken">Cancellation Token.</param>
        public async Task<bool> PayInvoicesInFull(IEnumerable<int> ids, CancellationToken cancellationToken = default)
        {
            // All ids go in one request, so the batch has a single outcome. The method cannot
            // report which individual invoices were paid.
            using var apiClient = await BuildApiClientAsync().ConfigureAwait(false);
            var response = await apiClient.PayInvoicesInFull(ids, cancellationToken).ConfigureAwait(false);
            if (!response.Success)
            {
                await Task.Run(() =>
                {
                    AppCenterTrack.TrackEvent(Analytics.EventMessage.ValroNixRepository_ModelToViewModelMapFailed,
                     new Dictionary<string, string> { { "Error", response.Error }, { "Stack Trace", response.StackTrace } });
                });
            }

            // A successful response that has no result is also treated as failure here.
            if (response is null || !response.Success || !response.HasResult())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// This method voids an Invoice.
        /// </summary>
        /// <returns>A bool that indicates if the Invoice was successfully voided.</returns>
        /// <param name="id">The id of the Invoice to void.</param>
        /// <param name="cancellationToken">Cancellation Token.</param>
        public async Task<bool> VoidInvoice(int id, CancellationToken cancellationToken = default)
        {
            // Returns true only for a successful response with a result. Failures are tracked the
            // same way as in the payment methods.
            using var apiClient = await BuildApiClientAsync().ConfigureAwait(false);
            var response = await apiClient.VoidInvoice(id, cancellationToken).ConfigureAwait(false);
            if (!response.Success)
            {
                await Task.Run(() =>
                {
                    AppCenterTrack.TrackEvent(Analytics.EventMessage.ValroNixRepository_ModelToViewModelMapFailed,
                     new Dictionary<string, string> { { "Error", response.Error }, { "Stack Trace", response.StackTrace } });
                });
            }

            return response != null && response.Success && response.HasResult();
        }

        /// <summary>
        /// Downloads the raw bytes at a full report URL with a plain HttpClient, not through the
        /// client built by BuildApiClientAsync. Any exception, such as a bad URL or an HTTP error
        /// status, is logged and turned into a null return.
        /// </summary>
        public async Task<byte[]> GetInvoicePdf(string reportUrl)
        {
            try
            {
                // Turning on gzip and deflate decompression means the returned bytes are the
                // decompressed body, not the compressed stream sent by the server.
                var defaultCustomMessageHandler = new CustomMessageHandler()
                {
                    AutomaticDecompression = DecompressionMethods.Deflate | DecompressionMethods.GZip,
                };

                // A new HttpClient is created per download. Disposing it also disposes the
                // handler, because this constructor takes ownership of the handler by default.
                using var client = new HttpClient(defaultCustomMessageHandler);
                return await client.GetByteArrayAsync(reportUrl).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                await Task.Run(() =>
                {
                    // The same event goes to every IAnalytics service registered with Splat. If
                    // none are registered, nothing is logged.
                    foreach (var analytic in Locator.Current.GetServices<IAnalytics>())
                    {
                        analytic.LogEvent("Invoice Event", "ValroNixRepository.GetInvoiceReport", "Exception thrown in GetInvoiceReport",
                                          $"Message: {ex.Message} \n\n Stack Trace: {ex.StackTrace}");
                    }
                });
                return null;
            }

        }

        #endregion

        #region CreateAndGetInvoicePreview

        /// <summary>
        /// Converts the view model with InvoiceToInvoiceModel and hands off to the InvoiceModel
        /// overload below, which does the actual request.
        /// </summary>
        public async Task<InvoicePreview> CreateAndGetInvoicePreview(Invoice invoice, CancellationToken cancellationToken = default)
        {
            var mapper = new InvoiceToInvoiceModel();
            var invoiceModel = mapper.Map(invoice);
            return await CreateAndGetInvoicePreview(invoiceModel, cancellationToken);
        }

        /// <summary>
        /// Asks the server to render a preview of the given invoice model. The server's
        /// InvoicePreview is returned as is, with no mapping. Null is returned on failure or when
        /// there is no result.
        /// </summary>
        public async Task<InvoicePreview> CreateAndGetInvoicePreview(InvoiceModel invoiceModel, CancellationToken cancellationToken = default)
        {
            using var apiClient = await BuildApiClientAsync().ConfigureAwait(false);
            var response = await apiClient.GetInvoicePdfPreview(invoiceModel, cancellationToken);

            if (!response.Success)
            {
                await Task.Run(() =>
                {
                    AppCenterTrack.TrackEvent(Analytics.EventMessage.ValroNixRepository_ModelToViewModelMapFailed,
                     new Dictionary<string, string> { { "Error", response.Error }, { "Stack Trace", response.StackTrace } });
                });
            }

            if (response is null || !response.Success || !response.HasResult())
            {
                return null;
            }

            return response.Result;
        }

        #endregion

        #region Vehicle
        /// <summary>
        /// Builds a fixed, in-memory catalog of three makes with three models each and pairs each
        /// make with its models. No API call is made.
        /// </summary>
        List<KeyValuePair<VehicleMake, List<VehicleModel>>> GetMakeModels()
        {
            List<VehicleMake> makes = new List<VehicleMake>();

            List<VehicleModel> models = new List<VehicleModel>();

            makes.Add(new VehicleMake() { Id = 1, Name = "Toyota" });
            models.Add(new VehicleModel() { Id = 1, VehicleMakeId = 1, Name = "Corolla", Year = "2005" });
            models.Add(new VehicleModel() { Id = 2, VehicleMakeId = 1, Name = "Camry", Year = "2007" });
            models.Add(new VehicleModel() { Id = 3, VehicleMakeId = 1, Name = "Tundra", Year = "2008" });

            makes.Add(new VehicleMake() { Id = 2, Name = "Honda" });
            models.Add(new VehicleModel() { Id = 4, VehicleMakeId = 2, Name = "Civic", Year = "2010" });
            models.Add(new VehicleModel() { Id = 5, VehicleMakeId = 2, Name = "CR-V", Year = "2007" });
            models.Add(new VehicleModel() { Id = 6, VehicleMakeId = 2, Name = "Accord", Year = "2009" });

            makes.Add(new VehicleMake() { Id = 3, Name = "Ford" });
            models.Add(new VehicleModel() { Id = 7, VehicleMakeId = 3, Name = "Contour", Year = "1998" });
            models.Add(new VehicleModel() { Id = 8, VehicleMakeId = 3, Name = "Fusion", Year = "2012" });
            models.Add(new VehicleModel() { Id = 9, VehicleMakeId = 3, Name = "F-250", Year = "2011" });

            Dictionary<VehicleMake, List<VehicleModel>> MakeModels = new Dictionary<VehicleMake, List<VehicleModel>>();


            foreach (var make in makes)
            {
                // Models are grouped by matching VehicleMakeId to the make's Id. For example, make
                // 2 (Honda) gets models 4, 5 and 6. A model whose make id matches no make would be
                // left out.
                MakeModels.Add(make, models.Where(x => make.Id == x.VehicleMakeId).ToList());
            }

            return MakeModels.ToList();
        }
        
        /// <summary>
        /// Copies only Id and Name from each API make into a new VehicleMake. Returns null when the
        /// call fails or returns no result.
        /// </summary>
        public async Task<IList<VehicleMake>> GetVehicleMakes(CancellationToken cancellationToken = default)
        {
            using var apiClient = await BuildApiClientAsync().ConfigureAwait(false);
            var response = await apiClient.GetVehicleMakes(cancellationToken).ConfigureAwait(false);
            if (!response.Success)
            {
                await Task.Run(() =>
                {
                    AppCenterTrack.TrackEvent(Analytics.EventMessage.ValroNixRepository_ModelToViewModelMapFailed,
                     new Dictionary<string, string> { { "Error", response.Error }, { "Stack Trace", response.StackTrace } });
                });
            }

            return response != null && response.Success && response.HasResult()
                   ? response.Result.Select(make => new VehicleMake { Id = make.Id, Name = make.Name }).ToList()
                   : null;
        }

        /// <summary>
        /// The server filters models by the given make id. Each result is copied field by field
        /// (Id, VehicleMakeId, Name, Year) into a view-model VehicleModel, and null is returned on
        /// failure.
        /// </summary>
        public async Task<IList<VehicleModel>> GetVehicleModelsByMake(int vehicleMakeId, CancellationToken cancellationToken = default)
        {
            using var apiClient = await BuildApiClientAsync().ConfigureAwait(false);
            var response = await apiClient.GetVehicleModelsByMake(vehicleMakeId, cancellationToken).ConfigureAwait(false);
            if (!response.Success)
            {
                await Task.Run(() =>
                {
                    AppCenterTrack.TrackEvent(Analytics.EventMessage.ValroNixRepository_ModelToViewModelMapFailed,
                     new Dictionary<string, string> { { "Error", response.Error }, { "Stack Trace", response.StackTrace } });
                });
            }

            return response != null && response.Success && response.HasResult()
                ? response.Result.Select(model => new VehicleModel { Id = model.Id, VehicleMakeId = model.VehicleMakeId, Name = model.Name, Year = model.Year }).ToList()
                : null;
        }
        #endregion

    }
}
