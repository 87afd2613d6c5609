/*
 * Lets the user change their login email. On tap it checks connectivity, copies the three entry
 * fields into ChangeEmailViewModel, validates them and shows any messages. When validation passes
 * it records a tracking event and sends the current and new address through App.UserDataAccess. On
 * success it logs the user out so they sign in again with the new address. A _tapLock flag keeps a
 * second tap from starting another request meanwhile.
 */
using ValroNix.Core.Areas.Account.ViewModels;
using ValroNix.Core.Tracking.Events.Account;
using ValroNix.Core.Utilities;
using System;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValroNix.Core.Areas.Account.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangeEmailView : ContentPage
    {
        bool _tapLock = false;
        public ChangeEmailView()
        {
            InitializeComponent();
            
            ViewModel = new ChangeEmailViewModel();
            // Started without awaiting; the change handler reads the entries directly rather than
            // relying on loaded values.
            ViewModel.LoadUserInfoAsync();
           
        }

        public ChangeEmailViewModel ViewModel
        {
            get { return BindingContext as ChangeEmailViewModel; }
            set { BindingContext = value; }
        }

        async void OnChangeClicked(object sender, EventArgs args)
        {
            if (_tapLock) return;
            _tapLock = true;
            var isConnected = await NetworkHelper.IsNetworkAvailable("Please Correct Your New Email");
            if (isConnected)
            {
                // Copied into the view model right before validation so the checks see what is
                // typed now.
                ViewModel.CurrentEmail = oldemail.Text;
                ViewModel.NewEmail = newemail.Text;
                ViewModel.ConfirmEmail = confirmemail.Text;

                var validationResults = ViewModel.ValidateModel();

                if (validationResults.Count > 0)
                {
                    StringBuilder errorMsg = new StringBuilder();
                    foreach (var error in validationResults)
                    {
                        errorMsg.AppendLine($"{error}");
                    }

                    await DisplayAlert(
                        "Please Correct Your New Email",
                        errorMsg.ToString(),
                        "OK"
                        );

                }
                else
                {



                    await App.Tracking.TrackEventAsync(new ChangeEmailEvent());

                    // Built from the entry text with only the current and new address; the
                    // confirmation field is used only for validation.
                    var changeEmailResults = new ValroNix.Api.ServiceContract.Portable.Mobile.Account.Models.ChangeEmailBindingModel
                    {
                        CurrentEmail = oldemail.Text,
                        NewEmail = newemail.Text
                    };

                    var results = await App.UserDataAccess.ChangeEmailAsync(changeEmailResults);

                    switch (results)
                    {
                        case "OK":
                            await DisplayAlert("Change Email", "Email Changed. Please login with the new email address.", "OK");
                            await App.Tracking.TrackEventAsync(new LogoutEvent());
                            App.Logout();
                            break;
                        default:
                            // A fixed "Name <new email> is already taken.. " prefix is cut from
                            // the server message and the rest is shown; messages without that
                            // exact text pass unchanged.
                            results = results.Replace("Name " + newemail.Text + " is already taken.. ", "");
                            await DisplayAlert("Please Correct Your New Email", results, "OK");
                            break;
                    }
                }
            }
            // Reached after every path, including when offline.
            _tapLock = false;

        }
    }
}
