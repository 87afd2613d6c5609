/*
 * Lets the user choose whether data updates may use cellular data, stores the choice in
 * App.UpdateOverCellular and shows a matching description. The constructor and the toggle handler
 * build the same text: one sentence for the current setting, followed on iOS only by a pointer to
 * the device's per-app cellular setting.
 */
using ValroNix.Core.Tracking.Events;
using ValroNix.Core.Tracking.Events.Settings;
using ValroNix.Core.Tracking.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValroNix.Core.Areas.Settings.Views
{
    // Learn more about making custom code visible in the Xamarin.Forms previewer
    // by visiting https://aka.ms/xamarinforms-previewer
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DataSettingsView : ContentPage, ITrackingPage
    {
        public DataSettingsView()
        {
            InitializeComponent();

            // The switch starts from the stored setting so that it and the description agree on
            // first display.
            UpdateOverCellular.IsToggled = App.UpdateOverCellular;
            settingdescription.Text = App.UpdateOverCellular ? "Data updates will be delivered if you are on a WiFi or cellular data connection.\n\n" : "Data updates will be delivered only if you are on a Wifi connection.\n\n";
            if (Device.RuntimePlatform == "iOS")
            {
                settingdescription.Text += "Manage the overall use of cellular data in this app at\nDevice Settings | Cellular | Use Cellular Data for: mobileRENTAREL";
            }
        }

        public TrackingEvent GetPageViewEvent()
        {
            return new DataSettingsViewEvent();
        }

        void IsUpdateOverCellular(object sender, ToggledEventArgs e)
        {
            // The setting is written before the text is rebuilt, so the description reflects the
            // new value; switching off gives the WiFi-only sentence.
            App.UpdateOverCellular = e.Value;
            settingdescription.Text = App.UpdateOverCellular ? "Data updates will be delivered if you are on a WiFi or cellular data connection.\n\n" : "Data updates will be delivered only if you are on a Wifi connection.\n\n";
            if (Device.RuntimePlatform == "iOS")
            {
                settingdescription.Text += "Manage the overall use of cellular data in this app at\nDevice Settings | Cellular | Use Cellular Data for: mobileRENTAREL";
            }
        }
    }
}
