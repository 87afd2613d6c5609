/*
 * Decides whether in-app messages may appear by asking the page that App.Tracking last recorded.
 */
namespace ValroNix.Core.Notifications
{
    using Notifications.Interfaces;

    public static class NotificationsHelper
    {
        public static bool InAppMessagesPermitted()
        {
            // Returns false when tracking or its last page is null, or when that page does not
            // implement IPermitInAppMessages; otherwise it returns the page's own answer.
            if (App.Tracking?.LastPageTracked is IPermitInAppMessages lastPageTracked)
            {
                return lastPageTracked.PermitInAppMessages();
            }

            return false;
        }
    }
}
