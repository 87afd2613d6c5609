/*
 * Loads one rate matrix, or the full list, through Akavache's local-machine cache and calls the
 * API only on a miss. A fetch builds a client with BuildApiClientAsync(false) and gives each
 * attempt ten seconds. It retries up to five more times, and any error left after that becomes a
 * null response. A local success flag, written inside the fetch delegate, tells the method
 * afterwards whether to invalidate the key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Akavache;
using AutoMapper;
using Humanizer;
using ValroNix.API.Client;
using ValroNix.Models;
using ValroNix.MobileCore.ViewModels.RateMatrix;

namespace ValroNix.MobileCore
{
    public partial class ValroNixRepository
    {
        public async Task<RateMatrix> LoadRateMatrixAsync(int rateMatrixId, CancellationToken cancellationToken)
        {
            // Starts true because a cache hit never runs the fetch delegate, and a hit must not
            // cause invalidation.
            var success = true;

            var rateMatrix = await Akavache.BlobCache.LocalMachine.GetOrFetchObject(
                    CacheKey_RateMatrix.FormatWith(rateMatrixId),
                    async () =>
                    {
                        using (var apiClient = await BuildApiClientAsync(false).ConfigureAwait(false))
                        {
                            // Retry(5) resubscribes after a timeout or error, so FromAsync calls
                            // GetRateMatrix again; after the last failure, Catch yields null
                            // instead of throwing.
                            var found = await Observable.FromAsync(() => apiClient.GetRateMatrix(rateMatrixId, cancellationToken))
                                .Timeout(TimeSpan.FromSeconds(10)).Retry(5).Catch((Exception _) => Observable.Return<APIResponse<RateMatrixModel>>(null));

                            success = found.SuccessfulWithResult();

                            if (found != null && found.Success && found.HasResult())
                            {
                                return await Task.Run(() => Mapper.Map<RateMatrix>(found.Result)).ConfigureAwait(false);
                            }

                            // Null goes back to the caller in this case; success is already false
                            // here, so the key is invalidated below.
                            return null;
                        }
                    },
                    DateTimeOffset.Now.AddDays(7));

            if (!success)
                await Akavache.BlobCache.LocalMachine.Invalidate(CacheKey_RateMatrix.FormatWith(rateMatrixId));

            return rateMatrix;
        }

        /// <summary>
        /// Returns the rate matrices, from the cache when they are there; a fetch is kept for a
        /// week, and a failed fetch leaves no cache entry behind.
        /// </summary>
        public async Task<IEnumerable<RateMatrix>> LoadRateMatriciesAsync(CancellationToken cancellationToken)
        {
            var success = true;

            var rateMatrices = await Akavache.BlobCache.LocalMachine.GetOrFetchObject<IEnumerable<RateMatrixModel>>(
                    CacheKey_RateMatrices,
                    async () =>
                    {
                        using (var apiClient = await BuildApiClientAsync(false).ConfigureAwait(false))
                        {
                            var found = await Observable.FromAsync(() => apiClient.GetRateMatrices(cancellationToken))
                                .Timeout(TimeSpan.FromSeconds(10)).Retry(5).Catch((Exception _) => Observable.Return<APIResponse<IList<RateMatrixModel>>>(null));

                            // The null check comes first, so an exhausted retry counts as a
                            // failure.
                            success = found != null && found.SuccessfulWithResult();

                            // Sorting by Id before caching gives cache hits and fresh fetches the
                            // same order. On failure an empty list comes back, so the mapping
                            // below still has a sequence to work on.
                            return success ? found.Result.OrderBy(rm => rm.Id).ToList() : new List<RateMatrixModel>();
                        }
                    },
                    ValroNix.MobileCore.Constants.Caching.CacheTimeSpanWeekLong);

            if (!success)
                await Akavache.BlobCache.LocalMachine.Invalidate(CacheKey_RateMatrices);

            // The cache holds API models, so the mapping to RateMatrix runs on every call, hit or
            // miss, and ToList completes it here.
            return rateMatrices.Select(Mapper.Map<RateMatrix>).ToList();
        }
    }
}
