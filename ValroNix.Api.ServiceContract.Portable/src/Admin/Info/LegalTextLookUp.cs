/*
 * Describes one legal text entry as the service serializes it. EmitDefaultValue=false leaves out
 * zero, false and null values, so a missing Active or Deleted reads as false.
 */
using System.Runtime.Serialization;

namespace ValroNix.Api.ServiceContract.Portable.Admin.Info
{
	[DataContract(Namespace = "", Name = "LegalText")]
	public class LegalTextLookUp
	{
		/// <summary>
		/// Id and Code share Order 1. DataContractSerializer puts members of equal order
		/// alphabetically by their serialized name.
		/// </summary>
		[DataMember(EmitDefaultValue = false, Order = 1, Name = "Id")]
		public int TextId { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 1)]
		public string Code { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 2)]
		public string Name { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 3)]
		public bool Active { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 4)]
		public long VersionId { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 999)]
		public bool Deleted { get; set; }
	}
}
