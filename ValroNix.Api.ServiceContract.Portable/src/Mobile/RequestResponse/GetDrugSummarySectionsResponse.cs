/*
 * The reply listing drug summary sections; unlike GetInteractionResponse, the list starts null and
 * is omitted while null.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ValroNix.Api.ServiceContract.Portable.Mobile.Info;
using ValroNix.Api.ServiceContract.Portable.Common.RequestResponse;

namespace ValroNix.Api.ServiceContract.Portable.Mobile.RequestResponse
{
	[DataContract(Namespace = "")]
	public class GetDrugSummarySectionsResponse : BaseResponse
	{
		[DataMember(EmitDefaultValue = false, Order = 1)]
		public List<DrugSummarySection> Sections { get; set; }
	}
}
