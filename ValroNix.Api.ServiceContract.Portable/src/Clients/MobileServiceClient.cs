/*
 * Wraps the base HTTP client with password-grant sign-in against the "token" endpoint.
 * Authenticate stores the trimmed credentials, posts them and keeps the reply in TokenInfo. When
 * that reply holds an access token, its type and token go into the shared HttpClient's
 * Authorization header. RefreshCredentials reuses the stored credentials to sign in again before a
 * request needs a valid token.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using ValroNix.Api.ServiceContract.Portable.Clients.ServiceMethods;
using ValroNix.Api.ServiceContract.Portable.Common.RequestResponse;

namespace ValroNix.Api.ServiceContract.Portable.Clients
{
	public class MobileServiceClient : BaseServiceClient
	{
		public GetTokenResponse TokenInfo { get; set; }

		protected string UserName { get; set; }

		protected string Password { get; set; }

		/// <summary>
		/// Null credentials become empty strings, so RefreshCredentials can run before any explicit
		/// sign-in.
		/// </summary>
		public MobileServiceClient(string serviceUrl, string userName = null, string password = null) : base(serviceUrl, null)
		{
			this.UserName = (userName ?? string.Empty).Trim();
			this.Password = (password ?? string.Empty).Trim();
		}

		#region Helper Methods

		/// <summary>
		/// Signs in again with the stored credentials when no access token is held, and also when
		/// the timestamp test against the current UTC time plus 30 minutes matches.
		/// </summary>
		public async Task RefreshCredentials()
		{
			// For example, if Expires is 12:20 UTC and it is now 12:00, then 12:20 <= 12:30 and
			// the client signs in again.
			if (string.IsNullOrEmpty(TokenInfo?.AccessToken) || TokenInfo.Expires <= DateTime.UtcNow.AddMinutes(30))
				await Authenticate(this.UserName, this.Password);
		}

		public bool HasInvalidCredentials()
		{
			// Returns true only when a token reply is held and its error detail code equals
			// "invalid_grant", ignoring case.
			return TokenInfo != null && String.Compare(TokenInfo.Error.DetailCode, "invalid_grant", StringComparison.OrdinalIgnoreCase) == 0;
		}

		#endregion

		#region Authentication

		public async Task<bool> Authenticate(string userName, string password)
		{
			this.UserName = (userName ?? "").Trim();
			this.Password = (password ?? "").Trim();

			// URL-encoding keeps an '&' or '=' inside a name or password from splitting the form
			// fields.
			var requestMsg = $"grant_type=password&username={WebUtility.UrlEncode(UserName)}&password={WebUtility.UrlEncode(Password)}";

			var ct = new StringContent(requestMsg, Encoding.UTF8, "application/x-www-form-urlencoded");

			TokenInfo = await this.PostRequestAsync<GetTokenResponse>("token", ct);

			// The parameterless overload sets the Authorization header and reports whether an
			// access token came back.
			return Authenticate();
		}

		public bool IsAuthenticated()
		{
			return !string.IsNullOrEmpty(TokenInfo?.AccessToken);
		}

		public bool Authenticate()
		{
			bool authenticated = IsAuthenticated();

			if (authenticated)
			{
				// The header sits on the shared HttpClient, so every later request carries it. If
				// no token came back, any earlier header stays in place.
				HttpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(TokenInfo.Type, TokenInfo.AccessToken);
			}

			return authenticated;
		}

		#endregion
	}
}
