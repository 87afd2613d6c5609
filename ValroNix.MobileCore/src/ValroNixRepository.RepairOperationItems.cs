/*
 * Wraps the remote API for three kinds of repair-operation line items under an estimate item:
 * RENTAREL items, RI parts and REPL parts, converting between view models and API models with the
 * Mapper. Each method builds a fresh API client, makes one call, disposes the client, and turns a
 * null, unsuccessful or result-less response into a neutral value (null, an empty sequence, -1 or
 * false), so callers test the return value instead of catching errors. RI and REPL single-item
 * loads fetch the whole parent operation and pick the part out locally. RENTAREL add and update
 * normalise rate-matrix ids before sending, and RI parts can be saved one at a time or as a whole
 * list.
 */
using System;
using System.Threading;
using ValroNix.MobileCore.ViewModels.RepairOperation;
using System.Threading.Tasks;
using ValroNix.API.Client;
using AutoMapper;
using ValroNix.Models;
using System.Linq;
using System.Collections.Generic;

namespace ValroNix.MobileCore
{
    public partial class ValroNixRepository
    {


        #region Repair Operation RENTAREL

        /// <summary>
        /// Loads one RENTAREL line item by its own id within the estimate item's RENTAREL operation, or
        /// returns null on any failure.
        /// </summary>
        public async Task<RENTARELItem> LoadRepairOperationRENTARELItemAsync(int estimateId,
                                                       int estimateItemId,
                                                       int repairOperationRENTARELId,
                                                       int id,
                                                       CancellationToken cancellationToken)
        {
            // The client is awaited first and only then put in the using block, so it is disposed
            // on every exit path, including the early null return below; an exception from
            // BuildApiClientAsync itself reaches the caller.
            var apiClient = await BuildApiClientAsync().ConfigureAwait(false);
            using (apiClient)
            {
                var response = await apiClient.GetRepairOperationRENTARELItem(estimateId, estimateItemId, repairOperationRENTARELId, id, cancellationToken).ConfigureAwait(false);

                // All three checks are needed: a null response, a reported failure, and a success
                // without payload each end in null rather than mapping an empty result.
                if (response == null || !response.Success || !response.HasResult())
                    return null;

                return Mapper.Map<RENTARELItem>(response.Result);
            }
        }

        /// <summary>
        /// Loads the item the service treats as current for the RENTAREL operation, so no item id is
        /// needed. Null comes back on any failure.
        /// </summary>
        public async Task<RENTARELItem> LoadRepairOperationRENTARELItemCurrentAsync(int estimateId,
                                                              int estimateItemId,
                                                              int repairOperationRENTARELId,
                                                              CancellationToken cancellationToken)
        {
            var apiClient = await BuildApiClientAsync().ConfigureAwait(false);
            using (apiClient)
            {
                // Unlike the by-id load, the service picks the item here; the path carries only
                // the estimate, the estimate item and the RENTAREL operation.
                var response = await apiClient.GetRepairOperationRENTARELItemCurrent(estimateId, estimateItemId, repairOperationRENTARELId, cancellationToken).ConfigureAwait(false);

                if (response == null || !response.Success || !response.HasResult())
                    return null;

                return Mapper.Map<RENTARELItem>(response.Result);
            }
        }

        /// <summary>
        /// Adds a new RENTAREL line item after normalising its rate-matrix references. Returns the
        /// stored item as the service echoes it back, or null.
        /// </summary>
        public async Task<RENTARELItem> SaveRepairOperationRENTARELItemAsync(int estimateId,
                                                                   int estimateItemId,
                                                                   int repairOperationRENTARELId,
                                                                   RENTARELItem viewModel,
                                                                   CancellationToken cancellationToken)
        {
            var model = Mapper.Map<RepairOperationRENTARELItemModel>(viewModel);

            // A labor-only item carries no rate-matrix selection, so all three references are
            // cleared whatever the view model held.
            if (model.IsLaborOnly)
            {
                model.RateMatrixPriceId = null;
                model.RateMatrixSeverityId = null;
                model.RateMatrixSizeId = null;
            }

            // A zero id is treated as no selection and sent as null, the same as an absent one.
            // For example, price 0, severity 4 and size 0 go out as null, 4 and null. Labor-only
            // items were already cleared above, so these checks only change the others.
            if (model.RateMatrixPriceId == 0)
                model.RateMatrixPriceId = null;
            if (model.RateMatrixSeverityId == 0)
                model.RateMatrixSeverityId = null;
            if (model.RateMatrixSizeId == 0)
                model.RateMatrixSizeId = null;
            
            // The parent id from the route overwrites whatever the mapping produced, so the body
            // always names the same RENTAREL operation as the request path.
            model.RepairOperationRENTARELId = repairOperationRENTARELId;

            var apiClient = await BuildApiClientAsync().ConfigureAwait(false);
            using (apiClient)
            {
                var response = await apiClient.AddRepairOperationRENTARELItem(estimateId, estimateItemId, repairOperationRENTARELId, model, cancellationToken).ConfigureAwait(false);

                if (response == null || !response.Success || !response.HasResult())
                    return null;
                
                // The echoed item is mapped back, so values the service fills in on storing reach
                // the caller.
                return Mapper.Map<RENTARELItem>(response.Result);
            }
        }

