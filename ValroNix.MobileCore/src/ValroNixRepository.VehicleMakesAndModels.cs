/*
 * Loads vehicle makes, and the models of one make, through a local Akavache cache. The API is
 * called only when no unexpired entry exists, and fetched lists are kept for seven days. Each API
 * call gets a 10-second timeout and up to five attempts, and any error left after that becomes a
 * null response. A failed fetch returns an empty list and invalidates its cache key. Results are
 * mapped to view models on return.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Akavache;
using EightBot.BigBang.Extensions;
using ValroNix.API.Client;
using ValroNix.MobileCore.Maps.ModelToViewModel.Vehicles;
using ValroNix.MobileCore.ViewModels.Vehicles;
using VehicleMakeModel = ValroNix.Models.VehicleMakeModel;
using VehicleModelModel = ValroNix.Models.VehicleModelModel;

namespace ValroNix.MobileCore
{
	public partial class ValroNixRepository
	{
		public async Task<IList<VehicleMake>> GetVehicleMakesAsync(CancellationToken cancellationToken)
		{
			// Only the fetch delegate sets this to false. It stays true when the cache supplies
			// the value, because the delegate then never runs.
			var success = true;
			var cachedVehicleMakes = await BlobCache.LocalMachine.GetOrFetchObject<IList<VehicleMakeModel>>("VehicleMakeList", async () =>
			{
				using (var apiClient = await BuildApiClientAsync(false).ConfigureAwait(false))
				{
					var response = await Observable.FromAsync(() => apiClient.GetVehicleMakes(cancellationToken))
						.Timeout(TimeSpan.FromSeconds(10))
						.Retry(5)
						.Catch<APIResponse<IList<VehicleMakeModel>>, Exception>(_ => Observable.Return<APIResponse<IList<VehicleMakeModel>>>(null));

					if (response == null || !response.Success || !response.HasResult())
					{
						success = false;
						return Enumerable.Empty<VehicleMakeModel>().ToList();
					}

					return response.Result;
				}
			}, DateTimeOffset.Now.AddDays(7));

			if (!success)
			{
				// The empty list from a failed fetch has already been stored under this key.
				// Removing it makes the next call try the API again instead of serving an empty
				// list for seven days.
				await BlobCache.LocalMachine.Invalidate("VehicleMakeList").GetAwaiter();
			}

			return cachedVehicleMakes.Select(new VehicleMakeModelToVehicleMake().Map).ToList();
		}

		public async Task<IList<VehicleModel>> GetVehicleModelsAsync(int vehicleMakeId, CancellationToken cancellationToken)
		{
			var success = true;
			var cachedVehicleModels = await BlobCache.LocalMachine.GetOrFetchObject<IList<VehicleModelModel>>($"VehicleModelList_{vehicleMakeId}", async () =>
			{
				using (var apiClient = await BuildApiClientAsync(false).ConfigureAwait(false))
				{
					var response = await Observable.FromAsync(() => apiClient.GetVehicleModelsByMake(vehicleMakeId, cancellationToken))
						.Timeout(TimeSpan.FromSeconds(10))
						.Retry(5)
						.Catch<APIResponse<IList<VehicleModelModel>>, Exception>(_ => Observable.Return<APIResponse<IList<VehicleModelModel>>>(null));

					if (response == null || !response.Success || !response.HasResult())
					{
						success = false;
						return Enumerable.Empty<VehicleModelModel>().ToList();
					}

					// Of models sharing a name only the first is kept, so two "Civic" rows become
					// one. Only this deduplicated list is cached.
					return response.Result.DistinctBy(x => x.Name).ToList();
				}
			}, DateTimeOffset.Now.AddDays(7));

			if (!success)
			{
				await BlobCache.LocalMachine.Invalidate($"VehicleModelList_{vehicleMakeId}").GetAwaiter();
			}

			return cachedVehicleModels.Select(new VehicleModelModelToVehicleModel().Map).ToList();
		}
	}
}
