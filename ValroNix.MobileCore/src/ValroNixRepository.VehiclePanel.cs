/*
 * Fetches the vehicle panels for a vehicle type from the API and serves them through Akavache's
 * local-machine cache, under a key formatted from the type id. On a failed fetch,
 * GetVehiclePanelsAsync sets the repository's shared success field to false and returns an empty
 * list. The two cached methods reset that field to true and then call GetOrFetchObject, which runs
 * GetVehiclePanelsAsync as the fetch delegate on a miss. Afterwards they read the field to decide
 * whether to invalidate the key. The reset has to come before each lookup because only a failure
 * writes the field.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using Akavache;
using AutoMapper;
using Humanizer;
using ValroNix.API.Client;
using ValroNix.Models;
using ValroNix.MobileCore.ViewModels.Vehicles;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Threading;

namespace ValroNix.MobileCore
{
    public partial class ValroNixRepository
    {
        /// <summary>
        /// The http flag goes straight to BuildApiClientAsync; both cached methods pass true. Each
        /// attempt gets ten seconds and up to five retries, and an exhausted retry yields null.
        /// </summary>
        public async Task<IEnumerable<VehiclePanel>> GetVehiclePanelsAsync(bool http, int vehicleTypeId, CancellationToken cancellationToken)
        {
            using (var apiClient = await BuildApiClientAsync(http))
            {
                var result = await Observable.FromAsync(() => apiClient.GetVehiclePanels(vehicleTypeId, cancellationToken))
                    .Timeout(TimeSpan.FromSeconds(10)).Retry(5).Catch((Exception _) => Observable.Return<APIResponse<IList<VehiclePanelModel>>>(null));

                if (result == null || !result.Success || !result.HasResult())
                {
                    // This assigns the repository field rather than a local, which is how the
                    // calling cached method learns that the fetch failed.
                    success = false;
                    return new List<VehiclePanel>();
                }

                // Select is deferred, so each panel model is mapped when the result is enumerated,
                // not inside this task.
                return await Task.Run(() => result.Result.Select(Mapper.Map<VehiclePanelModel, VehiclePanel>)).ConfigureAwait(false);
            }
        }
        /// <summary>
        /// Reads the panels through the cache. A failed fetch shows a toast and invalidates the
        /// entry, so the empty result does not stick.
        /// </summary>
        public async Task<IEnumerable<VehiclePanel>> GetCachedVehiclePanelsAsync(int vehicleTypeId, CancellationToken cancellationToken)
        {
            // On a cache hit the fetch never runs, so this true value is what prevents
            // invalidation. A false value left over from an earlier failed call would otherwise
            // drop a good entry.
            success = true;

            var vehiclePanels = await Akavache.BlobCache.LocalMachine.GetOrFetchObject(
                    CacheKey_VehiclePanels.FormatWith(vehicleTypeId),
                    async () => await GetVehiclePanelsAsync(true, vehicleTypeId, cancellationToken),
                    DateTimeOffset.Now.AddDays(7));

            if (!success)
            {
                // The toast only appears when a fetch was attempted and failed, not on an ordinary
                // cache hit.
                Acr.UserDialogs.UserDialogs.Instance.Toast("Loading data from cache.");
                await Akavache.BlobCache.LocalMachine.Invalidate(CacheKey_VehiclePanels.FormatWith(vehicleTypeId));
            }

            return vehiclePanels;
        }
        /// <summary>
        /// Same lookup as the cached read, without the toast: a failed fetch invalidates the
        /// entry, so the empty result does not stick.
        /// </summary>
        public async Task<IEnumerable<VehiclePanel>> RefreshCachedVehiclePanelsAsync(int vehicleTypeId, CancellationToken cancellationToken)
        {
            // The reset is needed for the same reason as in the cached read: only a failure writes
            // the field.
            success = true;

            var vehiclePanels = await Akavache.BlobCache.LocalMachine.GetOrFetchObject(
                    CacheKey_VehiclePanels.FormatWith(vehicleTypeId),
                    async () => await GetVehiclePanelsAsync(true, vehicleTypeId, cancellationToken),
                    DateTimeOffset.Now.AddDays(7));

            if (!success)
                await Akavache.BlobCache.LocalMachine.Invalidate(CacheKey_VehiclePanels.FormatWith(vehicleTypeId));

            return vehiclePanels;
        }
    }
}
