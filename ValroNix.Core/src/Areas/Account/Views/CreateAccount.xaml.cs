/*
 * Runs account registration. The page validates the AccountInformationViewModel and turns failing
 * labels red, then pushes CreateAccountAgreementView and waits for its "AgreementItemsChanged"
 * message before asking the view model to create the user. The same view model instance is handed
 * to the agreement, profession and specialty pages, so choices made there land in this page's
 * binding context. _tapLock guards every navigating handler, and OnDisappearing drops the
 * agreement subscription.
 */
using ValroNix.Core.Areas.Account.ViewModels;
using ValroNix.Core.Controls;
using ValroNix.Core.Tracking.Events;
using ValroNix.Core.Tracking.Events.Account;
using ValroNix.Core.Tracking.Interfaces;
using ValroNix.Core.Utilities;
using System;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ValroNix.Api.ServiceContract.Portable.Mobile.Account.Models;

namespace ValroNix.Core.Areas.Account.Views
{
    public partial class CreateAccount : ContentPage, ITrackingPage
    {
        private bool _tapLock;
        /// <summary>
        /// Read only when the email is already taken and a NetworkId is present; together with the
        /// key check, it decides whether key re-registration is tried.
        /// </summary>
        private readonly bool _verifiedUser;

        public CreateAccount()
        {
            _verifiedUser = false;
            InitializeComponent();
            ViewModel = new AccountInformationViewModel();
            Title = "Create an Account";

            InitializeView();
        }

        /// <summary>
        /// Stored as the page's BindingContext so XAML bindings see it; the getter yields null if
        /// the context holds another type.
        /// </summary>
        public AccountInformationViewModel ViewModel
        {
            get { return BindingContext as AccountInformationViewModel; }
            set { BindingContext = value; }
        }

        /// <summary>
        /// Returns the page-view event for ITrackingPage, a new AccountRegisterViewEvent on each
        /// call.
        /// </summary>
        public TrackingEvent GetPageViewEvent()
        {
            return new AccountRegisterViewEvent();
        }

