/*
 * The reply of the full label call, whose DrugLabel is the one that carries LabelHtml.
 */
using System.Runtime.Serialization;
using ValroNix.Api.ServiceContract.Portable.Mobile.Info;
using ValroNix.Api.ServiceContract.Portable.Common.RequestResponse;

namespace ValroNix.Api.ServiceContract.Portable.Mobile.RequestResponse
{
	[DataContract(Namespace = "")]
	public class GetFullLabelResponse : BaseResponse
	{
		[DataMember(EmitDefaultValue = false, Order = 1)]
		public DrugLabel LabelInfo { get; set; }
	}
}
