/*
 * A tracking event that records the tapped saved item through LoadRecentOrSavedItemProperties.
 */
using ValroNix.Core.Data.Models.UserInfo.Interfaces;

namespace ValroNix.Core.Tracking.Events.Drugs
{
    public class HomeSavedItemTappedEvent : TrackingEvent
    {
        public HomeSavedItemTappedEvent(IRecentOrSavedItem item) : base(TrackingDestinationTypes.Both)
        {
            LoadRecentOrSavedItemProperties(item);
        }
    }
}
