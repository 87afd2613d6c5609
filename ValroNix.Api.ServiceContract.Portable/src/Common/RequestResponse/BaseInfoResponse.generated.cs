/*
 * Response wrapper that carries a single item of type T, next to the inherited error record and
 * HTTP status.
 */
namespace ValroNix.Api.ServiceContract.Portable.Common.RequestResponse
{
	using System.Runtime.Serialization;
	
	
	[System.Runtime.Serialization.DataContract(Namespace="")]
	public class BaseInfoResponse<T> : BaseResponse where T : new()
	{
		
		public BaseInfoResponse()
		{
			// The new() constraint on T makes this call compile, so Info starts as a default-built
			// T rather than null.
			this.Info = new T();
		}
		
		[System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=true, Order=99)]
		public T Info
		{
			get;
			set;
		}
	}
}
