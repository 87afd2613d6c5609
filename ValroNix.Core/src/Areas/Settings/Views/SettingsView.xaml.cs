/*
 * Hub page for settings. Each tap handler pushes a sub-page, clears stored data after
 * confirmation, logs out, or runs a manual update. Most navigation handlers share the PageIsBusy
 * flag: they set it before awaiting and clear it in finally, so a double tap cannot push a page
 * twice. The recently-viewed clear and logout handlers skip that guard and rely on a confirm
 * dialog instead. The update check adds its own _appUpdatesNotBusy flag and chains the legal-text,
 * database and section syncs before refreshing version info through the view model.
 */
using System;
using ValroNix.Core.Areas.Settings.ViewModels;
using Xamarin.Forms;
using Acr.UserDialogs;
using ValroNix.Core.Areas.Account.Views;
using Xamarin.Forms.Xaml;
using ValroNix.Core.Tracking.Events.Settings;
using ValroNix.Core.Tracking.Interfaces;
using ValroNix.Core.Areas.Tutorial.Views;
using ValroNix.Core.Tracking.Events;
using ValroNix.Core.Tracking.Events.Account;
using ValroNix.Core.Utilities;

namespace ValroNix.Core.Areas.Settings.Views
{
    public partial class SettingsView : ContentPage, ITrackingPage
    {
        /// <summary>
        /// Guards only the update sync, separately from PageIsBusy. It is set false before syncing
        /// and afterwards takes whatever RefreshVersionInfo returns.
        /// </summary>
        private bool _appUpdatesNotBusy = true;

        public SettingsView()
        {
            InitializeComponent();

            ViewModel = new SettingsViewModel();
        }// SettingsView

        /// <summary>
        /// Lets a second tap be ignored while a push is still being awaited. Each guarded handler
        /// resets it in finally, so an early return or a failing push never leaves the page locked.
        /// </summary>
        private bool PageIsBusy { get; set; }

        // Saved drugs click event
        public async void OnClickSavedDrugs(object sender, EventArgs args)
        {
            if (PageIsBusy)
            {
                return;
            }
            try
            {
                PageIsBusy = true;

                // The new page is created on each tap, so every visit starts with freshly loaded
                // saved drugs.
                await Navigation.PushAsync(new SavedDrugsView());
            }
            finally
            {
                PageIsBusy = false;
            }
        }// OnClickSavedDrugs

        // Saved comparisons click event
        public async void OnClickSavedComparisons(object sender, EventArgs args)
        {
            if (PageIsBusy)
            {
                return;
            }
            try
            {
                PageIsBusy = true;

                await Navigation.PushAsync(new SavedComparisonsView());
            }
            finally
            {
                PageIsBusy = false;
            }
        }// OnClickSavedComparisons

        // Clear recently viewed
        public async void OnClickClearRecentlyViewed(object sender, EventArgs args)
        {
            // There is no PageIsBusy guard here, and nothing is deleted unless the user confirms.
            bool ok = await UserDialogs.Instance.ConfirmAsync("Are you sure you want to clear recently viewed drugs?",
                null, "Clear All", null);
            if (ok)
            {
                await App.UserDataAccess.DeleteAllRecentItemsAsync();
                // Tells pages subscribed to "RecentItemsChanged" that the list is now empty.
                MessagingCenter.Send(MessageSender.GetInstance(), "RecentItemsChanged", "cleared");
            }
        }// OnClickClearRecentlyViewed

        // Account information click event
        public async void OnClickAccountInformation(object sender, EventArgs args)
        {
            if (PageIsBusy)
            {
                return;
            }
            try
            {
                PageIsBusy = true;
                // Passes the row's label text to the network check. If that check returns false,
                // the handler leaves before navigating, and finally still clears the busy flag.
                bool online = await NetworkHelper.IsNetworkAvailable(accountinformation.Text);
                if (!online)
                {
                    return;
                }
                await Navigation.PushAsync(new AccountInformationView());
            }
            finally
            {
                PageIsBusy = false;
            }
        }// OnClickAccountInformation

        // Data settings click event
        public async void OnClickDataSettings(object sender, EventArgs args)
        {
            if (PageIsBusy)
            {
                return;
            }
            try
            {
                PageIsBusy = true;

                await Navigation.PushAsync(new DataSettingsView());
            }
            finally
            {
                PageIsBusy = false;
            }
        }

        // Getting started tips click event
        public async void OnClickTips(object sender, EventArgs args)
        {
            if (PageIsBusy)
            {
                return;
            }
            try
            {
                PageIsBusy = true;

                // The Dismissed callback lets this page react when the modal closes, in
                // ModalPageDismissed.
                var subview = new GettingStartedTipsView { Dismissed = ModalPageDismissed };
                await Navigation.PushModalAsync(subview);
            }
            finally
            {
                PageIsBusy = false;
            }
        }//OnClickTips

