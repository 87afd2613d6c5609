/*
 * Loads the stored database version and turns it into a one-line "last updated" label for the
 * settings screen. The constructor queues RefreshVersionInfo, which fetches the version through
 * App.RentarelNetDataAccess, keeps it in a private property and derives LastUpdatedInfo from it.
 */
using ValroNix.Core.Areas.Common.ViewModels;
using ValroNix.Core.Data.Models.RentarelNet.Db;
using System.Threading.Tasks;
using Plugin.DeviceInfo;
using Xamarin.Forms;

namespace ValroNix.Core.Areas.Settings.ViewModels
{
    public class SettingsViewModel : BaseViewModel
    {
        private DbDatabaseVersion _databaseVersion;
        private string _lastUpdatedInfo;
        public SettingsViewModel()
        {
            // Loading is queued on the main thread because a constructor cannot await it; the
            // values appear after construction.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await RefreshVersionInfo();
            });
        }

        /// <summary>
        /// Private, so views can bind only to the derived LastUpdatedInfo text.
        /// </summary>
        private DbDatabaseVersion DatabaseVersion
        {
            get => _databaseVersion;
            set => SetProperty(ref _databaseVersion, value);
        }

        public string LastUpdatedInfo
        {
            get => _lastUpdatedInfo;
            set => SetProperty(ref _lastUpdatedInfo, value);
        }

        public async Task<bool> RefreshVersionInfo()
        {
            DatabaseVersion = await App.RentarelNetDataAccess.GetDatabaseVersionAsync();

            // With no stored version, the label is set to null, so text from an earlier refresh
            // does not remain.
            if (DatabaseVersion == null)
            {
                LastUpdatedInfo = null;
            }
            else
            {
                var db = DatabaseVersion;
                // For example, local time 03/05/24 14:30 with version 12 and app version 3.1 gives
                // "03/05/24 14:30 v:12 a:3.1".
                LastUpdatedInfo =
                    $"{db.LocalLastUpdatedUtc.ToLocalTime():MM/dd/yy HH:mm} v:{db.VersionId} a:{CrossDevice.App.Version}";
            }
            // The result is always true; SettingsView assigns it to its update-check flag to
            // re-enable update checks.
            return true;
        }
    }
}
