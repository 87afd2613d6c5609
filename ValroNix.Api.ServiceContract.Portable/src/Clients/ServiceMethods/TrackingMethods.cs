/*
 * Posts tracking events to /api/Tracking/TrackEvent. Before each post the client's token is
 * refreshed, since the request needs a valid token.
 */
using System.Threading.Tasks;
using ValroNix.Api.ServiceContract.Portable.Tracking.RequestResponse;

namespace ValroNix.Api.ServiceContract.Portable.Clients.ServiceMethods
{
	public class TrackingMethods : BaseMethods
	{
		const string methodPrefix = "/api/Tracking/";
		
		public TrackingMethods(MobileServiceClient client) : base(client)
		{
		}

		#region Tracking Event
		
		public async Task<TrackEventResponse> TrackEvent(TrackEventRequest request)
		{
			var webServiceUrl = methodPrefix + "TrackEvent";

			// This may sign in again with the stored credentials when the token is missing or
			// expires within 30 minutes, and it must finish before the post.
			await Client.RefreshCredentials();

			var trackEventResponse = await Client.PostRequestAsync<TrackEventResponse, TrackEventRequest>(webServiceUrl, request);
			return trackEventResponse;
		}

		#endregion
	}
}
