/*
 * Repository operations backed by the local machine cache. A user classification lookup is kept
 * for a week. A push notification registration sends the cached registration id to the server,
 * retries once on failure, and stores the id that comes back.
 */
using Akavache;
using ValroNix.API.Client;
using ValroNix.Models;
using ValroNix.MobileCore.Maps.ModelToViewModel.Techs;
using ValroNix.MobileCore.ViewModels.Contacts;
using ValroNix.MobileCore.ViewModels.Estimate.GetEstimateMaster;
using ValroNix.MobileCore.ViewModels.Estimate.GetEstimateMasterResponse;
using ValroNix.MobileCore.ViewModels.ProjectSites;
using ValroNix.MobileCore.ViewModels.Techs;
using ValroNix.MobileCore.ViewModels.Users;
using ValroNix.MobileCore.ViewModels.Vehicles;
using ValroNix.MobileCore.ViewModels.CheckIn;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using ValroNix.MobileCore.Maps.ModelToViewModel;
using ValroNix.MobileCore.Extensions;
using ValroNix.MobileCore.Maps.ModelToViewModel.CheckIn;
using ValroNix.MobileCore.ViewModels.ClaimSummary;
using ValroNix.MobileCore.ViewModels.ClockTime;
using ValroNix.Models.Requests;
using ValroNix.Models.Responses;
using ValroNix.MobileCore.Maps.ModelToViewModel.Requests;
using ValroNix.MobileCore.Maps.ReqResponseToModel;
using ValroNix.MobileCore.Maps.ModelToViewModel.Responses;

namespace ValroNix.MobileCore
{
    public partial class ValroNixRepository
    {
         
        /// <summary>
        /// On a cache miss the list is loaded through GetUserClassifications and stored for the
        /// week-long cache span.
        /// </summary>
        public async Task<IEnumerable<UserClassification>> GetLookupUserClassificationsAsync (CancellationToken cancellationToken)
        {
            var success = true;
            // The fetch delegate clears success, so success stays true only when the list was read
            // from the cache.
            var lookup = await BlobCache.LocalMachine.GetOrFetchObject ("UserClassificationList", async () =>
            {
                success = false;
                var userClassifications = await GetUserClassifications (false, cancellationToken);
                return userClassifications;
            }, Constants.Caching.CacheTimeSpanWeekLong);

            if (!success) {
                await BlobCache.LocalMachine.Invalidate ("UserClassificationList");
            }

            return lookup;
        }

        public async Task<bool> UpdatePushNotificationRegistrationAsync (DevicePlatformType devicePlatform, string token, CancellationToken cancellationToken)
        {
            //determine if we need to update our registration... 

            var registrationId = await BlobCache.LocalMachine.GetOrFetchObject ("PUSH_NOTIFICATION_REGISTRATION_ID", () => Observable.Return (string.Empty));

            // A new API client is built for each call and disposed when the block ends.
            using (var client = await BuildApiClientAsync ().ConfigureAwait (false)) {
                // The cached id is sent with the platform and token; when no id is cached, an
                // empty string is fetched, stored and sent.
                var response = await client.UpdatePushNotification (registrationId, new DevicePushRegistrationModel {
                    DevicePlatform = devicePlatform,
                    Handle = token
                }, cancellationToken).ConfigureAwait (false);

                //we were stale so try registering again... 
                if (response.Code == HttpStatusCode.Gone || !response.Success) {
                    // The retry sends the same handle and runs on a Gone status or on any other
                    // failure; a Gone status drops the cached id so the device registers anew.
                    if (response.Code == HttpStatusCode.Gone)
                        registrationId = string.Empty;
                    response = await client.UpdatePushNotification (registrationId, new DevicePushRegistrationModel {
                        DevicePlatform = devicePlatform,
                        Handle = token
                    }, cancellationToken).ConfigureAwait (false);
                }

                // The id from the final attempt is cached whether or not that attempt succeeded,
                // replacing the stored one.
                await BlobCache.LocalMachine.InsertObject ("PUSH_NOTIFICATION_REGISTRATION_ID", response.Result);

                registrationId = response.Result;

                // The result depends only on whether the returned id is non-empty, not on the
                // response status.
                return !string.IsNullOrEmpty (registrationId);
            }
        }
    }
}
