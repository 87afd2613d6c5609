/*
 * Wraps the version id as a long; a zero version is not serialized.
 */
using System.Runtime.Serialization;

namespace ValroNix.Api.ServiceContract.Portable.Mobile.Info
{
	[DataContract(Namespace = "")]
	public class VersionInfo
	{
		[DataMember(EmitDefaultValue = false, Order = 1)]
		public long VersionId { get; set; }
	}
}
