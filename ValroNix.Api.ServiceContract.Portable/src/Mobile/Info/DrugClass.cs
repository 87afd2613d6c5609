/*
 * A drug class row of the reference data, serialized by a data contract serializer with no
 * namespace.
 */
using System.Runtime.Serialization;

namespace ValroNix.Api.ServiceContract.Portable.Mobile.Info
{
	[DataContract(Namespace = "")]
	public class DrugClass
	{
		[DataMember(EmitDefaultValue = false, Order = 1)]
		public int DrugClassId { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 2)]
		public string ClassName { get; set; }

		/// <summary>
		/// Order 999 keeps Deleted last, and it is sent only when true.
		/// </summary>
		[DataMember(EmitDefaultValue = false, Order = 999)]
		public bool Deleted { get; set; }
	}
}
