/*
 * A tracking event with no properties, sent to both destination types.
 */
namespace ValroNix.Core.Tracking.Events.Drugs
{
    public class HomeViewEvent : TrackingEvent
    {
        public HomeViewEvent() : base(TrackingDestinationTypes.Both)
        {
        }
    }
}
