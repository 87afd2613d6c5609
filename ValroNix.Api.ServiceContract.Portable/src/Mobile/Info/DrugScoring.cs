/*
 * One scoring option of the pill lookup lists, sent as an id and a name.
 */
using System.Runtime.Serialization;

namespace ValroNix.Api.ServiceContract.Portable.Mobile.Info
{
	[DataContract(Namespace = "")]
	public class DrugScoring
	{
		[DataMember(EmitDefaultValue = false, Order = 1)]
		public int ScoringId { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 2)]
		public string ScoringName { get; set; }
	}
}
