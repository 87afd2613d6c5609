/*
 * Sends account calls under /api/Account/ through the shared client. FetchUserInfo returns the
 * parsed JSON as a JToken. The other calls post their binding model and return the client's string
 * response unchanged. None of these calls refreshes the token first, so the caller must have
 * signed in beforehand.
 */
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using ValroNix.Api.ServiceContract.Portable.Mobile.Account.Models;

namespace ValroNix.Api.ServiceContract.Portable.Clients.ServiceMethods
{
	public class AccountMethods : BaseMethods
	{
		const string MethodPrefix = "/api/Account/";

		public AccountMethods(MobileServiceClient client) : base(client)
		{
		}

		public async Task<JToken> FetchUserInfo()
		{
			// The literal path equals MethodPrefix plus "UserInfo".
			var ret = await Client.GetRequestAsync("/api/Account/UserInfo");
			return ret;
		}

		public async Task<string> UpdateUserAccount(RegisterBindingModel request)
		{
			return await Client.PostRequestAsync(MethodPrefix + "UpdateAccount", request);
		}

		public async Task<string> ChangePassword(ChangePasswordBindingModel request)
		{
			var btResponse = await Client.PostRequestAsync(MethodPrefix + "ChangePassword", request);
			return btResponse;
		}

		public async Task<string> SetConfirmedPassword(ChangeTempPasswordBindingModel request)
		{
			var btResponse = await Client.PostRequestAsync(MethodPrefix + "SetConfirmedPassword", request);
			return btResponse;
		}

		public async Task<string> ChangeEmail(ChangeEmailBindingModel request)
		{
			var btResponse= await Client.PostRequestAsync(MethodPrefix + "ChangeEmail", request);
			return btResponse;
		}
	}
}
