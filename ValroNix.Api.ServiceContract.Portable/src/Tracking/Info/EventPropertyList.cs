/*
 * A list of event properties serialized as a bare collection, with a constructor that copies from
 * any sequence.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ValroNix.Api.ServiceContract.Portable.Tracking.Info
{
	[CollectionDataContract(Namespace = "")]
	public class EventPropertyList : List<EventProperty>
	{
		public EventPropertyList()
		{
		}

		public EventPropertyList(IEnumerable<EventProperty> properties) : base(properties)
		{
		}
	}
}
