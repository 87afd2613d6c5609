using System.Runtime.Serialization;

namespace ValroNix.Api.ServiceContract.Portable.Mobile.Info
{
	/// <summary>
	/// A row of the database delta carries no SectionHtml; the sections call fills it.
	/// </summary>
	[DataContract(Namespace = "")]
	public class DrugSummarySection
	{
		[DataMember(EmitDefaultValue = false, Order = 1)]
		public int DrugSummarySectionId { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 2)]
		public int DrugSummaryId { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 3)]
		public int LookupDrugSummarySectionId { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 4)]
		public string Url { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 5)]
		public string SectionHtml { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 999)]
		public bool Deleted { get; set; }
	}
}
