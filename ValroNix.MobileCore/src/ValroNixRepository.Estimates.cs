/*
 * Wraps the server's estimate endpoints for the mobile layer. Each method opens a client with
 * BuildApiClientAsync(false) and disposes it through using, then makes one API call and checks the
 * response's Success flag and, in most methods, HasResult. Results are converted on a thread-pool
 * task, either with a hand-written mapper class or with the static AutoMapper configuration.
 * Failure is reported by returning null, an empty list or false rather than by throwing; the one
 * exception is SaveEstimateSettingsAsync, which rejects a missing identifier.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;

using ValroNix.API.Client;
using ValroNix.MobileCore.Exceptions;

using VmModels = ValroNix.MobileCore.ViewModels;
using Maps = ValroNix.MobileCore.Maps;
using Values = ValroNix.MobileCore.Values;
using EstimateModel = ValroNix.Models.EstimateModel;
using EstimateSummaryModel = ValroNix.Models.EstimateSummaryModel;
using EstimateSettingsModel = ValroNix.Models.EstimateSettingsModel;
using MapperEstimate = ValroNix.MobileCore.Maps.ViewModelToModel.Estimates;
using MapperEstimateSummary = ValroNix.MobileCore.Maps.ModelToViewModel.Estimates;

using System.Linq;
using ValroNix.Models;

namespace ValroNix.MobileCore
{
	public partial class ValroNixRepository
	{
		/// <summary>
		/// Returns null, not an empty list, when the response is missing, unsuccessful or has no
		/// result, so callers must tell "no data" apart from "no estimates".
		/// </summary>
		public async Task<IList<VmModels.Estimates.Estimate>> LoadEstimatesByQuote (int quoteId, CancellationToken cancellationToken = default(CancellationToken))
		{
			using (var apiClient = await this.BuildApiClientAsync (false).ConfigureAwait (false)) {
				var response = await apiClient.GetEstimatesByQuote (quoteId, cancellationToken).ConfigureAwait (false);
				if (response == null || !response.Success || !response.HasResult ()) {
					return null;
				}

				var mapper = new Maps.ModelToViewModel.Estimates.EstimateSummaryModelToEstimate ();
				// ToList forces every item to be mapped inside the background task instead of
				// lazily on the caller's thread; a token already cancelled before the task starts
				// cancels it.
				return await Task.Run (() => response.Result.Select (i => mapper.Map (i)).ToList (), cancellationToken)
								.ConfigureAwait (false);
			}
		}

		/// <summary>
		/// Unlike LoadEstimatesByQuote, failure here yields an empty list, so callers never see
		/// null from this method.
		/// </summary>
		public async Task<IList<VmModels.Account>> LoadDistinctEstimators (CancellationToken cancellationToken = default (CancellationToken))
		{
			using (var apiClient = await this.BuildApiClientAsync (false).ConfigureAwait (false)) {
				var response = await apiClient.GetDistinctEstimators (cancellationToken).ConfigureAwait (false);
				if (response == null || !response.Success || !response.HasResult ()) {
					return Enumerable.Empty <VmModels.Account> ().ToList ();
				}

				// Copies each account property by hand, so a property added to the account model
				// is not carried over until it is listed here.
				return await Task.Run (() => response.Result.Select (r => new VmModels.Account {
					AccountId = r.AccountId,
					DefaultIndex = r.DefaultIndex,
					DisplayName = r.DisplayName,
					FirstName = r.FirstName,
					GeneralInfo = r.GeneralInfo,
					LanguageLCID = r.LanguageLCID,
					LastName = r.LastName,
					MaskedPassword = r.MaskedPassword,
					Prefix = r.Prefix,
					Status = r.Status,
					Suffix = r.Suffix,
					UserName = r.UserName,
				}).ToList (), cancellationToken).ConfigureAwait (false);
			}
		}

		/// <summary>
		/// Chooses between creating and updating from the Id of the mapped model; both branches
		/// convert the server's reply with the same summary-to-estimate mapper.
		/// </summary>
		public async Task<VmModels.Estimates.Estimate> SaveEstimateAsync (VmModels.Estimates.Estimate estimate, CancellationToken cancellationToken)
		{
			using (var apiClient = await this.BuildApiClientAsync (false).ConfigureAwait (false)) {
				var mapper = new ValroNix.MobileCore.Maps.ViewModelToModel.Estimates.EstimateToEstimateModel ();
				var mapped = await Task.Run (() => mapper.Map (estimate), cancellationToken).ConfigureAwait (false);
				// An Id of 0 marks an unsaved estimate: Id 0 goes to AddEstimate, while Id 42 goes
				// to UpdateEstimate.
				if (mapped.Id == 0) {
					var added = await apiClient.AddEstimate (mapped, cancellationToken).ConfigureAwait (false);
					if (added.Success && added.Result != null) {
						var vmMapper = new Maps.ModelToViewModel.Estimates.EstimateSummaryModelToEstimate ();
						return await Task.Run (() => vmMapper.Map (added.Result), cancellationToken).ConfigureAwait (false);
					}
				}
				else {
					var updated = await apiClient.UpdateEstimate (mapped, cancellationToken).ConfigureAwait (false);
					if (updated.Success && updated.Result != null) {
						var vmMapper = new Maps.ModelToViewModel.Estimates.EstimateSummaryModelToEstimate ();
						return await Task.Run (() => vmMapper.Map (updated.Result), cancellationToken).ConfigureAwait (false);
					}
				}

				// Reached when the add or update reports failure or returns no result.
				return null;
			}
		}

		/// <summary>
		/// Reports only whether the toggle succeeded and discards the returned data;
		/// UpdateEstimateLockAsync calls the same endpoint but maps the result.
		/// </summary>
		public async Task<bool> ToggleEstimateLockedAsync (int estimateId, CancellationToken cancellationToken)
		{
			using (var apiClient = await this.BuildApiClientAsync (false).ConfigureAwait (false)) {
				var response = await apiClient.ToggleEstimateLocked (estimateId, cancellationToken).ConfigureAwait (false);
				return response != null && response.Success && response.HasResult ();
			}
		}

		public async Task<bool> DeleteEstimateAsync (int estimateId, CancellationToken cancellationToken)
		{
			using (var apiClient = await this.BuildApiClientAsync (false).ConfigureAwait (false)) {
				var response = await apiClient.DeleteEstimate (estimateId, cancellationToken).ConfigureAwait (false);
				// The final Result term means a successful response whose result is false still
				// counts as a failed delete.
				return response != null && response.Success && response.HasResult () && response.Result;
			}
		}

		public async Task<VmModels.Estimates.Estimate> SaveEstimateSettingsAsync (VmModels.Estimates.Estimate estimate, CancellationToken cancellationToken)
		{
			// Any identifier of 0 or below throws RepositoryException with InvalidIdentifier
			// before a client is built, so no request is sent.
			if (estimate.EstimateId <= 0) {
				throw new RepositoryException (Values.Strings.Exception_ValidEstimateIdMustBeProvided, RepositoryExceptionType.InvalidIdentifier);
			}

			using (var apiClient = await this.BuildApiClientAsync (false).ConfigureAwait (false)) {
				// Relies on the global AutoMapper configuration holding a map from the view model
				// to EstimateSettingsModel; without one, Map throws at run time.
				var modelEstimate = await Task.Run (() => AutoMapper.Mapper.Map <EstimateSettingsModel> (estimate), cancellationToken).ConfigureAwait (false);

				// Uses the overload that takes the identifier separately from the settings model,
				// so the id comes from the view model rather than the mapped settings.
				var updated = await apiClient.UpdateEstimate (estimate.EstimateId, modelEstimate, cancellationToken).ConfigureAwait (false);
				if (updated.Success && updated.Result != null) {
					return await Task.Run (() => AutoMapper.Mapper.Map <VmModels.Estimates.Estimate> (updated.Result), cancellationToken).ConfigureAwait (false);
				}
			}

			// Reached after the client is disposed when the update fails or returns no result.
			return null;
		}

		public async Task<VmModels.Estimates.Estimate> CreateEstimateFromVin (string vin, int? projectId, int? siteId, CancellationToken cancellationToken)
		{
			using (var apiClient = await this.BuildApiClientAsync (false).ConfigureAwait (false)) {
				APIResponse<EstimateSummaryModel> estimateInformation;
				// The project/site overload is used only when both values are present; with
				// projectId 5 and siteId null the VIN-only call is made and the project is
				// ignored.
				if (projectId.HasValue && siteId.HasValue) {
					estimateInformation = await apiClient.AddEstimate (projectId.Value, siteId.Value, vin, cancellationToken).ConfigureAwait (false);
				}
				else {
					estimateInformation = await apiClient.AddEstimate (vin, cancellationToken).ConfigureAwait (false);
				}

				if (estimateInformation.Success && estimateInformation.HasResult ()) {
					return await Task.Run (() => AutoMapper.Mapper.Map<VmModels.Estimates.Estimate> (estimateInformation.Result), cancellationToken)
									.ConfigureAwait (false);
				}

				return null;
			}
		}

		/// <summary>
		/// Hands back the API model itself without mapping, unlike
		/// GetEstimateDetailInformationAsync, which calls the same endpoint.
		/// </summary>
		public async Task<EstimateSummaryModel> GetEstimateSummaryInformationAsync (int estimateId, CancellationToken cancellationToken, bool reload = false)
		{
			using (var apiClient = await this.BuildApiClientAsync (false).ConfigureAwait (false)) {
				var estimateInformation = await apiClient.GetEstimate (estimateId, cancellationToken).ConfigureAwait (false);
				if (estimateInformation.Success && estimateInformation.HasResult ()) {
					return estimateInformation.Result;
				}
			}

			return null;
		}

		/// <summary>
		/// Same request as the summary method, but the result is converted to the view model
		/// through AutoMapper.
		/// </summary>
		public async Task<VmModels.Estimates.Estimate> GetEstimateDetailInformationAsync (int estimateId, CancellationToken cancellationToken, bool reload = false)
		{
			using (var apiClient = await this.BuildApiClientAsync (false).ConfigureAwait (false)) {
				var estimateInformation = await apiClient.GetEstimate (estimateId, cancellationToken).ConfigureAwait (false);
				if (estimateInformation.Success && estimateInformation.HasResult ()) {
					return await Task.Run (() => AutoMapper.Mapper.Map <VmModels.Estimates.Estimate> (estimateInformation.Result), cancellationToken)
									.ConfigureAwait (false);
				}
			}

			return null;
		}

		/// <summary>
		/// Calls the same toggle endpoint as ToggleEstimateLockedAsync, but returns the estimate
		/// the server sends back.
		/// </summary>
		public async Task<VmModels.Estimates.Estimate> UpdateEstimateLockAsync (int estimateId, CancellationToken cancellationToken)
		{
			using (var apiClient = await this.BuildApiClientAsync (false).ConfigureAwait (false)) {
				var estimateInformation = await apiClient.ToggleEstimateLocked (estimateId, cancellationToken).ConfigureAwait (false);
				if (estimateInformation.Success && estimateInformation.HasResult ()) {
					return await Task.Run (() => AutoMapper.Mapper.Map<VmModels.Estimates.Estimate> (estimateInformation.Result), cancellationToken)
									.ConfigureAwait (false);
				}
			}

			return null;
		}

		public async Task<VmModels.Estimates.Estimate> UpdateEstimateROStatusAsync (int estimateId, ROStatusType roStatus, CancellationToken cancellationToken)
		{
			using (var apiClient = await this.BuildApiClientAsync (false).ConfigureAwait (false)) {
				// Sends only the identifier and the new status through a dedicated UpdateEstimate
				// overload, so no other estimate fields are submitted.
				var estimateInformation = await apiClient.UpdateEstimate (estimateId, roStatus, cancellationToken).ConfigureAwait (false);
				if (estimateInformation.Success && estimateInformation.HasResult ()) {
					return await Task.Run (() => AutoMapper.Mapper.Map<VmModels.Estimates.Estimate> (estimateInformation.Result), cancellationToken)
									.ConfigureAwait (false);
				}
			}

			return null;
		}

		public async Task<VmModels.Estimates.Estimate> AssignProjectSiteToEstimateAsync (int estimateId, int projectId, int siteId, CancellationToken cancellationToken)
		{
			using (var apiClient = await this.BuildApiClientAsync (false).ConfigureAwait (false)) {
				// The API takes project, site and then estimate, an order different from this
				// method's parameters, so the arguments must be passed in that order.
				var estimateInformation = await apiClient.AssignProjectSiteToEstimate (projectId, siteId, estimateId, cancellationToken).ConfigureAwait (false);
				if (estimateInformation.Success && estimateInformation.HasResult ()) {
					// Uses the hand-written summary mapper rather than AutoMapper, matching
					// LoadEstimatesByQuote and SaveEstimateAsync.
					var map = new Maps.ModelToViewModel.Estimates.EstimateSummaryModelToEstimate ();
					return await Task.Run (() => map.Map (estimateInformation.Result), cancellationToken)
									.ConfigureAwait (false);
				}
			}

			return null;
		}
	}
}
