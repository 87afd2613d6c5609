/*
 * Builds request URLs and bodies for the api/Mobile/ endpoints and returns the typed responses
 * from the shared client. Most calls are GET requests whose parameters are written straight into
 * the query string. GetDrugSummarySectionsByIds is the exception: it posts a JSON body. Only
 * GetDatabaseAsync passes a cancellation token on, and only GetGsddProductsAsync sets
 * ConfigureAwait(false). None of these methods refreshes credentials first.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using ValroNix.Api.ServiceContract.Portable.Mobile.RequestResponse;

namespace ValroNix.Api.ServiceContract.Portable.Clients.ServiceMethods
{
	public class MobileMethods : BaseMethods
	{

		const string MethodPrefix = "api/Mobile/";

		public MobileMethods(MobileServiceClient client) : base(client)
		{

		}

		#region Database

		public async Task<GetDatabaseResponse> GetDatabaseAsync(long dbVersion, CancellationToken ct = default(CancellationToken), bool versionInfoOnly = false)
		{
			// Booleans are formatted as True or False. For example, dbVersion 42 with the default
			// flag gives "api/Mobile/GetDatabase?dbVersion=42&versionInfoOnly=False".
			string webServiceUrl = MethodPrefix + $"GetDatabase?dbVersion={dbVersion}&versionInfoOnly={versionInfoOnly}";
			// The token goes to the client, so a caller can cancel a database download.
			var databaseResponse = await Client.GetRequestAsync<GetDatabaseResponse>(webServiceUrl, ct);
			
			return databaseResponse;
		}

		#endregion

		#region DrugSummary

		public async Task<GetDrugSummarySectionResponse> GetDrugSummarySectionById(int id)
		{
			string webServiceUrl = MethodPrefix + $"GetDrugSummarySection?id={id}";
			var drugSummarySectionResponse = await Client.GetRequestAsync<GetDrugSummarySectionResponse>(webServiceUrl);
			return drugSummarySectionResponse;
		}

		public async Task<GetDrugSummarySectionsResponse> GetDrugSummarySectionsByIds(IEnumerable<int> ids)
		{
			// The ids go into the request body as a JSON array rather than the query. For example,
			// ids 3 and 7 become "[3,7]".
			var request = JsonConvert.SerializeObject(ids);
			var ct = new StringContent(request, Encoding.UTF8, "application/json");
			var drugSummarySectionResponse = await Client.PostRequestAsync<GetDrugSummarySectionsResponse>(MethodPrefix + "GetDrugSummarySections", ct);
			return drugSummarySectionResponse;
		}

		#endregion

		#region GetFullLabel

		public async Task<GetFullLabelResponse> GetFullLabelAsync(int drugLabelId, bool contentOnly = true)
		{
			// contentOnly defaults to true, which sends contentOnly=True unless the caller asks
			// otherwise.
			string webServiceUrl = MethodPrefix + $"GetFullLabel?drugLabelId={drugLabelId}&contentOnly={contentOnly}";
			var fullLabelResponse = await Client.GetRequestAsync<GetFullLabelResponse>(webServiceUrl);
			return fullLabelResponse;
		}

		#endregion

		#region GetGsddProducts

		public async Task<GetGSDDProductsResponse> GetGsddProductsAsync(string productNameFilter, int limit)
		{
			// productNameFilter is inserted without escaping, so a filter containing '&' or '#'
			// changes the query itself.
			string webServiceUrl = MethodPrefix + $"GetGSDDProductsByName?productNameContains={productNameFilter}&limit={limit}";
			// ConfigureAwait(false) lets the continuation run off the caller's synchronization
			// context.
			var gsddProductsResponse = await Client.GetRequestAsync<GetGSDDProductsResponse>(webServiceUrl).ConfigureAwait(false);
			return gsddProductsResponse;
		}

		#endregion

		#region GetInteraction

		public async Task<GetInteractionResponse> GetInteractionAsync(string productIdList, bool includeLifeStyle = true, bool includeProfessionalNotes = true, bool includeConsumerNotes = true)
		{
			// productIdList is inserted as given, so its format and any escaping are up to the
			// caller. All three flags default to True.
			var webServiceUrl = MethodPrefix + $"GetInteraction?productIdList={productIdList}&includeLifeStyle={includeLifeStyle}&includeProfessionalNotes={includeProfessionalNotes}&includeConsumerNotes={includeConsumerNotes}";
			var interactionResponse = await Client.GetRequestAsync<GetInteractionResponse>(webServiceUrl);
			return interactionResponse;
		}

		#endregion

		#region GetPillLookup

		public async Task<GetPillLookupResponse> GetPillLookupAsync()
		{
			var getPillLookupReponse = await Client.GetRequestAsync<GetPillLookupResponse>(MethodPrefix + "GetPillLookup");
			return getPillLookupReponse;
		}

		#endregion

		#region GetPillIdentifier

		public async Task<GetPillIdentifierResponse> GetProductIdentifierAsync(string imprint1,
			string imprint2, int drugColorId, int drugShapeId, int drugScoringId, string appUrl, string thumbNailFolder, int limit)
		{
			// Only the imprints are escaped, for example "A 1" becomes "A%201".
			// Uri.EscapeDataString throws on null, so both imprints must be non-null. appUrl and
			// thumbNailFolder go in unescaped.
			string webServiceUrl = MethodPrefix + $"GetPillSearchResults?imprint1={System.Uri.EscapeDataString(imprint1)}&imprint2={System.Uri.EscapeDataString(imprint2)}&drugcolorId={drugColorId}&drugShapeId={drugShapeId}&drugScoringId={drugScoringId}&appURL={appUrl}&thumbNailFolder={thumbNailFolder}&limit={limit}";
			var pillIdentifierResponse = await Client.GetRequestAsync<GetPillIdentifierResponse>(webServiceUrl);
			return pillIdentifierResponse;
		}

		#endregion

		#region GetDrugCompareGroupInfo

		public async Task<GetDrugCompareGroupInfoResponse> GetDrugCompareGroupInfoAsync()
		{
			var drugCompareGroupInfoResponse = await Client.GetRequestAsync<GetDrugCompareGroupInfoResponse>(MethodPrefix + $"GetDrugCompareGroupInfo");
			return drugCompareGroupInfoResponse;
		}

		#endregion

		#region GetLegacyDrugSummaryMappings

		public async Task<GetLegacyDrugSummaryMappingsResponse> GetLegacyDrugSummaryMappingsAsync()
		{
			var legacyDrugSummaryMappingsResponse = await Client.GetRequestAsync<GetLegacyDrugSummaryMappingsResponse>(MethodPrefix + $"GetLegacyDrugSummaryMappings");
			return legacyDrugSummaryMappingsResponse;
		}

		#endregion
	}
}
