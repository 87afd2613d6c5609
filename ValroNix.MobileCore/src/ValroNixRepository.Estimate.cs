/*
 * Wraps the API client's estimate endpoints for the repository. Each method builds a client,
 * awaits one call, and turns the returned model into an EstimateItem view model or a bool. Most
 * calls run through an Rx pipeline that applies Caching.OperationTimeout and turns any exception
 * into an APIResponse carrying the request-canceled status, so failures come back as responses
 * instead of thrown errors. The update methods and GetEstimatesAsync share the local cache key
 * EstimateSummary_List-V-{vehicleId}. Updates invalidate it after a response with a result, so the
 * next list read goes back to the server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Akavache;
using AutoMapper;
using Humanizer;
using Newtonsoft.Json;
using ValroNix.API.Client;
using ValroNix.Common;

using ValroNix.Models;
using ValroNix.MobileCore.ViewModels.Vehicles;
using ValroNix.MobileCore.Maps.ModelToViewModel.Vehicles;
using ValroNix.MobileCore.Validation;

namespace ValroNix.MobileCore
{
	partial class ValroNixRepository
	{
		public async Task<bool> DeleteEstimateAsync(int vehicleId, int estimateId)
		{
			try
			{
				var apiClient = await this.BuildApiClientAsync();
                // Retry sits after Timeout, so a timed-out call is resubscribed as well as a
                // failed one. Retry(3) allows three attempts in total before Catch turns the last
                // error into a failure response.
                var response = await
                    Observable
                    .FromAsync(() => apiClient.DeleteEstimateAsync(vehicleId, estimateId))
                    .Timeout(Caching.OperationTimeout)
                    .Retry(3)
                    .Catch<APIResponse<bool>, Exception>(_ =>
                        Observable.Return(new APIResponse<bool>(WebExceptionStatus.RequestCanceled.ToString(), default(int))));
				// No Success check here: the caller receives whatever Result the response holds,
				// including a response built by Catch.
				return response.Result;
			}
			catch (Exception e)
			{
				throw;
			}
		}

		public async Task<EstimateItem> CreateEstimateAsync(
			int vehicleId,
			string nickname,
			int? kReference,
			string plateNumber,
			string state,
			string country,
			string condition,
			DateTime? projectedDeliveryDate,
			DateTime? repairStartDate,
			int? marketTypeId
		)
		{
			try
			{
				var apiClient = await this.BuildApiClientAsync();

				// This pipeline has no Retry, so a single timeout or failure goes straight to the
				// fallback response.
				var response = await
					Observable
					.FromAsync(() => apiClient.CreateEstimateAsync(
						vehicleId,
						nickname,
						kReference,
						plateNumber,
						state,
						country,
						condition,
						projectedDeliveryDate,
						repairStartDate,
						marketTypeId)
					)
					.Timeout(Caching.OperationTimeout)
					.Catch<APIResponse<EstimateItemModel>, Exception>(_ =>
						Observable.Return(
							new APIResponse<EstimateItemModel>(WebExceptionStatus.RequestCanceled.ToString()))
					);

				// Null covers three cases: a missing response, an unsuccessful one, and one
				// without a result. A response produced by Catch falls into one of these.
				if (response == null || !response.Success || !response.HasResult())
				{
					return null;
				}

				// Mapping uses the static AutoMapper configuration and runs on the thread pool.
				return await Task.Run(() => Mapper.Map<EstimateItem>(response.Result));
			}
			catch (Exception e)
			{
				throw;
			}
		}

		public async Task<EstimateItem> UpdateEstimateAsync(int vehicleId, int estimateId, EstimateItem item, CancellationToken cancellationToken = default(CancellationToken))
		{
			try
			{
				var apiClient = await this.BuildApiClientAsync(false);

				var response = await
					Observable
					.FromAsync(() => apiClient.UpdateEstimateAsync(vehicleId, estimateId, item, cancellationToken))
					.Timeout(Caching.OperationTimeout)
					.Catch<APIResponse<EstimateItemModel>, Exception>(_ =>
						Observable.Return(
							new APIResponse<EstimateItemModel>(WebExceptionStatus.RequestCanceled.ToString()))
					);

				// Only HasResult is checked here, not Success. On a null return, both cache
				// entries below are left untouched.
				if (response == null || !response.HasResult())
				{
					return null;
				}

				//INVALIDATE ESTIMATE SUMMARY CACHE
				await BlobCache.LocalMachine
					.Invalidate("EstimateSummary_List-V-{0}".FormatWith(vehicleId));

				//INVALIDATE REPAIR ORDER GROUPS CACHE
				await BlobCache.LocalMachine
					.Invalidate("RepairOperationGroups_List_{0}".FormatWith(estimateId));

				// Both invalidations finish before the item is mapped and returned. So once the
				// caller has it, the next GetEstimatesAsync for this vehicle fetches again instead
				// of reading an older summary list. For vehicleId 12 the cleared key is
				// EstimateSummary_List-V-12.
				return await Task.Run(() => Mapper.Map<EstimateItem>(response.Result));
			}
			catch (Exception e)
			{
				throw;
			}
		}

		/// <summary>
		/// This overload sends the validator object to the API. It maps the returned model with its
		/// own EstimateItemModelToEstimateItem instance rather than the static AutoMapper
		/// configuration.
		/// </summary>
		public async Task<EstimateItem> UpdateEstimateAsync(int vehicleId, int estimateId, EstimateItemValidator item, CancellationToken cancellationToken = default(CancellationToken))
		{
			try
			{
				var apiClient = await this.BuildApiClientAsync(false);
				var mapper = new EstimateItemModelToEstimateItem();

				var response = await
					Observable
						.FromAsync(() => apiClient.UpdateEstimateAsync(vehicleId, estimateId, item, cancellationToken))
						.Timeout(Caching.OperationTimeout)
						.Catch<APIResponse<EstimateItemModel>, Exception>(
							_ =>
								Observable.Return(
									new APIResponse<EstimateItemModel>(WebExceptionStatus.RequestCanceled.ToString()))
						);

				if (response == null || !response.HasResult())
				{
					return null;
				}

				//INVALIDATE ESTIMATE SUMMARY CACHE
				await BlobCache.LocalMachine
					.Invalidate("EstimateSummary_List-V-{0}".FormatWith(vehicleId));

				//INVALIDATE REPAIR ORDER GROUPS CACHE
				await BlobCache.LocalMachine
					.Invalidate("RepairOperationGroups_List_{0}".FormatWith(estimateId));

				return await Task.Run(() => mapper.Map(response.Result));
			}
			catch (HttpUnprocessableEntityException vex)
			{
				throw vex;
			}
			catch (Exception e)
			{
				throw;
			}
		}

		/// <summary>
		/// Same flow as UpdateEstimateAsync, but against the client's UpdateEstimateATMAsync
		/// endpoint, including both cache invalidations when a result comes back.
		/// </summary>
		public async Task<EstimateItem> UpdateEstimateATMAsync(int vehicleId, int estimateId, EstimateItem item, CancellationToken cancellationToken = default(CancellationToken))
		{
			try
			{
				var apiClient = await this.BuildApiClientAsync(false);

				var response = await
					Observable
					.FromAsync(() => apiClient.UpdateEstimateATMAsync(vehicleId, estimateId, item, cancellationToken))
					.Timeout(Caching.OperationTimeout)
					.Catch<APIResponse<EstimateItemModel>, Exception>(_ =>
						Observable.Return(
							new APIResponse<EstimateItemModel>(WebExceptionStatus.RequestCanceled.ToString()))
					);

				if (response == null || !response.HasResult())
				{
					return null;
				}

				//INVALIDATE ESTIMATE SUMMARY CACHE
				await BlobCache.LocalMachine
					.Invalidate("EstimateSummary_List-V-{0}".FormatWith(vehicleId));

				//INVALIDATE REPAIR ORDER GROUPS CACHE
				await BlobCache.LocalMachine
					.Invalidate("RepairOperationGroups_List_{0}".FormatWith(estimateId));

				return await Task.Run(() => Mapper.Map<EstimateItem>(response.Result));
			}
			catch (Exception e)
			{
				throw;
			}
		}

		/// <summary>
		/// Validator overload of the ATM update, mapping the result with an
		/// EstimateItemModelToEstimateItem instance.
		/// </summary>
		public async Task<EstimateItem> UpdateEstimateATMAsync(int vehicleId, int estimateId, EstimateItemValidator item, CancellationToken cancellationToken = default(CancellationToken))
		{
			try
			{
				var apiClient = await this.BuildApiClientAsync(false);
				var mapper = new EstimateItemModelToEstimateItem();

				var response = await
					Observable
						.FromAsync(() => apiClient.UpdateEstimateATMAsync(vehicleId, estimateId, item, cancellationToken))
						.Timeout(Caching.OperationTimeout)
						.Catch<APIResponse<EstimateItemModel>, Exception>(
							_ =>
								Observable.Return(
									new APIResponse<EstimateItemModel>(WebExceptionStatus.RequestCanceled.ToString()))
						);

				if (response == null || !response.HasResult())
				{
					return null;
				}

				//INVALIDATE ESTIMATE SUMMARY CACHE
				await BlobCache.LocalMachine
					.Invalidate("EstimateSummary_List-V-{0}".FormatWith(vehicleId));

				//INVALIDATE REPAIR ORDER GROUPS CACHE
				await BlobCache.LocalMachine
					.Invalidate("RepairOperationGroups_List_{0}".FormatWith(estimateId));

				return await Task.Run(() => mapper.Map(response.Result));
			}
			catch (HttpUnprocessableEntityException)
			{
				throw;
			}
			catch (Exception)
			{
				throw;
			}
		}

		public async Task<IEnumerable<EstimateItem>> GetEstimatesAsync(int vehicleId, CancellationToken cancellationToken = default(CancellationToken))
		{
			try
			{
				var apiClient = await this.BuildApiClientAsync();
				var mapper = new EstimateItemSummaryModelToEstimateItem();

				// This is the same key format the update methods invalidate; vehicleId 12 gives
				// EstimateSummary_List-V-12.
				var cacheKey = "EstimateSummary_List-V-{0}".FormatWith(vehicleId);
				// The absolute expiration is the current time, so a stored list is already expired
				// by the next read, and each call in practice fetches again.
				return await BlobCache
					.LocalMachine
					.GetOrFetchObject(
						cacheKey,
						async () =>
						{
							// This call has no timeout or fallback, so a failed or canceled
							// request propagates out of GetOrFetchObject and nothing is cached.
							var response = await apiClient.ListEstimatesAsync(vehicleId, cancellationToken);

							// Select is deferred: Task.Run only builds the query, and each summary
							// is mapped when the sequence is enumerated, such as when the cache
							// serializes it.
							return await Task.Run(() => response.Result.Select(mapper.Map));
						},
						DateTimeOffset.Now
					);
			}
			catch (Exception e)
			{
				throw;
			}
		}

		public async Task<EstimateItem> GetEstimateAsync(int estimateId, CancellationToken cancellationToken = default(CancellationToken))
		{
			try
			{
				var apiClient = await this.BuildApiClientAsync();
				// Direct call with no timeout, fallback or cache; the result model is mapped with
				// the static AutoMapper configuration.
				var response =  await apiClient.GetEstimateAsync(estimateId, cancellationToken);
				return AutoMapper.Mapper.Map<EstimateItem>(response.Result);

			}
			catch (Exception e)
			{
				throw;
			}
		}

		public async Task<EstimateItem> GetEstimateWithFullRepairOperationsAsync(int estimateId, CancellationToken cancellationToken = default(CancellationToken))
		{
			try
			{
				var apiClient = await this.BuildApiClientAsync();
				// Same shape as GetEstimateAsync, but against the endpoint that includes the full
				// repair operations; no cache is involved.
				var response =  await apiClient.GetEstimateWithFullRepairOperationsAsync(estimateId);
				return AutoMapper.Mapper.Map<EstimateItem>(response.Result);

			}
			catch (Exception)
			{
				throw;
			}
		}

		public async Task<bool> DeactivateCardAsync(int vehicleId, int estimateId, CancellationToken cancellationToken = default(CancellationToken))
		{
			try
			{
				var apiClient = await this.BuildApiClientAsync();
				// Timeout and fallback, but no Retry; the Result of the response is returned as
				// is.
				var response = await
					Observable.FromAsync(() => apiClient.DeactivateCardAsync(vehicleId, estimateId))
							  .Timeout(Caching.OperationTimeout)
							  .Catch<APIResponse<bool>, Exception>(_ =>
									Observable.Return(new APIResponse<bool>(WebExceptionStatus.RequestCanceled.ToString()))
							  );

				return response.Result;
			}
			catch (Exception e)
			{
				throw;
			}
		}

        public async Task<bool> CalculateAllEstimatedSOsAsync(int vehicleId,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            try
            {
                var apiClient = await this.BuildApiClientAsync();
                var response = await
                    Observable
                        .FromAsync(() => apiClient.CalculateAllEstimatedSOsAsync(vehicleId))
                        .Timeout(Caching.OperationTimeout)
                        .Catch<APIResponse<bool>, Exception>(_ =>
                            Observable.Return(new APIResponse<bool>(WebExceptionStatus.RequestCanceled.ToString())));

                // Returns Success rather than Result, so the outcome comes from the response's
                // success flag and not its payload.
                return response.Success;
            }
            catch (Exception e)
            {
                throw;
            }
        }
    }
}
