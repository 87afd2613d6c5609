/*
 * Event with no properties for both destinations; EventType reads "ToolsView".
 */
namespace ValroNix.Core.Tracking.Events.Tools
{
    public class ToolsViewEvent : TrackingEvent
    {

        public ToolsViewEvent() : base(TrackingDestinationTypes.Both)
        {
        }

    }
}
