// Stand-in for the device side of Xamarin.Essentials: its net10 build throws for DeviceInfo.Model
// and Launcher.OpenAsync, which belong to the phone. The host that plays the phone takes the links.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class DeviceInfo
    {
        public static string Model => Environment.MachineName;
    }

    public static class Launcher
    {
        /// <summary>
        /// Set by the host; it receives every uri the app opens. Without it the uri goes nowhere.
        /// </summary>
        public static Action<Uri> Handler { get; set; }

        public static Task OpenAsync(Uri uri)
        {
            Handler?.Invoke(uri);
            return Task.CompletedTask;
        }
    }
}
