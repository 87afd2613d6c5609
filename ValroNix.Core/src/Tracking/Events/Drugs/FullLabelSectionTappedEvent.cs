/*
 * A tracking event that records a drug summary, its label and the tapped full-label section.
 */
using ValroNix.Core.Data.Models.Common;
using ValroNix.Core.Data.Models.Common.Interfaces;

namespace ValroNix.Core.Tracking.Events.Drugs
{
    public class FullLabelSectionTappedEvent : TrackingEvent
    {
        public FullLabelSectionTappedEvent(IDrugSummaryInfo drugSummary, IDrugLabel drugLabel, string section) :
            base(TrackingDestinationTypes.Both)
        {
            LoadProperties(drugSummary, drugLabel, section);
        }

        private void LoadProperties(IDrugSummaryInfo drugSummary, IDrugLabel drugLabel, string section)
        {
            // If either the summary or the label is missing, Properties is set to null, so the
            // event carries no properties at all, not even the section.
            if (drugSummary == null || drugLabel == null)
            {
                Properties = null;
                return;
            }

            LoadDrugSummaryProperties(drugSummary);
            Properties.AddDrugLabelInfo(drugLabel);

            Properties.Add("Section", section, TrackingDestinationTypes.Both);
        }
    }
}
