/*
 * Lets a signed-in user change their password. OnChangeClicked checks the network, records a
 * tracking event, sends the old, new and confirmation entries in one ChangePasswordBindingModel,
 * and shows the reply. Both tap handlers share _tapLock, so a change request and a reset
 * navigation cannot start at the same time.
 */
using ValroNix.Core.Controls;
using ValroNix.Core.Tracking.Events.Account;
using ValroNix.Core.Utilities;
using ValroNix.Api.ServiceContract.Portable.Mobile.Account.Models;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValroNix.Core.Areas.Account.Views
{
    public partial class ChangePasswordView : ContentPage
    {
        /// <summary>
        /// Set while a handler is awaiting; a second tap that arrives meanwhile returns at once
        /// instead of repeating the request or the push.
        /// </summary>
        private bool _tapLock;

        public ChangePasswordView()
        {
            InitializeComponent();

            resetpassword.Command = new Command(async () => await Navigation.PushAsync(new ResetPasswordView()));
        }

        private async void OnChangeClicked(object sender, EventArgs args)
        {
            if (_tapLock) return;
            _tapLock = true;


            var isNetwork = await NetworkHelper.IsNetworkAvailable("Please Correct Your Password");

            if (isNetwork)
            {
                // The event is tracked before the request, so it is recorded whether or not the
                // change succeeds.
                await App.Tracking.TrackEventAsync(new ChangePasswordEvent());

                ChangePasswordBindingModel user = new ChangePasswordBindingModel
                {
                    OldPassword = oldpassword.Text,
                    NewPassword = newpassword.Text,
                    ConfirmPassword = confirmedpassword.Text
                };

                var result = await App.UserDataAccess.ChangePasswordAsync(user);

                // Only the exact string "OK" counts as success; any other reply becomes the body
                // of the alert.
                switch (result)
                {
                    case "OK":
                        await DisplayAlert("Change Password", "Password Changed", "OK");
                        break;
                    default:
                        await DisplayAlert("Please Correct Your Password", result, "OK");
                        break;
                }
            }

            _tapLock = false;
        }

        private async void OnResetPasswordClicked(object sender, EventArgs args)
        {
            if (_tapLock) return;
            _tapLock = true;

            await Navigation.PushAsync(new ResetPasswordView());

            _tapLock = false;
        }
    }

}
