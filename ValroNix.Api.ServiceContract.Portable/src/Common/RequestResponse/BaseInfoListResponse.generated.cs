/*
 * Response wrapper that carries a list of items of type T, together with the error record and HTTP
 * status inherited from BaseResponse.
 */
namespace ValroNix.Api.ServiceContract.Portable.Common.RequestResponse
{
	using System.Runtime.Serialization;
	
	
	[System.Runtime.Serialization.DataContract(Namespace="")]
	public class BaseInfoListResponse<T> : BaseResponse
	{
		
		public BaseInfoListResponse()
		{
			// A newly constructed response holds an empty, non-null InfoList.
			InfoList = new System.Collections.Generic.List<T>();
		}
		
		[System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=true, Order=99)]
		public System.Collections.Generic.List<T> InfoList
		{
			get;
			set;
		}
	}
}
