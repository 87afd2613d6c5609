/*
 * A drug summary row of the reference data, as a Tables delta delivers it.
 */
using System.Runtime.Serialization;

namespace ValroNix.Api.ServiceContract.Portable.Mobile.Info
{
	[DataContract(Namespace = "")]
	public class DrugSummary
	{
		[DataMember(EmitDefaultValue = false, Order = 1)]
		public int DrugSummaryId { get; set; }

		/// <summary>
		/// TrackEventRequest sends this same pair of ids, so an event names one version of a
		/// summary.
		/// </summary>
		[DataMember(EmitDefaultValue = false, Order = 2)]
		public int DrugSummaryVersionId { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 3)]
		public string Name { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 4)]
		public string GenericName { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 5)]
		public string OtherBrandName { get; set; }

		/// <summary>
		/// Order 999 keeps Deleted after every other member.
		/// </summary>
		[DataMember(EmitDefaultValue = false, Order = 999)]
		public bool Deleted { get; set; }
	}
}
