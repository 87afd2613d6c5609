using System.Runtime.Serialization;

namespace ValroNix.Api.ServiceContract.Portable.Admin.Info
{
	/// <summary>
	/// Specialty structure, used within <see cref="ProfessionSpecialtyInfo"/>
	/// </summary>
	[DataContract(Namespace = "")]
	public class Specialty
	{
		/// <summary>
		/// Specialty Code
		/// </summary>
		[DataMember(EmitDefaultValue = false, Order = 1)]
		public string Code { get; set; }
		/// <summary>
		/// Specialty Description
		/// </summary>
		[DataMember(EmitDefaultValue = false, Order = 2)]
		public string Description { get; set; }
	}
}
