/*
 * Tutorial carousel that, on phones with a 320 by 480 screen, shrinks its five images to 210 by
 * 215. It supplies a page view tracking event. The Get Started button closes it through
 * DismissPage, which reports dismissal to a callback before popping the modal.
 */
using System;
using System.Threading.Tasks;
using ValroNix.Core.Controls;
using ValroNix.Core.Tracking.Events.Tutorial;
using ValroNix.Core.Tracking.Interfaces;
using Xamarin.Forms;

namespace ValroNix.Core.Areas.Tutorial.Views
{
    public partial class GettingStartedTipsView : TutorialCarouselPage, ITrackingModalPage
    {
        public GettingStartedTipsView()
        {
            InitializeComponent();

	        if (Device.Idiom == TargetIdiom.Phone)
	        {
		        // Only this exact size matches, and every other phone or idiom keeps the sizes
		        // from the XAML.
		        if (App.ScreenWidth == 320 && App.ScreenHeight == 480)
		        {
			        image1.WidthRequest = 210;
			        image1.HeightRequest = 215;

			        image2.WidthRequest = 210;
					image2.HeightRequest = 215;

					image3.WidthRequest = 210;
					image3.HeightRequest = 215;

					image4.WidthRequest = 210;
					image4.HeightRequest = 215;

					image5.WidthRequest = 210;
					image5.HeightRequest = 215;
		        }
            }
        }
        
        #region ITrackingPage implementation

        public Tracking.Events.TrackingEvent GetPageViewEvent()
        {
            // Returns a new event object on each call.
            return new GettingStartedTipsViewEvent();
        }

	    #endregion
		
		#region ITrackingModalPage implementation

        public async void OnGetStartedClicked(object sender, EventArgs args)
	    {
		    // Runs as async void because it is an event handler, and DismissPage already swallows
		    // pop failures.
		    await DismissPage();
	    }

		public Action<Page> Dismissed { get; set; }
		public async Task DismissPage()
	    {
		    // This runs before the pop, so the callback fires even when the pop then fails, and
		    // the null-conditional call skips it when no handler is set.
		    Dismissed?.Invoke(this);
		    try
		    {
			    await Navigation.PopModalAsync(true);
		    }
		    catch (Exception)
		    {
			    // ignored
		    }
		}
	    #endregion
    }
}
