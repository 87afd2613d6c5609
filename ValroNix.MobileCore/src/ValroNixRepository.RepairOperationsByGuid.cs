/*
 * Fetches rate-matrix sizes, panel parts, vehicle colors and single repair operations from the API
 * client and maps each response to view-model types with AutoMapper. Every request runs through
 * the same Rx pipeline: a per-attempt timeout, at most five attempts, then a catch that turns any
 * exception into a null response, so callers get null or empty results instead of exceptions.
 * Parts lists and colors are read through the Akavache local-machine cache, and a failed fetch
 * invalidates its key so an empty result is not kept. The other methods build a client on each
 * call and read the API directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using Akavache;
using AutoMapper;
using FluentValidation;
using FluentValidation.Results;
using Humanizer;
using ValroNix.API.Client;
using ValroNix.Models;
using ValroNix.MobileCore.Constants;
using ValroNix.MobileCore.ViewModels.RateMatrix;
using ValroNix.MobileCore.ViewModels.FranchiseProgram;
using ValroNix.MobileCore.ViewModels.RepairOperation;
using ValroNix.MobileCore.ViewModels.BusinessProfile;
using ValroNix.MobileCore.ViewModels.EstimatingPackage;
using ValroNix.MobileCore.ViewModels.FranchiseContract;
using ValroNix.MobileCore.ViewModels.Vehicles;
using ValroNix.MobileCore.ViewModels.ClientSettings;
using ValroNix.MobileCore.ViewModels.ExternalContacts;
using RepairOperation = ValroNix.MobileCore.ViewModels.RepairOperation;

namespace ValroNix.MobileCore {
	public partial class ValroNixRepository {

		        /// <summary>
		        /// Returns null, not an empty sequence, when the request fails or has no result.
		        /// </summary>
		        public async Task<IEnumerable<Size>> GetSizes() {

			IEnumerable<Size> results = null;

			var apiClient = await BuildApiClientAsync(true);

			// Timeout sits before Retry, so each attempt gets its own 30-second window; in the
			// worst case five attempts run before Catch yields null.
			var response = await Observable.FromAsync(() => apiClient.GetRateMatrixSizes())
			                               .Timeout(TimeSpan.FromSeconds(30))
			                               .Retry(5)
			                               .Catch<API.Client.APIResponse<IList<RateMatrixSizeModel>>, Exception>(_ => Observable.Return<API.Client.APIResponse<IList<RateMatrixSizeModel>>>(null));

			if (response != null && response.Success == true && response.HasResult()) {
				// Select is deferred, so each Mapper.Map call runs only when the caller enumerates
				// the returned sequence.
				results = response.Result.Select(Mapper.Map<Size>);
			}

			return results;
		}


        /// <summary>
        /// Caches parts per panel for a week. A failed fetch still returns an empty sequence, but
        /// its cache entry is removed so the next call goes back to the API.
        /// </summary>
        public async Task<IEnumerable<RepairOperation.Part>> GetPartsList(int panelId, CancellationToken cancellationToken) {
            // The fetch lambda captures this flag. On a cache hit the lambda never runs, so the
            // flag stays true.
            var success = true;            
            // The key embeds the panel id, so panel 12 is stored under "PanelPartList_12",
            // separate from every other panel.
            var result = await BlobCache.LocalMachine.GetOrFetchObject(string.Format("PanelPartList_{0}", panelId), async () => {
                using (var apiClient = await BuildApiClientAsync(false).ConfigureAwait(false)) {
                    var response = await Observable.FromAsync(() => apiClient.GetParts(panelId, cancellationToken))
                                                   .Timeout(TimeSpan.FromSeconds(10))
                                                   .Retry(5)
                                                   .Catch<API.Client.APIResponse<IList<PartModel>>, Exception>(_ => Observable.Return<API.Client.APIResponse<IList<PartModel>>>(null));

                    // A null response covers every exception and timeout, because Catch above
                    // swallows them.
                    if (response == null || response.Success == false || response.HasResult() == false)
                    {
                        success = false;
                        return Enumerable.Empty<RepairOperation.Part>();
                    }

                    // Task.Run only builds the deferred Select query here. The actual mapping
                    // happens later, when the sequence is enumerated.
                    return await Task.Run(() => { return response.Result.Select(Mapper.Map<RepairOperation.Part>); }).ConfigureAwait(false);
                }
            }, Constants.Caching.CacheTimeSpanWeekLong);

            // Without this step the empty list from a failed fetch would be served from the cache
            // until the week-long expiry ran out.
            if (success == false) {
                await BlobCache.LocalMachine.Invalidate(string.Format("PanelPartList_{0}", panelId));
            }

            return result;
        }

        /// <summary>
        /// Returns null when all attempts fail or the response carries no result. The request is
        /// not cached.
        /// </summary>
        public async Task<RepairOperation.Add> GetRepairOperation(Guid operationGuid, CancellationToken cancellationToken) {

			RepairOperation.Add result = null;

			var apiClient = await BuildApiClientAsync(true);

			var response = await Observable.FromAsync(() => apiClient.GetRepairOperation(operationGuid, cancellationToken))
			                               .Timeout(TimeSpan.FromSeconds(10))
			                               .Retry(5)
			                               .Catch<API.Client.APIResponse<RepairOperationAddModel>, Exception>(_ => Observable.Return<API.Client.APIResponse<RepairOperationAddModel>>(null));

			if (response != null && response.Success == true && response.HasResult()) {
				// Mapping one object runs on the thread pool and completes before the method
				// returns, unlike the lazy sequence in GetSizes.
				result = await Task.Run(() => Mapper.Map<RepairOperation.Add>(response.Result)).ConfigureAwait(false);
			}

			return result;
		}



		/// <summary>
		/// All colors share one cache key and use the long cache span. The same
		/// invalidate-on-failure rule as GetPartsList applies.
		/// </summary>
		public async Task<IEnumerable<VehicleColor>> GetVehicleColors(CancellationToken cancellationToken) {
			var success = true;

			var result = await BlobCache.LocalMachine.GetOrFetchObject(CacheKeys.VehicleColors, async () => {
				using (var apiClient = await BuildApiClientAsync(false).ConfigureAwait(false)) {

					var response = await Observable.FromAsync(() => apiClient.GetColors(cancellationToken))
					                               .Timeout(TimeSpan.FromSeconds(10))
					                               .Retry(5)
					                               .Catch<API.Client.APIResponse<IList<ColorModel>>, Exception>(_ => Observable.Return<API.Client.APIResponse<IList<ColorModel>>>(null));

					// Any of these three conditions counts as a failure and marks the cached value
					// for removal below.
					if (response == null || response.Success == false || response.HasResult() == false) {
						success = false;

						return Enumerable.Empty<VehicleColor>();
					}

					return await Task.Run(() => { return response.Result.Select(Mapper.Map<VehicleColor>); }).ConfigureAwait(false);
				}
			}, Constants.Caching.CacheTimeSpanLong).ConfigureAwait(false);

			// Removes the empty sequence that GetOrFetchObject has just stored for the failed
			// fetch.
			if (success == false) {
				await BlobCache.LocalMachine.Invalidate(CacheKeys.VehicleColors);
			}

			return result;
		}


        
		        /// <summary>
		        /// Follows the same uncached pattern as GetRepairOperation: fetch by guid, retry,
		        /// map, or return null on any failure.
		        /// </summary>
		        public async Task<RepairOperation.RENTAREL> GetRepairOperationRENTAREL(Guid operationGuid, CancellationToken cancellationToken) {
			        RepairOperation.RENTAREL result = null;

			        var apiClient = await BuildApiClientAsync(true);

			        var response = await Observable
				        .FromAsync(async () => await apiClient.GetRepairOperationRENTAREL(operationGuid, cancellationToken))
				        .Timeout(TimeSpan.FromSeconds(10))
				        .Retry(5)
				        .Catch<API.Client.APIResponse<RepairOperationRENTARELModel>, Exception>(_ =>
					        Observable.Return<API.Client.APIResponse<RepairOperationRENTARELModel>>(null));

			        // Success is read directly as a bool here, whereas the earlier methods compare
			        // it with true.
			        if (response != null && response.Success && response.HasResult())
			        {
				        // Only a successful response with a result reaches the mapper, so
				        // Mapper.Map never sees a null model here.
				        result = await Task.Run(() => Mapper.Map<RepairOperation.RENTAREL>(response.Result)).ConfigureAwait(false);
			        }

			        return result;
        }

		        /// <summary>
		        /// Same fetch-retry-map steps as GetRepairOperationRENTAREL, but for the REPL model
		        /// and view-model types.
		        /// </summary>
		        public async Task<RepairOperation.REPL> GetRepairOperationREPL(Guid operationGuid, CancellationToken cancellationToken) {
			        RepairOperation.REPL result = null;

			        var apiClient = await BuildApiClientAsync(true);

			        var response = await Observable
				        .FromAsync(async () => await apiClient.GetRepairOperationREPL(operationGuid, cancellationToken))
				        .Timeout(TimeSpan.FromSeconds(10))
				        .Retry(5)
				        .Catch<API.Client.APIResponse<RepairOperationREPLModel>, Exception>(_ =>
					        Observable.Return<API.Client.APIResponse<RepairOperationREPLModel>>(null));

			        // A failed or empty response leaves result null, which the caller must check.
			        if (response != null && response.Success && response.HasResult())
			        {
				        result = await Task.Run(() => Mapper.Map<RepairOperation.REPL>(response.Result)).ConfigureAwait(false);
			        }

			        return result;
		        }

		        /// <summary>
		        /// Same fetch-retry-map steps as the methods above, applied to the RI model type.
		        /// </summary>
		        public async Task<RepairOperation.RI> GetRepairOperationRI(Guid operationGuid, CancellationToken cancellationToken) {

			        RepairOperation.RI result = null;

			        var apiClient = await BuildApiClientAsync(true);

			        var response = await Observable
				        .FromAsync(async () => await apiClient.GetRepairOperationRI(operationGuid, cancellationToken))
				        .Timeout(TimeSpan.FromSeconds(10))
				        .Retry(5)
				        .Catch<API.Client.APIResponse<RepairOperationRIModel>, Exception>(_ =>
					        Observable.Return<API.Client.APIResponse<RepairOperationRIModel>>(null));

			        // A null response here means every attempt failed or timed out within its
			        // ten-second window.
			        if (response != null && response.Success && response.HasResult())
			        {
				        result = await Task.Run(() => Mapper.Map<RepairOperation.RI>(response.Result)).ConfigureAwait(false);
			        }

			        return result;
        }

		        /// <summary>
		        /// Same fetch-retry-map steps, for the SUBL model and view-model types.
		        /// </summary>
		        public async Task<RepairOperation.SUBL> GetRepairOperationSUBL(Guid operationGuid, CancellationToken cancellationToken) {
			        RepairOperation.SUBL result = null;

			        var apiClient = await BuildApiClientAsync(true);

			        var response = await Observable
				        .FromAsync(async () => await apiClient.GetRepairOperationSUBL(operationGuid, cancellationToken))
				        .Timeout(TimeSpan.FromSeconds(10))
				        .Retry(5)
				        .Catch<API.Client.APIResponse<RepairOperationSUBLModel>, Exception>(_ =>
					        Observable.Return<API.Client.APIResponse<RepairOperationSUBLModel>>(null));

			        // As in the sibling methods, the null check must come first, because Catch
			        // returns null on any error.
			        if (response != null && response.Success && response.HasResult())
			        {
				        result = await Task.Run(() => Mapper.Map<RepairOperation.SUBL>(response.Result)).ConfigureAwait(false);
			        }

			        return result;
        }
	}
}
