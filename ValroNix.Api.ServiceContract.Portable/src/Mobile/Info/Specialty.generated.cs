/*
 * Data contract for one specialty lookup row, a code with its description, and null members are
 * left out of output.
 */
namespace ValroNix.Api.ServiceContract.Portable.Mobile.Info
{
	using System.Runtime.Serialization;
	
	
	[System.Runtime.Serialization.DataContract(Namespace="")]
	public class Specialty
	{
		
		/// <summary>
		/// GetSpecialtyDescription matches Code to a trimmed input ignoring case, while the link
		/// join matches it exactly.
		/// </summary>
		[System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
		public string Code
		{
			get;
			set;
		}
		
		[System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
		public string Description
		{
			get;
			set;
		}
	}
}
