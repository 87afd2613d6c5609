/*
 * Carries a profession code and its description as a contract type without an XML namespace.
 */
using System.Runtime.Serialization;

namespace ValroNix.Api.ServiceContract.Portable.Admin.Info
{
	[DataContract(Namespace = "")]
	public class Profession
	{
		[DataMember(EmitDefaultValue = false, Order = 1)]
		public string Code { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 2)]
		public string Description { get; set; }
	}
}
