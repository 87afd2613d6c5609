/*
 * The three option lists of the pill identifier (colors, shapes and scoring) in one reply; any
 * list left null is omitted.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ValroNix.Api.ServiceContract.Portable.Mobile.Info;
using ValroNix.Api.ServiceContract.Portable.Common.RequestResponse;

namespace ValroNix.Api.ServiceContract.Portable.Mobile.RequestResponse
{
	[DataContract(Namespace = "")]
	public class GetPillLookupResponse : BaseResponse
	{
		/// <summary>
		/// Orders 1 to 3 fix the element order as colors, then shapes, then scoring.
		/// </summary>
		[DataMember(EmitDefaultValue = false, Order = 1)]
		public List<DrugColor> DrugColorList { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 2)]
		public List<DrugShape> DrugShapeList { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 3)]
		public List<DrugScoring> DrugScoringList { get; set; }
	}
}
