/*
 * A tracking event that records the new section order as one comma-joined string.
 */
using System.Linq;

namespace ValroNix.Core.Tracking.Events.Drugs
{
    public class ReorderDrugSummarySectionsEvent : TrackingEvent
    {
        public ReorderDrugSummarySectionsEvent(string[] sections) : base(TrackingDestinationTypes.Both)
        {
            LoadProperties(sections);
        }

        private void LoadProperties(string[] sections)
        {
            // For example, ["Dosing", "Warnings"] becomes "Dosing,Warnings". A null array makes
            // string.Join throw ArgumentNullException.
            Properties.Add("Sections", string.Join(",", sections), TrackingDestinationTypes.Both);
        }
    }
}
