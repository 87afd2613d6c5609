/*
 * One tracked value plus the destination it goes to, which defaults to Both unless set.
 */
namespace ValroNix.Core.Tracking.Events
{
    public class TrackingEventProperty
    {

        public TrackingEventProperty()
        {
            Destination = TrackingDestinationTypes.Both;
        }

        public TrackingDestinationTypes Destination { get; set; }

        public string Value { get; set; }

    }
}