        private void InitializeView()
        {
            //arrow for details of profession and specialty.
            switch (Device.RuntimePlatform)
            {
                // Only Android and iOS are matched; on any other platform both arrows keep their
                // existing Source.
                case Device.Android:
                    professionArrow.Source = "arrowRightSmallBlue.png";
                    specialtyArrow.Source = "arrowRightSmallBlue.png";
                    break;
                case Device.iOS:
                    professionArrow.Source = "icondrugsummaryarrowright.png";
                    specialtyArrow.Source = "icondrugsummaryarrowright.png";
                    break;
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Removes the handler that OnCreateClicked registers, using the same sender type,
            // argument type and message name, so it must stay in step with that Subscribe call.
            MessagingCenter.Unsubscribe<MessageSender, String>(this, "AgreementItemsChanged");
        }

        private async void OnCreateClicked(object sender, EventArgs args)
        {
            if (_tapLock) return;
            _tapLock = true;

            // Local to this click and captured by the handler below, so each subscription counts
            // its own deliveries: the first message (0 to 1) creates the user, and a second (1 to
            // 2) is ignored.
            int avoidDupRequest = 0;
            var isNetwork = await NetworkHelper.IsNetworkAvailable("Please Correct These Items");

            if (isNetwork)
            {
                var results = ViewModel.ValidateModel(doPasswordChecks: true);

                // ValidateModel returns a list of lists: index 0 holds messages to show and index
                // 1 the names of labels to colour; with one list or fewer, nothing happens.
                if (results.Count > 1)
                {
                    var validationTextToDisplay = results[0];
                    var validationLabelsToTurnRed = results[1];

                    // An empty message list means the input passed, and control moves to the
                    // agreement step instead.
                    if (validationTextToDisplay.Count > 0)
                    {
                        StringBuilder sb = new StringBuilder();
                        foreach (var item in validationTextToDisplay)
                        {
                            sb.AppendLine(item);
                        }
                        if (validationLabelsToTurnRed.Count > 0)
                        {
                            foreach (var item in validationLabelsToTurnRed)
                            {
                                // FindByName looks up an x:Name on this page, so each entry in
                                // results[1] must name a Label here.
                                var labelToTurnRed = FindByName(item) as Label;
                                labelToTurnRed.TextColor = Color.FromHex("#ee3618");
                            }
                        }


                        await DisplayAlert("Please Correct These Items", sb.ToString(), "OK");
                    }
                    else
                    {
                        // The agreement page sends this message when I Agree is tapped, so
                        // subscribing right after the awaited push has the handler ready before
                        // the user can agree.
                        await Navigation.PushAsync(new CreateAccountAgreementView(ViewModel));
                        MessagingCenter.Subscribe<MessageSender, string>(this, "AgreementItemsChanged", async (compareSender, compareArgs) =>
                        {
                            if (++avoidDupRequest == 1)
                            {
                                var response = await ViewModel.CreateUserAsync();

                                // Any reply other than exactly "OK" is treated as an error text
                                // and shown to the user, apart from the email-taken case below.
                                if (response != "OK")
                                {
                                    // An email clash is recognised by the reply containing both
                                    // "Email" and "is already taken."; without a NetworkId, the
                                    // user is only pointed to password recovery or another email.
                                    if (response.Contains("Email") && response.Contains("is already taken."))
                                    {
                                        if (string.IsNullOrEmpty(ViewModel.NetworkId))
                                        {
                                            await DisplayAlert("Error", "Your email address is already associated with an account. If you have forgotten your password, you can request a temporary one on the login screen. You can also create a new account with an alternate email.", "OK");
                                        }
                                        else
                                        {
                                            // Asks whether an active account already holds this
                                            // key; re-registration is attempted only for a
                                            // verified user whose key is not in use, and otherwise
                                            // the user is sent to Sign In.
                                            var activeUserWithKey = await App.UserDataAccess.IsUserKeyExistAsync(ViewModel.NetworkId);
                                            // When network Id is not empty and verified user   
                                            if (_verifiedUser && !activeUserWithKey)
                                            {
                                                var keyresponse = await ViewModel.NetworkIDReregisterAsync();
                                                if (keyresponse.Equals("OK"))
                                                {
                                                    await DisplayAlert("Please Correct These Items", "Account Created", "OK");
                                                    App.StartMainView();
                                                }
                                                else
                                                {
                                                    await DisplayAlert("Error", response, "OK");
                                                }
                                            }
                                            else
                                            {
                                                await DisplayAlert("Error", "Entered key is already associated with active account. Please login with email id and password on 'Sign In' screen", "OK");
                                            }
                                        }
                                    }
                                    else
                                    {
                                        await DisplayAlert("Error", response, "OK");
                                    }
                                }
                                else
                                {
                                    await DisplayAlert("Create Account", "Account Created", "OK");
                                    App.StartMainView();
                                }
                            }                            
                        });
                    }
                }
            }
            // Released once the subscription is set up, not when account creation ends; the
            // creation work runs later inside the message handler.
            _tapLock = false;
        }


        private void OnFocusFirstName(Object sender, EventArgs args)
        {
            fname.Focus();
        }

        private void OnFocusLastName(Object sender, EventArgs args)
        {
            lname.Focus();
        }

        private void OnFocusEmail(Object sender, EventArgs args)
        {
            email.Focus();
        }

        private void OnFocusZip(Object sender, EventArgs args)
        {
            zip.Focus();
        }

        private void OnFocusPassword(Object sender, EventArgs args)
        {
            password.Focus();
        }

        private void OnFocusConfirmPassword(Object sender, EventArgs args)
        {
            confirmPassword.Focus();
        }

        /// <summary>
        /// Routes this event to the create logic only while the create button is enabled;
        /// OnCreateClicked is async void, so this returns before it finishes.
        /// </summary>
        public void OnFocusButton(Object sender, EventArgs args)
        {
            if (createButton.IsEnabled)
            {
                OnCreateClicked(sender, args);
            }
        }

        public async void OnProfessionClick(Object sender, EventArgs args)
        {
            if (_tapLock) return;
            _tapLock = true;
            await Navigation.PushAsync(new ProfessionView(ViewModel));
            _tapLock = false;
        }

        public async void OnSpecialtyClick(Object sender, EventArgs args)
        {
            if (_tapLock) return;
            _tapLock = true;
            // Specialty selection opens only when the chosen profession has specialties; the lock
            // is released either way.
            if (ViewModel.ProfessionSpecialtyInfo.ProfessionHasSpecialties(ViewModel.ProfessionCode))
            {
                await Navigation.PushAsync(new SpecialtyView(ViewModel));
            }
            _tapLock = false;
        }
    }
}
