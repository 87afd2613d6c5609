/*
 * Wraps the server calls for an estimate item's repair operations: REPL parts, Add
 * industry-standard sections with their add-ons, and SUBL sublet lines. Most methods open a fresh
 * API client in a using block, call one endpoint with the estimate and estimate-item ids, and use
 * the static AutoMapper Mapper to convert between view models and API models. Failed responses
 * become plain return values: an empty sequence, null, false, -1 or a success count.
 * GetExternalReplParts differs: it posts to a separately built external parts client and parses
 * the raw JSON itself.
 */
using AutoMapper;
using Newtonsoft.Json;
using ValroNix.API.Client;
using ValroNix.Models;
using ValroNix.MobileCore.ViewModels.RepairOperation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Threading;
using System.Threading.Tasks;

namespace ValroNix.MobileCore
{
    public partial class ValroNixRepository
    {
        #region REPL

        /// <summary>
        /// Queries the external parts service for one VIN and panel, then flattens the nested
        /// ESTIMATE, CATEGORIES and PARTS lists of the reply into a single list of REPLItem view
        /// models.
        /// </summary>
        public async Task<IEnumerable<REPLItem>> GetExternalReplParts(
            string vin,
            string panelFullName,
            int estimateId,
            int estimateItemId,
            CancellationToken cancellationToken)
        {
            // Without both a VIN and a panel name no request is sent, and the caller gets an empty
            // sequence rather than null, so it can enumerate the result without a check.
            if (string.IsNullOrEmpty(vin) || string.IsNullOrEmpty(panelFullName))
                return Enumerable.Empty<REPLItem>();

            // This client comes from BuildExternalPartsApiClientAsync, not BuildApiClientAsync,
            // and it is disposed only after the mapping below has been awaited inside the block.
            using (var apiClient = await BuildExternalPartsApiClientAsync().ConfigureAwait(false))
            {
                // Posts JSON to the relative path "parts"; the key constant travels in the body,
                // and the panel name is sent as PointOfImpact.
                var response = await apiClient
                    .PostAsJsonAsync(
                        "parts",
                        new ExternalPartsRequestModel
                        {
                            KeyID = Constants.Api.ExternalPartsApiKey,
                            VIN = vin,
                            PointOfImpact = panelFullName,
                            EstimateId = estimateId,
                            EstimateItemId = estimateItemId
                        })
                    .ConfigureAwait(false);

                // A null response or a non-success status both end here; comparing with true turns
                // the nullable bool from ?. into a plain condition.
                if (!(response?.IsSuccessStatusCode == true))
                    return Enumerable.Empty<REPLItem>();

                ExternalPartsResponseModel result = null;
                // Any exception from reading or deserializing the body is swallowed, so result
                // stays null and the next check returns an empty list; malformed JSON looks the
                // same to callers as a reply with no parts.
                try
                {
                    var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    // Task.Run moves JSON parsing onto a thread-pool thread, so the awaiting
                    // caller's context is not occupied while it runs.
                    result = await Task.Run(
                        () => JsonConvert.DeserializeObject<ExternalPartsResponseModel>(content));
                }
                catch (Exception)
                {
                }

                if (result == null)
                    return Enumerable.Empty<REPLItem>();

                // Null levels are skipped, not treated as errors. For example, two estimates, one
                // with null CATEGORIES and one with three categories of two parts each, yield six
                // items.
                return await Task.Run(
                    () =>
                    {
                        var items = new List<REPLItem>();

                        if (result.ESTIMATE != null)
                            foreach (var estimate in result.ESTIMATE)
                            {
                                if (estimate.CATEGORIES == null)
                                    continue;

                                foreach (var category in estimate.CATEGORIES)
                                {
                                    if (category.PARTS == null)
                                        continue;

                                    foreach (var part in category.PARTS)
                                    {
                                        // Relies on a Mapper configuration for this part type
                                        // existing before the call; a null mapping result is
                                        // dropped rather than added.
                                        var viewModel = Mapper.Map<REPLItem>(part);

                                        if (viewModel != null)
                                            items.Add(viewModel);
                                    }
                                }
                            }

                        return items;
                    })
                    .ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Calls the API to add a REPL item.
        /// </summary>
        public async Task<int> AddREPLAsync(
            int estimateId,
            int estimateItemId,
            CancellationToken cancellationToken)
        {
            using (var apiClient = await BuildApiClientAsync().ConfigureAwait(false))
            {
                var response = await apiClient
                    .AddRepairOperationREPL(
                        estimateId,
                        estimateItemId,
                        cancellationToken)
                    .ConfigureAwait(false);

                // -1 is the failure value, returned for a missing response, an unsuccessful flag
                // or a missing result alike; otherwise the new record's Id is returned.
                if (response == null || !response.Success || !response.HasResult())
                    return -1;

                return response.Result.Id;
            }
        }

        /// <summary>
        /// Calls the API to update a REPL part, or add it if it is new.
        /// </summary>
        public async Task<REPLItem> UpsertREPLItemAsync(
            int estimateId,
            int estimateItemId,
            int replId,
            REPLItem viewModel,
            CancellationToken cancellationToken)
        {
            using (var apiClient = await BuildApiClientAsync().ConfigureAwait(false))
            {
                // map view model to api model
                var model = Mapper.Map<RepairOperationREPLPartModel>(viewModel);
                // The replId argument overwrites whatever the mapped model carried, so the part is
                // sent under the REPL the caller names.
                model.RepairOperationREPLId = replId;

                APIResponse<RepairOperationREPLPartModel> response;

                // The Id decides the endpoint: a positive Id means an update, while 0 or a
                // negative Id sends an add. For example, a new view model with Id 0 goes to
                // AddRepairOperationREPLPart.
                if (model.Id > 0)
                    response = await apiClient
                        .UpdateRepairOperationREPLPart(
                            estimateId,
                            estimateItemId,
                            replId,
                            model,
                            cancellationToken)
                        .ConfigureAwait(false);
                else
                    response = await apiClient
                        .AddRepairOperationREPLPart(
                            estimateId,
                            estimateItemId,
                            replId,
                            model,
                            cancellationToken)
                        .ConfigureAwait(false);

                // Only a non-null Result is checked here, not the Success flag; the returned model
                // is mapped back into a fresh REPLItem for the caller.
                if (response?.Result != null)
                    return Mapper.Map<REPLItem>(response.Result);

                return null;
            }
        }

        /// <summary>
        /// Sends all REPL items to the API.
        /// </summary>
        public async Task<bool> SaveREPLPartsAsync(
            int estimateId,
            int estimateItemId,
            int riId,
            IList<REPLItem> replItem,
            CancellationToken cancellationToken)
        {
            using (var apiClient = await BuildApiClientAsync().ConfigureAwait(false))
            {
                // The whole list is mapped and sent in one request, with riId passed in the
                // position the single-part methods use for replId; a null list throws at Select.
                var response = await apiClient
                    .SaveRepairOperationREPLParts(
                        estimateId,
                        estimateItemId,
                        riId,
                        replItem.Select(x => Mapper.Map<RepairOperationREPLPartModel>(x)).ToList(),
                        cancellationToken)
                    .ConfigureAwait(false);

                // True needs three things at once: a response, SuccessfulWithResult, and a result
                // value that is itself true.
                return response != null && response.SuccessfulWithResult() && response.Result;
            }
        }

        /// <summary>
        /// Calls the API to remove a REPL item.
        /// </summary>
        public async Task<bool> DeleteREPLItemAsync(
            int estimateId,
            int estimateItemId,
            int replId,
            int replItemId,
            CancellationToken cancellationToken)
        {
            using (var apiClient = await BuildApiClientAsync().ConfigureAwait(false))
            {
                var response = await apiClient
                                .DeleteRepairOperationREPLPart(
                                    estimateId,
                                    estimateItemId,
                                    replId,
                                    replItemId,
                                    cancellationToken)
                                .ConfigureAwait(false);

                // The outcome depends on the Success flag and on a result being present; the
                // result's own value is not read, unlike RemoveAddOnAsync.
                return response != null && response.Success && response.HasResult();
            }
        }
        #endregion

        #region Add

        /// <summary>
        /// Calls the API to load the Add - industry standard items.
        /// </summary>
        public async Task<Add> LoadAddRepairOperationAsync(
            int estimateId,
            int estimateItemId,
            int? repairOperationAddId,
            CancellationToken cancellationToken)
        {
            // Without an Add id the method returns null at once and never builds a client.
            if (!repairOperationAddId.HasValue)
                return null;

            using (var apiClient = await BuildApiClientAsync().ConfigureAwait(false))
            {
                var response = await apiClient
                    .GetRepairOperationAdd(
                        estimateId,
                        estimateItemId,
                        repairOperationAddId.Value,
                        cancellationToken)
                    .ConfigureAwait(false);

                if (response == null || !response.Success || !response.HasResult())
                    return null;

                // Mapping the API model to the Add view model runs on a thread-pool thread.
                return await Task
                    .Run(() => Mapper.Map<Add>(response.Result))
                    .ConfigureAwait(false);
            }
        }

        public async Task<Add> AddAddRepairOperationAsync(
            Add repairOperationAdd,
            CancellationToken cancellationToken)
        {
            return await Task.FromResult<Add>(null);
        }

        /// <summary>
        /// Removes the selected industry standards from an estimate.
        /// </summary>
        public async Task<bool> RemoveAddRepairOperationAsync(
            int estimateId,
            int estimateItemId,
            int repairOperationAddId,
            CancellationToken cancellationToken)
        {
            using (var apiClient = await BuildApiClientAsync().ConfigureAwait(false))
            {
                var response = await apiClient
                    .DeleteRepairOperationAdd(
                        estimateId,
                        estimateItemId,
                        repairOperationAddId,
                        cancellationToken)
                    .ConfigureAwait(false);

                // Any failed or empty response reports false; otherwise the server's own boolean
                // is passed through.
                if (response == null || !response.Success || !response.HasResult())
                    return false;

                return response.Result;
            }
        }

        /// <summary>
        /// Calls the API to add a new Add - industry standard section
        /// to an estimate item.
        /// </summary>
        public async Task<Add> AddRepairOperationAddAsync(
            int estimateId,
            int estimateItemId,
            CancellationToken cancellationToken)
        {
            using (var apiClient = await BuildApiClientAsync().ConfigureAwait(false))
            {
                var response = await apiClient
                    .AddRepairOperationAdd(
                        estimateId,
                        estimateItemId,
                        cancellationToken)
                    .ConfigureAwait(false);

                // Null means the section was not created; on success the API model is mapped to an
                // Add view model.
                if (response == null || !response.Success || !response.HasResult())
                    return null;

                return Mapper.Map<Add>(response.Result);
            }
        }

        /// <summary>
        /// Calls the API to create a new Add - Add On.
        /// </summary>
        public async Task<AddOn> AddAddOnAsync(
            int estimateId,
            int estimateItemId,
            int repairOperationAddId,
            AddOn viewModel,
            CancellationToken cancellationToken)
        {
            // The view model is mapped before the client is built, so a mapping error throws
            // before any request is made.
            var model = Mapper.Map<RepairOperationAddOnModel>(viewModel);

            using (var apiClient = await BuildApiClientAsync().ConfigureAwait(false))
            {
                var response = await apiClient
                    .AddRepairOperationAddOn(
                        estimateId,
                        estimateItemId,
                        repairOperationAddId,
                        model,
                        cancellationToken)
                    .ConfigureAwait(false);

                if (response == null || !response.Success || !response.HasResult())
                    return null;

                return Mapper.Map<AddOn>(response.Result);
            }
        }

        /// <summary>
        /// Sends one request per add-on, one after another on a shared client, and returns how many
        /// succeeded; a failure does not stop the loop, and an empty input returns 0 without
        /// sending anything.
        /// </summary>
        public async Task<int> AddAllAddOnsAsync(
            int estimateId,
            int estimateItemId,
            int repairOperationAddId,
            IEnumerable<AddOn> viewModels,
            CancellationToken cancellationToken)
        {
            // Select is deferred, so this yields only the query; each Mapper.Map call runs when
            // the foreach below reaches that element.
            var models = await Task
                .Run(() => viewModels.Select(x => Mapper.Map<RepairOperationAddOnModel>(x)))
                .ConfigureAwait(false);

            var successCount = 0;

            using (var apiClient = await BuildApiClientAsync().ConfigureAwait(false))
            {
                foreach (var model in models)
                {
                    var response = await apiClient
                        .AddRepairOperationAddOn(
                            estimateId,
                            estimateItemId,
                            repairOperationAddId,
                            model,
                            cancellationToken)
                        .ConfigureAwait(false);

                    // Only the Success flag counts here, not HasResult. For example, five add-ons
                    // with two failures return 3.
                    successCount += response?.Success == true ? 1 : 0;
                }

                return successCount;
            }
        }

        /// <summary>
        /// Calls the API to remove Add - Add On.
        /// </summary>
        public async Task<bool> RemoveAddOnAsync(
            int estimateId,
            int estimateItemId,
            int repairOperationAddId,
            int addOnId,
            CancellationToken cancellationToken)
        {
            using (var apiClient = await BuildApiClientAsync().ConfigureAwait(false))
            {
                var response = await apiClient
                    .DeleteRepairOperationAddOn(
                        estimateId,
                        estimateItemId,
                        repairOperationAddId,
                        addOnId,
                        cancellationToken)
                    .ConfigureAwait(false);

                if (response == null || !response.Success || !response.HasResult())
                    return false;

                return response.Result;
            }
        }

        /// <summary>
        /// Calls the API to remove multiple add-ons.
        /// </summary>
        public async Task<int> RemoveAllAddOnsAsync(
            int estimateId,
            int estimateItemId,
            int repairOperationAddId,
            IEnumerable<int> addOnIds,
            CancellationToken cancellationToken)
        {
            var successCount = 0;

            using (var apiClient = await BuildApiClientAsync().ConfigureAwait(false))
            {
                // Ids are deleted one request at a time in input order; a repeated id is sent
                // again. For example, ids 4, 7 and 9 with 7 failing return 2.
                foreach (var addOnId in addOnIds)
                {
                    var response = await apiClient
                        .DeleteRepairOperationAddOn(
                            estimateId,
                            estimateItemId,
                            repairOperationAddId,
                            addOnId,
                            cancellationToken)
                        .ConfigureAwait(false);

                    successCount += response?.Success == true ? 1 : 0;
                }

                return successCount;
            }
        }

        #endregion

        #region SUBL

        /// <summary>
        /// Calls the API to add an empty SUBL - Sublet line.
        /// </summary>
        public async Task<SUBL> AddSUBLRepairOperation(
            int estimateId,
            int estimateItemId,
            CancellationToken cancellationToken)
        {
            using (var apiClient = await BuildApiClientAsync().ConfigureAwait(false))
            {
                var response = await apiClient
                    .AddRepairOperationSUBL(
                        estimateId,
                        estimateItemId,
                        cancellationToken)
                    .ConfigureAwait(false);

                // Null signals that no sublet line was created; otherwise the API result is mapped
                // to a SUBL view model.
                if (response == null || !response.Success || !response.HasResult())
                    return null;

                return Mapper.Map<SUBL>(response.Result);
            }
        }

        #endregion
    }
}
