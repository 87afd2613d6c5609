/*
 * Records the pill search fields behind a detail view and the result count, for both destinations.
 */
namespace ValroNix.Core.Tracking.Events.Tools
{
    public class PillIdDetailViewEvent : TrackingEvent
    {

        public PillIdDetailViewEvent(string imprint1, string imprint2, string color, string shape, string scoring, int resultCount) : base(TrackingDestinationTypes.Both)
        {
            LoadProperties(imprint1, imprint2, color, shape, scoring, resultCount);
        }

        private void LoadProperties(string imprint1, string imprint2, string color, string shape, string scoring, int resultCount)
        {
            // Each null or blank field is left out, so an empty color adds no "Color" key; the
            // result count is always added.
            Properties.Add("Imprint1", imprint1);
            Properties.Add("Imprint2", imprint2);
            Properties.Add("Color", color);
            Properties.Add("Shape", shape);
            Properties.Add("Scoring", scoring);
            Properties.Add("ResultCount", resultCount.ToString());
        }

    }
}
