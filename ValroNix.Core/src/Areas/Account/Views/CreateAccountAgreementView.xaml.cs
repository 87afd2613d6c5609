/*
 * Shows the terms of use and privacy policy with their switches and reports the user's decision
 * back to the page that pushed it. Switch changes go straight to App.AcceptTermsOfUse and
 * App.AcceptPrivacyPolicy. I Agree broadcasts "AgreementItemsChanged" through MessagingCenter
 * before popping. Cancel pops without sending anything, so the waiting CreateAccount handler never
 * runs.
 */
using ValroNix.Core.Areas.Account.ViewModels;
using ValroNix.Core.Utilities;
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using ValroNix.Core.Areas.Settings.Views;

namespace ValroNix.Core.Areas.Account.Views
{

    public partial class CreateAccountAgreementView : ContentPage
    {
        private bool _tapLock;

        public CreateAccountAgreementView(AccountInformationViewModel user)
        {
            InitializeComponent();
            //don't save agreement setting
            termsofuseswitch.IsToggled = false;
            privacypolicyswitch.IsToggled = false;
            // The view model passed in is the registering page's own instance, so bindings here
            // read and change the same data.
            ViewModel = user;
        }

        public AccountInformationViewModel ViewModel
        {
            get { return BindingContext as AccountInformationViewModel; }
            set { BindingContext = value; }
        }

        void AcceptTermsOfUse(object sender, ToggledEventArgs e)
        {
            App.AcceptTermsOfUse = e.Value;
        }

        void AcceptPrivacyPolicy(object sender, ToggledEventArgs e)
        {
            App.AcceptPrivacyPolicy = e.Value;
        }

        private async void PrivacyPolicyTap(object sender, EventArgs args)
        {
            await Navigation.PushAsync(new PrivacyPolicyView());
        }

        private async void TermsOfUseTap(object sender, EventArgs args)
        {
            await Navigation.PushAsync(new TermOfServiceView());
        }

        public async void OnIAgreeClicked(Object sender, EventArgs args)
        {
            if (_tapLock) return;
            _tapLock = true;

            // Sent before PopAsync, while this page is still on the stack; the CreateAccount
            // handler does not inspect the "agree" payload, so the message name alone triggers
            // account creation.
            MessagingCenter.Send<MessageSender, String>(MessageSender.GetInstance(), "AgreementItemsChanged", "agree");
            await Navigation.PopAsync();

            _tapLock = false;
        }

        public async void OnCancelClicked(Object sender, EventArgs args)
        {
            if (_tapLock) return;
            _tapLock = true;

            await Navigation.PopAsync();

            _tapLock = false;
        }
    }
}
