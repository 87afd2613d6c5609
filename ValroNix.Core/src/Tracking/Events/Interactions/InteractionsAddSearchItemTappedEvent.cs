/*
 * Interactions event recording the tapped product, the search text and the number of results
 * shown.
 */
using ValroNix.Core.Data.Models.Common;

namespace ValroNix.Core.Tracking.Events.Interactions
{
    public class InteractionsAddSearchItemTappedEvent : BaseInteractionsEvent 
    {

        public InteractionsAddSearchItemTappedEvent(InteractionDrugSearchInfo drugSearchInfo, string searchText, int resultCount)
        {
            LoadProperties(drugSearchInfo, searchText, resultCount);
        }

        private void LoadProperties(InteractionDrugSearchInfo drugSearchInfo, string searchText, int resultCount)
        {
            // A null item means no search text or count is stored either.
            if (drugSearchInfo == null)
                return;

            AddProductInfoProperties(drugSearchInfo);

            // Blank search text is dropped by the string overload, while the count is always
            // stored as text.
            Properties.Add("SearchText", searchText);
            Properties.Add("ResultCount", resultCount.ToString());
        }

    }
}
