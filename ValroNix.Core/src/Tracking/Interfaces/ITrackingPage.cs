/*
 * Supplies the tracking event logged when a page is viewed.
 */
using ValroNix.Core.Tracking.Events;

namespace ValroNix.Core.Tracking.Interfaces
{
    public interface ITrackingPage
    {
        TrackingEvent GetPageViewEvent();
    }
}
