/*
 * Pairs an old drug summary id with the new id it maps to, as GetLegacyDrugSummaryMappingsResponse
 * lists them.
 */
using System.Runtime.Serialization;

namespace ValroNix.Api.ServiceContract.Portable.Mobile.Info
{
	[DataContract(Namespace = "")]
	public class LegacyDrugSummaryMapping
	{
		[DataMember(EmitDefaultValue = false, Order = 1)]
		public int OldDrugSummaryId { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 2)]
		public int NewDrugSummaryId { get; set; }
	}
}
