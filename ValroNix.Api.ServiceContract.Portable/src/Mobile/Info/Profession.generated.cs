/*
 * Data contract for one profession lookup row, a code with its description, and null members are
 * left out of output.
 */
namespace ValroNix.Api.ServiceContract.Portable.Mobile.Info
{
	using System.Runtime.Serialization;
	
	
	[System.Runtime.Serialization.DataContract(Namespace="")]
	public class Profession
	{
		
		/// <summary>
		/// GetProfessions sorts by Code, and GetProfessionDescription matches Code to a trimmed
		/// input ignoring case.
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
