/*
 * Navigation page that reports a page view to AppTracking whenever its stack changes. A push
 * reports the pushed page, while a pop or pop-to-root reports the page now on top, not the one
 * removed.
 */
using ValroNix.Core.Controls;
using ValroNix.Core.Tracking.Interfaces;
using Xamarin.Forms;
using Page = Xamarin.Forms.Page;

namespace ValroNix.Core.Tracking
{
    public class TrackingNavigationPage : CustomNavigationPage
    {
        
        public TrackingNavigationPage(AppTracking appTracking)
        {
            Init(appTracking);
        }

        public TrackingNavigationPage(AppTracking appTracking, Page root) : base(root)
        {
            Init(appTracking);
        }

        public AppTracking Tracking { get; private set; }

        /// <summary>
        /// Both constructors route here, so the three handlers are attached once per page.
        /// </summary>
        private void Init(AppTracking appTracking)
        {
            Tracking = appTracking;
            Popped += Stack_Popped;
            PoppedToRoot += Stack_PoppedToRoot;
            Pushed += Stack_Pushed;
        }

        private async void Stack_Pushed(object sender, NavigationEventArgs e)
        {
            await Tracking.TrackPageViewAsync(e.Page);
        }

        private async void Stack_PoppedToRoot(object sender, NavigationEventArgs e)
        {
            // Reacts only when the sender is a tracking navigation page, reading its CurrentPage
            // after the pop has taken effect.
            if (sender is TrackingNavigationPage navPage)
            {
                await Tracking.TrackPageViewAsync(navPage.CurrentPage);
            }
        }

        private async void Stack_Popped(object sender, NavigationEventArgs e)
        {
            if (sender is TrackingNavigationPage navPage)
            {
                await Tracking.TrackPageViewAsync(navPage.CurrentPage);
            }
        }
        
    }
}
