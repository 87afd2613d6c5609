/*
 * A tracking event that records the saved drug summary through LoadDrugSummaryProperties.
 */
using ValroNix.Core.Data.Models.Common.Interfaces;

namespace ValroNix.Core.Tracking.Events.Drugs
{
    public class SaveDrugSummaryEvent : TrackingEvent
    {
        public SaveDrugSummaryEvent(IDrugSummaryInfo drugSummary) : base(TrackingDestinationTypes.Both)
        {
            LoadDrugSummaryProperties(drugSummary);
        }
    }
}
