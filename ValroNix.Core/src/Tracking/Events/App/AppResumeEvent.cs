/*
 * A tracking event with no properties, sent to both destination types.
 */
namespace ValroNix.Core.Tracking.Events.App
{
    public class AppResumeEvent : TrackingEvent
    {
        public AppResumeEvent() : base(TrackingDestinationTypes.Both)
        {
        }
    }
}
