/*
 * A tracking event with no properties, sent to both destination types.
 */
namespace ValroNix.Core.Tracking.Events.Account
{
    public class ChangeTempPasswordEvent : TrackingEvent
    {
        public ChangeTempPasswordEvent() : base(TrackingDestinationTypes.Both)
        {
        }
    }
}
