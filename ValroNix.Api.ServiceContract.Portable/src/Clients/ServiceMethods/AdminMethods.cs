/*
 * Sends admin lookup, registration and legal text calls under /api/Admin/. RegisterUser and
 * NetworkIDReregister sign the client in with the submitted email and password, but only when the
 * server's reply is exactly "OK". After that sign-in, later calls made through the same client
 * carry the new token.
 */
using System.Threading.Tasks;
using ValroNix.Api.ServiceContract.Portable.Admin.Account.Models;
using ValroNix.Api.ServiceContract.Portable.Admin.RequestResponse;

namespace ValroNix.Api.ServiceContract.Portable.Clients.ServiceMethods
{
	public class AdminMethods : BaseMethods
	{
		const string MethodPrefix = "/api/Admin/";

		public AdminMethods(MobileServiceClient client) : base(client)
		{
		}

		#region Lookup

		public async Task<GetProfessionSpecialtyInfoResponse> GetProfessionSpecialtyInfo()
		{
			string webServiceUrl = MethodPrefix + "GetProfessionSpecialtyInfo";
			var ret = await Client.GetRequestAsync<GetProfessionSpecialtyInfoResponse>(webServiceUrl);
			return ret;
		}


		public async Task<GetEncodedNetworkIdResponse> GetEncodedNetworkId(string networkId)
		{
			// networkId is placed into the query exactly as given.
			string webServiceUrl = MethodPrefix + $"GetEncodedNetworkId?networkId={networkId}";
			var ret = await Client.GetRequestAsync<GetEncodedNetworkIdResponse>(webServiceUrl);
			return ret;
		}

		#endregion

		#region Account Management
		public async Task<string> RegisterUser(AdminRegisterBindingModel request)
		{
			var btResponse = await Client.PostRequestAsync(MethodPrefix + "Register", request);
			// The comparison is exact and case-sensitive, so a reply such as "ok" or "\"OK\""
			// skips the sign-in. The credentials sent are Email and ConfirmPassword.
			if (btResponse.Equals("OK"))
			{
				// Authenticate stores these credentials, so a later RefreshCredentials signs in
				// with them.
				await Client.Authenticate(request.Email, request.ConfirmPassword);
			}
			return btResponse;
		}

		public async Task<string> ResetPassword(AdminRegisterBindingModel email)
		{
			var btResponse = await Client.PostRequestAsync(MethodPrefix + "ForgotPassword", email);
			return btResponse;
		}

		public async Task<string> NetworkIDReregister(AdminRegisterBindingModel request)
		{
			var btResponse = await Client.PostRequestAsync(MethodPrefix + "NetworkIDReregister", request);
			if (btResponse.Equals("OK"))
			{
				await Client.Authenticate(request.Email, request.ConfirmPassword);
			}
			return btResponse;
		}

		public async Task<bool> IsUserKeyExist(string key)
		{
			// The key is trimmed before it goes into the query, so " abc " is sent as "abc".
			string webServiceUrl = MethodPrefix + $"IsUserKeyExist?key={key.Trim()}";
			var ret = await Client.GetBoolRequestAsync(webServiceUrl);
			return ret;
		}
		#endregion

		#region Admin Methods

		public async Task<GetLegalTextResponse> GetLegalTextAsync(long dbversion)
		{
			// dbversion is written into the query in decimal.
			string webSericeUrl = MethodPrefix + $"GetLegalText?dbVersion={dbversion}";
			var ret = await Client.GetRequestAsync<GetLegalTextResponse>(webSericeUrl);
			return ret; 
		}
		#endregion
	}
}
