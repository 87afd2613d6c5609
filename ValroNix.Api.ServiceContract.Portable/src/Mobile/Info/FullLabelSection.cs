/*
 * One section of a drug label's full text, tied to the label by DrugLabelId and placed by
 * SortOrder.
 */
using System.Runtime.Serialization;

namespace ValroNix.Api.ServiceContract.Portable.Mobile.Info
{
	[DataContract(Namespace = "")]
	public class FullLabelSection
	{
		[DataMember(EmitDefaultValue = false, Order = 1)]
		public int FullLabelSectionId { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 2)]
		public int DrugLabelId { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 3)]
		public string Code { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 4)]
		public string Name { get; set; }

		/// <summary>
		/// A SortOrder of 0 is not serialized, so a reader gets 0 back only by default.
		/// </summary>
		[DataMember(EmitDefaultValue = false, Order = 5)]
		public int SortOrder { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 6)]
		public string Url { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 999)]
		public bool Deleted { get; set; }
	}
}
