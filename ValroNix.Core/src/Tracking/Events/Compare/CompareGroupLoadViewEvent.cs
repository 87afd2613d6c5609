namespace ValroNix.Core.Tracking.Events.Compare
{
    /// <summary>
    /// Analytics event for viewing the screen that loads comparison groups.
    /// </summary>
    public class CompareGroupLoadViewEvent : TrackingEvent
    {
        public CompareGroupLoadViewEvent() : base(TrackingDestinationTypes.Both)
        {
        }
    }
}
