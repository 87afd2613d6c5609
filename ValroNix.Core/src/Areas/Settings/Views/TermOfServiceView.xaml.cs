/*
 * Shows the terms of use in a web view, filled from the legal-text view model, and routes links
 * tapped inside it. A link with the mobilepdr scheme and a privacypolicy host opens the privacy
 * page inside the app. Any other absolute link that does not start with "file" opens outside the
 * app through the launcher. Everything else loads in place.
 */
using System;
using ValroNix.Core.Areas.Settings.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ValroNix.Core.Tracking.Events.Settings;
using ValroNix.Core.Tracking.Interfaces;
using ValroNix.Core.Tracking.Events;
using Xamarin.Essentials;

namespace ValroNix.Core.Areas.Settings.Views
{
    public partial class TermOfServiceView : ContentPage, ITrackingPage
    {
        public TermOfServiceView()
        {
            InitializeComponent();
            ViewModel = new LegalTextViewModel();
            // InitializeView is async void, so the constructor returns before the text has loaded.
            InitializeView();
        }

        public async void InitializeView()
        {
            await ViewModel.GetLegalText();
            HtmlWebViewSource source = new HtmlWebViewSource
            {
                Html = ViewModel.TermsOfUse
            };

            webview.Source = source;
            Content = webview;
            // Load mobilepdr links inside the app, external links in browser
            webview.Navigating += (sender, e) =>
            {
                // Relative or malformed URLs, and anything starting with "file", are left to the
                // web view.
                if (!Uri.IsWellFormedUriString(e.Url, UriKind.Absolute) || e.Url.StartsWith("file"))
                    return; // let it navigate.
                // Contains matches "mobilepdr" anywhere in the URL. An https link with it in the
                // path fails the scheme test below, leaves page null and navigates normally.
                if (e.Url.Contains("mobilepdr"))
                {
                    Page page = null;
                    Uri uri = new Uri(e.Url);
                    if (uri != null && uri.Scheme == "mobilepdr")
                    {
                        // The host is lowercased, so "PrivacyPolicy" and "privacypolicy" both
                        // match.
                        var code = uri.Authority.ToLower();
                        if (code == "privacypolicy")
                        {
                            page = new PrivacyPolicyView();
                        }
                    }

                    if (page == null)
                        return;

                    Navigation.PushAsync(page);
                    // Cancelling keeps the web view from following the link once the in-app page
                    // has been pushed.
                    e.Cancel = true;
                }
                else
                {
                    Launcher.OpenAsync(new Uri(e.Url));
                    e.Cancel = true;
                }
            };
        }//InitializeView

        // ITrackingPage
        public TrackingEvent GetPageViewEvent()
        {
            return new TermOfServiceViewEvent();
        }

        // View Model
        public LegalTextViewModel ViewModel
        {
            get => BindingContext as LegalTextViewModel;
            set => BindingContext = value;
        }
    }//TermOfServiceView
}//end namespace
