/*
 * Serves as the landing page, with buttons for signing in and creating an account. Both tap
 * handlers share a single lock flag, so only one push runs at a time. The page also supplies its
 * own page-view tracking event.
 */
using System;

using Acr.UserDialogs;

using ValroNix.Core.Controls;
using ValroNix.Core.Tracking.Events;
using ValroNix.Core.Tracking.Events.Account;
using ValroNix.Core.Tracking.Interfaces;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValroNix.Core.Areas.Account.Views
{
    public partial class LaunchView : HiddenNavBarContentPage, ITrackingPage
    {
        /// <summary>
        /// Set before the first await and cleared after the push finishes, so a repeated tap on
        /// either button in that window is ignored.
        /// </summary>
        private bool _tapLock;

        public LaunchView()
        {
            InitializeComponent();
        }

        private async void OnSignInClicked(object sender, EventArgs args)
        {
            // Return if event is fired twice
            if (_tapLock)
                return;

            _tapLock = true;

            await Navigation.PushAsync(new LoginView());

            _tapLock = false;
        }

        private async void OnCreateAccontClicked(object sender, EventArgs args)
        {
            // Return if event is fired twice
            if (_tapLock)
                return;

            _tapLock = true;

            // Legal text is synchronized before the account page opens, without a forced update or
            // any progress or completion messages.
            await App.SynchronizeLegalTextAsync(forceUpdate: false, showCompletionMessage: false, showLoadingMessage: false);

            await Navigation.PushAsync(new CreateAccount());

            _tapLock = false;
        }

        public TrackingEvent GetPageViewEvent()
        {
            // A fresh event object is built on each call.
            return new LaunchViewEvent();
        }
    }
}
