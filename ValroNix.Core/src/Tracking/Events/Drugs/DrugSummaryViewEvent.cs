/*
 * A tracking event that records a viewed drug summary and whether compare mode was on.
 */
using ValroNix.Core.Data.Models.Common;
using ValroNix.Core.Data.Models.Common.Interfaces;

namespace ValroNix.Core.Tracking.Events.Drugs
{
    public class DrugSummaryViewEvent : TrackingEvent
    {
        public DrugSummaryViewEvent(IDrugSummary drugSummary, bool isCompareMode) : base(TrackingDestinationTypes.Both)
        {
            LoadProperties(drugSummary, isCompareMode);
        }

        private void LoadProperties(IDrugSummary drugSummary, bool isCompareMode)
        {
            LoadDrugSummaryProperties(drugSummary);

            // The null-conditional call skips the flag when Properties is null. Otherwise it
            // stores "True" or "False".
            Properties?.Add("IsCompareMode", isCompareMode.ToString(), TrackingDestinationTypes.Both);
        }
    }
}
