/*
 * First-run page whose button downloads the app's data and starts the main view once that
 * succeeds. The click handler checks network availability and the cellular preference. It disables
 * the button during database synchronisation and re-enables it if sync fails. A busy flag, set at
 * the start and cleared in finally, makes repeat taps return at once. DismissPage raises Dismissed
 * before popping the modal page.
 */
using System;

using System.Threading.Tasks;
using Acr.UserDialogs;
using ValroNix.Core.Tracking.Events;
using ValroNix.Core.Tracking.Events.Settings;
using ValroNix.Core.Tracking.Interfaces;
using ValroNix.Core.Utilities;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValroNix.Core.Areas.Settings.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class FirstTimeAppSetupView : ContentPage, ITrackingPage
	{
	    private bool PageIsBusy { get; set; }

	    public FirstTimeAppSetupView()
		{
			InitializeComponent();
		}

        public TrackingEvent GetPageViewEvent()
        {
            return new FirstTimeAppSetupViewEvent();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            await App.Tracking.TrackPageViewAsync(this);
        }

        private bool _appUpdatesNotBusy = true;

        public async void OnClickCheckForUpdates(object sender, EventArgs args)
        {
            if (PageIsBusy)
            {
                return;
            }

            try
            {
                PageIsBusy = true;
                var isConnected = await NetworkHelper.IsNetworkAvailable("Test");
                // Without a network the handler returns with no message, and finally still clears
                // the busy flags.
                if (!isConnected)
                {
                    return;
                }

                // On a non-WiFi connection with cellular updates off, the user is told where to
                // change that, and no sync starts.
                if (!NetworkHelper.IsWifi && !App.UpdateOverCellular)
                {
                    await UserDialogs.Instance.AlertAsync("You have chosen not to allow updates over cellular. You can change this under Data Settings.");
                    return;
                }

                if (!_appUpdatesNotBusy)
                {
                    return;
                }

                CheckUpdate.IsEnabled = false;
                _appUpdatesNotBusy = false;

                var updateSuccess = await App.SynchronizeDatabaseAsync(false);

                // Success moves on to the main view; failure re-enables the button so the user can
                // retry.
                if (updateSuccess)
                {
                    App.StartMainView();
                }
                else
                {
                    CheckUpdate.IsEnabled = true;
                }
            }
            finally
            {
                PageIsBusy = false;
                _appUpdatesNotBusy = true;
            }

        }
        public Action<Page> Dismissed { get; set; }

        public async Task DismissPage()
        {
            Dismissed?.Invoke(this);
            // Dismissed is raised before the pop, so listeners run even if the pop throws; any
            // exception from the pop is swallowed.
            try
            {
                await Navigation.PopModalAsync();
            }
            catch (Exception e)
            {
                //Ignore
            }
        }


        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            GC.Collect();
        }
	}
}
