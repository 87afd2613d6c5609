using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ValroNix.Api.ServiceContract.Portable.Mobile.Info
{
	/// <summary>
	/// The changed rows of each table since the version asked for, and the version they bring the database to. A table without changes is null or empty.
	/// </summary>
	[DataContract(Namespace = "")]
	public class Tables
	{
		[DataMember(EmitDefaultValue = false, Order = 1)]
		public List<DrugSummary> tblDrugSummary { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 2)]
		public List<DrugSummarySection> tblDrugSummarySection { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 3)]
		public List<DrugSummaryGeneric> tblDrugSummaryGeneric { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 4)]
		public List<DrugLabel> tblDrugLabel { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 5)]
		public List<LinkDrugSummaryDrugLabel> tblLinkDrugSummaryDrugLabel { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 6)]
		public List<LinkDrugSummaryClass> tblLinkDrugSummaryClass { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 7)]
		public List<DrugClass> tblDrugClass { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 8)]
		public List<LookupDrugSummarySection> tblLookupDrugSummarySection { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 9)]
		public List<FullLabelSection> tblFullLabelSection { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 10)]
		public VersionInfo tblVersion { get; set; }
	}
}
