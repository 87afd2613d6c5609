/*
 * A tracking event that records the drug summary whose multiple full labels are being viewed.
 */
using ValroNix.Core.Data.Models.Common;
using ValroNix.Core.Data.Models.Common.Interfaces;

namespace ValroNix.Core.Tracking.Events.Drugs
{
    public class MultipleFullLabelsViewEvent : TrackingEvent
    {
        public MultipleFullLabelsViewEvent(IDrugSummaryInfo drugSummary) : base(TrackingDestinationTypes.Both)
        {
            LoadDrugSummaryProperties(drugSummary);
        }
    }
}
