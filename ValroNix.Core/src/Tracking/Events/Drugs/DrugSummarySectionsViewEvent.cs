/*
 * A tracking event that records the drug summary whose sections are being viewed, through
 * LoadDrugSummaryProperties.
 */
using ValroNix.Core.Data.Models.Common;
using ValroNix.Core.Data.Models.Common.Interfaces;

namespace ValroNix.Core.Tracking.Events.Drugs
{
    public class DrugSummarySectionsViewEvent : TrackingEvent
    {
        public DrugSummarySectionsViewEvent(IDrugSummaryInfo drugSummary) : base(TrackingDestinationTypes.Both)
        {
            LoadDrugSummaryProperties(drugSummary);
        }
    }
}