        /// <summary>
        /// Sends changes to an existing RENTAREL line item, using the same normalisation as the add
        /// path. It returns the service's copy mapped back to a view model, or null when the call
        /// fails or returns nothing.
        /// </summary>
        public async Task<RENTARELItem> UpdateRepairOperationRENTARELItemAsync(int estimateId,
                                                                     int estimateItemId,
                                                                     int repairOperationRentarelId,
                                                                     RENTARELItem viewModel,
                                                                     CancellationToken cancellationToken)
        {
            var model = Mapper.Map<RepairOperationRENTARELItemModel>(viewModel);

            // Same clearing rules as in SaveRepairOperationRENTARELItemAsync; keep the two in step so
            // that add and update send the same shape.
            if (model.IsLaborOnly)
            {
                model.RateMatrixPriceId = null;
                model.RateMatrixSeverityId = null;
                model.RateMatrixSizeId = null;
            }

            if (model.RateMatrixPriceId == 0)
                model.RateMatrixPriceId = null;
            if (model.RateMatrixSeverityId == 0)
                model.RateMatrixSeverityId = null;
            if (model.RateMatrixSizeId == 0)
                model.RateMatrixSizeId = null;

            model.RepairOperationRENTARELId = repairOperationRentarelId;

            var apiClient = await BuildApiClientAsync().ConfigureAwait(false);
            using (apiClient)
            {
                // No item id is passed separately, so whatever id the mapping put into the model
                // is all this call has to name the item being changed.
                var response = await apiClient.UpdateRepairOperationRENTARELItem(estimateId, estimateItemId, repairOperationRentarelId, model, cancellationToken).ConfigureAwait(false);

                if (response == null || !response.Success || !response.HasResult())
                    return null;

                return Mapper.Map<RENTARELItem>(response.Result);
            }
        }

        #endregion


        #region Repair Operation RI Item Methods

