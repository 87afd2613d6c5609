/*
 * Loads photo categories and rate matrices through a local Akavache cache, and fetches vehicle and
 * photo information directly from the API. The two list methods fetch only on a cache miss, wrap
 * the API call in a timeout, retry and catch chain, and map any failure to an empty list. A flag
 * captured by the fetch closure marks that case so the empty entry can be invalidated afterwards.
 * The vehicle and photo methods open a new API client per call, return null when the response is
 * unsuccessful and map the result with AutoMapper.
 */
using ModernHttpClient;
using AutoMapper;
using ValroNix.API.Client;
using ValroNix.Models;
using ValroNix.MobileCore.Constants;
using ValroNix.MobileCore.ViewModels.Photos;
using ValroNix.MobileCore.ViewModels.Vehicles;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Net.Http;
using Akavache;

namespace ValroNix.MobileCore
{
    public partial class ValroNixRepository
    {
        public async Task<IEnumerable<PhotoCategory>> GetPhotoCategories(int estimateID, CancellationToken cancellationToken)
        {
            // Stays true on a cache hit because the fetch lambda never runs, so only a fetch that
            // actually failed invalidates the entry.
            var success = true;
            var photoCategories = await BlobCache.LocalMachine.GetOrFetchObject("PhotoCategoryList", async () =>
            {
                using (var apiClient = await BuildApiClientAsync().ConfigureAwait(false))
                {
                    IEnumerable<EstimatePhotoCategoryModel> photoCategoryModels;

                    // FromAsync restarts the API call on each resubscription, so Retry(5) allows
                    // up to five attempts of at most 10 seconds each. Catch then turns the last
                    // error into a null response instead of throwing.
                    var result = await Observable.FromAsync(() => apiClient.GetEstimatePhotoCategories(estimateID, cancellationToken))
                                                 .Timeout(TimeSpan.FromSeconds(10))
                                                 .Retry(5)
                                                 .Catch<APIResponse<IList<EstimatePhotoCategoryModel>>, Exception>(_ => Observable.Return<APIResponse<IList<EstimatePhotoCategoryModel>>>(null));

                    if (result != null && result.Success && result.HasResult())
                        photoCategoryModels = result.Result;
                    else photoCategoryModels = Enumerable.Empty<EstimatePhotoCategoryModel>();
                    // False when the response is null, unsuccessful or empty, matching the cases
                    // above that produced an empty list.
                    success = (result != null ? result.Success && result.HasResult() : false);

                    return await Task.Run(() => photoCategoryModels.Select(c => Mapper.Map<PhotoCategory>(c))).ConfigureAwait(false);
                }
            }, Constants.Caching.CacheTimeSpanWeekLong);

            // GetOrFetchObject has already stored the empty list for a week. Removing it makes the
            // next call try the API again, while this call still returns the empty list.
            if (success == false)
                await BlobCache.LocalMachine.Invalidate("PhotoCategoryList");

            return photoCategories;
        }
        public async Task<IEnumerable<RateMatrixModel>> GetRateMatrices(CancellationToken cancellationToken)
        {
            var rateMatricesCacheTimespan = TimeSpan.FromDays(30); //We want this value to stick around a while
            var wasFetched = false;
            var success = true;
            // The cache lifetime is an absolute expiry thirty days from now, not a relative span.
            var rateMatrixModels = await BlobCache.LocalMachine.GetOrFetchObject("RateMatrixList", async () =>
            {
                // Set inside the closure so the timestamp below is recorded only after a real
                // fetch, not on a cache hit.
                wasFetched = true;

                using (var apiClient = await BuildApiClientAsync().ConfigureAwait(false))
                {
                    IEnumerable<RateMatrixModel> foundModels;
                    var result = await Observable.FromAsync(() => apiClient.GetRateMatrices(cancellationToken))
                                                 .Timeout(TimeSpan.FromSeconds(10))
                                                 .Retry(5)
                                                 .Catch<APIResponse<IList<RateMatrixModel>>, Exception>(_ => Observable.Return<APIResponse<IList<RateMatrixModel>>>(null));
                    if (result == null || !result.Success || !result.HasResult()) foundModels = Enumerable.Empty<RateMatrixModel>();
                    else foundModels = result.Result;
                    success = result.SuccessfulWithResult();
                    
                    // Sorting by Id gives callers a stable order however the API returned the
                    // rows.
                    return await Task.Run(() => foundModels.OrderBy(rm => rm.Id).Select(m => m)).ConfigureAwait(false);
                }
            }, DateTimeOffset.Now.Add(rateMatricesCacheTimespan));

            if (success == false)
                await BlobCache.LocalMachine.Invalidate("RateMatrixList");

            // Stores the newest change time across all matrices, using UpdatedDate when set and
            // CreatedDate otherwise. For example, one row updated on day 3 and another created on
            // day 5 with no update records day 5. An empty list skips this because Max would throw
            // on it.
            if (wasFetched && BlobCache.UserAccount != null && rateMatrixModels.Any())
                await BlobCache.UserAccount.InsertObject("RateMatricesUpdated", rateMatrixModels.Max(x => x.UpdatedDate.HasValue ? x.UpdatedDate.Value : x.CreatedDate.Value));

            return rateMatrixModels;
        }
        public async Task<Vehicle> GetVehicle(int estimateID)
        {
            using (var apiClient = await BuildApiClientAsync().ConfigureAwait(false))
            {
                var getResult = await apiClient.GetVehicle(estimateID).ConfigureAwait(false);
                // The caller must handle null, which stands for any unsuccessful response.
                if (!getResult.Success) return null;
                else return Mapper.Map<Vehicle>(getResult.Result);
            }
        }
        public async Task<Vehicle> AddOrUpdateVehicle(VehicleModel vehicleModel)
        {
            using (var apiClient = await BuildApiClientAsync().ConfigureAwait(false))
            {
                var addResult = await apiClient.AddOrUpdateVehicle(vehicleModel).ConfigureAwait(false);
                if (!addResult.Success) return null;
                else return Mapper.Map<Vehicle>(addResult.Result);
            }
        }
        public async Task<PhotoInformation> GetPhotoInformation(int estimateId, int photoId)
        {
            using (var apiClient = await BuildApiClientAsync().ConfigureAwait(false))
            {
                var result = await apiClient.GetPhotoInformation(estimateId, photoId).ConfigureAwait(false);
                if (!result.Success) return null;
                else return Mapper.Map<PhotoInformation>(result.Result);
            }
        }
        public async Task<PhotoInformation> GetPhotoInformation(Guid photoGuid)
        {
            using (var apiClient = await BuildApiClientAsync().ConfigureAwait(false))
            {
                var result = await apiClient.GetPhotoInformation(photoGuid).ConfigureAwait(false);
                if (!result.Success) return null;
                else return Mapper.Map<PhotoInformation>(result.Result);
            }
        }
        public async Task<PhotoInformation> AddPhotoInformation(PhotoInformation photo)
        {
            using (var apiClient = await BuildApiClientAsync().ConfigureAwait(false))
            {
                // The view-side PhotoInformation is mapped to the API's PhotoModel before sending,
                // and the server's reply is mapped back.
                var photoModel = Mapper.Map<PhotoModel>(photo);
                var result = await apiClient.AddPhotoInformation(photoModel).ConfigureAwait(false);
                if (!result.Success) return null;
                else return Mapper.Map<PhotoInformation>(result.Result);
            }
        }
    }
}
