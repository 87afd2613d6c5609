/*
 * Event with no properties for both destinations; EventType reads "PrivacyPolicyView".
 */
namespace ValroNix.Core.Tracking.Events.Settings
{
    public class PrivacyPolicyViewEvent : TrackingEvent
    {

        public PrivacyPolicyViewEvent() : base(TrackingDestinationTypes.Both)
        {
        }

    }
}
