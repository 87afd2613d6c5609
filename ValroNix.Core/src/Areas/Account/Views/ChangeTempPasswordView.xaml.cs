/*
 * Runs the screen for replacing a temporary password. On tap it checks the network, records a
 * tracking event, and sends the new and confirmed passwords to the user data layer. The returned
 * string is then shown either as an error or as a success message that leads into the main view.
 */
using System;

using Acr.UserDialogs;

using ValroNix.Core.Controls;
using ValroNix.Core.Tracking.Events.Account;
using ValroNix.Core.Utilities;

using ValroNix.Api.ServiceContract.Portable.Mobile.Account.Models;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValroNix.Core.Areas.Account.Views
{
    public partial class ChangeTempPasswordView : ContentPage
    {
        public ChangeTempPasswordView()
        {
            InitializeComponent();
        }

        private async void OnChangeClicked(object sender, EventArgs args)
        {
            var isNetworkAvailable = await NetworkHelper.IsNetworkAvailable("Please Correct Your Password");

            // When there is no network the handler stops here, so nothing is tracked or sent.
            if (!isNetworkAvailable) return;

            await App.Tracking.TrackEventAsync(new ChangeTempPasswordEvent());

            var request = new ChangeTempPasswordBindingModel()
            {
                NewPassword = newpassword.Text,
                ConfirmPassword = confirmedpassword.Text,
            };

            string error;

            var userResponse = await App.UserDataAccess.SetConfirmedPasswordAsync(request);

            error = userResponse;

            // Only the exact string "OK" counts as success; any other reply is shown word for word
            // as the alert message.
            if (!error.Equals("OK"))
            {
                await DisplayAlert("Please Correct Your Password", error, "OK");
            }
            else
            {
                await DisplayAlert("Change Password", "Password Changed", "OK");
                // This runs only after the success alert is dismissed, because the alert is
                // awaited first.
                App.StartMainView();
            }
        }
    }
}
