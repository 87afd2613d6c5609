/*
 * Signs the user in. After a network check and non-empty email and password fields, it
 * authenticates through App.UserDataAccess, logs a LoginEvent, and loads the account info to
 * choose the next screen. A user whose password is not confirmed goes to ChangeTempPasswordView,
 * and everyone else goes to the main view. Empty fields and failed authentication each show a
 * Login Unsuccessful alert.
 */
using ValroNix.Core.Tracking.Events.Account;
using ValroNix.Core.Utilities;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValroNix.Core.Areas.Account.Views
{
    public partial class LoginView : ContentPage
    {
        private bool _tapLock;

        public LoginView()
        {
            InitializeComponent();

            // The iOS-only placeholder and border elements are shown on iOS and hidden on every
            // other platform.
            if (Device.RuntimePlatform == Device.iOS)
            {
                iosplaceholder.IsVisible = true;
                iosbolder.IsVisible = true;
            }
            else
            {
                iosplaceholder.IsVisible = false;
                iosbolder.IsVisible = false;
            }
        }

        private async void OnLoginClicked(Object sender, EventArgs args)
        {
            if (_tapLock) return;
            _tapLock = true;

            // Every failure, including authentication and account-info errors, is reported
            // with a message; finally still frees the lock.
            try
            { 

                var isNetwork = await NetworkHelper.IsNetworkAvailable();

                if (isNetwork)
                {
                    // Only emptiness is tested here, yet an empty email is reported with the
                    // invalid-format message.
                    if (!string.IsNullOrEmpty(email.Text))
                    {
                        if (!string.IsNullOrEmpty(password.Text))
                        {
                            // A false result means the credentials were rejected, which leads to
                            // the combination-not-found alert below.
                            if (await App.UserDataAccess.AuthenticateAsync(email.Text, password.Text))
                            {
                                var user = App.LoginPreference.GetUserInfo();

                                await App.Tracking.TrackEventAsync(new LoginEvent());

                                var result = await App.UserDataAccess.GetUserAccountInfo();

                                // When IsPasswordConfirmed is false, the user is sent to
                                // ChangeTempPasswordView rather than the main view.
                                if (!result.IsPasswordConfirmed)
                                {
                                    await Navigation.PushAsync(new ChangeTempPasswordView());
                                }
                                else
                                {
                                    App.StartMainView();
                                }
                            }
                            else
                            {
                                await DisplayAlert("Login Unsuccessful",
                                    "The combination you entered cannot be found. Please re-enter your email and password.",
                                    "OK");
                            }
                        }
                        else
                        {
                            await DisplayAlert("Login Unsuccessful", string.Format("{0} is required.", "Password"),
                                "OK");
                        }
                    }
                    else
                    {
                        await DisplayAlert("Login Unsuccessful", "The email you entered is not in a valid format.",
                            "OK");
                    }
                }
            }
            catch (Exception e)
            {
                await DisplayAlert("Login Unsuccessful",
                    "Something went wrong while signing in. Please try again.",
                    "OK");
            }
            finally
            {
                _tapLock = false;
            }
        }

        /// <summary>
        /// Unlike OnLoginClicked, this handler does not take _tapLock, so it can run while a login
        /// is in progress.
        /// </summary>
        private async void OnResetPasswordClicked(object sender, EventArgs args)
        {
            await Navigation.PushAsync(new ResetPasswordView());
        }
    }
}
