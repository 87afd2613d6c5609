/*
 * The tracking reply has no members beyond those of BaseResponse.
 */
using System.Runtime.Serialization;
using ValroNix.Api.ServiceContract.Portable.Common.RequestResponse;

namespace ValroNix.Api.ServiceContract.Portable.Tracking.RequestResponse
{
	[DataContract(Namespace = "")]
	public class TrackEventResponse : BaseResponse
	{

	}
}
