/*
 * A tracking event with no properties, sent to both destination types.
 */
namespace ValroNix.Core.Tracking.Events.Compare
{
    public class CompareItemsEditViewEvent : TrackingEvent
    {
        public CompareItemsEditViewEvent() : base(TrackingDestinationTypes.Both)
        {
        }
    }
}
