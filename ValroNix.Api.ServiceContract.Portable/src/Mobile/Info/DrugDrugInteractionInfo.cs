/*
 * One interaction between two products, as the interaction call returns it; every field is a
 * string.
 */
using System.Runtime.Serialization;

namespace ValroNix.Api.ServiceContract.Portable.Mobile.Info
{
	/// <summary>
	/// SeverityId runs from "1" (most severe) to "4".
	/// </summary>
	[DataContract(Namespace = "")]
	public class DrugDrugInteractionInfo
	{
		/// <summary>
		/// Product A and product B name the two sides by id and name; any field left null is
		/// omitted from the message.
		/// </summary>
		[DataMember(EmitDefaultValue = false, Order = 1)]
		public string ProductAId { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 2)]
		public string ProductAName { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 3)]
		public string ProductBId { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 4)]
		public string ProductBName { get; set; }

		/// <summary>
		/// SeverityId is text, not a number, so compare it as a string or parse it first.
		/// </summary>
		[DataMember(EmitDefaultValue = false, Order = 5)]
		public string SeverityId { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 6)]
		public string SeverityDescription { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 7)]
		public string ProfessionalNotesAbbr { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 8)]
		public string ClinicalManagementStatement { get; set; }
	}
}
