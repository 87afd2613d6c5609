/*
 * Loads the rate-matrix list from the local Akavache cache or the API, then optionally asks the
 * API whether anything changed since a stored stale date. When something changed, the list and
 * each matrix's own cache entries are dropped and refetched. Two fetch lambdas write the shared
 * wasFetched and success flags, which later steps read to decide what to invalidate. Results are
 * mapped to view-model RateMatrix objects on return.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;
using Akavache;
using AutoMapper;
using ValroNix.API.Client;
using ValroNix.Models;
using ValroNix.MobileCore.ViewModels;
using System.Reactive.Linq;
using ValroNix.MobileCore.Constants;
using Humanizer;

namespace ValroNix.MobileCore
{
    using ViewModels.RateMatrix;

    public partial class ValroNixRepository
    {
        /// <summary>
        /// With performStaleCheck false, this is a plain cache-or-fetch that never calls
        /// AnyNewerThan; currenRateMatrixId only matters when the stale check finds newer data.
        /// </summary>
        public async Task<IEnumerable<RateMatrix>> GetRateMatrices(CancellationToken cancellationToken, bool performStaleCheck = true, int? currenRateMatrixId = null)
        {
            // MaxValue stays in place only when the stale check is skipped, and then it is never
            // read.
            var staleDateLastUpdated = DateTimeOffset.MaxValue;
            // Set only inside the fetch lambda, which GetOrFetchObject runs only on a cache miss
            // or expiry, so it tells a cache hit from a fresh fetch.
            var wasFetched = false;
            var success = true;

            IEnumerable<RateMatrixModel> rateMatrices = await BlobCache.LocalMachine.GetOrFetchObject<IEnumerable<RateMatrixModel>>(CacheKey_RateMatrices,
                async () =>
                {
                    using (var apiClient = await BuildApiClientAsync(false).ConfigureAwait(false))
                    {
                        // Each attempt times out after 10 seconds, and Retry(5) allows five
                        // attempts in total. Catch turns a final failure into a null response
                        // instead of throwing.
                        var response =
                            await
                                Observable.FromAsync(() => apiClient.GetRateMatrices(cancellationToken))
                                    .Timeout(TimeSpan.FromSeconds(10))
                                    .Retry(5)
                                    .Catch<APIResponse<IList<RateMatrixModel>>, Exception>(
                                        _ => Observable.Return<APIResponse<IList<RateMatrixModel>>>(null));

                        // Set even when the fetch failed, so a failed fetch also skips the stale
                        // check below.
                        wasFetched = true;

                        // A null, unsuccessful or result-less response yields an empty list, which
                        // GetOrFetchObject still stores under the week-long expiry.
                        IEnumerable<RateMatrixModel> foundModels = response == null || !response.Success || !response.HasResult()
                            ? Enumerable.Empty<RateMatrixModel>()
                            : response.Result;

                        success = response != null && response.SuccessfulWithResult();

                        return await Task.Run<IEnumerable<RateMatrixModel>>(() =>
                                foundModels.OrderBy(rm => rm.Id)
                                    .Select(m => m)).ConfigureAwait(false);
                    }
                },
                ValroNix.MobileCore.Constants.Caching.CacheTimeSpanWeekLong);

            // Removes that stored empty list after a failed fetch, so the next call hits the API
            // again instead of serving nothing for a week.
            if (!success)
            {
                await BlobCache.LocalMachine.Invalidate(CacheKey_RateMatrices);
            }

            if (performStaleCheck)
            {
                staleDateLastUpdated = await Task.Run(() => GetStaleDateLastUpdated());
            }

            // The server is queried only when data came from the cache; a list just fetched is
            // treated as current.
            if (performStaleCheck && !wasFetched)
            {
                using (var apiClient = await BuildApiClientAsync(false).ConfigureAwait(false))
                {
                    staleDateLastUpdated = staleDateLastUpdated.ToUniversalTime();

                    // The API returns true when some rate matrix is newer than the UTC stale date.
                    var response = await apiClient.AnyNewerThan(staleDateLastUpdated, cancellationToken).ConfigureAwait(false);

                    if (response.SuccessfulWithResult() && response.Result)
                    {
                        await BlobCache.LocalMachine.Invalidate(CacheKey_RateMatrices);

                        // The current matrix's entry is removed and LoadRateMatrixAsync is called
                        // with its id, so the open matrix gets refreshed too.
                        if (currenRateMatrixId.HasValue)
                        {
                            await BlobCache.LocalMachine.Invalidate(CacheKey_RateMatrix.FormatWith(currenRateMatrixId));

                            await LoadRateMatrixAsync(currenRateMatrixId.Value, cancellationToken);
                        }

                        // The list key was just invalidated, so this call always runs its fetch
                        // lambda, reusing apiClient while the using block keeps it open.
                        rateMatrices = await BlobCache.LocalMachine.GetOrFetchObject<IEnumerable<RateMatrixModel>>(CacheKey_RateMatrices,
                            async () =>
                            {
                                var fetchResponse =
                                    await
                                        Observable.FromAsync(() => apiClient.GetRateMatrices(cancellationToken))
                                            .Timeout(TimeSpan.FromSeconds(10))
                                            .Retry(5)
                                            .Catch<APIResponse<IList<RateMatrixModel>>, Exception>(
                                                _ => Observable.Return<APIResponse<IList<RateMatrixModel>>>(null));

                                IEnumerable<RateMatrixModel> foundModels = fetchResponse == null || !fetchResponse.Success || !fetchResponse.HasResult()
                                    ? Enumerable.Empty<RateMatrixModel>()
                                    : fetchResponse.Result;

                                success = fetchResponse != null && fetchResponse.SuccessfulWithResult();

                                return await Task.Run<IEnumerable<RateMatrixModel>>(() =>
                                        foundModels.OrderBy(rm => rm.Id)
                                            .Select(m => m)).ConfigureAwait(false);
                            },
                            ValroNix.MobileCore.Constants.Caching.CacheTimeSpanWeekLong);

                        // For every id in the new list, drops the matrix entry and its three
                        // add-on list entries; an empty result clears nothing.
                        foreach (var rateMatrix in rateMatrices.ToList())
                        {
                            await BlobCache.LocalMachine.Invalidate(CacheKey_RateMatrix.FormatWith(rateMatrix.Id));
                            await BlobCache.LocalMachine.Invalidate("AddOnRateMatriciesAddOnList_{0}".FormatWith(rateMatrix.Id));
                            await BlobCache.LocalMachine.Invalidate("AddOnRateMatrixSeverityList_{0}".FormatWith(rateMatrix.Id));
                            await BlobCache.LocalMachine.Invalidate("AddOnRateMatrixSizeList_{0}".FormatWith(rateMatrix.Id));
                        }

                        // Here success reflects the second fetch, so a failed refetch does not
                        // leave an empty list cached.
                        if (!success)
                        {
                            await BlobCache.LocalMachine.Invalidate(CacheKey_RateMatrices);
                        }
                    }
                }
            }

            // Select is deferred, so Mapper.Map runs only when the caller enumerates the result.
            return
                rateMatrices.Select(c => Mapper.Map<RateMatrix>(c));
        }
    }
}
