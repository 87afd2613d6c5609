/*
 * Event with no properties for both destinations; EventType reads "MessagesView".
 */
namespace ValroNix.Core.Tracking.Events.Messages
{
    public class MessagesViewEvent : TrackingEvent
    {

        public MessagesViewEvent() : base(TrackingDestinationTypes.Both)
        {
        }

    }
}
