/*
 * Where tracking events are sent, and which application they belong to.
 */
namespace ValroNix.Core
{
    public enum TrackingDestinationTypes
    {
        External, Internal, Both
    }

    public enum TrackingApplications
    {
        ValroNix
    }
}
