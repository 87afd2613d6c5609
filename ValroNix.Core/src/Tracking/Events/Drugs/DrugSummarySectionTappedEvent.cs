/*
 * A tracking event for a tapped drug summary section that records the summary, the section name
 * and two flags. The flags are stored as bool strings, "True" or "False".
 */
using ValroNix.Core.Data.Models.Common;
using ValroNix.Core.Data.Models.Common.Interfaces;

namespace ValroNix.Core.Tracking.Events.Drugs
{
    public class DrugSummarySectionTappedEvent : TrackingEvent
    {
        public DrugSummarySectionTappedEvent(IDrugSummaryInfo drugSummary, string section, bool expand, bool isAuto) :
            base(TrackingDestinationTypes.Both)
        {
            LoadProperties(drugSummary, section, expand, isAuto);
        }

        private void LoadProperties(IDrugSummaryInfo drugSummary, string section, bool expand, bool isAuto)
        {
            LoadDrugSummaryProperties(drugSummary);

            // Properties is checked after LoadDrugSummaryProperties, so the section fields are
            // skipped whenever Properties ends up null at that point.
            if (Properties == null)
                return;

            Properties.Add("Section", section, TrackingDestinationTypes.Both);
            Properties.Add("Expand", expand.ToString(), TrackingDestinationTypes.Both);
            Properties.Add("Auto", isAuto.ToString(), TrackingDestinationTypes.Both);
        }
    }
}
