/*
 * Wraps the API client's repair operation endpoints for one estimate: RI and REPL part lists,
 * external EAPL parts, the external pricing sync, and creation of single or batched operations.
 * Single-item reads, the sync and the create calls run through Timeout and a Catch that turns any
 * exception into a request-canceled APIResponse. They then map the result with AutoMapper or
 * return its bool. The RI and REPL list reads go through the local cache with a per-estimate key.
 * On a miss they send a pricing sync, then read the operation, and on failure throw
 * HttpServiceUnavailableException with a status taken from the error code. GetEAPLItemsAsync
 * instead parses raw JSON and builds REPLItem objects itself.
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
using ValroNix.MobileCore.ViewModels.RepairOperation;

namespace ValroNix.MobileCore
{
	partial class ValroNixRepository
	{
        /// <summary>
        /// Timeout and fallback without Retry; returns the Result of the response.
        /// </summary>
        public async Task<bool> SyncExternalPricingAsync(int estimateId, CancellationToken cancellationToken = default(CancellationToken))
        {
            try
            {
                var apiClient = await this.BuildApiClientAsync();
                var response = await
                    Observable
                        .FromAsync(() => apiClient.SyncExternalPricingAsync(estimateId, cancellationToken))
                        .Timeout(Caching.OperationTimeout)
                        .Catch<APIResponse<bool>, Exception>(_ =>
                            Observable.Return(new APIResponse<bool>(WebExceptionStatus.RequestCanceled.ToString())));

                return response.Result;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

		public async Task<RIItem> GetRIItemAsync(int estimateId, int riItemId, CancellationToken cancellationToken = default(CancellationToken))
		{
			try
			{
				var apiClient = await this.BuildApiClientAsync();
			    // The whole RI operation of the estimate is fetched; the requested part is then
			    // picked out locally by id.
			    var response =
			        await
			        Observable.FromAsync(() => apiClient.GetRIOperationAsync(estimateId, cancellationToken))
			                  .Timeout(Caching.OperationTimeout)
			                  .Catch<APIResponse<RepairOperationRIModel>, Exception>(_ =>
			                         Observable.Return(
			                             new APIResponse<RepairOperationRIModel>(
			                                 WebExceptionStatus.RequestCanceled.ToString()))
			                     );

			    // Takes the first part whose Id equals riItemId; with no match, FirstOrDefault
			    // hands null to the mapper.
			    return await Task.Run(() =>
			        Mapper.Map<RIItem>(
			            response.Result.Parts.FirstOrDefault(x => x.Id.Equals(riItemId))
			            ));
			}
			catch (Exception e)
			{
				throw;
			}
		}

        public async Task<IEnumerable<RIItem>> GetRIItemsAsync(int estimateId, bool forceRefresh, CancellationToken cancellationToken = default(CancellationToken))
		{
			try
			{
				var apiClient = await this.BuildApiClientAsync();

				// For estimateId 5 the key is RepairOperationRIs_List_5.
				var cacheKey = "RepairOperationRIs_List_{0}".FormatWith(estimateId);

				return await
					BlobCache.LocalMachine
						.GetOrFetchObject(
							cacheKey,
							async () =>
							{
                                // The pricing sync request is sent and awaited before the RI
                                // operation is read, so the read follows it on the server.
                                var ripart = await apiClient.SyncExternalPricingAsync(estimateId, cancellationToken);
								var response = await apiClient.GetRIOperationAsync(estimateId, cancellationToken);

								// Throwing inside the fetch makes GetOrFetchObject propagate the
								// error, so a failed read leaves nothing cached.
								if (!response.Success)
								{
									// ErrorCode becomes the status when it parses as an integer;
									// for example, "404" gives 404. A null or non-numeric code
									// gives 503 (ServiceUnavailable).
									var status =
										(Int32.TryParse(response.ErrorCode, out var statusCode))
										? statusCode
										: (int)HttpStatusCode.ServiceUnavailable;

									var content = HttpServiceUnavailableException.DefaultContent;

									throw new HttpServiceUnavailableException(status, content);
								}
								else
								{
									// Select is deferred, so each part is mapped when the cached
									// sequence is enumerated.
									return await Task.Run(() => response.Result.Parts
										.Select(Mapper.Map<RIItem>));
								}
							},
							DateTimeOffset.Now,
                            true
						);
			}
			catch (Exception e)
			{
				throw;
			}
		}

		public async Task<REPLItem> GetREPLItemAsync(int estimateId, int replItemId, CancellationToken cancellationToken = default(CancellationToken))
		{
			try
			{
				var apiClient = await this.BuildApiClientAsync();
				// The whole REPL operation is fetched, and the part is selected by id below.
				var response =
					 await
					 Observable.FromAsync(() => apiClient.GetREPLOperationAsync(estimateId, cancellationToken))
							   .Timeout(Caching.OperationTimeout)
							   .Catch<APIResponse<RepairOperationREPLModel>, Exception>(_ =>
									  Observable.Return(
										  new APIResponse<RepairOperationREPLModel>(
											  WebExceptionStatus.RequestCanceled.ToString()))
								  );

				// With no part matching replItemId, FirstOrDefault passes null to the mapper.
				return await Task.Run(() =>
					Mapper.Map<REPLItem>(
						response.Result.Parts.FirstOrDefault(x => x.Id.Equals(replItemId))
						));
			}
			catch (Exception e)
			{
				throw;
			}
		}

		public async Task<IEnumerable<REPLItem>> GetREPLItemsAsync(int estimateId, CancellationToken cancellationToken = default(CancellationToken))
		{
            try
            {
                var apiClient = await this.BuildApiClientAsync();

                // For estimateId 5 the key is RepairOperationREPLs_List_5.
                var cacheKey = "RepairOperationREPLs_List_{0}".FormatWith(estimateId);

                return await
                    BlobCache.LocalMachine
                        .GetOrFetchObject(
                            cacheKey,
                            async () =>
                            {
                                // As with RI items, the sync is awaited before the REPL operation
                                // is read.
                                var repl = await apiClient.SyncExternalPricingAsync(estimateId, cancellationToken);
                                var response = await apiClient.GetREPLOperationAsync(estimateId, cancellationToken);

                                if (!response.Success)
                                {
                                    // Same status rule as GetRIItemsAsync: a numeric ErrorCode is
                                    // used as is, anything else becomes 503.
                                    var status =
                                        (Int32.TryParse(response.ErrorCode, out var statusCode))
                                        ? statusCode
                                        : (int)HttpStatusCode.ServiceUnavailable;

                                    var content = HttpServiceUnavailableException.DefaultContent;

                                    throw new HttpServiceUnavailableException(status, content);
                                }
                                else
                                {
                                    return await Task.Run(() => response.Result.Parts
                                        .Select(Mapper.Map<REPLItem>));
                                }
                            },
                            DateTimeOffset.Now,
                            true
                        );
            }
            catch (Exception e)
            {
                throw;
            }
		}

		public async Task<IEnumerable<REPLItem>> GetEAPLItemsAsync(int estimateId, CancellationToken cancellationToken = default(CancellationToken))
		{
			try
			{
				var apiClient = await this.BuildApiClientAsync();
				// This endpoint returns raw JSON text rather than an APIResponse; it is
				// deserialized on the thread pool.
				var content =  await apiClient.GetEAPLOperationAsync(estimateId, cancellationToken);

				var result = await Task.Run(() => JsonConvert.DeserializeObject<ExternalPartsResponseModel>(content));

				// ToList runs inside Task.Run, so the whole projection happens on the thread pool
				// rather than on later enumeration.
				return await Task.Run(() => result.Parts
					.Select(x =>
					{
						// Description is split at its first semicolon. For example, "Bumper; Front
						// cover" gives Name "Bumper" and Description "Front cover" after trimming.
						var delimeter = x.Description.IndexOf(';');

						var name = default(String);
						var description = default(String);

						// Index 0 (a leading semicolon) and -1 (no semicolon) both take the else
						// branch, so both fields get the whole text.
						if (delimeter > 0)
						{
							name = x.Description.Substring(0, delimeter);
							description = x.Description.Substring(delimeter + 1);
						}
						else
						{
							name = x.Description;
							description = x.Description;
						}

						// Price comes from KeyList, and labor hours from BodyLabor and PaintLabor.
						// Each row counts as one unit, and a null PartType is passed on as an
						// empty string.
						return new REPLItem
						{
							Name = name.Trim(),
							Description = description.Trim(),
							Price = x.KeyList,
							LaborHours = x.BodyLabor,
							PaintLaborHours = x.PaintLabor,
							Quantity = 1,
							KeyPartNumber = x.KeyPartNumber,
							PartType = RepairOperationREPLPartModel.GetRentarelInternalPartType(x.PartType ?? String.Empty),
							RepairLabor = x.RepairLabor
						};
					})
					.ToList());
			}
			catch (Exception e)
			{
				throw;
			}
		}

		public async Task<Add> CreateRIOperationAsync(int estimateId, RIAdd part, CancellationToken cancellationToken = default(CancellationToken))
		{
			try
			{
				var apiClient = await this.BuildApiClientAsync();
				// No Retry here: a timeout or error yields the request-canceled response, whose
				// Result is mapped like any other.
				var response = await
					Observable.FromAsync(() => apiClient.CreateRIOperationAsync(estimateId, part, cancellationToken))
							  .Timeout(Caching.OperationTimeout)
							  .Catch<APIResponse<RepairOperationAddModel>, Exception>(_ =>
									Observable.Return(
										new APIResponse<RepairOperationAddModel>(WebExceptionStatus.RequestCanceled.ToString()))
							  );

				return await Task.Run(() => Mapper.Map<Add>(response.Result));
			}
			catch (Exception e)
			{
				throw;
			}
		}

		public async Task<Add> CreateREPLOperationAsync(int estimateId, REPLAdd part, CancellationToken cancellationToken = default(CancellationToken))
		{
			try
			{
				var apiClient = await this.BuildApiClientAsync();
				// Same pipeline as the RI create, against the REPL endpoint.
				var response = await
					Observable.FromAsync(() => apiClient.CreateREPLOperationAsync(estimateId, part, cancellationToken))
							  .Timeout(Caching.OperationTimeout)
							  .Catch<APIResponse<RepairOperationAddModel>, Exception>(_ =>
									Observable.Return(
										new APIResponse<RepairOperationAddModel>(WebExceptionStatus.RequestCanceled.ToString()))
							  );

				return await Task.Run(() => Mapper.Map<Add>(response.Result));
			}
			catch (Exception e)
			{
				throw;
			}
		}

		public async Task<Add> CreateLinkedRepairOperationAsync(int estimateId, LinkedRepairOperationAdd part, CancellationToken cancellationToken = default(CancellationToken))
		{
			try
			{
				var apiClient = await this.BuildApiClientAsync();
				// Same pipeline, against the linked repair operation endpoint.
				var response = await
					Observable.FromAsync(() => apiClient.CreateLinkedRepairOperationAsync(estimateId, part, cancellationToken))
							  .Timeout(Caching.OperationTimeout)
							  .Catch<APIResponse<RepairOperationAddModel>, Exception>(_ =>
									Observable.Return(
										new APIResponse<RepairOperationAddModel>(WebExceptionStatus.RequestCanceled.ToString()))
							  );

				return await Task.Run(() => Mapper.Map<Add>(response.Result));
			}
			catch (Exception e)
			{
				throw;
			}
		}

		public async Task<bool> CreateRIOperationsAsync(int estimateId, ROAsyncRequest part, CancellationToken cancellationToken = default(CancellationToken))
		{
			try
			{
				var apiClient = await this.BuildApiClientAsync();

				// Batch variant: sends an ROAsyncRequest through the client's
				// CreateRIOperationAsync overload and returns the bool Result instead of a mapped
				// Add.
				var response = await
					Observable.FromAsync(() =>
						apiClient.CreateRIOperationAsync(estimateId, part, cancellationToken))
							  .Timeout(Caching.OperationTimeout)
							  .Catch<APIResponse<bool>, Exception>(_ =>
									Observable.Return(
										new APIResponse<bool>(WebExceptionStatus.RequestCanceled.ToString()))
							  );

				return response.Result;
			}
			catch (Exception e)
			{
				throw;
			}
		}

		public async Task<bool> CreateREPLOperationsAsync(int estimateId, ROAsyncRequest part, CancellationToken cancellationToken = default(CancellationToken))
		{
			try
			{
				var apiClient = await this.BuildApiClientAsync();

				// Batch REPL variant: returns the bool Result of the ROAsyncRequest call.
				var response = await
					Observable.FromAsync(() =>
						apiClient.CreateREPLOperationAsync(estimateId, part, cancellationToken))
							  .Timeout(Caching.OperationTimeout)
							  .Catch<APIResponse<bool>, Exception>(_ =>
									Observable.Return(
										new APIResponse<bool>(WebExceptionStatus.RequestCanceled.ToString()))
							  );

				return response.Result;
			}
			catch (Exception e)
			{
				throw;
			}
		}

		public async Task<bool> CreateLinkedRepairOperationsAsync(int estimateId, LinkedRepairOperationAdd part, CancellationToken cancellationToken = default(CancellationToken))
		{
			try
			{
				var apiClient = await this.BuildApiClientAsync();

				// Returns the bool Result rather than a mapped Add, even though it takes the same
				// LinkedRepairOperationAdd as the single create.
				var response = await
					Observable.FromAsync(() =>
						apiClient.CreateLinkedRepairOperationAsync(estimateId, part, cancellationToken))
							  .Timeout(Caching.OperationTimeout)
							  .Catch<APIResponse<bool>, Exception>(_ =>
									Observable.Return(
										new APIResponse<bool>(WebExceptionStatus.RequestCanceled.ToString()))
							  );

				return response.Result;
			}
			catch (Exception e)
			{
				throw;
			}
		}
	}
}
