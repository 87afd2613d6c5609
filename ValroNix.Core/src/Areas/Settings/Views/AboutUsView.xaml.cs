/*
 * Shows the about page bound to a new AboutUsViewModel and supplies its page-view tracking event.
 * When the embedded web view tries to load a well-formed absolute URL that doesn't start with
 * "file", the URL opens in the system launcher and the in-view navigation is cancelled. Other
 * targets load in place.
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
    public partial class AboutUsView : ContentPage, ITrackingPage
    {
        public AboutUsViewModel ViewModel
        {
            get => BindingContext as AboutUsViewModel;
            set => BindingContext = value;
        }

        public AboutUsView()
        {
                InitializeComponent();

                ViewModel = new AboutUsViewModel();
            
            aboutus.Navigating += (sender, e) => 
            {
                // For example, an https link passes both tests and leaves the app, while a file
                // URL or a relative path stays in the view.
                if (Uri.IsWellFormedUriString(e.Url, UriKind.Absolute) && !e.Url.StartsWith("file"))
                {
                    Launcher.OpenAsync(new Uri(e.Url));
                    e.Cancel = true;
                }
            };
        }


        public TrackingEvent GetPageViewEvent()
        {
            return new AboutUsViewEvent();
        }


        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            Content.BindingContext = BindingContext;
        }
    }
}
