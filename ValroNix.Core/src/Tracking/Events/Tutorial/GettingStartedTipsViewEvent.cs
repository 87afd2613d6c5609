/*
 * Event with no properties for both destinations; EventType reads "GettingStartedTipsView".
 */
namespace ValroNix.Core.Tracking.Events.Tutorial
{
    public class GettingStartedTipsViewEvent : TrackingEvent
    {

        public GettingStartedTipsViewEvent() : base(TrackingDestinationTypes.Both)
        {
        }

    }
}
