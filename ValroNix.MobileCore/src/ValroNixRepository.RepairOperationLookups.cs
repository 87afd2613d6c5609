/*
 * Fetches repair operations, rate matrix lookups, panel parts and vehicle colors from the API and
 * turns them into view models, and also saves sublet line items. Each public method builds a
 * client with BuildApiClientAsync(false), awaits one API call, converts the result, and disposes
 * the client when its using block ends. A null, unsuccessful or empty response never throws here.
 * Single-item loaders return either null or a new empty object, and list loaders return an empty
 * sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using AutoMapper;
using ValroNix.Models;
using ValroNix.API.Client;
using ValroNix.MobileCore.Constants;
using ValroNix.MobileCore.ViewModels.Estimates;
using ValroNix.MobileCore.ViewModels.RateMatrix;
using ValroNix.MobileCore.ViewModels.RepairOperation;
using ValroNix.MobileCore.ViewModels.Vehicles;
using Action = System.Action;
using AddOn = ValroNix.MobileCore.ViewModels.RateMatrix.AddOn;

namespace ValroNix.MobileCore
{
	public partial class ValroNixRepository
	{

		#region Repair Operations

		/// <summary>
		/// Returns null, not an empty item, when the response is missing, unsuccessful or has no
		/// result, so callers must check for null before reading it.
		/// </summary>
		public async Task<SUBLItem> LoadCurrentSUBLItemAsync(int estimateId, int estimateItemId, int repairOperationSublId, CancellationToken cancellationToken)
		{
			using (var apiClient = await BuildApiClientAsync(false).ConfigureAwait(false))
			{
				var response = await apiClient.GetRepairOperationSUBLItemCurrent(estimateId, estimateItemId, repairOperationSublId, cancellationToken).ConfigureAwait(false);
				if (response == null || !response.Success || !response.HasResult())
				{
					return null;
				}

				// AutoMapper converts the API model into the SUBLItem view model, so a map between
				// these two types must be configured.
				return Mapper.Map<SUBLItem>(response.Result);
			}
		}

		public async Task<SUBLItem> AddSUBLItemAsync(int estimateId, int estimateItemId, int repairOperationSublId, SUBLItem viewModel, CancellationToken cancellationToken)
		{
			// The view model is mapped before the client is built, so a mapping exception surfaces
			// before any request is sent.
			var model = Mapper.Map<RepairOperationSUBLItemModel>(viewModel);

			using (var apiClient = await BuildApiClientAsync(false).ConfigureAwait(false))
			{
				// This always calls the add endpoint, even when the view model already carries an
				// id; UpsertSUBLItemAsync is the method that chooses between add and update.
				var response = await apiClient.AddRepairOperationSUBLItem(estimateId, estimateItemId, repairOperationSublId, model, cancellationToken).ConfigureAwait(false);
				if (response == null || !response.Success || !response.HasResult())
				{
					return null;
				}

				return Mapper.Map<SUBLItem>(response.Result);
			}
		}

		public async Task<SUBLItem> UpsertSUBLItemAsync(int estimateId, int estimateItemId, int sublId, SUBLItem viewModel, CancellationToken cancellationToken)
		{
			using (var apiClient = await BuildApiClientAsync(false).ConfigureAwait(false))
			{
				var model = Mapper.Map<RepairOperationSUBLItemModel>(viewModel);
				// The sublId argument replaces whatever RepairOperationSUBLId the mapping
				// produced, so the item is attached to the sublet named in the request path.
				model.RepairOperationSUBLId = sublId;

				APIResponse<RepairOperationSUBLItemModel> response;
				// An id above zero marks an existing item to update; zero or below sends it to the
				// add endpoint. For example, Id 42 goes to UpdateRepairOperationSUBLItem and Id 0
				// goes to AddRepairOperationSUBLItem.
				if (model.Id > 0)
				{
					response = await apiClient.UpdateRepairOperationSUBLItem(estimateId, estimateItemId, sublId, model, cancellationToken).ConfigureAwait(false);
				}
				else
				{
					response = await apiClient.AddRepairOperationSUBLItem(estimateId, estimateItemId, sublId, model, cancellationToken).ConfigureAwait(false);
				}

				// This gate uses SuccessfulWithResult instead of the Success and HasResult pair
				// used elsewhere in this file; a failure still returns null.
				if (response == null || !response.SuccessfulWithResult())
				{
					return null;
				}

				var result = response.Result;
				// The result is copied by hand rather than through Mapper. Quantity is set to 1
				// whatever the server returned, and any field not listed keeps its default value.
				return new SUBLItem
				    {
				        Id = result.Id,
				        Description = result.Description,
				        Price = result.Price,
				        LaborHours = result.LaborHours,
				        Quantity = 1,
				        Supplement = result.Supplement,
				        TotalPrice = result.TotalPrice
				    };
			}
		}

        public async Task<IEnumerable<AddOn>> LoadAddOnRateMatricies(int rateMatrixId, CancellationToken cancellationToken)
		{
			using (var apiClient = await BuildApiClientAsync(false).ConfigureAwait(false))
			{
				var response = await apiClient.GetRateMatrixAddOns(rateMatrixId, cancellationToken).ConfigureAwait(false);
				if (response == null || !response.Success || !response.HasResult())
				{
					return Enumerable.Empty<AddOn>();
				}

				// Select is lazy, so each AddOn is constructed only when the caller enumerates the
				// sequence. That happens after the client is disposed, which works because the
				// response data is already in memory.
				return await Task.Run(() => response.Result.Select(x => new AddOn(x))).ConfigureAwait(false);
			}
		}

        public async Task<IEnumerable<Severity>> LoadSeverityRateMatricies(int rateMatrixId, CancellationToken cancellationToken)
		{
			using (var apiClient = await BuildApiClientAsync(false).ConfigureAwait(false))
			{
				var response = await apiClient.GetRateMatrixSeverities(rateMatrixId, cancellationToken).ConfigureAwait(false);
				if (response == null || !response.Success || !response.HasResult())
				{
					return Enumerable.Empty<Severity>();
				}

				// Same pattern as the add-on loader: an empty sequence on failure, and each
				// Severity is built lazily from the response during enumeration.
				return await Task.Run(() => response.Result.Select(x => new Severity(x))).ConfigureAwait(false);
			}
		}

        public async Task<IEnumerable<Size>> LoadSizeRateMatricies(int rateMatrixId, CancellationToken cancellationToken)
		{
			using (var apiClient = await BuildApiClientAsync(false).ConfigureAwait(false))
			{
				var response = await apiClient.GetRateMatrixSizes(rateMatrixId, cancellationToken).ConfigureAwait(false);
				if (response == null || !response.Success || !response.HasResult())
				{
					return Enumerable.Empty<Size>();
				}

				// Sizes follow the same lazy projection, so the Size constructor runs each time
				// the returned sequence is enumerated.
				return await Task.Run(() => response.Result.Select(x => new Size(x))).ConfigureAwait(false);
			}
		}

        public async Task<IEnumerable<Price>> LoadPriceRateMatricies(int rateMatrixId, int panelId, CancellationToken cancellationToken)
		{
			using (var apiClient = await BuildApiClientAsync(false).ConfigureAwait(false))
			{
				// Prices depend on both the rate matrix and the panel, so panelId is passed
				// straight through to the API call.
				var response = await apiClient.GetRateMatrixPrices(rateMatrixId, panelId, cancellationToken).ConfigureAwait(false);
				if (response == null || !response.Success || !response.HasResult())
				{
					return Enumerable.Empty<Price>();
				}

				return await Task.Run(() => response.Result.Select(x => new Price(x))).ConfigureAwait(false);
			}
		}

        public async Task<IEnumerable<Part>> LoadPanelParts(int panelId, CancellationToken cancellationToken)
		{
			using (var apiClient = await BuildApiClientAsync(false).ConfigureAwait(false))
			{
				var response = await apiClient.GetPanelParts(panelId, cancellationToken).ConfigureAwait(false);
				if (response == null || !response.Success || !response.HasResult())
				{
					return Enumerable.Empty<Part>();
				}

				// Each Part is created from the panel's parts response when enumerated; a failed
				// call gives an empty sequence rather than null.
				return await Task.Run(() => response.Result.Select(x => new Part(x))).ConfigureAwait(false);
			}
		}

		public async Task<Add> LoadAddRepairOperation(int estimateId, int estimateItemId, int repairOperationAddId, CancellationToken cancellationToken)
		{
			using (var apiClient = await BuildApiClientAsync(false).ConfigureAwait(false))
			{
				var response = await apiClient.GetRepairOperationAdd(estimateId, estimateItemId, repairOperationAddId, cancellationToken).ConfigureAwait(false);
				if (response == null || !response.Success || !response.HasResult())
				{
					// On failure a new Add built with its parameterless constructor is returned,
					// so callers cannot detect a failed load by checking for null.
					return new Add();
				}

				// The Add constructor that takes the API result does the conversion, and Task.Run
				// moves that construction onto the thread pool.
				return await Task.Run(() => new Add(response.Result)).ConfigureAwait(false);
			}
		}

		public async Task<RENTAREL> LoadRENTARELRepairOperation(int estimateId, int estimateItemId, int repairOperationRentarelId, CancellationToken cancellationToken)
		{
			using (var apiClient = await BuildApiClientAsync(false).ConfigureAwait(false))
			{
				var response = await apiClient.GetRepairOperationRENTAREL(estimateId, estimateItemId, repairOperationRentarelId, cancellationToken).ConfigureAwait(false);
				if (response == null || !response.Success || !response.HasResult())
				{
					// RENTAREL shares the Add fallback: an empty object rather than null when the
					// response is unusable.
					return new RENTAREL();
				}

				return await Task.Run(() => new RENTAREL(response.Result)).ConfigureAwait(false);
			}
		}

		/// <summary>
		/// Like the Add and RENTAREL loaders, this falls back to a new empty REPL instead of null.
		/// </summary>
		public async Task<REPL> LoadREPLRepairOperation(int estimateId, int estimateItemId, int repairOperationReplId, CancellationToken cancellationToken)
		{
			using (var apiClient = await BuildApiClientAsync(false).ConfigureAwait(false))
			{
				var response = await apiClient.GetRepairOperationREPL(estimateId, estimateItemId, repairOperationReplId, cancellationToken).ConfigureAwait(false);
				if (response == null || !response.Success || !response.HasResult())
				{
					return new REPL();
				}

				return await Task.Run(() => new REPL(response.Result)).ConfigureAwait(false);
			}
		}

		/// <summary>
		/// Among the single-operation loaders here, only this one returns null on failure, so
		/// callers must handle null for RI.
		/// </summary>
		public async Task<RI> LoadRIRepairOperation(int estimateId, int estimateItemId, int repairOperationRiId, CancellationToken cancellationToken)
		{
			using (var apiClient = await BuildApiClientAsync(false).ConfigureAwait(false))
			{
				var response = await apiClient.GetRepairOperationRI(estimateId, estimateItemId, repairOperationRiId, cancellationToken).ConfigureAwait(false);
				if (response == null || !response.Success || !response.HasResult())
				{
					return null;
				}

				// The RI constructor converts the API result on a thread-pool thread, matching the
				// other operation loaders.
				return await Task.Run(() => new RI(response.Result)).ConfigureAwait(false);
			}
		}

		public async Task<SUBL> LoadSUBLRepairOperation(int estimateId, int estimateItemId, int repairOperationSublId, CancellationToken cancellationToken)
		{
			using (var apiClient = await BuildApiClientAsync(false).ConfigureAwait(false))
			{
				var response = await apiClient.GetRepairOperationSUBL(estimateId, estimateItemId, repairOperationSublId, cancellationToken).ConfigureAwait(false);
				if (response == null || !response.Success || !response.HasResult())
				{
					// SUBL falls back to an empty object, like Add, RENTAREL and REPL.
					return new SUBL();
				}

				// The SUBL constructor builds the view model from the response result; the
				// SUBLItem methods above handle its individual line items.
				return await Task.Run(() => new SUBL(response.Result)).ConfigureAwait(false);
			}
		}

		#endregion

        #region Vehicles

        public async Task<IEnumerable<VehicleColor>> LoadVehicleColors(CancellationToken cancellationToken)
        {
            using (var apiClient = await BuildApiClientAsync(false).ConfigureAwait(false))
            {
                // Colors take no id or filter, so every call requests the full list from the API.
                var response = await apiClient.GetVehicleColors(cancellationToken).ConfigureAwait(false);
                if (response == null || !response.Success || !response.HasResult())
                {
                    return Enumerable.Empty<VehicleColor>();
                }

                // As with the rate matrix lists, each VehicleColor is constructed lazily when the
                // caller enumerates, and an unusable response yields an empty sequence.
                return await Task.Run(() => response.Result.Select(x => new VehicleColor(x))).ConfigureAwait(false);
            }
        }

        #endregion

		public async Task LogInformationAsync(string log)
		{
			await Task.Run(() => { });
		}

		private async Task LogApiExceptionsAsync<T>(APIResponse<T> apiResponse)
		{
			if (apiResponse.Success == false)
			{
				await Task.Run(() => { });
			}
		}

	}
}
