/*
 * The drug-drug interactions found for a request, one entry per pair of products.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ValroNix.Api.ServiceContract.Portable.Mobile.Info;
using ValroNix.Api.ServiceContract.Portable.Common.RequestResponse;

namespace ValroNix.Api.ServiceContract.Portable.Mobile.RequestResponse
{
	[DataContract(Namespace = "")]
	public class GetInteractionResponse : BaseResponse
	{
		/// <summary>
		/// Because EmitDefaultValue false omits only null, this empty list is still serialized when
		/// nothing is found.
		/// </summary>
		public GetInteractionResponse()
		{
			// Starts empty rather than null, as BaseInfoListResponse<T> does.
			DrugDrugResults = new List<DrugDrugInteractionInfo>();
		}

		[DataMember(EmitDefaultValue = false, Order = 1)]
		public List<DrugDrugInteractionInfo> DrugDrugResults { get; set; }
	}
}
