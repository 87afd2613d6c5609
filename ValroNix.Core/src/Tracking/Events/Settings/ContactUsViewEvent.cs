/*
 * Event with no properties for both destinations; EventType reads "ContactUsView".
 */
namespace ValroNix.Core.Tracking.Events.Settings
{
    public class ContactUsViewEvent : TrackingEvent
    {

        public ContactUsViewEvent() : base(TrackingDestinationTypes.Both)
        {
        }

    }
}
