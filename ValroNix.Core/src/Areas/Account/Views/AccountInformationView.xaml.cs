/*
 * Drives the account details page. The constructor picks platform arrow images and disables the
 * form when offline; otherwise it binds a new AccountInformationViewModel and starts loading the
 * user's data. Tap handlers share one _tapLock flag, so only one navigation, alert or save runs at
 * a time. Save validates through the view model, then either shows the messages or, when
 * connected, calls the update and reports the outcome. The profession and specialty pages receive
 * this page's view model instance.
 */
using ValroNix.Core.Areas.Account.ViewModels;
using ValroNix.Core.Tracking.Events.Account;
using ValroNix.Core.Tracking.Interfaces;
using ValroNix.Core.Utilities;
using System;
using System.Collections.Generic;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValroNix.Core.Areas.Account.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AccountInformationView : ContentPage, ITrackingPage
    {
        /// <summary>
        /// Set while an awaited navigation, alert or save is in progress; every tap handler returns
        /// early while it is true, so a quick double tap cannot push two pages.
        /// </summary>
        bool _tapLock = false;
        public AccountInformationView()
        {
            InitializeComponent();


            // Only Android and iOS are switched; on any other platform the arrow images keep
            // whatever the XAML sets.
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    professionArrow.Source = "arrowRightSmallBlue.png";
                    specialtyArrow.Source = "arrowRightSmallBlue.png";
                    changeEmailArrow.Source = "arrowRightSmallBlue.png";
                    changePasswordArrow.Source = "arrowRightSmallBlue.png";
                    break;
                case Device.iOS:
                    professionArrow.Source = "icondrugsummaryarrowright.png";
                    specialtyArrow.Source = "icondrugsummaryarrowright.png";
                    changeEmailArrow.Source = "icondrugsummaryarrowright.png";
                    changePasswordArrow.Source = "icondrugsummaryarrowright.png";
                    break;
            }

            // When offline the constructor returns before a view model is created, so
            // BindingContext stays unset and the form stays disabled.
            if (!NetworkHelper.IsConnected)
            {
                tblForm.IsEnabled = false;
                return;
            }
            else
            {
                tblForm.IsEnabled = true;
            }

            ViewModel = new AccountInformationViewModel();
            // The load is started without awaiting, so the page is shown while user data is still
            // arriving.
            ViewModel.LoadUserInfoAsync();
        }


        public AccountInformationViewModel ViewModel
        {
            // The as cast yields null when BindingContext holds something other than this view
            // model type.
            get { return BindingContext as AccountInformationViewModel; }
            set { BindingContext = value; }
        }

        public Tracking.Events.TrackingEvent GetPageViewEvent()
        {
            return new AccountUpdateViewEvent();
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();
            // Re-checked on every appearance; this path only disables the form and never
            // re-enables it.
            var isConnected = await NetworkHelper.IsNetworkAvailable(Title);
            if (!isConnected)
            {
                tblForm.IsEnabled = false;
            }
        }

        async void OnChangeEmailClicked(object sender, EventArgs args)
        {
            if (_tapLock) return;
            _tapLock = true;
            await Navigation.PushAsync(new ChangeEmailView());
            _tapLock = false;
        }

        async void OnChangePasswordClicked(object sender, EventArgs args)
        {
            if (_tapLock) return;
            _tapLock = true;
            await Navigation.PushAsync(new ChangePasswordView());
            _tapLock = false;
        }

        async void OnSaveClicked(object sender, EventArgs args)
        {
            if (_tapLock) return;
            _tapLock = true;
            // The first list of the result is read as the validation messages, and only when the
            // result holds more than one list.
            var errorList = ViewModel.ValidateModel(false);
            if (errorList.Count > 1)
            {
                List<string> validationErrors = errorList[0];
                // An empty first list means validation passed, so the save proceeds after a
                // connectivity check.
                if (validationErrors.Count > 0)
                {
                    StringBuilder errorMsg = new StringBuilder();
                    foreach (var err in validationErrors)
                    {
                        errorMsg.AppendLine(err);
                    };

                    await DisplayAlert("Please Correct these Items", errorMsg.ToString(), "OK");
                }
                else
                {
                    var isConnected = await NetworkHelper.IsNetworkAvailable("Please Correct these Items");
                    if (isConnected)
                    {
                        var results = await ViewModel.UpdateUserInfoAsync();
                        // Any result other than the exact string "OK" is shown as a generic
                        // failure.
                        switch (results)
                        {
                            case "OK":
                                await DisplayAlert("Update Account", "Account Information Updated", "OK");
                                break;
                            default:
                                await DisplayAlert("Please Correct these Items", "Unable to Save Changes. Please try again", "OK");
                                break;
                        }
                    }
                }
            }

            // Reached on every path through the handler, releasing the lock whether or not
            // anything was saved.
            _tapLock = false;
        }

        void OnFocusFirstName(object sender, EventArgs args)
        {
            fname.Focus();
        }

        void OnFocusLastName(object sender, EventArgs args)
        {
            lname.Focus();
        }

        void OnFocusZip(object sender, EventArgs args)
        {
            zip.Focus();
        }

        public async void OnProfessionClick(object sender, EventArgs args)
        {
            if (_tapLock) return;
            _tapLock = true;
            var isConnected = await NetworkHelper.IsNetworkAvailable(profession.Text);
            if (isConnected)
            {
                // The child page gets this same view model instance, so a choice made there is
                // visible here.
                await Navigation.PushAsync(new ProfessionView(ViewModel));
            }
            _tapLock = false;
        }

        public async void OnSpecialtyClick(object sender, EventArgs args)
        {
            if (_tapLock) return;
            _tapLock = true;
            var isConnected = await NetworkHelper.IsNetworkAvailable(specialty.Text);
            if (isConnected)
            {
                // The specialty page opens only when the currently selected profession code has
                // specialties; otherwise the tap does nothing.
                if (ViewModel.ProfessionSpecialtyInfo.ProfessionHasSpecialties(ViewModel.ProfessionCode))
                {
                     await Navigation.PushAsync(new SpecialtyView(ViewModel));
                }
            }
            _tapLock = false;
        }



    }
}
