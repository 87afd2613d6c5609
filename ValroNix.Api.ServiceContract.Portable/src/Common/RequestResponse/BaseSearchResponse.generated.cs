/*
 * Response wrapper for searches, holding a typed result list plus a separate 64-bit row total.
 */
namespace ValroNix.Api.ServiceContract.Portable.Common.RequestResponse
{
	using System.Runtime.Serialization;
	
	
	[System.Runtime.Serialization.DataContract(Namespace="")]
	public class BaseSearchResponse<T> : BaseResponse
	{
		
		public BaseSearchResponse()
		{
			// TotalRows is set on its own and is not derived from Results.Count.
			TotalRows = 0;
			Results = new System.Collections.Generic.List<T>();
		}
		
		/// <summary>
		/// Order 1 and Order 3 put TotalRows ahead of Results when serialized.
		/// </summary>
		[System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=true, Order=1)]
		public long TotalRows
		{
			get;
			set;
		}
		
		[System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=true, Order=3)]
		public System.Collections.Generic.List<T> Results
		{
			get;
			set;
		}
	}
}
