using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Akavache;
using Humanizer;
using ValroNix.MobileCore.Maps.ModelToViewModel.Vehicles;
using ValroNix.MobileCore.ViewModels.RepairOperation;
using ValroNix.MobileCore.ViewModels.Vehicles;
using ValroNix.Models;

namespace ValroNix.MobileCore
{
    public partial class ValroNixRepository
    {
        #region Estimate Items

        /// <summary>
        /// Removes the cached estimate
        /// </summary>
        /// <param name="estimateId"> The Id of the estimate to remove from the cache </param>
        public async Task InvalidateEstimate(int estimateId)
        {
            await BlobCache.LocalMachine.Invalidate("Estimate_{0}".FormatWith(estimateId));
        }

        /// <summary>
        /// The estimate's items, or null when the call fails.
        /// </summary>
        public async Task<IEnumerable<EstimateItem>> LoadEstimateItemsAsync(int estimateId, CancellationToken cancellationToken)
        {
            using (var apiClient = await BuildApiClientAsync(false).ConfigureAwait(false))
            {
                var response = await apiClient.GetEstimateItems(estimateId, cancellationToken).ConfigureAwait(false);
                if (response == null || !response.Success || !response.HasResult())
                    return null;

                var mapper = new EstimateItemModelToEstimateItem();
                return await Task.Run(() => response.Result.Select(mapper.Map).ToList(), cancellationToken).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// The estimate's items that carry any repair work; empty when the call fails.
        /// </summary>
        public async Task<IEnumerable<EstimateItem>> LoadEstimateItemsWithActionsAsync(int estimateId, CancellationToken cancellationToken)
        {
            var items = await LoadEstimateItemsAsync(estimateId, cancellationToken).ConfigureAwait(false);
            return items?.Where(x => x.HasValueForSomething).ToList() ?? Enumerable.Empty<EstimateItem>();
        }

        public async Task<EstimateItem> LoadEstimateItemAsync(int estimateItemId, CancellationToken cancellationToken)
        {
            using (var apiClient = await BuildApiClientAsync(false).ConfigureAwait(false))
            {
                var response = await apiClient.GetEstimateItem(estimateItemId, cancellationToken).ConfigureAwait(false);
                if (response == null || !response.Success || !response.HasResult())
                    return null;

                return new EstimateItemModelToEstimateItem().Map(response.Result);
            }
        }

        /// <summary>
        /// The newest item of the estimate on the vehicle panel, or null when there is none.
        /// </summary>
        public async Task<EstimateItem> LoadLatestEstimateItemAsync(int estimateId, int vehiclePanelId, CancellationToken cancellationToken)
        {
            using (var apiClient = await BuildApiClientAsync(false).ConfigureAwait(false))
            {
                var response = await apiClient.GetLatestEstimateItem(estimateId, vehiclePanelId, cancellationToken).ConfigureAwait(false);
                if (response == null || !response.Success || !response.HasResult())
                    return null;

                return new EstimateItemModelToEstimateItem().Map(response.Result);
            }
        }

        /// <summary>
        /// Adds an item for the vehicle panel to the estimate; null on failure.
        /// </summary>
        public async Task<EstimateItem> AddEstimateItemAsync(int estimateId, int vehiclePanelId, CancellationToken cancellationToken)
        {
            using (var apiClient = await BuildApiClientAsync(false).ConfigureAwait(false))
            {
                var response = await apiClient.AddEstimateItem(estimateId, vehiclePanelId, cancellationToken).ConfigureAwait(false);
                if (response == null || !response.Success || !response.HasResult())
                    return null;

                return new EstimateItemModelToEstimateItem().Map(response.Result);
            }
        }

        public async Task<bool> SetEstimateItemNoDamageAsync(int estimateId, int estimateItemId, bool noDamage, CancellationToken cancellationToken)
        {
            using (var apiClient = await BuildApiClientAsync(false).ConfigureAwait(false))
            {
                var response = await apiClient.SetEstimateItemNoDamage(estimateId, estimateItemId, noDamage, cancellationToken).ConfigureAwait(false);
                return response != null && response.SuccessfulWithResult() && response.Result;
            }
        }

        /// <summary>
        /// Stores the item's repair hours, blend and type of damage; returns the stored item, or
        /// null on failure.
        /// </summary>
        public async Task<EstimateItem> SetEstimateItemRepairHours(int estimateId, int estimateItemId, double? repairBodyLaborHours, double? repairPaintLaborHours, bool blend, int typeOfDamage, CancellationToken cancellationToken)
        {
            using (var apiClient = await BuildApiClientAsync(false).ConfigureAwait(false))
            {
                var response = await apiClient.SetEstimateItemRepairHours(estimateId, estimateItemId, repairBodyLaborHours, repairPaintLaborHours, blend, typeOfDamage, cancellationToken).ConfigureAwait(false);
                if (response == null || !response.Success || !response.HasResult())
                    return null;

                return new EstimateItemModelToEstimateItem().Map(response.Result);
            }
        }

        /// <summary>
        /// Removes every repair operation of the item. A refusal throws InvalidOperationException
        /// with the server's answer as its message.
        /// </summary>
        public async Task ClearEstimateItemOperations(int estimateId, int estimateItemId, CancellationToken cancellationToken)
        {
            using (var apiClient = await BuildApiClientAsync(false).ConfigureAwait(false))
            {
                var response = await apiClient.ClearEstimateItemOperations(estimateId, estimateItemId, cancellationToken).ConfigureAwait(false);
                if (!response.Success)
                    throw new InvalidOperationException(response.Response);
            }
        }

        /// <summary>
        /// Creates an empty RENTAREL operation under the estimate item; null on failure.
        /// </summary>
        public async Task<RENTAREL> AddRepairOperationRENTAREL(int estimateId, int estimateItemId, CancellationToken cancellationToken)
        {
            using (var apiClient = await BuildApiClientAsync(false).ConfigureAwait(false))
            {
                var response = await apiClient.AddRepairOperationRENTAREL(estimateId, estimateItemId, cancellationToken).ConfigureAwait(false);
                if (response == null || !response.Success || !response.HasResult())
                    return null;

                return new RENTAREL(response.Result);
            }
        }

        /// <summary>
        /// The RENTAREL compare factors per vehicle panel; empty when the call fails.
        /// </summary>
        public async Task<IEnumerable<RENTARELCompareModel>> GetRENTARELCompares(CancellationToken cancellationToken)
        {
            using (var apiClient = await BuildApiClientAsync(false).ConfigureAwait(false))
            {
                var response = await apiClient.GetRENTARELCompares(cancellationToken).ConfigureAwait(false);
                if (response == null || !response.Success || !response.HasResult())
                    return Enumerable.Empty<RENTARELCompareModel>();

                return response.Result;
            }
        }

        /// <summary>
        /// The estimate as a PDF, or null when there is none.
        /// </summary>
        public async Task<byte[]> GetEstimateReport(int estimateId, bool includePhotos, CancellationToken cancellationToken = default(CancellationToken))
        {
            using (var apiClient = await BuildApiClientAsync(false).ConfigureAwait(false))
            {
                var response = await apiClient.GetEstimateReport(estimateId, includePhotos, cancellationToken).ConfigureAwait(false);
                return response != null && response.SuccessfulWithResult() ? response.Result : null;
            }
        }

        #endregion
    }
}
