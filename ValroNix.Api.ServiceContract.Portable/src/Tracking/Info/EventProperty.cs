/*
 * One key and value pair attached to a tracked event; both are strings, and null ones are omitted.
 */
using System.Runtime.Serialization;

namespace ValroNix.Api.ServiceContract.Portable.Tracking.Info
{
	[DataContract(Namespace = "")]
	public class EventProperty
	{
		[DataMember(EmitDefaultValue = false, Order = 1)]
		public string Key { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 2)]
		public string Value { get; set; }
	}
}
