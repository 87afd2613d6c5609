/*
 * Loads several kinds of estimate summaries from the API and maps them to view models: owned
 * estimates, estimates for quotes, a paged or filtered list, and tech estimates. Each method
 * builds a disposable API client, makes one call, checks the response and maps the result on a
 * pool thread through Task.Run. What a failure returns differs by method: the owned and quote
 * loaders return null, and the others return an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ValroNix.API.Client;
using ValroNix.MobileCore.Maps.ModelToViewModel.Estimates;
using ValroNix.Models;
using ValroNix.MobileCore.ViewModels.Estimates;
using Akavache;

namespace ValroNix.MobileCore
{
    public partial class ValroNixRepository
    {
        #region Owned and Quote Estimates

        public async Task<IList<Estimate>> LoadOwnedEstimatesAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            using (var apiClient = await this.BuildApiClientAsync().ConfigureAwait(false))
            {
                // Skip 0 and take int.MaxValue ask for every owned estimate in a single page
                // rather than paging.
                var response = await apiClient.GetOwnedEstimates(0, int.MaxValue, cancellationToken).ConfigureAwait(false);
                if (response == null || !response.Success || !response.HasResult())
                {
                    // Unlike the list and tech loaders, failure gives null here, so callers must
                    // null-check the result.
                    return null;
                }

                var mapper = new EstimateSummaryModelToEstimate();
                var estimates = await Task.Run(() =>
                {
                    // One mapper instance is reused for every summary in the response.
                    return response.Result.Select(mapper.Map).ToList();
                }, cancellationToken).ConfigureAwait(false);

                return estimates;
            }
        }

        public async Task<IList<Estimate>> LoadEstimatesForQuotesAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            using (var apiClient = await this.BuildApiClientAsync().ConfigureAwait(false))
            {
                var response = await apiClient.GetEstimatesForQuotes(0, int.MaxValue, cancellationToken).ConfigureAwait(false);
                if (response == null || !response.Success || !response.HasResult())
                {
                    // Same null-on-failure contract as the owned loader.
                    return null;
                }

                var mapper = new EstimateSummaryModelToEstimate();
                var estimates = await Task.Run(() =>
                {
                    return response.Result.Select(mapper.Map).ToList();
                }, cancellationToken).ConfigureAwait(false);

                return estimates;
            }
        }

        #endregion Owned and Quote Estimates

        #region Estimates for List

        public async Task<IList<EstimateListSummary>> LoadEstimatesForListAsync(EstimateFilteredRequestModel request, CancellationToken cancellationToken = default(CancellationToken))
        {
            // The models are copied out so the client can be disposed before mapping; the mapping
            // below runs after the using block closes.
            var estimateModels = new List<EstimateListSummaryModel>();

            using (var apiClient = await this.BuildApiClientAsync().ConfigureAwait(false))
            {
                var response = await apiClient.GetEstimatesForList(request, cancellationToken).ConfigureAwait(false);
                // A failed or empty response returns a new empty list, which is mutable and
                // separate for each call.
                if (response == null || !response.Success || !response.HasResult())
                {
                    return Enumerable.Empty<EstimateListSummary>().ToList();
                }
                estimateModels.AddRange(response.Result);
            }

            var mapper = new EstimateListSummaryModelToEstimateListSummary();
            // Passing the token to Task.Run cancels the task only if it has not started; once
            // mapping begins, it runs to completion.
            var estimates = await Task.Run(() =>
            {
                return estimateModels.Select(mapper.Map).ToList();
            }, cancellationToken).ConfigureAwait(false);

            return estimates;
        }

        public async Task<IList<EstimateListSummary>> LoadEstimatesForListAsync(int skip, int take, bool techUnassignedOnly = false, CancellationToken cancellationToken = default(CancellationToken), bool reload = false)
        {
            var estimateModels = new List<EstimateListSummaryModel>();

            using (var apiClient = await this.BuildApiClientAsync().ConfigureAwait(false))
            {
                // Skip and take page through the list: for example, skip 40 with take 20 asks for
                // items 41 to 60. techUnassignedOnly is passed straight to the API call.
                var response = await apiClient.GetEstimatesForList(skip, take, techUnassignedOnly, cancellationToken).ConfigureAwait(false);
                if (response == null || !response.Success || !response.HasResult())
                {
                    return Enumerable.Empty<EstimateListSummary>().ToList();
                }
                estimateModels.AddRange(response.Result);
            }

            var mapper = new EstimateListSummaryModelToEstimateListSummary();
            var estimates = await Task.Run(() =>
            {
                return estimateModels.Select(mapper.Map).ToList();
            }, cancellationToken).ConfigureAwait(false);

            return estimates;
        }

        #endregion

        #region Tech Estimates

        public async Task<IList<Estimate>> LoadTechEstimatesAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            using (var apiClient = await this.BuildApiClientAsync().ConfigureAwait(false))
            {
                var response = await apiClient.GetTechEstimates(cancellationToken).ConfigureAwait(false);
                if (response == null || !response.Success || !response.HasResult())
                {
                    return Enumerable.Empty<Estimate>().ToList();
                }

                // The new EstimateSummaryModelToEstimate() is evaluated once when the method group
                // delegate is formed, so a single mapper serves all summaries.
                return await Task.Run(() =>
                {
                    // Each summary is mapped inside the pool task.
                    return response.Result.Select(new EstimateSummaryModelToEstimate().Map).ToList();
                }, cancellationToken).ConfigureAwait(false);
            }
        }

        #endregion Tech Estimates
    }
}
