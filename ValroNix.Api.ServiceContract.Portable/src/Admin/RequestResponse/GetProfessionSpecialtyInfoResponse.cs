/*
 * Response that adds one ProfessionSpecialtyInfo member to BaseResponse. The member is left out of
 * the serialized form when it is null.
 */
using System.Runtime.Serialization;
using ValroNix.Api.ServiceContract.Portable.Admin.Info;
using ValroNix.Api.ServiceContract.Portable.Common.RequestResponse;

namespace ValroNix.Api.ServiceContract.Portable.Admin.RequestResponse
{
	[DataContract(Namespace = "")]
	public class GetProfessionSpecialtyInfoResponse : BaseResponse
	{
		
		[DataMember(EmitDefaultValue = false, Order = 1)]
		public ProfessionSpecialtyInfo ProfessionSpecialtyInfo { get; set; }
	}

	
}
