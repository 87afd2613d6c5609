/*
 * Response that adds an EncodedNetworkId string to the BaseResponse members and omits it when
 * null.
 */
using System.Runtime.Serialization;
using ValroNix.Api.ServiceContract.Portable.Common.RequestResponse;

namespace ValroNix.Api.ServiceContract.Portable.Admin.RequestResponse
{
	[DataContract(Namespace = "")]
	public class GetEncodedNetworkIdResponse: BaseResponse
	{
		[DataMember(EmitDefaultValue = false, Order = 1)]
		public string EncodedNetworkId { get; set; }
	}
}
