/*
 * Sends create and delete requests for estimate items through an API client built for each call,
 * using AutoMapper to map between the client's models and the app's estimate items. Each method
 * disposes its client when done. Each returns null when the response is missing or unsuccessful,
 * so callers must check for null.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using AutoMapper;
using ValroNix.API.Client;
using ValroNix.Models;
using ValroNix.MobileCore.ViewModels.Estimation;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Threading;

namespace ValroNix.MobileCore
{
    public partial class ValroNixRepository
    {
        public async Task<EstimateItem> CreateEstimateItemAsync(EstimateItem estimateItem, CancellationToken cancellationToken)
        {
            using (var apiClient = await BuildApiClientAsync())
            {
                var model = Mapper.Map<EstimateItemModel>(estimateItem);
                var response = await apiClient.CreateEstimateItem(model, cancellationToken);
                if (response != null && response.Success)
                {
                    // The mapping runs in a thread-pool task, and ConfigureAwait(false) lets the
                    // rest of the method continue off the caller's context.
                    return await Task.Run(() => Mapper.Map<EstimateItem>(response.Result)).ConfigureAwait(false);
                }

                return null;
            }
        }
        public async Task<IEnumerable<EstimateItem>> RemoveEstimateItemAsync(int estimateItemId, CancellationToken cancellationToken)
        {
            using (var apiClient = await BuildApiClientAsync())
            {
                var response = await apiClient.DeleteEstimateItem(estimateItemId, cancellationToken);
                if (response != null && response.Success)
                {
                    // Select is deferred, so each returned model is mapped when the caller
                    // enumerates the result, not inside this task.
                    return await Task.Run(() => response.Result.Select(m => Mapper.Map<EstimateItem>(m))).ConfigureAwait(false);
                }

                return null;
            }
        }
    }
}
