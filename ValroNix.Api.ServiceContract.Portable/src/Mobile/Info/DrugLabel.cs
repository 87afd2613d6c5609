/*
 * A drug label row of the reference data, and also the payload of GetFullLabelResponse.
 */
using System.Runtime.Serialization;

namespace ValroNix.Api.ServiceContract.Portable.Mobile.Info
{
	/// <summary>
	/// LabelHtml is sent only by GetFullLabel.
	/// </summary>
	[DataContract(Namespace = "")]
	public class DrugLabel
	{
		[DataMember(EmitDefaultValue = false, Order = 1)]
		public int DrugLabelId { get; set; }

		/// <summary>
		/// The version id sits beside the label id, so a row names one version of one label.
		/// </summary>
		[DataMember(EmitDefaultValue = false, Order = 2)]
		public int DrugLabelVersionId { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 3)]
		public string BrandName { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 4)]
		public string GenericName { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 5)]
		public string Manufacturer { get; set; }

		/// <summary>
		/// With EmitDefaultValue false, Hidden and Deleted are sent only when true; a reader that
		/// finds either missing gets false.
		/// </summary>
		[DataMember(EmitDefaultValue = false, Order = 6)]
		public bool Hidden { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 7)]
		public string LabelHtml { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 999)]
		public bool Deleted { get; set; }
	}
}
