/*
 * A tracking event with no properties, sent to both destination types.
 */
namespace ValroNix.Core.Tracking.Events.Compare
{
    public class CompareGroupSaveViewEvent : TrackingEvent
    {
        public CompareGroupSaveViewEvent() : base(TrackingDestinationTypes.Both)
        {
        }
    }
}
