/*
 * A product as an id and a name, both strings; GetGSDDProductsResponse carries a list of them.
 */
using System.Runtime.Serialization;

namespace ValroNix.Api.ServiceContract.Portable.Mobile.Info
{
	[DataContract(Namespace = "")]
	public class GSDDProduct
	{
		[DataMember(EmitDefaultValue = false, Order = 1)]
		public string ProductId { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 2)]
		public string ProductName { get; set; }
	}
}
