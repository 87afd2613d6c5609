using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ValroNix.Api.ServiceContract.Portable.Mobile.Info
{
	/// <summary>
	/// A sample comparison: its name, place and the drug summaries it compares.
	/// </summary>
	[DataContract(Namespace = "")]
	public class DrugCompareGroup
	{
		[DataMember(EmitDefaultValue = false, Order = 1)]
		public string Name { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 2)]
		public int SortOrder { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 3)]
		public List<int> DrugSummaryIds { get; set; }
	}
}
