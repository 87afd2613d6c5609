/*
 * A tracking event with no properties, sent to both destination types.
 */
namespace ValroNix.Core.Tracking.Events.App
{
    public class AppStartEvent : TrackingEvent
    {
        public AppStartEvent() : base(TrackingDestinationTypes.Both)
        {
        }
    }
}
