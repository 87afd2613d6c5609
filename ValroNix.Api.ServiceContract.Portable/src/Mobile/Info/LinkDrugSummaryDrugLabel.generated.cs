/*
 * Data contract for one link row joining a drug summary to a drug label, serialized under short
 * member names.
 */
namespace ValroNix.Api.ServiceContract.Portable.Mobile.Info
{
	using System.Runtime.Serialization;
	
	
	[System.Runtime.Serialization.DataContract(Namespace="")]
	public class LinkDrugSummaryDrugLabel
	{
		
		/// <summary>
		/// Name "Id" is the serialized key; EmitDefaultValue=false leaves out an id of 0.
		/// </summary>
		[System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1, Name="Id")]
		public int LinkDrugSummaryDrugLabelId
		{
			get;
			set;
		}
		
		[System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2, Name="DSId")]
		public int DrugSummaryId
		{
			get;
			set;
		}
		
		[System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3, Name="DLId")]
		public int DrugLabelId
		{
			get;
			set;
		}
		
		/// <summary>
		/// Order 999 keeps Deleted last; because default values are not emitted, a false Deleted is
		/// left out entirely.
		/// </summary>
		[System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=999)]
		public bool Deleted
		{
			get;
			set;
		}
	}
}
