/*
 * Records how an update check ended: whether it was automatic, the start and end versions, the
 * elapsed time, success, and any error text.
 */
namespace ValroNix.Core.Tracking.Events.Settings
{
    public class CheckForUpdatesCompletedEvent : TrackingEvent
    {

        public CheckForUpdatesCompletedEvent(bool automatic, long startVersion, long endVersion, long elapsedMilliseconds, bool successful, string errorMessage) : base(TrackingDestinationTypes.Both)
        {
            LoadProperties(automatic, startVersion, endVersion, elapsedMilliseconds, successful, errorMessage);
        }
        
        private void LoadProperties(bool automatic, long startVersion, long endVersion, long elapsedMilliseconds, bool successful, string errorMessage)
        {
            Properties.Add("Automatic", automatic.ToString());
            Properties.Add("StartVersion", startVersion.ToString());
            Properties.Add("EndVersion", endVersion.ToString());
            // A negative elapsed time gives null, which the string Add overload drops, so
            // "ElapsedMS" is left out; 1500 is stored as "1500".
            Properties.Add("ElapsedMS", elapsedMilliseconds < 0 ? null : elapsedMilliseconds.ToString());
            Properties.Add("Success", successful.ToString());
            // A null or blank error message leaves out the "Error" key.
            Properties.Add("Error", errorMessage);
        }

    }
}
