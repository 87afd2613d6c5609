/*
 * A tracking event that records the search text for a search that found no results, under the
 * SearchText key.
 */
namespace ValroNix.Core.Tracking.Events.Drugs
{
    public class SearchResultsNotFoundEvent : TrackingEvent
    {
        public SearchResultsNotFoundEvent(string searchText) : base(TrackingDestinationTypes.Both)
        {
            LoadProperties(searchText);
        }

        private void LoadProperties(string searchText)
        {
            Properties.Add("SearchText", searchText, TrackingDestinationTypes.Both);
        }
    }
}
