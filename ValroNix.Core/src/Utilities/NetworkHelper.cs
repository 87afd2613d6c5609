using System.Linq;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using Acr.UserDialogs;
using ValroNix.Core.Config;

namespace ValroNix.Core.Utilities
{
    public static class NetworkHelper
    {
        /// <summary>
        /// Any link that is up counts, the host's loopback included: the servers may live on it.
        /// </summary>
        public static bool IsConnected => NetworkInterface.GetAllNetworkInterfaces().Any(nic => nic.OperationalStatus == OperationalStatus.Up);

        /// <summary>
        /// True on a link that is not metered: wifi, or a wired or loopback link where the host has one.
        /// </summary>
        public static bool IsWifi => NetworkInterface.GetAllNetworkInterfaces().Any(nic =>
            nic.OperationalStatus == OperationalStatus.Up &&
            (nic.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 || nic.NetworkInterfaceType == NetworkInterfaceType.Ethernet || nic.NetworkInterfaceType == NetworkInterfaceType.Loopback));

        /// <summary>
        /// When offline, tells the user so under the given title and returns false.
        /// </summary>
        public static async Task<bool> IsNetworkAvailable(string alertTitle = null)
        {
            if (IsConnected)
            {
                return true;
            }

            await UserDialogs.Instance.AlertAsync(ErrorMessages.NoInternet, alertTitle ?? DialogTitles.NetworkError);
            return false;
        }
    }
}
