/*
 * Event with no properties for both destinations; EventType reads "DrugSummaryLookupView".
 */
namespace ValroNix.Core.Tracking.Events.Drugs
{
    public class DrugSummaryLookupViewEvent : TrackingEvent
    {

        public DrugSummaryLookupViewEvent() : base(TrackingDestinationTypes.Both)
        {
        }

    }
}
