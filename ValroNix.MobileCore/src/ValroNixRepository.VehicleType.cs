/*
 * Loads vehicle types through Akavache's local-machine cache under a fixed key, and calls the API
 * only on a miss. Each attempt gets a ten-second timeout, with up to five retries and a null
 * fallback. A local success flag, set inside the fetch delegate, marks a failed fetch, and the key
 * is then invalidated so the empty result does not stay cached.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using Akavache;
using AutoMapper;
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
        public async Task<IEnumerable<VehicleType>> LoadVehicleTypesAsync(CancellationToken cancellationToken)
        {
            // Stays true on a cache hit, because the delegate that could clear it does not run.
            var success = true;

            var vehicleTypes = await Akavache.BlobCache.LocalMachine.GetOrFetchObject(
                    "VehicleTypeList",
                    async () =>
                    {
                        using (var apiClient = await BuildApiClientAsync(false).ConfigureAwait(false))
                        {
                            var result = await Observable.FromAsync(() => apiClient.GetVehicleTypes(cancellationToken))
                                .Timeout(TimeSpan.FromSeconds(10)).Retry(5).Catch((Exception _) => Observable.Return<APIResponse<IList<VehicleTypeModel>>>(null));

                            if (result == null || !result.Success || !result.HasResult())
                            {
                                success = false;
                                // Returns an empty sequence instead of null, so callers can
                                // enumerate the result even after a failure.
                                return Enumerable.Empty<VehicleType>();
                            }

                            // Select is deferred, so each vehicle type model is mapped when the
                            // result is enumerated, not inside this task.
                            return await Task.Run(() => result.Result.Select(r => Mapper.Map<VehicleType>(r))).ConfigureAwait(false);
                        }
                    },
                    DateTimeOffset.Now.AddDays(7));

            if (!success)
                await Akavache.BlobCache.LocalMachine.Invalidate("VehicleTypeList");

            return vehicleTypes;
        }
    }
}