        // About click event
        public async void OnClickAbout(object sender, EventArgs args)
        {
            if (PageIsBusy)
            {
                return;
            }
            try
            {
                PageIsBusy = true;

                await Navigation.PushAsync(new AboutUsView());
            }
            finally
            {
                PageIsBusy = false;
            }
        }//OnClickAbout

        // Contact Us click event
        public async void OnClickContactUs(object sender, EventArgs args)
        {
            if (PageIsBusy)
            {
                return;
            }
            try
            {
                PageIsBusy = true;

                await Navigation.PushAsync(new ContactUsView());
            }
            finally
            {
                PageIsBusy = false;
            }
        }//OnClickContactUs

        // Terms click event
        public async void OnClickTerms(object sender, EventArgs args)
        {
            if (PageIsBusy)
            {
                return;
            }
            try
            {
                PageIsBusy = true;

                await Navigation.PushAsync(new TermOfServiceView());
            }
            finally
            {
                PageIsBusy = false;
            }
        }//OnClickTerms

        // Privacy click event
        public async void OnClickPrivacy(object sender, EventArgs args)
        {
            if (PageIsBusy)
            {
                return;
            }
            try
            {
                PageIsBusy = true;

                await Navigation.PushAsync(new PrivacyPolicyView());
            }
            finally
            {
                PageIsBusy = false;
            }
        }//OnClickPrivacy

        // Logout click event
        public async void OnClickLogout(object sender, EventArgs args)
        {
            // Logout is not guarded by PageIsBusy, and declining the dialog changes nothing.
            bool ok = await UserDialogs.Instance.ConfirmAsync(
                    "Are you sure you’d like to logout?",
                    null, "Yes", "No");
            if (!ok)
            {
                return;
            }

            // Awaited so that the logout event is sent before App.Logout runs.
            await App.Tracking.TrackEventAsync(new LogoutEvent());

            App.Logout();
        }//OnClickLogout

        // Check for updates
        public async void OnClickCheckForUpdates(object sender, EventArgs args)
        {
            if (PageIsBusy)
            {
                return;
            }
            try
            {
                PageIsBusy = true;
                
                bool result = await NetworkHelper.IsNetworkAvailable(checkforupdates.Text);
                if(!result)
                {
                    return;
                }
                // Updates go ahead only on Wi-Fi or when cellular updates are allowed. For
                // example, on cellular with UpdateOverCellular false, the alert is shown and
                // nothing syncs.
                if (!NetworkHelper.IsWifi && !App.UpdateOverCellular)
                {
                    await UserDialogs.Instance.AlertAsync("You have chosen not to allow updates over cellular. You can change this under Data Settings.", null, null);
                    return;
                }
                // Stops a new sync while an earlier one has not finished. If RefreshVersionInfo
                // returned false, every later check on this page instance also stops here.
                if (!_appUpdatesNotBusy)
                {
                    return;
                }
                _appUpdatesNotBusy = false;

                // The second await waits for the inner async lambda too, so the version info is
                // refreshed after the database and section syncs.
                await await App.SynchronizeLegalTextAsync(true, false, false).ContinueWith(async t =>
                {
                    // The database and section syncs run only if the legal-text sync did not
                    // fault. A faulted legal sync skips them, yet the outer await still completes
                    // and version info is refreshed.
                    if (t.IsCompleted && !t.IsFaulted)
                    {
                        // The database sync is awaited before the section sync starts, so they
                        // never overlap.
                        await App.SynchronizeDatabaseAsync(false);
                        await App.SynchronizeSectionsAsync();
                    }

                });
                _appUpdatesNotBusy = await ViewModel.RefreshVersionInfo();

            }
            finally
            {
                PageIsBusy = false;
            }
        }//OnClickCheckForUpdates

        /// <summary>
        /// Runs when the tips modal closes. Because this page is visible again, it records a page
        /// view for it, and when the tips page was the modal it pops the navigation stack to its
        /// root.
        /// </summary>
        async void ModalPageDismissed(Page modalPage)
        {
            await App.Tracking.TrackPageViewAsync(this);

            if (modalPage is GettingStartedTipsView)
            {
                await Navigation.PopToRootAsync();
            }
        }//ModalPageDismissed

        /// <summary>
        /// Gets the page view event.
        /// </summary>
        /// <returns>The page view event.</returns>
        public TrackingEvent GetPageViewEvent()
        {
            return new SettingsViewEvent();
        }//GetPageViewEvent

        /// <summary>
        /// Gets or sets the view model.
        /// </summary>
        /// <value>The view model.</value>
        public SettingsViewModel ViewModel
        {
            // Returns null if the binding context is anything other than a SettingsViewModel.
            get => BindingContext as SettingsViewModel;
            set => BindingContext = value;
        }
    }//SettingsView
}//end namespace
