/*
 * Interactions event recording the search text that found no item.
 */
namespace ValroNix.Core.Tracking.Events.Interactions
{
    public class InteractionsAddSearchItemNotFoundEvent : BaseInteractionsEvent
    {

        public InteractionsAddSearchItemNotFoundEvent(string searchText)
        {
            LoadProperties(searchText);
        }

        private void LoadProperties(string searchText)
        {
            // Null or blank search text is dropped by the string Add overload.
            Properties.Add("SearchText", searchText);
        }

    }
}
