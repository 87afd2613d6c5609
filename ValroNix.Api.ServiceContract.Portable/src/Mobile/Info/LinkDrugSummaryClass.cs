/*
 * A link row that joins one drug summary to one drug class by their ids; Deleted is sent only when
 * true.
 */
using System.Runtime.Serialization;

namespace ValroNix.Api.ServiceContract.Portable.Mobile.Info
{
	[DataContract(Namespace = "")]
	public class LinkDrugSummaryClass
	{
		[DataMember(EmitDefaultValue = false, Order = 1)]
		public int LinkDrugSummaryClassId { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 2)]
		public int DrugSummaryId { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 3)]
		public int DrugClassId { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 999)]
		public bool Deleted { get; set; }
	}
}
