/*
 * A tracking event that records a drug summary together with one of its full labels.
 */
using ValroNix.Core.Data.Models.Common;
using ValroNix.Core.Data.Models.Common.Interfaces;

namespace ValroNix.Core.Tracking.Events.Drugs
{
    public class FullLabelViewEvent : TrackingEvent
    {
        public FullLabelViewEvent(IDrugSummary drugSummary, IDrugLabel drugLabel) : base(TrackingDestinationTypes.Both)
        {
            LoadProperties(drugSummary, drugLabel);
        }

        private void LoadProperties(IDrugSummary drugSummary, IDrugLabel drugLabel)
        {
            // A missing summary or label sets Properties to null, so the event carries no
            // properties at all.
            if (drugSummary == null || drugLabel == null)
            {
                Properties = null;
                return;
            }

            LoadDrugSummaryProperties(drugSummary);
            Properties.AddDrugLabelInfo(drugLabel);
        }
    }
}
