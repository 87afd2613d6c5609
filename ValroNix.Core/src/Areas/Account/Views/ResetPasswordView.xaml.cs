/*
 * Sends a password-reset email through its own view model when Send is clicked, records a tracking
 * event first, and shows a success or error alert depending on the returned string.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using ValroNix.Core.Tracking.Events.Account;
using ValroNix.Core.Areas.Account.ViewModels;
using System;

namespace ValroNix.Core.Areas.Account.Views
{
    public partial class ResetPasswordView : ContentPage
    {
        /// <summary>
        /// Set before the first await and cleared only after the alert is dismissed, so repeated
        /// taps during a send are ignored.
        /// </summary>
        private bool _tapLock;
        
        public ResetPasswordView()
        {
            InitializeComponent();

            ViewModel = new ResetPasswordViewModel();
        }

        public ResetPasswordViewModel ViewModel
        {
            get { return BindingContext as ResetPasswordViewModel; }
            set { BindingContext = value; }
        }

        async void OnSendClicked(object sender, EventArgs args)
        {
            if (_tapLock)
                return;
            _tapLock = true;
            await App.Tracking.TrackEventAsync(new AccountResetPasswordEvent());

           string response = await ViewModel.SendEmail();

            // Only the exact string "OK" counts as success. Any other response shows the
            // not-in-system message.
            if (response.Equals("OK"))
            {
                await DisplayAlert("Reset Password", "Temporary password sent via email", "OK");
            }
            else
            {
                await DisplayAlert("Error", "Your email address is not in our system. Please try again or create an account.", "OK");
            }
            _tapLock = false;
        }
    }
}
