/*
 * Empty abstract base for request contracts; it adds no members to the serialized data.
 */
namespace ValroNix.Api.ServiceContract.Portable.Common.RequestResponse
{
	using System.Runtime.Serialization;
	
	
	[System.Runtime.Serialization.DataContract(Namespace="")]
	public abstract class BaseRequest
	{
		
		protected BaseRequest()
		{
		}
	}
}
