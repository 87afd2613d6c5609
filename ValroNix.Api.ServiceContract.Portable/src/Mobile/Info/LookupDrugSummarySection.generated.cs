/*
 * Data contract for one lookup row describing a drug summary section, with a code, description,
 * sort position and visibility flags. Since EmitDefaultValue is false on every member, zero, null
 * and false values are left out of the serialized form.
 */
namespace ValroNix.Api.ServiceContract.Portable.Mobile.Info
{
	using System.Runtime.Serialization;
	
	
	[System.Runtime.Serialization.DataContract(Namespace="")]
	public class LookupDrugSummarySection
	{
		
		/// <summary>
		/// Serialized under the key "Id", not under the property name.
		/// </summary>
		[System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1, Name="Id")]
		public int LookupDrugSummarySectionId
		{
			get;
			set;
		}
		
		[System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
		public string Code
		{
			get;
			set;
		}
		
		[System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
		public string Description
		{
			get;
			set;
		}
		
		/// <summary>
		/// A SortOrder of 0 is omitted from output and reads as 0 again when absent.
		/// </summary>
		[System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=4)]
		public int SortOrder
		{
			get;
			set;
		}
		
		/// <summary>
		/// Hidden and Active are separate flags, so a row can be both active and hidden.
		/// </summary>
		[System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=5)]
		public bool Hidden
		{
			get;
			set;
		}
		
		[System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=6)]
		public bool Active
		{
			get;
			set;
		}
		
		/// <summary>
		/// Order 999 keeps Deleted after every other member.
		/// </summary>
		[System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=999)]
		public bool Deleted
		{
			get;
			set;
		}
	}
}
