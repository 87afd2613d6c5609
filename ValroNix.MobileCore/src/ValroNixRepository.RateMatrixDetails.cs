/*
 * Loads the price, severity, size and add-on lists of one rate matrix through the local cache.
 * Each method calls GetOrFetchObject with a per-matrix key. On a miss, the fetch runs the API call
 * through Timeout, Retry(3) and a Catch that yields a failure response, then maps each model with
 * AutoMapper. A local success flag captured by the fetch lambda is cleared when the response has
 * no result. The empty sequence returned in that case is removed from the cache right after
 * GetOrFetchObject completes, so the next call fetches again instead of reading an empty list.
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
using ValroNix.API.Client;
using ValroNix.Common;
using ValroNix.Models;
using ValroNix.MobileCore.ViewModels.RateMatrix;

namespace ValroNix.MobileCore
{
	partial class ValroNixRepository
	{
		public async Task<IEnumerable<Price>> GetRateMatricesPricesAsync(int rateMatrixId, CancellationToken cancellationToken = default(CancellationToken))
		{
			try
			{
				var apiClient = await this.BuildApiClientAsync();
				// FormatWith fills in the id: for rateMatrixId 7 the key is
				// EstimateRateMatriciesPriceList_7.
				var cacheKey = "EstimateRateMatriciesPriceList_{0}".FormatWith(rateMatrixId);
				// Stays true on a cache hit, because the lambda that clears it only runs on a
				// miss.
				var success = true;
				var retval = await BlobCache.LocalMachine
					.GetOrFetchObject(
						cacheKey,
						async () =>
						{
							// Timeout comes before Retry, so timeouts are retried too. There are
							// three attempts in total before Catch supplies the failure response.
							var response =
								await
								Observable.FromAsync(() => apiClient.GetRateMatrixPricesAsync(rateMatrixId, cancellationToken))
										  .Timeout(Caching.OperationTimeout)
										  .Retry(3)
										  .Catch<APIResponse<IList<RateMatrixPriceModel>>, Exception>(_ =>
												Observable.Return(
													new APIResponse<IList<RateMatrixPriceModel>>(
														WebExceptionStatus.RequestCanceled.ToString()))
											  );

							if (response.HasResult())
							{
								// The Select is deferred, so each price is mapped when the
								// returned sequence is enumerated.
								return await Task.Run(() => response.Result.Select(c => Mapper.Map<Price>(c)));
							}

							success = false;
							return Enumerable.Empty<Price>();
						},
						DateTimeOffset.Now
					);

				// Runs after GetOrFetchObject has stored the value, removing the empty list left
				// by a fetch that got no result.
				if (!success)
				{
					await
					BlobCache.LocalMachine
							 .Invalidate(cacheKey);
				}

				return retval;
			}
			catch (Exception e)
			{
				throw;
			}
		}

		public async Task<IEnumerable<Severity>> GetRateMatricesSeveritiesAsync(int rateMatrixId, CancellationToken cancellationToken = default(CancellationToken))
		{
			try
			{
				var cacheKey = "EstimateRateMatriciesSeverityList_{0}".FormatWith(rateMatrixId);
				var success = true;
				var retval = await BlobCache.LocalMachine
					.GetOrFetchObject(
						cacheKey,
						async () =>
						{
							// Here the client is built inside the fetch, so a cache hit builds no
							// client at all.
							var apiClient = await this.BuildApiClientAsync();

							var result = await Observable.FromAsync(() => apiClient.GetRateMatrixSeveritiesAsync(rateMatrixId, cancellationToken))
								  .Timeout(Caching.OperationTimeout)
								  .Retry(3)
								  .Catch<APIResponse<IList<RateMatrixSeverityModel>>, Exception>(_ =>
										Observable.Return(
											new APIResponse<IList<RateMatrixSeverityModel>>(
												WebExceptionStatus.RequestCanceled.ToString()))
								  );

							if (result.HasResult())
							{
								return await Task.Run(() => result.Result.Select(c => Mapper.Map<Severity>(c)));
							}

							success = false;
							return Enumerable.Empty<Severity>();
						},
						DateTimeOffset.Now
					);

				if (!success)
				{
					await
					BlobCache.LocalMachine
							 .Invalidate(cacheKey);
				}

				return retval;
			}
			catch (Exception e)
			{
				throw;
			}
		}

		public async Task<IEnumerable<Size>> GetRateMatricesSizesAsync(int rateMatrixId, CancellationToken cancellationToken = default(CancellationToken))
		{
			try
			{
				var apiClient = await this.BuildApiClientAsync();

				var cacheKey = "EstimateRateMatrixSizesSizeList_{0}".FormatWith(rateMatrixId);
				var success = true;
				var retval = await BlobCache.LocalMachine
					.GetOrFetchObject(
						cacheKey,
						async () =>
						{
							var result =
								await
								Observable.FromAsync(() => apiClient.GetRateMatrixSizesAsync(rateMatrixId, cancellationToken))
										  .Timeout(Caching.OperationTimeout)
										  .Retry(3)
										  .Catch<APIResponse<IList<RateMatrixSizeModel>>, Exception>(_ =>
												Observable.Return(
													new APIResponse<IList<RateMatrixSizeModel>>(
														WebExceptionStatus.RequestCanceled.ToString()))
											  );

							if (result.HasResult())
							{
								// Same pattern as prices: the mapping is deferred until the
								// sequence is enumerated.
								return await Task.Run(() => result.Result.Select(c => Mapper.Map<Size>(c)));
							}

							success = false;
							return Enumerable.Empty<Size>();
						},
						DateTimeOffset.Now
					);

				if (!success)
				{
					await
					BlobCache.LocalMachine
							 .Invalidate(cacheKey);
				}

				return retval;
			}
			catch (Exception e)
			{
				throw;
			}
		}

		public async Task<IEnumerable<AddOn>> GetRateMatricesAddOnsAsync(int rateMatrixId, CancellationToken cancellationToken = default(CancellationToken))
		{
			// This method has no try block, so errors from the cache or the fetch reach the caller
			// directly.
			var cacheKey = "AddOnRateMatriciesAddOnList_{0}".FormatWith(rateMatrixId);
			var success = true;
			// Unlike the other three lookups, the expiration comes from
			// Constants.Caching.CacheTimeSpanWeekLong rather than the current time. So a fetched
			// add-on list can be served from cache on later calls for as long as that value
			// allows.
			var retval = await BlobCache.LocalMachine
				.GetOrFetchObject(
					cacheKey,
					async () =>
					{
						var apiClient = await this.BuildApiClientAsync();

						var response =
							await
							Observable.FromAsync(() => apiClient.GetRateMatrixAddOns(rateMatrixId, cancellationToken))
									  .Timeout(Caching.OperationTimeout)
									  .Retry(3)
									  .Catch<APIResponse<IList<RateMatrixAddOnModel>>, Exception>(_ =>
											Observable.Return(
												new APIResponse<IList<RateMatrixAddOnModel>>(
													WebExceptionStatus.RequestCanceled.ToString()))
										  );

						if (response.HasResult())
						{
							// ConfigureAwait(false) lets the rest of the fetch continue without
							// returning to the captured context.
							var list = await
								Task.Run(() => response.Result.Select(Mapper.Map<AddOn>)).ConfigureAwait(false);
							return list;
						}

						success = false;
						return Enumerable.Empty<AddOn>();
					},
					Constants.Caching.CacheTimeSpanWeekLong
				);

			// An empty list cached after a failed fetch would otherwise persist for the whole
			// expiration span, so it is removed here.
			if (!success)
			{
				await
				BlobCache.LocalMachine
						 .Invalidate(cacheKey);
			}

			return retval;
		}
	}
}
