/*
 * Records the pill search fields used and how many results were found, for both destinations.
 */
namespace ValroNix.Core.Tracking.Events.Tools
{
    public class DoPillIdSearchEvent : TrackingEvent
    {

        public DoPillIdSearchEvent(string imprint1, string imprint2, string color, string shape, string scoring, int resultCount) : base(TrackingDestinationTypes.Both)
        {
            LoadProperties(imprint1, imprint2, color, shape, scoring, resultCount);
        }

        private void LoadProperties(string imprint1, string imprint2, string color, string shape, string scoring, int resultCount)
        {
            // Each null or blank field is left out, so an empty imprint2 adds no "Imprint2" key;
            // the result count is always added.
            Properties.Add("Imprint1", imprint1);
            Properties.Add("Imprint2", imprint2);
            Properties.Add("Color", color);
            Properties.Add("Shape", shape);
            Properties.Add("Scoring", scoring);
            Properties.Add("ResultCount", resultCount.ToString());
        }

    }
}
