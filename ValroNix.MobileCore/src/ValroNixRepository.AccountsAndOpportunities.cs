/*
 * Wraps the API client for accounts, estimates, insurance and commissions, and turns the responses
 * into view models. Each method builds a client with BuildApiClientAsync and sends a request
 * object to it. Most methods then check Success and HasResult and map the result, either with a
 * dedicated mapper class or with AutoMapper's static Mapper, often inside Task.Run. When reload is
 * true, several estimate methods first remove an "Estimate_{id}" entry from Akavache's
 * LocalMachine cache. GetProfile writes shared state into CoreSettings, and
 * SetPushNotificationDeviceToken wipes both blob caches. On failure, depending on the method, the
 * result is null, an ApplicationException, or an unchecked mapping of Result.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Net.Http;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using Acr.UserDialogs;
using Akavache;
using AutoMapper;
using FluentValidation;
using FluentValidation.Results;
using ModernHttpClient;
using Newtonsoft.Json;
using Plugin.Settings;
using Plugin.Share;
using Plugin.Share.Abstractions;
using Microsoft.AppCenter.Analytics;
using Humanizer;
using ValroNix.API.Client;
using ValroNix.Common;
using ValroNix.Models;
using ValroNix.API.Client.APIRequests.Accounts;
using ValroNix.API.Client.APIRequests.Estimates;
using ValroNix.API.Client.APIRequests.Inspections;
using ValroNix.API.Client.APIRequests.Settings;
using ValroNix.API.Client.APIRequests.Supplements;
using ValroNix.API.Client.APIRequests.Notifications;
using ValroNix.MobileCore.Converters;
using ValroNix.MobileCore.Converters.Common;
using ValroNix.MobileCore.Converters.PheonixModelsToModels;
using ValroNix.MobileCore.CSV;
using ValroNix.MobileCore.Exceptions;
using ValroNix.MobileCore.Extensions;
using ValroNix.MobileCore.Maps.ModelToViewModel;
using ValroNix.MobileCore.Maps.ModelToViewModel.Accounts;
using ValroNix.MobileCore.Maps.ModelToViewModel.Common;
using ValroNix.MobileCore.Maps.ModelToViewModel.Email;
using ValroNix.MobileCore.Maps.ModelToViewModel.Estimates;
using ValroNix.MobileCore.Maps.ModelToViewModel.Inspections;
using ValroNix.MobileCore.Maps.ModelToViewModel.Settings;
using ValroNix.MobileCore.Maps.ModelToViewModel.Supplements;
using ValroNix.MobileCore.Maps.ModelToViewModel.Notifications;
using ValroNix.MobileCore.Maps.ViewModelToModel;
using ValroNix.MobileCore.Maps.ViewModelToModel.Accounts;
using ValroNix.MobileCore.Maps.ViewModelToModel.Estimates;
using ValroNix.MobileCore.Maps.ViewModelToModel.Inspections;
using ValroNix.MobileCore.Maps.ViewModelToModel.Supplements;
using ValroNix.MobileCore.Maps.ViewModelToModel.Notifications;
using ValroNix.MobileCore.Services;
using ValroNix.MobileCore.Validation;
using ValroNix.MobileCore.Validation.Accounts;
using ValroNix.MobileCore.Validation.Estimates;
using ValroNix.MobileCore.Validation.Settings;
using ValroNix.MobileCore.Validation.Inspections;
using ValroNix.MobileCore.ViewModels;
using ValroNix.MobileCore.ViewModels.Common;
using ValroNix.MobileCore.ViewModels.Inspections.Insurance;
using ValroNix.MobileCore.ViewModels.Supplements;
using Drive = ValroNix.MobileCore.ViewModels.Inspections.Insurance.Drive;

namespace ValroNix.MobileCore
{
    public partial class ValroNixRepository
	{
        /// <summary>
        /// Checks the estimate limits.
        /// </summary>
        /// <returns>The estimate limits.</returns>
        /// <param name="currentEstimateCount">Current estimate count.</param>
        public async Task<bool> CheckEstimateLimits(int currentEstimateCount)
        {
            // Both limits are awaited in sequence, but only EstimateLimit takes part in the result
            // below.
            int? EstimateLimit = await GetEstimateLimit();
            int? EstimateWarning = await GetWarningLimit();

            // A null limit means unlimited and yields true. Otherwise the count must be strictly
            // below the limit: with a limit of 10, a count of 9 gives true and a count of 10 gives
            // false.
            return (EstimateLimit == null || ((int)EstimateLimit) > currentEstimateCount);
        }

        /// <summary>
        /// Clears the caches while keeping the push notification device token and the stored registration id
        /// </summary>
        public async Task<bool> SetPushNotificationDeviceToken(string token)
        {
		    // Both values are read before the caches are wiped, because InvalidateAll would
		    // otherwise erase them and they could not be restored afterwards.
		    var previousPushNotificationDeviceToken = PushNotificationDeviceToken;
            // If no registration id is cached, the fetch function supplies String.Empty. The empty
            // string is then what gets written back after the wipe.
            var current = await BlobCache.LocalMachine.GetOrFetchObject("PUSH_NOTIFICATION_REGISTRATION_ID", () => Observable.Return(String.Empty));

		    // Clears the in-memory cache and then the persistent local cache, so every cached
		    // entry is gone, including any estimate entries keyed as "Estimate_{id}".
		    await BlobCache.InMemory.InvalidateAll();
            await BlobCache.LocalMachine.InvalidateAll();

		    // Restores the captured token and re-inserts the registration id. These are the only
		    // two values carried across the cache wipe.
		    PushNotificationDeviceToken = previousPushNotificationDeviceToken;
		    await BlobCache.LocalMachine.InsertObject("PUSH_NOTIFICATION_REGISTRATION_ID", current);
		    
		    return true;
        }

		/// <summary>
        /// Gets the <see cref="ValroNix.MobileCore.ViewModels.Settings.Profile" />.
        /// </summary>
		public async Task<ValroNix.MobileCore.ViewModels.Settings.Profile> GetProfile(bool relaod = false)
        {
            // Clearing the profile first means a failed retrieval below leaves
            // CoreSettings.AccountProfile as null rather than holding a stale profile.
            CoreSettings.AccountProfile = null;

            // This client is not disposed here. It is reused below for the company configuration
            // request.
            var api = await BuildApiClientAsync().ConfigureAwait(false);
            var accountRequest = new RetrieveAccountRequest(api);

            var savedAccount = await accountRequest.RetrieveAsync();

            // Returns null either when the call failed or when it succeeded without a result. In
            // both cases AccountProfile stays null.
            if (!savedAccount.Success || !savedAccount.HasResult()) return null;

            // A blank Profile is put in place while the mapping runs on a background thread. The
            // next assignment replaces it with the mapped account.
            CoreSettings.AccountProfile = new ValroNix.MobileCore.ViewModels.Settings.Profile();

            var mapper = new AccountModelToProfile();
            var account = await Task.Run(() => mapper.Map(savedAccount.Result));

            CoreSettings.AccountProfile = account;

            // Company configuration is fetched only when the profile has a company code. If the
            // request returns no result, AlvelixSettings keeps whatever value it already had.
            if (!String.IsNullOrEmpty(account.CompanyCode))
            {
                var request = new ValroNix.API.Client.APIRequests.Settings.GetCompanyConfigurationRequest(api);
                var settingResponse = await request.Retrieve();
                   
                if (settingResponse.HasResult())
                {
                    CoreSettings.AlvelixSettings = settingResponse.Result;
                }
            }

            // Returns the value held in CoreSettings, which at this point is the mapped account.
            return CoreSettings.AccountProfile;
        }

        #region Account Search

        /// <summary>
        /// Retrieves a <see cref="ValroNix.MobileCore.ViewModels.Account"/>
        /// </summary>
        public async Task<ViewModels.Account> RetrieveAccountAsync(int? accountId, string profileTypeCode)
        {
            using (var api = await BuildApiClientAsync().ConfigureAwait(false))
            {
                // Builds a profile request from the optional account id and the profile type code.
                // The response is mapped with no Success or HasResult check, so a failed call maps
                // whatever Result holds.
                var request = new ValroNix.API.Client.APIRequests.Accounts.NewAccountProfileRequest(api, accountId, profileTypeCode);

                var account = await request.QueryAsync();

                var result = await Task.Run(() => AutoMapper.Mapper.Map<ValroNix.MobileCore.ViewModels.Account>(account.Result));

                return result;
            }
        }

        /// <summary>
        /// Performs an Accounts Search
        /// </summary>
        /// <param name="request">Request.</param>
        public async Task<IEnumerable<Account>> AccountSearchAsync(AccountsSearchRequest request)
        {
            using (var api = await BuildApiClientAsync().ConfigureAwait(false))
            {
                var response = await api.AccountSearch(request);

                // Select is deferred, so Task.Run only builds the query. The AutoMapper calls run
                // later, when the caller enumerates the returned sequence.
                return await Task.Run(() => response.Result.Select(AutoMapper.Mapper.Map<Account>));
            }
        }

        /// <summary>
        /// Maps related accounts with the AccountModelToAccount mapper. ToList forces every item to
        /// be mapped on the background thread before the list is returned.
        /// </summary>
        public async Task<List<Account>> AccountRelatedListAsync(AccountRelatedListRequest request)
        {
            using (var api = await BuildApiClientAsync().ConfigureAwait(false))
            {
                var response = await api.AccountRelatedList(request);

                return await Task.Run(() =>
                {
                    var mapper = new AccountModelToAccount();

                    return response.Result.Select(mapper.Map).ToList();
                });
            }
        }

        #endregion

        #region List Of Values Source

        /// <summary>
        /// Returns the list-of-values items exactly as the API delivered them, with no mapping and
        /// no Success check.
        /// </summary>
        public async Task<IEnumerable<ListOfValuesItem>> GetListOfValues(AccountsListOfValuesSourceRequest request)
        {
            using (var api = await BuildApiClientAsync().ConfigureAwait(false))
            {
                var response = await api.AccountsListOfValues(request);

                return response.Result;
            }
        }
        #endregion

        #region Estimate
        
        /// <summary>
        /// Retrieves the estimate
        /// </summary>
        /// <param name="reload"> True to invalidate the cached estimate first </param>
        /// <param name="estimateId"> The Id of the estimate to retrieve </param>
        /// <returns>The estimate.</returns>
        public async Task<EstimateSummaryModel> RetrievePheonixSummaryEstimateAsync(bool reload, int estimateId, CancellationToken cancellationToken)
        {
            // Humanizer's FormatWith fills {0}: an estimateId of 42 removes the entry
            // "Estimate_42". The request that follows goes straight to the API either way.
            if (reload)
                await BlobCache.LocalMachine.Invalidate("Estimate_{0}".FormatWith(estimateId));

            using (var api = await BuildApiClientAsync().ConfigureAwait(false))
            {
                var response = await api.GetEstimate(estimateId, cancellationToken).ConfigureAwait(false);
                // Returns the raw EstimateSummaryModel without mapping, or null when the call
                // failed or had no result.
                return (response.Success && response.HasResult()) ? response.Result : null;
            }
        }

        /// <summary>
        /// Retrieves the estimate
        /// </summary>
        /// <param name="reload"> True to invalidate the cached estimate first </param>
        /// <param name="estimateId"> The Id of the estimate to retrieve </param>
        /// <returns>The estimate.</returns>
        public async Task<ViewModels.Estimates.Estimate> RetrieveEstimate(bool reload, int estimateId, CancellationToken cancellationToken)
        {
            // Uses the same cache key format as RetrievePheonixSummaryEstimateAsync, so reloading
            // either method removes the same entry.
            if (reload)
                await BlobCache.LocalMachine.Invalidate("Estimate_{0}".FormatWith(estimateId));

            using (var api = await BuildApiClientAsync().ConfigureAwait(false))
            {
                var response = await api.GetEstimate(estimateId, cancellationToken).ConfigureAwait(false);

                // A failed call or an empty result gives null instead of an exception.
                if (!response.Success || !response.HasResult())
                    return null;

                var estimateInformation = response.Result;

                // AutoMapper converts the response model into the Estimate view model on a
                // thread-pool thread.
                return await Task.Run(() => AutoMapper.Mapper.Map<ViewModels.Estimates.Estimate>(estimateInformation)).ConfigureAwait(false);
            }
        }

        #region Estimates Related | Related list for Estimates

        /// <summary>
        /// Retrieves the estimates related to an account
        /// </summary>
        /// <param name="reload"> True to invalidate the cached entry first </param>
        /// <param name="estimateRelatedListRequest"> The request describing the related list </param>
        public async Task<List<ViewModels.Estimates.Estimate>> EstimateRelatedListAsync(bool reload, EstimatesRelatedListRequest estimateRelatedListRequest, CancellationToken cancellationToken)
        {
            // The key is built from the account id, not an estimate id. Since the same
            // "Estimate_{0}" format is used for estimate, account and opportunity ids, an id of 5
            // always removes "Estimate_5", whichever kind of id it is.
            if (reload)
                await BlobCache.LocalMachine.Invalidate("Estimate_{0}".FormatWith(estimateRelatedListRequest.AccountId));

            using (var api = await BuildApiClientAsync().ConfigureAwait(false))
            {
                var response = await api.EstimateRelatedList(estimateRelatedListRequest, cancellationToken).ConfigureAwait(false);

                // Throws only when the call reports success but carries no result. The message is
                // built from response.GetErrors(). When Success is false, execution continues to
                // the mapping below.
                if (response.Success && !response.HasResult())
                    throw new ApplicationException(response.GetErrors());

                // Each EstimateSummaryModel in the result becomes an Estimate view model. ToList
                // forces the whole list to be mapped inside Task.Run.
                var mapper = new Maps.ModelToViewModel.Estimates.EstimateSummaryModelToEstimate();

                return await Task.Run(() => response.Result.Select(mapper.Map).ToList());
            }
        }

        #endregion

        #region Estimates By Account

		public async Task<List<ViewModels.Estimates.Estimate>> RetrieveEstimatesByAccount(bool reload, EstimatesByAccountRequest request, CancellationToken cancellationToken)
		{
			// Invalidates by AccountId, exactly as EstimateRelatedListAsync does.
			if (reload)
				await BlobCache.LocalMachine.Invalidate("Estimate_{0}".FormatWith(request.AccountId));

			using (var api = await BuildApiClientAsync().ConfigureAwait(false))
			{
				// The by-account request is sent through the same EstimateRelatedList call as the
				// related-list request. Error handling and mapping match EstimateRelatedListAsync
				// line for line.
				var response = await api.EstimateRelatedList(request, cancellationToken).ConfigureAwait(false);

				if (response.Success && !response.HasResult())
					throw new ApplicationException(response.GetErrors());

				var mapper = new EstimateSummaryModelToEstimate();

				return await Task.Run(() => response.Result.Select(mapper.Map).ToList());
			}
		}

        /// <summary>
        /// Fetches list-of-values items for estimates by account. It throws on the same
        /// success-without-result case as the list methods, and otherwise returns the items
        /// unmapped as a List.
        /// </summary>
        public async Task<List<ListOfValuesItem>> RetrieveEstimatesByAccountLOV(EstimatesByAccountsLOVRequest request, CancellationToken cancellationToken)
        {
            using (var api = await BuildApiClientAsync().ConfigureAwait(false))
            {
                var response = await api.EstimateRelatedListLOV(request, cancellationToken).ConfigureAwait(false);

                if (response.Success && !response.HasResult())
                    throw new ApplicationException(response.GetErrors());
                    
                return response.Result.ToList();
            }
        }

        #endregion

        #region Esimtates By Opportunity

        /// <summary>
        /// Invalidates by OpportunityId, then follows the same call, error check and mapping as the
        /// account-based lists.
        /// </summary>
        public async Task<List<ViewModels.Estimates.Estimate>> RetrieveEstimatesByOpportunity(bool reload, EstimatesByOpportunityRequest request, CancellationToken cancellationToken)
        {
            if (reload)
                await BlobCache.LocalMachine.Invalidate("Estimate_{0}".FormatWith(request.OpportunityId));

            using (var api = await BuildApiClientAsync().ConfigureAwait(false))
            {
                var response = await api.EstimateRelatedList(request, cancellationToken).ConfigureAwait(false);

                if (response.Success && !response.HasResult())
                    throw new ApplicationException(response.GetErrors());

                var mapper = new EstimateSummaryModelToEstimate();

                return await Task.Run(() => response.Result.Select(mapper.Map).ToList());
            }
        }
        #endregion
        #endregion

        #region Insurance

        /// <summary>
        /// Adds an insurance record and returns it as a view model, or null when the call failed or
        /// returned nothing.
        /// </summary>
        public async Task<ViewModels.Estimates.Insurance> AddInsuranceAsync(AddInsuranceRequest request)
        {
            using (var api = await BuildApiClientAsync().ConfigureAwait(false))
            {
                var added = await api.AddInsurance(request);

                if (added.Success && added.HasResult())
                {
                    // Before mapping, the estimate id from the request overwrites the one on the
                    // returned model, so the view model always points at the estimate the caller
                    // sent.
                    added.Result.EstimateId = request.Insurance.EstimateId;

                    var vmMapper = new ValroNix.MobileCore.Maps.ModelToViewModel.Estimates.InsuranceModelToInsurance();

                    return await Task.Run(() => vmMapper.Map(added.Result));
                }

                return null;
            }
        }

        /// <summary>
        /// Mirrors AddInsuranceAsync for updates, including the copy of EstimateId from the request
        /// and the null result on failure.
        /// </summary>
        public async Task<ViewModels.Estimates.Insurance> UpdateInsuranceAsync(UpdateInsuranceRequest request)
        {
            using (var api = await BuildApiClientAsync().ConfigureAwait(false))
            {
                var updated = await api.UpdateInsurance(request);

                if (updated.Success && updated.HasResult())
                {
                    updated.Result.EstimateId = request.Insurance.EstimateId;

                    var vmMapper = new ValroNix.MobileCore.Maps.ModelToViewModel.Estimates.InsuranceModelToInsurance();

                    return await Task.Run(() => vmMapper.Map(updated.Result));
                }

                return null;
            }
        }

        /// <summary>
        /// Maps Result directly with AutoMapper, without a Success or HasResult check and outside
        /// Task.Run.
        /// </summary>
        public async Task<ViewModels.Estimates.Insurance> RetrieveInsuranceAsync(RetrieveInsuranceRequest request)
        {
            using (var api = await BuildApiClientAsync().ConfigureAwait(false))
            {
                var updated = await api.RetrieveInsurance(request);

                return AutoMapper.Mapper.Map<ViewModels.Estimates.Insurance>(updated.Result);
            }
        }
        #endregion


        #region Estimate

		/// <summary>
		/// The whole request and mapping run inside an outer Task.Run. The mapping itself sits in a
		/// nested Task.Run.
		/// </summary>
		public async Task<ViewModels.Estimates.Estimate> AddEstimateAsync(AddEstimateRequest request)
        {
            return await Task.Run(async () =>
            {
                using (var api = await BuildApiClientAsync().ConfigureAwait(false))
                {
                    var added = await api.AddEstimate(request);

                    if (added.Success && added.HasResult())
                    {
                        var vmMapper = new Maps.ModelToViewModel.Estimates.EstimateSummaryModelToEstimate();

                        return await Task.Run(() => vmMapper.Map(added.Result));
                    }

                    // Returned when the add failed or produced no result, so callers must handle
                    // null.
                    return null;
                }
            }).ConfigureAwait(false);
        }

		/// <summary>
		/// Updates an estimate and maps the returned summary model to a view model, giving null
		/// when the update failed or returned nothing.
		/// </summary>
		public async Task<ViewModels.Estimates.Estimate> UpdateEstimateAsync(UpdateEstimateRequest request)
        {
            using (var api = await BuildApiClientAsync().ConfigureAwait(false))
            {
                var updated = await api.UpdateEstimate(request);

                if (updated.Success && updated.HasResult())
                {
                    var vmMapper = new Maps.ModelToViewModel.Estimates.EstimateSummaryModelToEstimate();

                    return await Task.Run(() => vmMapper.Map(updated.Result));
                }

                return null;
            }
        }
        /// <summary>
        /// Unlike UpdateEstimateAsync, this maps Result with AutoMapper without checking Success or
        /// HasResult.
        /// </summary>
        public async Task<ViewModels.Estimates.Estimate> UpdatePheonixEstimateAsync(UpdatePheonixEstimateRequest request)
        {
            using (var api = await BuildApiClientAsync().ConfigureAwait(false))
            {
                var updated = await api.UpdatePheonixEstimate(request);
                return await Task.Run(() => AutoMapper.Mapper.Map<ViewModels.Estimates.Estimate>(updated.Result));
            }
        }
        #endregion

		#region Estimate Creation-Related
		/// <summary>
		/// Fetches the accounts offered when creating an estimate and maps each one with
		/// AccountModelToAccount. ToList forces the mapping to run on the background thread.
		/// </summary>
		public async Task<List<ViewModels.Account>> CreateEstimateListAccount(AccountSearchRequest request)
		{
			using (var api = await BuildApiClientAsync().ConfigureAwait(false))
			{
				var response = await api.CreateEstimateListAccount(request);

				return await Task.Run(() =>
				{
					var mapper = new AccountModelToAccount();

					return response.Result.Select(mapper.Map).ToList();
				});
			}
		}
		#endregion
		#region Toggle Queue
		/// <summary>
		/// Returns the IEstimate that the API call produces, as is, with no mapping or success
		/// check.
		/// </summary>
		public async Task<IEstimate> ToggleQueue(ToggleQueueRequest request)
		{
			// The client here is obtained without a using block and passed straight to the toggle
			// call.
			var api = await BuildApiClientAsync().ConfigureAwait(false);
			return await api.ToggleQueue(request);
		}
		#endregion

		#region Commissions

		/// <summary>
		/// Maps each estimate-per-tech model to an EstimateTech view model on a background thread,
		/// forcing the whole list with ToList.
		/// </summary>
		public async Task<List<ViewModels.Commissions.EstimateTech>> GetEstimatesByTech(EstimatesByTechRequest request)
		{
			using (var api = await BuildApiClientAsync().ConfigureAwait(false))
			{
				var response = await api.EstimatesByTech(request);

				return await Task.Run(() =>
				{
					var mapper = new ValroNix.MobileCore.Maps.ModelToViewModel.Commissions.EstimateTechModelToEstimateTech();

					return response.Result.Select(mapper.Map).ToList();
				});
			}
		}

        /// <summary>
        /// Unlike most methods here, the mapping runs on the calling thread, not inside Task.Run.
        /// Result is used without a Success check.
        /// </summary>
        public async Task<List<Account>> GetCommissionAccountslOV(CommissionAccountsLOVRequest request)
		{
			using (var api = await BuildApiClientAsync().ConfigureAwait(false))
			{
				var response = await api.CommissionAccountsLOV(request);
                var mapper = new AccountModelToAccount();

                return response.Result.Select(mapper.Map).ToList();
			}
		}
		#endregion
	}

}
