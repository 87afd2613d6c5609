/*
 * Contact page whose mail button opens a mailto link, and which reports its own page-view tracking
 * event.
 */
using System;
using System.ComponentModel;

using ValroNix.Core.Tracking.Events;
using ValroNix.Core.Tracking.Events.Settings;
using ValroNix.Core.Tracking.Interfaces;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValroNix.Core.Areas.Settings.Views
{
    // Learn more about making custom code visible in the Xamarin.Forms previewer
    // by visiting https://aka.ms/xamarinforms-previewer
    [DesignTimeVisible(true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactUsView : ContentPage, ITrackingPage
    {
        public ContactUsView()
        {
            InitializeComponent();

            // The mailto URI goes to the system launcher, so the device's mail handler composes
            // the message; the returned task isn't awaited.
            mailus.Command = new Command(() => Launcher.OpenAsync(new Uri("mailto:support@company.example")));
        }

        public TrackingEvent GetPageViewEvent()
        {
            return new ContactUsViewEvent();
        }
    }
}