        /// <summary>
        /// Loads a single RI part by fetching the whole RI operation and filtering its parts on the
        /// client, so riItemId never reaches the service. It returns null when the call fails.
        /// </summary>
        public async Task<RIItem> LoadRIItemAsync(int estimateId,
                                                  int estimateItemId,
                                                  int riId,
                                                  int riItemId,
                                                  CancellationToken cancellationToken)
        {
            var apiClient = await BuildApiClientAsync().ConfigureAwait(false);
            using (apiClient)
            {
                var response = await apiClient.GetRepairOperationRI(estimateId, estimateItemId, riId, cancellationToken).ConfigureAwait(false);

                if (response == null || !response.Success || !response.HasResult())
                    return null;

                // The Where keeps only the part with the wanted id, and FirstOrDefault gives null
                // when none match, so a stale id yields null rather than an exception.
                return await Task.Run(() => response.Result.RepairOperationRIParts
                                                            .Where(x => x.Id == riItemId)
                                                            .Select(Mapper.Map<RIItem>)
                                                            .FirstOrDefault()).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Returns every part of the RI operation mapped to view models. A missing id and a failed
        /// call both give an empty sequence, never null.
        /// </summary>
        public async Task<IEnumerable<RIItem>> LoadRIItemsAsync(int estimateId,
                                                                       int estimateItemId,
                                                                       int? riId,
                                                                       CancellationToken cancellationToken)
        {
            // A null riId short-circuits to an empty sequence without building a client or calling
            // the service.
            if (!riId.HasValue)
                return Enumerable.Empty<RIItem>();

            var apiClient = await BuildApiClientAsync().ConfigureAwait(false);
            using (apiClient)
            {
                var response = await apiClient.GetRepairOperationRI(estimateId, estimateItemId, riId.Value, cancellationToken).ConfigureAwait(false);

                if (response == null || !response.Success || !response.HasResult())
                    return Enumerable.Empty<RIItem>();

                return await Task.Run(() => response.Result.RepairOperationRIParts
                                                            .Select(Mapper.Map<RIItem>)).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Creates a new RI operation under the estimate item and returns its id. The value -1
        /// signals failure, so callers must test for it before passing the id as riId to the other
        /// RI methods.
        /// </summary>
        public async Task<int> AddRIAsync(int estimateId,
                                          int estimateItemId,
                                          CancellationToken cancellationToken)
        {
            var apiClient = await BuildApiClientAsync().ConfigureAwait(false);
            using (apiClient)
            {
                var response = await apiClient.AddRepairOperationRI(estimateId, estimateItemId, cancellationToken).ConfigureAwait(false);

                if (response == null || !response.Success || !response.HasResult())
                    return -1;

                return response.Result.Id;
            }
        }

        /// <summary>
        /// Adds or updates one RI part depending on its id, after writing riId into the model so
        /// the body names the same RI operation as the path.
        /// </summary>
        public async Task<RIItem> UpsertRIItemAsync(int estimateId,
                                                    int estimateItemId,
                                                    int riId,
                                                    RIItem viewModel,
                                                    CancellationToken cancellationToken)
        {
            var apiClient = await BuildApiClientAsync().ConfigureAwait(false);
            using (apiClient)
            {
                var model = Mapper.Map<RepairOperationRIPartModel>(viewModel);
                model.RepairOperationRIId = riId;

                // An id of zero or below means the part has not been stored yet. For example, Id 0
                // goes to AddRepairOperationRIPart and Id 12 goes to UpdateRepairOperationRIPart.
                // Both calls take the same arguments, so only the id decides.
                var response = model.Id <= 0
                    ? await apiClient.AddRepairOperationRIPart(estimateId, estimateItemId, riId, model, cancellationToken).ConfigureAwait(false)
                    : await apiClient.UpdateRepairOperationRIPart(estimateId, estimateItemId, riId, model, cancellationToken).ConfigureAwait(false);

                // Here only the presence of a result is checked, not the Success flag; a null
                // response or a missing result gives null.
                if (response?.Result != null)
                    return Mapper.Map<RIItem>(response.Result);

                return null;
            }
        }

        /// <summary>
        /// Sends the full list of RI parts in one call. It reports true only when the response is
        /// successful with a result and that result is itself true.
        /// </summary>
        public async Task<bool> SaveRIPartsAsync(int estimateId,
                                                 int estimateItemId,
                                                 int riId,
                                                 IList<RIItem> riItems,
                                                 CancellationToken cancellationToken)
        {
            var apiClient = await BuildApiClientAsync().ConfigureAwait(false);
            using (apiClient)
            {
                // The list is mapped and materialised with ToList before the request, so every
                // item is converted up front; a null riItems makes Select throw here, before any
                // request is sent.
                var response = await apiClient.SaveRepairOperationRIParts(estimateId,
                                                                          estimateItemId,
                                                                          riId,
                                                                          riItems.Select(Mapper.Map<RepairOperationRIPartModel>).ToList(),
                                                                          cancellationToken).ConfigureAwait(false);

                // Result is a bool, so a successful reply carrying false still makes the method
                // return false.
                return response != null && response.SuccessfulWithResult() && response.Result;
            }
        }

        /// <summary>
        /// Removes one RI part by id. True means a successful response with a result; any failure,
        /// including a null response, gives false.
        /// </summary>
        public async Task<bool> DeleteRIItemAsync(int estimateId,
                                                  int estimateItemId,
                                                  int riId,
                                                  int riItemId,
                                                  CancellationToken cancellationToken)
        {
            var apiClient = await BuildApiClientAsync().ConfigureAwait(false);
            using (apiClient)
            {
                var response = await apiClient.DeleteRepairOperationRIPart(estimateId, estimateItemId, riId, riItemId, cancellationToken).ConfigureAwait(false);
                return response != null && response.Success && response.HasResult();
            }
        }

        #endregion





        #region Repair Operation REPL Item Methods

        /// <summary>
        /// Loads a single REPL part the same way as LoadRIItemAsync: it fetches the whole REPL
        /// operation and picks the part with replItemId locally. It gives null when the call fails
        /// or no part matches.
        /// </summary>
        public async Task<REPLItem> LoadREPLItemAsync(int estimateId,
                                                      int estimateItemId,
                                                      int replId,
                                                      int replItemId,
                                                      CancellationToken cancellationToken)
        {
            var apiClient = await BuildApiClientAsync().ConfigureAwait(false);
            using (apiClient)
            {
                var response = await apiClient.GetRepairOperationREPL(estimateId, estimateItemId, replId, cancellationToken).ConfigureAwait(false);

                if (response == null || !response.Success || !response.HasResult())
                    return null;

                return await Task.Run(() => response.Result.RepairOperationREPLParts
                                                            .Where(x => x.Id == replItemId)
                                                            .Select(Mapper.Map<REPLItem>)
                                                            .FirstOrDefault()).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Returns all parts of a REPL operation as view models, or an empty sequence when replId
        /// is null or the call fails, so callers can enumerate the result without a null check.
        /// </summary>
        public async Task<IEnumerable<REPLItem>> LoadREPLItemsAsync(int estimateId,
                                                                           int estimateItemId,
                                                                           int? replId,
                                                                           CancellationToken cancellationToken)
        {
            if (!replId.HasValue)
                return Enumerable.Empty<REPLItem>();

            var apiClient = await BuildApiClientAsync().ConfigureAwait(false);
            using (apiClient)
            {
                var response = await apiClient.GetRepairOperationREPL(estimateId, estimateItemId, replId.Value, cancellationToken).ConfigureAwait(false);

                if (response == null || !response.Success || !response.HasResult())
                    return Enumerable.Empty<REPLItem>();

                // Each part goes through Mapper.Map<REPLItem>, and Select keeps the order in which
                // the service listed the parts.
                return await Task.Run(() => response.Result.RepairOperationREPLParts.Select(Mapper.Map<REPLItem>)).ConfigureAwait(false);
            }
        }

       
        #endregion
    }

}
