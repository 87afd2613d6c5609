/*
 * Event with no properties for both destinations; EventType reads "ComparisonTipsView".
 */
namespace ValroNix.Core.Tracking.Events.Tutorial
{
    public class ComparisonTipsViewEvent : TrackingEvent
    {

        public ComparisonTipsViewEvent() : base(TrackingDestinationTypes.Both)
        {
        }

    }
}
