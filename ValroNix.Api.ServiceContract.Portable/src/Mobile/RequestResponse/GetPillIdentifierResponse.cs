/*
 * The products that match a pill identifier query, each with its image links.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ValroNix.Api.ServiceContract.Portable.Mobile.Info;
using ValroNix.Api.ServiceContract.Portable.Common.RequestResponse;

namespace ValroNix.Api.ServiceContract.Portable.Mobile.RequestResponse
{
	[DataContract(Namespace = "")]
	public class GetPillIdentifierResponse : BaseResponse
	{
		/// <summary>
		/// Being non-null, Products is serialized even when there are no matches.
		/// </summary>
		public GetPillIdentifierResponse()
		{
			// Starts empty rather than null, as BaseInfoListResponse<T> does.
			Products = new List<DrugIdentifier>();
		}

		[DataMember(EmitDefaultValue = false, Order = 1)]
		public List<DrugIdentifier> Products { get; set; }
	}
}
