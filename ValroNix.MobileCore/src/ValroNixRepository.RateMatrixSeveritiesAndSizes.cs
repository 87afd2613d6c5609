/*
 * Two async lookups fetch a rate matrix's severities and sizes through Akavache's local-machine
 * cache, calling the API only when the key is missing or expired. Each fetch wraps the API call in
 * an observable with a ten-second timeout, retries, and a catch that turns any exception into a
 * null response. A failed or empty response yields an empty list, which GetOrFetchObject still
 * stores, so the method invalidates that key afterwards. Successful results are mapped with
 * AutoMapper and cached for the week-long span.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Akavache;
using AutoMapper;
using ValroNix.API.Client;
using ValroNix.Models;
using ValroNix.MobileCore.ViewModels.RateMatrix;

namespace ValroNix.MobileCore
{
    public partial class ValroNixRepository
    {
        public async Task<IEnumerable<Severity>> GetRateMatrixSeveritiesAsync(int rateMatrixId, CancellationToken cancellationToken)
        {
            // The fetch lambda captures this flag, and it stays true on a cache hit because the
            // lambda never runs.
            bool success = true;

            var results = await BlobCache.LocalMachine.GetOrFetchObject<IEnumerable<Severity>>($"AddOnRateMatrixSeverityList_{rateMatrixId}",
                async () =>
                {
                    using (var apiClient = await BuildApiClientAsync(false).ConfigureAwait(false))
                    {
                        // Retry resubscribes, so FromAsync invokes the API call again, up to five
                        // subscriptions in all. Catch then turns the last exception, including a
                        // timeout, into a null response.
                        var response =
                            await
                                Observable.FromAsync(() => apiClient.GetRateMatrixSeverities(rateMatrixId, cancellationToken))
                                    .Timeout(TimeSpan.FromSeconds(10))
                                    .Retry(5)
                                    .Catch<APIResponse<IList<RateMatrixSeverityModel>>, Exception>(_ => { return Observable.Return(default(APIResponse<IList<RateMatrixSeverityModel>>)); });

                        // A null response here means every attempt failed.
                        if (response == null || !response.Success || !response.HasResult())
                        {
                            success = false;
                            return Enumerable.Empty<Severity>();
                        }

                        // Select is deferred, so Task.Run only builds the query. Mapper.Map runs
                        // per item when the sequence is enumerated, such as when it is serialized
                        // into the cache.
                        var mappedResponse = await Task.Run(() => response.Result.Select(Mapper.Map<Severity>))
                            .ConfigureAwait(false);

                        return mappedResponse;
                    }
                }, Constants.Caching.CacheTimeSpanWeekLong);

            // Without this, the empty list from a failed fetch would be served from cache for a
            // week; invalidating makes the next call hit the API.
            if (!success)
            {
                await BlobCache.LocalMachine.Invalidate($"AddOnRateMatrixSeverityList_{rateMatrixId}");
            }

            return results;
        }

        /// <summary>
        /// Mirrors the severity lookup, using the size endpoint and its own cache key prefix.
        /// </summary>
        public async Task<IEnumerable<Size>> GetRateMatrixSizesAsync(int rateMatrixId, CancellationToken cancellationToken)
        {
            bool success = true;

            var results = await BlobCache.LocalMachine.GetOrFetchObject<IEnumerable<Size>>($"AddOnRateMatrixSizeList_{rateMatrixId}",
                async () =>
                {
                    using (var apiClient = await BuildApiClientAsync(false).ConfigureAwait(false))
                    {
                        var response =
                            await
                                Observable.FromAsync(() => apiClient.GetRateMatrixSizes(rateMatrixId, cancellationToken))
                                    .Timeout(TimeSpan.FromSeconds(10))
                                    .Retry(5)
                                    .Catch<APIResponse<IList<RateMatrixSizeModel>>, Exception>(_ => { return Observable.Return(default(APIResponse<IList<RateMatrixSizeModel>>)); });

                        if (response == null || !response.Success || !response.HasResult())
                        {
                            success = false;
                            return Enumerable.Empty<Size>();
                        }

                        var mappedResponse = await Task.Run(() => response.Result.Select(Mapper.Map<Size>))
                            .ConfigureAwait(false);

                        return mappedResponse;
                    }
                }, Constants.Caching.CacheTimeSpanWeekLong);

            // Same cleanup as for severities, so a failed size fetch is retried on the next call.
            if (!success)
            {
                await BlobCache.LocalMachine.Invalidate($"AddOnRateMatrixSizeList_{rateMatrixId}");
            }

            return results;
        }
    }
}
