/*
 * Event with no properties for both destinations; EventType reads "DeleteAllSavedDrugSummaries".
 */
namespace ValroNix.Core.Tracking.Events.Settings
{
    public class DeleteAllSavedDrugSummariesEvent : TrackingEvent
    {

        public DeleteAllSavedDrugSummariesEvent() : base(TrackingDestinationTypes.Both)
        {
        }

    }
}
