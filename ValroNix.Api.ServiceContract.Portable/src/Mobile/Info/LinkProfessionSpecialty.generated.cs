/*
 * Data contract for a single link row pairing a profession code with a specialty code.
 */
namespace ValroNix.Api.ServiceContract.Portable.Mobile.Info
{
	using System.Runtime.Serialization;
	
	
	[System.Runtime.Serialization.DataContract(Namespace="")]
	public class LinkProfessionSpecialty
	{
		
		/// <summary>
		/// ProfessionSpecialtyInfo compares ProfessionCode to a trimmed input ignoring case, but
		/// joins SpecialtyCode to Specialty.Code with exact, case-sensitive equality.
		/// </summary>
		[System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
		public string ProfessionCode
		{
			get;
			set;
		}
		
		[System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
		public string SpecialtyCode
		{
			get;
			set;
		}
	}
}
