/*
 * Pairs a profession code with a specialty code, with both members left out when null.
 */
using System.Runtime.Serialization;

namespace ValroNix.Api.ServiceContract.Portable.Admin.Info
{
	[DataContract(Namespace = "")]
	public class LinkProfessionSpecialty
	{
		[DataMember(EmitDefaultValue = false, Order = 1)]
		public string ProfessionCode { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 2)]
		public string SpecialtyCode { get; set; }
	}
}
