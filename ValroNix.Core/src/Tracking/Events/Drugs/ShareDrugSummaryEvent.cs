/*
 * A tracking event that records the shared drug summary through LoadDrugSummaryProperties.
 */
using ValroNix.Core.Data.Models.Common.Interfaces;

namespace ValroNix.Core.Tracking.Events.Drugs
{
    public class ShareDrugSummaryEvent : TrackingEvent
    {
        public ShareDrugSummaryEvent(IDrugSummaryInfo drugSummary) : base(TrackingDestinationTypes.Both)
        {
            LoadDrugSummaryProperties(drugSummary);
        }
    }
}
