/*
 * Copies a deleted summary's ids onto the event and adds its summary properties; a null summary
 * leaves the event empty.
 */
using ValroNix.Core.Data.Models.Common.Interfaces;

namespace ValroNix.Core.Tracking.Events.Settings
{
    public class DeleteSavedDrugSummaryEvent : TrackingEvent
    {

        public DeleteSavedDrugSummaryEvent(IDrugSummary drugSummary) : base(TrackingDestinationTypes.Both)
        {
            LoadDrugSummaryProperties(drugSummary);
        }

    }
}
