/*
 * A tracking event for a tapped search result that records the search text, the result count and
 * details chosen by the result's concrete type. Drug summary results also set DrugSummaryId and
 * DrugSummaryVersionId on the event.
 */
using ValroNix.Core.Data.Models.Common;
using ValroNix.Core.Data.Models.Common.Interfaces;

namespace ValroNix.Core.Tracking.Events.Drugs
{
    public class DrugSummarySearchItemTappedEvent : TrackingEvent
    {
        public DrugSummarySearchItemTappedEvent(ILookupViewSearchResult searchItem,
            string searchText, int resultCount) : base(TrackingDestinationTypes.Both)
        {
            LoadProperties(searchItem, searchText, resultCount);
        }

        private void LoadProperties(ILookupViewSearchResult searchItem, string searchText, int resultCount)
        {
            // With a null item the event carries no properties at all, not even the search text or
            // count.
            if (searchItem == null)
                return;

            Properties.Add("SearchText", searchText, TrackingDestinationTypes.Both);
            // The count is stored as text, so 12 is recorded as "12".
            Properties.Add("ResultCount", resultCount.ToString(), TrackingDestinationTypes.Both);

            // The three type checks are separate ifs. An item that matches none of them records
            // only SearchText and ResultCount, with no ItemType.
            if (searchItem is DrugSummarySearchResult)
            {
                var resultItem = (DrugSummarySearchResult) searchItem;
                
                // Only this branch fills the id fields. Class and label results leave them at
                // their defaults.
                DrugSummaryId = resultItem.DrugSummaryId;
                DrugSummaryVersionId = resultItem.DrugSummaryVersionId;

                Properties.AddDrugSummaryInfo(resultItem);
                Properties.Add("ItemType", "DrugSummary", TrackingDestinationTypes.Both);
            }

            if (searchItem is DrugClassSearchResult)
            {
                var resultItem = (DrugClassSearchResult) searchItem;
                Properties.AddDrugClassInfo(resultItem);
                Properties.Add("ItemType", "DrugClass", TrackingDestinationTypes.Both);
            }

            if (searchItem is DrugLabelSearchResult)
            {
                var resultItem = (DrugLabelSearchResult) searchItem;
                Properties.AddDrugLabelInfo(resultItem);
                Properties.Add("ItemType", "DrugLabel", TrackingDestinationTypes.Both);
            }
        }
    }
}
