/*
 * Shows the privacy policy as HTML in a web view and supplies the page-view tracking event. The
 * constructor sets a LegalTextViewModel and starts InitializeView. That method fetches the text,
 * loads it into the web view and makes the web view the page content.
 */
using System;

using Acr.UserDialogs;

using ValroNix.Core.Areas.Settings.ViewModels;
using ValroNix.Core.Tracking.Events;
using ValroNix.Core.Tracking.Events.Settings;
using ValroNix.Core.Tracking.Interfaces;
using ValroNix.Core.Utilities;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValroNix.Core.Areas.Settings.Views
{
    // Learn more about making custom code visible in the Xamarin.Forms previewer
    // by visiting https://aka.ms/xamarinforms-previewer
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrivacyPolicyView : ContentPage, ITrackingPage
    {

        public LegalTextViewModel ViewModel
        {
            get => BindingContext as LegalTextViewModel;
            set => BindingContext = value;
        }

        public PrivacyPolicyView()
        {
            InitializeComponent();

            ViewModel = new LegalTextViewModel();
            InitializeView();
        }

        /// <summary>
        /// The constructor doesn't await this, so it returns at the first await, and the page
        /// content changes only once the text has arrived.
        /// </summary>
        public async void InitializeView()
        {
            {
                await ViewModel.GetLegalText();
                webview.Source = new HtmlWebViewSource() {Html = ViewModel.PrivacyPolicy};
                Content = webview;
                webview.Navigating += (sender, e) =>
                {
                    // Well-formed absolute links other than file URLs open outside the app, and
                    // cancelling the navigation keeps the policy on screen.
                    if (Uri.IsWellFormedUriString(e.Url, UriKind.Absolute) && !e.Url.StartsWith("file"))
                    {
                        Launcher.OpenAsync(new Uri(e.Url));
                        e.Cancel = true;
                    }
                };
            };
        }

        public TrackingEvent GetPageViewEvent()
        {
            return new PrivacyPolicyViewEvent();
        }
    }
}
