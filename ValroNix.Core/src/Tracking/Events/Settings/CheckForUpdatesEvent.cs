/*
 * Records the start of an update check: whether it was automatic, and the version it started from.
 */
namespace ValroNix.Core.Tracking.Events.Settings
{
    public class CheckForUpdatesEvent : TrackingEvent
    {

        public CheckForUpdatesEvent(bool automatic, long startVersion) : base(TrackingDestinationTypes.Both)
        {
            LoadProperties(automatic, startVersion);
        }

        private void LoadProperties(bool automatic, long startVersion)
        {
            // Booleans are stored as "True" or "False".
            Properties.Add("Automatic", automatic.ToString());
            Properties.Add("StartVersion", startVersion.ToString());
        }

    }
}
