/*
 * One generic name of a drug summary, tied to it by DrugSummaryId.
 */
using System.Runtime.Serialization;

namespace ValroNix.Api.ServiceContract.Portable.Mobile.Info
{
	[DataContract(Namespace = "")]
	public class DrugSummaryGeneric
	{
		[DataMember(EmitDefaultValue = false, Order = 1)]
		public int DrugSummaryGenericId { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 2)]
		public int DrugSummaryId { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 3)]
		public string GenericName { get; set; }

		/// <summary>
		/// BrandNames holds the brands as one string rather than a list.
		/// </summary>
		[DataMember(EmitDefaultValue = false, Order = 4)]
		public string BrandNames { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 999)]
		public bool Deleted { get; set; }
	}
}
