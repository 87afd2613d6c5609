/*
 * Event with no properties for both destinations; EventType reads "DataSettingsView".
 */
namespace ValroNix.Core.Tracking.Events.Settings
{
    public class DataSettingsViewEvent : TrackingEvent
    {

        public DataSettingsViewEvent() : base(TrackingDestinationTypes.Both)
        {
        }

    }
}
