/*
 * Builds API clients and uses them to check for app updates, sign users in with a password or a
 * Google or Facebook token, fetch app settings and look up accounts. Each public call gets a fresh
 * APIClient from BuildApiClientAsync and disposes it when the call ends. The sign-in methods save
 * the login information and then fetch app settings with the same client, so settings are
 * requested only once a login returns a result. Several methods return false or null on failure
 * instead of throwing, and some failures are reported through Crashes.TrackError or
 * LogApiExceptionsAsync.
 */
namespace ValroNix.MobileCore
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Net.Http;
	using System.Threading;
	using System.Threading.Tasks;
	using API.Client;
	using API.Client.Exceptions;
	using Constants;
	using Maps.ModelToViewModel;
	using Microsoft.AppCenter.Crashes;
	using ModernHttpClient;
	using Models;
	using Splat;
	using ViewModels;

	/// <summary>
	/// Repository to manage data abstractly
	/// </summary>
	public partial class ValroNixRepository
	{
		#region Account Management & API Client

		/// <summary>
		/// Converts a stored rate for display: null stays null, a non-percent rate is returned
		/// unchanged, and a percent rate is turned from a fraction into a percentage.
		/// </summary>
		double? MapSiteProfileRateToViewModel(double? rate, bool isPercent)
		{
			if (rate == null)
			{
				return null;
			}

			if (isPercent)
			{
				// Rounds to five decimals to drop floating-point noise, e.g. 0.0725 becomes 7.25
				// and 0.123456789 becomes 12.3456789, which rounds to 12.34568.
				return Math.Round(rate.Value * 100, 5);
			}
			else
			{
				return rate;
			}
		}

		/// <summary>
		/// Returns a client for Api.ApiBase that is initialized with the stored user name and
		/// password only when both are non-empty; otherwise the client is returned uninitialized,
		/// which the social sign-in methods check for. The caller owns the client and must dispose
		/// it.
		/// </summary>
		async Task<APIClient> BuildApiClientAsync(bool skipInitialize = false)
		{
			var apiClient = await Task.Run(async () =>
			{
				var newApiClient = new APIClient(Api.ApiBase);

				var settings = await this.RetrieveLoginInformation().ConfigureAwait(false);
				if (!string.IsNullOrEmpty(settings.UserName) && !string.IsNullOrEmpty(settings.Password))
				{
					await newApiClient.InitializeClientAsync(settings.UserName, settings.Password).ConfigureAwait(false);
				}
				return newApiClient;
			})
			.ConfigureAwait(false);

			return apiClient;
		}

		/// <summary>
		/// Creates a plain HttpClient for Api.ExternalPartsApiBase on a native handler that accepts
		/// gzip and deflate responses. No credentials are attached, and the caller must dispose it.
		/// </summary>
		async Task<HttpClient> BuildExternalPartsApiClientAsync(bool skipInitialize = false)
		{
			var apiClient = await Task.Run(async () =>
			{
				var newApiClient = new HttpClient(new NativeMessageHandler
				{
					AutomaticDecompression = System.Net.DecompressionMethods.GZip | System.Net.DecompressionMethods.Deflate
				});

				newApiClient.BaseAddress = new Uri(Api.ExternalPartsApiBase);

				return newApiClient;
			})
			.ConfigureAwait(false);

			return apiClient;
		}

		/// <summary>
		/// Gives true only when the server answers with a result of true. A null response, a
		/// missing result or any exception gives false, so callers never see an error from this
		/// check.
		/// </summary>
		public async Task<bool> CheckVersionUpdateAvailable(string platform, string version, CancellationToken cancellationToken)
		{
			try
			{
				using (var apiClient = await this.BuildApiClientAsync().ConfigureAwait(false))
				{
					var response = await apiClient.VersionUpdateAvailable(platform, version, cancellationToken).ConfigureAwait(false);

					if (response != null && response.HasResult())
					{
						return response.Result;
					}
				}

				return false;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Gets the app settings from the API
		/// </summary>
		/// <returns>Task.</returns>
		public async Task GetAppSettings(APIClient apiClient, CancellationToken cancellationToken)
		{
			var appSettingsApiResponse = await apiClient.GetAppSettings(cancellationToken).ConfigureAwait(false);

			// The settings are cached only when the call succeeded and carried a result; otherwise
			// SetAppSettings is not called and the failure is reported.
			if (appSettingsApiResponse.Success && appSettingsApiResponse.HasResult())
			{
				await SetAppSettings(appSettingsApiResponse.Result);
			}
			else
			{
				// Log that the API is not sending back app settings
				Crashes.TrackError(new Exception("Failed to get app settings from API"));
			}
		}

		/// <summary>
		/// Gets the StartDateOfEstimateRentarelTax Enforcement Dates from Cache. If an app setting cannot be found, the app uses the default value from the 'SettingConstants.StartDateOfEstimateRentarelTaxFallback' field.
		/// </summary>
		/// <returns>a DateTimeOffset of the StartDateOfEstimateRentarelTax in Cache or a hard coded backup</returns>
		public async Task<DateTimeOffset> GetStartDateOfEstimateRentarelTax()
		{
			try
			{
				// A missing cache entry and an unparsable date both land in the catch, so either
				// one yields the fallback date.
				var dateObjectFromCache = await GetAppSetting(CacheKey_AppSettings_StartDateOfEstimateRentarelTax);
				return DateTimeOffset.Parse(dateObjectFromCache);
			}
			catch
			{
				Crashes.TrackError(new Exception($"Failed to GetStartDateOfEstimateRentarelTax from cache. Using fall back value of {SettingConstants.StartDateOfEstimateRentarelTaxFallback}"));
				return SettingConstants.StartDateOfEstimateRentarelTaxFallback;
			}
		}

		public async Task<bool> AuthenticateUserAsync(CancellationToken cancellationToken = default(CancellationToken))
		{
			// Reuses whatever credentials are stored and runs the full login path below.
			var settings = await this.RetrieveLoginInformation().ConfigureAwait(false);

			return await this.AuthenticateUserAsync(settings.UserName, settings.Password, cancellationToken).ConfigureAwait(false);
		}

		public async Task<bool> AuthenticateUserAsync(string username, string password, CancellationToken cancellationToken = default(CancellationToken))
		{
			using (var apiClient = await this.BuildApiClientAsync().ConfigureAwait(false))
			{
				// Reinitializes the client, which may already hold stored credentials, so that the
				// login uses the supplied user name and password.
				await apiClient.InitializeClientAsync(username, password).ConfigureAwait(false);
				var response = await apiClient.Login(cancellationToken).ConfigureAwait(false);
				await this.LogApiExceptionsAsync(response).ConfigureAwait(false);

				// Only 403 and 405 are turned into AccountAccessException with user-facing text;
				// any other failure falls through and is returned as false.
				if (!response.Success && response.Code == System.Net.HttpStatusCode.Forbidden)
				{
					throw new AccountAccessException("Oops. Your account does not allow access to the mobile app. Please see your Account Owner for more information or to get your access updated.");
				}
				else if (!response.Success && response.Code == System.Net.HttpStatusCode.MethodNotAllowed)
				{
					throw new AccountAccessException("We are sorry.  Your account for this email address is no longer valid.  Please see your Account Owner for more information or select \"Create New Account\" below to start using ValroNix under a new individual account.");
				}

				// This is reached on success and on failures other than 403 and 405, so the
				// supplied credentials are saved in both cases, together with whatever Result
				// holds.
				await SaveLoginInformation(username, password, response.Result, false).ConfigureAwait(false);
				if (response.Result != null)
				{
					// Reuses the client that has just logged in to pull app settings, but only
					// when the login returned a result.
					await GetAppSettings(apiClient, cancellationToken);
				}

				return response.Success;
			}
		}

		public async Task<bool> AuthenticateGoogleUserAsync(string idToken, string username, string userFirstName, string userLastName, CancellationToken cancellationToken = default(CancellationToken))
		{
			using (var apiClient = await this.BuildApiClientAsync().ConfigureAwait(false))
			{
				// With no stored credentials the client comes back uninitialized, so it is
				// initialized without credentials before the partner call.
				if (!apiClient.IsInitialized)
				{
					await apiClient.InitializeClientAsync().ConfigureAwait(false);
				}

				// Trades the Google id token for a credential string from the API, which the
				// following steps use as the password.
				var partnerAuthResult = await apiClient.LoginGoogle(idToken).ConfigureAwait(false);
				await this.LogApiExceptionsAsync(partnerAuthResult).ConfigureAwait(false);

				// A null response, a failed call or a null or empty credential ends the sign-in
				// with false before anything is saved.
				if (partnerAuthResult == null
					|| !partnerAuthResult.Success
					|| partnerAuthResult.Result == null
					|| string.IsNullOrEmpty(partnerAuthResult.Result))
				{
					return false;
				}

				// Logs in through the normal path, using the user name and the partner credential
				// as the password.
				await apiClient.InitializeClientAsync(username, partnerAuthResult.Result).ConfigureAwait(false);
				var loginAuthResult = await apiClient.Login(cancellationToken).ConfigureAwait(false);
				if (!loginAuthResult.Success)
				{
					return false;
				}

				// Saves the partner credential rather than the Google token as the password, so
				// later calls can rebuild an authenticated client through
				// RetrieveLoginInformation.
				await SaveLoginInformation(username, partnerAuthResult.Result, loginAuthResult.Result, false).ConfigureAwait(false);
				if (partnerAuthResult.Result != null)
				{
					await GetAppSettings(apiClient, cancellationToken);
				}

				// Returns true at this point, because every failure path has already returned
				// false.
				return partnerAuthResult.Success;
			}
		}

		/// <summary>
		/// Follows the same sequence as the Google sign-in, with a Facebook access token traded for
		/// the credential.
		/// </summary>
		public async Task<bool> AuthenticateFacebookUserAsync(string accessToken, string username, string userFirstName, string userLastName, CancellationToken cancellationToken = default(CancellationToken))
		{
			using (var apiClient = await this.BuildApiClientAsync().ConfigureAwait(false))
			{
				if (!apiClient.IsInitialized)
				{
					await apiClient.InitializeClientAsync().ConfigureAwait(false);
				}

				var partnerAuthResult = await apiClient.LoginFacebook(accessToken).ConfigureAwait(false);
				await this.LogApiExceptionsAsync(partnerAuthResult).ConfigureAwait(false);

				if (partnerAuthResult == null
					|| !partnerAuthResult.Success
					|| partnerAuthResult.Result == null
					|| string.IsNullOrEmpty(partnerAuthResult.Result))
				{
					return false;
				}

				await apiClient.InitializeClientAsync(username, partnerAuthResult.Result).ConfigureAwait(false);
				var loginAuthResult = await apiClient.Login(cancellationToken).ConfigureAwait(false);
				if (!loginAuthResult.Success)
				{
					return false;
				}

				await SaveLoginInformation(username, partnerAuthResult.Result, loginAuthResult.Result, false).ConfigureAwait(false);
				if (partnerAuthResult.Result != null)
				{
					await GetAppSettings(apiClient, cancellationToken);
				}

				return partnerAuthResult.Success;
			}
		}

		/// <summary>
		/// Searches RENTAREL Users API Endpoint by a search term
		/// </summary>
		/// <returns>IEnumerable<Account> found by the API</returns>
		/// <param name="searchTerm">The search term</param>
		/// <param name="cancellationToken">Cancellation token.</param>
		public async Task<IEnumerable<Account>> SearchRentarelAccounts(string searchTerm, CancellationToken cancellationToken = default(CancellationToken))
		{
			using (var apiClient = await this.BuildApiClientAsync().ConfigureAwait(false))
			{
				var response = await apiClient.SearchRentarelUsers(searchTerm, cancellationToken).ConfigureAwait(false);
				// Returns null rather than an empty sequence when the call fails or has no result.
				if (response == null || !response.Success || !response.HasResult())
				{
					return null;
				}

				var mapper = new AccountModelToAccount();
				// Select is deferred, so each account is mapped only when the caller enumerates
				// the result.
				var viewModel = response.Result.Select(x => mapper.Map(x));
				return viewModel;
			}
		}

		/// <summary>
		/// Attempts to get the estimate owner's account as the estimate is syncing
		/// </summary>
		/// <param name="estimateId">Estimate identifier.</param>
		/// <param name="cancellationToken">Cancellation token.</param>
		public async Task<Account> LoadEstimateOwnerAccountAsync(int estimateId, CancellationToken cancellationToken = default(CancellationToken))
		{
			using (var apiClient = await this.BuildApiClientAsync().ConfigureAwait(false))
			{
				var response = await apiClient.GetEstimateOwnerAccount(estimateId, cancellationToken).ConfigureAwait(false);
				// Returns null when the owner account cannot be loaded, so callers must handle a
				// missing owner.
				if (response == null || !response.Success || !response.HasResult())
				{
					return null;
				}

				var mapper = new AccountModelToAccount();
				var viewModel = mapper.Map(response.Result);
				return viewModel;
			}
		}

		#endregion
	}
}
