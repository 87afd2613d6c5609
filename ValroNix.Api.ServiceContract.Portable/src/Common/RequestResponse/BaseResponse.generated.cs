/*
 * Abstract base for every response contract here, holding an error record and an HTTP status; a
 * freshly built response reads as a success.
 */
namespace ValroNix.Api.ServiceContract.Portable.Common.RequestResponse
{
	using System.Runtime.Serialization;
	
	
	[System.Runtime.Serialization.DataContract(Namespace="")]
	public abstract class BaseResponse
	{
		
		protected BaseResponse()
		{
			// Error starts non-null with Code 0 and empty strings, so Error.Code can be read
			// without a null check.
			Error = new ValroNix.Api.ServiceContract.Portable.Common.Info.ErrorInformation();
			// OK is only the starting value; it is meant to be set when a call fails.
			HttpStatusCode = System.Net.HttpStatusCode.OK;
		}
		
		[System.Runtime.Serialization.DataMemberAttribute()]
		public ValroNix.Api.ServiceContract.Portable.Common.Info.ErrorInformation Error
		{
			get;
			set;
		}
		
		[System.Runtime.Serialization.DataMemberAttribute()]
		public System.Net.HttpStatusCode HttpStatusCode
		{
			get;
			set;
		}
	}
}
