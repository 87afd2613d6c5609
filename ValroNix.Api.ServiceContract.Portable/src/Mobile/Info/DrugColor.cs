/*
 * One pill color option; a zero id or null name is not serialized.
 */
using System.Runtime.Serialization;

namespace ValroNix.Api.ServiceContract.Portable.Mobile.Info
{
	[DataContract(Namespace = "")]
	public class DrugColor
	{
		[DataMember(EmitDefaultValue = false, Order = 1)]
		public int ColorId { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 2)]
		public string ColorName { get; set; }
	}
}
