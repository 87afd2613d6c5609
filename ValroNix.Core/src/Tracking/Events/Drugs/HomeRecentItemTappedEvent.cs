/*
 * A tracking event that records the tapped recent item through LoadRecentOrSavedItemProperties.
 */
using ValroNix.Core.Data.Models.UserInfo.Interfaces;

namespace ValroNix.Core.Tracking.Events.Drugs
{
    public class HomeRecentItemTappedEvent : TrackingEvent
    {
        public HomeRecentItemTappedEvent(IRecentOrSavedItem item) : base(TrackingDestinationTypes.Both)
        {
            LoadRecentOrSavedItemProperties(item);
        }
    }
}
