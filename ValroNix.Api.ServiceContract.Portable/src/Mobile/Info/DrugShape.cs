/*
 * One shape option of the pill lookup lists; zero ids and null names are not serialized.
 */
using System.Runtime.Serialization;

namespace ValroNix.Api.ServiceContract.Portable.Mobile.Info
{
	[DataContract(Namespace = "")]
	public class DrugShape
	{
		[DataMember(EmitDefaultValue = false, Order = 1)]
		public int ShapeId { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 2)]
		public string ShapeName { get; set; }
	}
}
