/*
 * Sends tracking events to an analytics service and to an internal tracking API. Each event's
 * properties are filtered per destination: External-marked and Both-marked values go to
 * Analytics.TrackEvent, and Internal-marked and Both-marked values travel in a TrackEventRequest.
 * The enable flags are read each time an event is sent, but the API client is only built in the
 * constructor.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using ValroNix.Api.ServiceContract.Portable.Clients;
using ValroNix.Api.ServiceContract.Portable.Clients.ServiceMethods;
using ValroNix.Api.ServiceContract.Portable.Tracking.Info;
using ValroNix.Api.ServiceContract.Portable.Tracking.RequestResponse;
using ValroNix.Core.Config;
using ValroNix.Core.Tracking.Events;
using ValroNix.Core.Tracking.Interfaces;
using Microsoft.AppCenter.Analytics;
using Plugin.DeviceInfo;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ValroNix.Core.Tracking
{
    public class AppTracking
    {
        public AppTracking()
        {
            if( InternalEventTrackingEnabled )
            {
                // The client and TrackingMethods are created only when internal tracking is on at
                // construction; otherwise TrackingMethods stays null. The base address comes from
                // an environment variable, with a built-in fallback.
                var client = new MobileServiceClient(Environment.GetEnvironmentVariable("VALRONIX_TRACKING_API_URL") ?? "https://api.example/v2", "service.user@api.example", "<PASSWORD>");

                TrackingMethods = new TrackingMethods(client);
            }
        }

        private bool AnalyticsEnabled => Analytics.IsEnabledAsync().Result;

        private bool InternalEventTrackingEnabled => AppSettings.InternalEventTrackingEnabled;

        /// <summary>
        /// External sending needs both the analytics service enabled and the app setting on; the
        /// event's own ExternalTrackingEnabled is not consulted.
        /// </summary>
        private bool ExternalEventTrackingEnabled => AnalyticsEnabled && AppSettings.ExternalEventTrackingEnabled;

        private TrackingMethods TrackingMethods { get; }

        public int UserId { get; private set; }

        public Page LastPageTracked { get; private set; }

        /// <summary>
        /// Only pages implementing ITrackingPage produce an event, but LastPageTracked is updated
        /// for every page passed in.
        /// </summary>
        public async Task TrackPageViewAsync(Page currentPage)
        {
            if ( currentPage is ITrackingPage trackingPage )
            {
                await TrackEventAsync(trackingPage.GetPageViewEvent());
            }

            LastPageTracked = currentPage;
        }
        
        public async Task TrackEventAsync(TrackingEvent @event)
        {
            if( @event == null )
                return;

            if (ExternalEventTrackingEnabled)
            {
                // Null when the event has no External or Both properties; TrackEvent is still
                // called with it.
                var externalProperties = @event.GetFilteredPropertiesDictionary(TrackingDestinationTypes.External);
                Analytics.TrackEvent(@event.EventType, externalProperties);
            }

            // Internal sending needs both the app setting and an event Destination of Internal or
            // Both.
            if( InternalEventTrackingEnabled && @event.InternalTrackingEnabled )
            {
                var request = new TrackEventRequest
                {
                    App = "mobileRENTAREL",
                    Event = @event.EventType,
                    UserId = UserId,
                    DrugSummaryId = @event.DrugSummaryId,
                    DrugSummaryVersionId = @event.DrugSummaryVersionId,
                    Device = DeviceInfo.Model,
                    OperatingSystem = CrossDevice.Device.OperatingSystem,
                    AppVersion = CrossDevice.App.Version,
                    UpdatedBy = "MobileApp",
                };

                var internalProperties = @event.GetFilteredPropertiesDictionary(TrackingDestinationTypes.Internal);
                if( internalProperties != null )
                {
                    // Each key/value pair becomes an EventProperty; with no matching properties,
                    // EventProperties is left unset.
                    request.EventProperties = new EventPropertyList(internalProperties.Select(prop => new EventProperty {Key = prop.Key, Value = prop.Value}).ToList());
                }

                await TrackingMethods.TrackEvent(request);
            }
        }

    }
}
