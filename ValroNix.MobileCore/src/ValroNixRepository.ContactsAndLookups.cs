/*
 * Wraps API calls for contacts, vehicle models, site-manager checks, work-file submission, user
 * classifications, contact types, push registration and tech assignments and commissions, and
 * turns the responses into view models or plain flags. The service is reached through an API
 * client built for each call inside a using block, so the client is disposed when that call
 * returns. Many of these methods turn a null, unsuccessful or empty response into an empty list,
 * false or null rather than throwing. Contact lists follow a cache-then-service path: a
 * Load...Async method checks for a stored list and otherwise goes to FetchContactsAsync, which
 * stores the sorted result. Saving or deleting a contact then clears every stored contact list
 * through InvalidateAsync.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using Akavache;
using AutoMapper;
using EightBot.BigBang;
using ValroNix.API.Client;
using ValroNix.MobileCore.ViewModels.Contacts;
using ValroNix.Models;
using ValroNix.Models.Enums;
using ValroNix.MobileCore.Maps.ModelToViewModel;
using ValroNix.MobileCore.Maps.ModelToViewModel.Contacts;
using ValroNix.MobileCore.Maps.ModelToViewModel.Estimates;
using ValroNix.MobileCore.Maps.ModelToViewModel.Vehicles;
using ValroNix.MobileCore.Maps.ViewModelToModel.Contacts;
using ValroNix.MobileCore.Maps.ViewModelToModel.Estimates;
using ValroNix.MobileCore.Maps.ViewModelToModel.Techs;
using ValroNix.MobileCore.ViewModels.Estimates;
using ValroNix.MobileCore.ViewModels.Projects;
using ValroNix.MobileCore.Maps.ModelToViewModel.Techs;
using ValroNix.MobileCore.ViewModels.Techs;
using ValroNix.MobileCore.ViewModels.Vehicles;
using VehicleModel = ValroNix.MobileCore.ViewModels.Vehicles.VehicleModel;

namespace ValroNix.MobileCore
{
    public partial class ValroNixRepository
    {
        /// <summary>
        /// Returns the models for one make as view models. A null, unsuccessful or result-less
        /// response gives an empty list, so callers can't tell a failed call from a make that has
        /// no models.
        /// </summary>
        public async Task<IList<VehicleModel>> GetVehicleModelsByMakeName(string vehicleMake, CancellationToken cancellationToken = default(CancellationToken))
        {
            using (var client = await BuildApiClientAsync())
            {
                var response = await client.GetVehicleModelsByMakeName(vehicleMake, cancellationToken).ConfigureAwait(false);
                if (response != null && response.Success && response.HasResult())
                {
                    // ToList materialises the mapping here, before the client is disposed at the
                    // end of the using block.
                    return response.Result.ToViewModels().ToList();
                }
                return new List<VehicleModel>();
            }
        }

        /// <summary>
        /// Site-level check for a project. Any failed or empty response gives false, which looks
        /// the same to the caller as "not a site manager".
        /// </summary>
        public async Task<bool> LoadIsSiteManagerAsync(int projectId, int siteId, CancellationToken cancellationToken = default(CancellationToken))
        {
            using (var apiClient = await BuildApiClientAsync(false).ConfigureAwait(false))
            {
                var response = await apiClient.GetIsSiteManager(projectId, siteId, cancellationToken).ConfigureAwait(false);
                if (response != null && response.Success && response.HasResult())
                {
                    return response.Result;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Project-level overload: it's the same request without a site id, and the same rule of
        /// false on any failure.
        /// </summary>
        public async Task<bool> LoadIsSiteManagerAsync(int projectId, CancellationToken cancellationToken = default(CancellationToken))
        {
            using (var apiClient = await BuildApiClientAsync(false).ConfigureAwait(false))
            {
                var response = await apiClient.GetIsSiteManager(projectId, cancellationToken).ConfigureAwait(false);
                if (response != null && response.Success && response.HasResult())
                {
                    return response.Result;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// The export type enum is sent to the service as its int value. Only a successful response
        /// that has a result counts as submitted; the result's own value isn't read.
        /// </summary>
        public async Task<bool> WorkFileSubmit(int estimateId, EstimateMileRoExportType exportType, CancellationToken cancellationToken = default(CancellationToken))
        {
            using (var apiClient = await BuildApiClientAsync(false).ConfigureAwait(false))
            {
                var response = await apiClient.WorkFileSubmit(estimateId, (int)exportType, cancellationToken).ConfigureAwait(false);

                return response != null && response.Success && response.HasResult();
            }
        }

        /// <summary>
        /// contactIds defaults to null and is passed to the client unchanged. As in WorkFileSubmit,
        /// true means only that the response was successful and had a result.
        /// </summary>
        public async Task<bool> WorkFileSubmitEmail(int estimateId, EstimateMileRoExportType exportType, List<int> contactIds = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            using (var apiClient = await BuildApiClientAsync(false).ConfigureAwait(false))
            {
                var response = await apiClient.WorkFileSubmitEmail(estimateId, (int)exportType, contactIds, cancellationToken).ConfigureAwait(false);

                return response != null && response.Success && response.HasResult();
            }
        }
        
        /// <summary>
        /// The key is built from the current PersistentData ids; for example, ProjectId 5 and
        /// EstimateId 7 give "contacts-5-7". That is the same key LoadContactsFromRepositoryAsync
        /// stores under, so a fetch fills exactly the entry this method later reads.
        /// </summary>
        public async Task<IEnumerable<Contact>> LoadContactsAsync(CancellationToken cancellationToken, bool reload = false)
        {
            var cacheName = $"contacts-{PersistentData.ProjectId}-{PersistentData.EstimateId}";
            // With reload true the existence check is skipped altogether, so the method always
            // goes to the service.
            var availableInCache = !reload ? await DataCache.ExistsAsync(cacheName).ConfigureAwait(false) : false;

            if (!availableInCache)
            {
                var repoResponse = await LoadContactsFromRepositoryAsync(false, cancellationToken).ConfigureAwait(false);
                return repoResponse;
            }

            try
            {
                // Awaiting the Akavache observable gives the stored list. The check and the read
                // are separate cache calls, so the entry can vanish in between; the catch below
                // covers that by fetching again.
                var cachedItems = await Cache.GetObject<IEnumerable<Contact>>(cacheName);
                // The stored list is already sorted, but sorting again keeps the order if
                // something else wrote the entry. A null stored value comes back as null rather
                // than as an empty list.
                return cachedItems?.OrderBy(x => x.NameFormatted);
            }
            catch (KeyNotFoundException)
            {
                return await LoadContactsFromRepositoryAsync(false, cancellationToken).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Quote contacts are keyed only by the current QuoteId, e.g. "quote-contacts-12", and
        /// follow the same exists / read / fetch-on-miss path as LoadContactsAsync.
        /// </summary>
        public async Task<IEnumerable<Contact>> LoadQuoteContactsAsync(CancellationToken cancellationToken, bool reload = false)
        {
            var cacheName = $"quote-contacts-{PersistentData.QuoteId}";
            var availableInCache = !reload ? await DataCache.ExistsAsync(cacheName).ConfigureAwait(false) : false;

            if (!availableInCache)
            {
                var repoResponse = await LoadQuoteContactsFromRepositoryAsync(false, cancellationToken).ConfigureAwait(false);
                return repoResponse;
            }

            try
            {
                var cachedItems = await Cache.GetObject<IEnumerable<Contact>>(cacheName);
                return cachedItems?.OrderBy(x => x.NameFormatted);
            }
            catch (KeyNotFoundException)
            {
                return await LoadQuoteContactsFromRepositoryAsync(false, cancellationToken).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Uses the projectId argument rather than PersistentData. "contacts-5" and the estimate
        /// key "contacts-5-7" are distinct entries, even though both are filled from the same
        /// GetContacts request.
        /// </summary>
        public async Task<IEnumerable<Contact>> LoadProjectContactsAsync(int projectId, CancellationToken cancellationToken, bool reload = false)
        {
            var cacheName = $"contacts-{projectId}";
            var availableInCache = !reload ? await DataCache.ExistsAsync(cacheName).ConfigureAwait(false) : false;

            if (!availableInCache)
            {
                var repoResponse = await LoadProjectContactsFromRepositoryAsync(projectId, false, cancellationToken).ConfigureAwait(false);
                return repoResponse;
            }

            try
            {
                var cachedItems = await Cache.GetObject<IEnumerable<Contact>>(cacheName);
                return cachedItems?.OrderBy(x => x.NameFormatted);
            }
            catch (KeyNotFoundException)
            {
                return await LoadProjectContactsFromRepositoryAsync(projectId, false, cancellationToken).ConfigureAwait(false);
            }
        }

        public async Task<Contact> LoadContactAsync(int contactId, CancellationToken cancellationToken, bool reload = false)
        {
            // Goes through LoadContactsAsync, so the same reload flag also refreshes the whole
            // contact list.
            var cachedItems = (await LoadContactsAsync(cancellationToken, reload).ConfigureAwait(false)).ToList();
            // The lookup is by ContactId over the list just loaded. For example, with reload false
            // and id 42 missing from the list, the code falls through to a single-contact request.
            var cachedItem = cachedItems.FirstOrDefault(x => x.ContactId == contactId);

            // A reload also forces the single-contact request even when the contact was found, so
            // the caller gets the service's current copy. If that request fails, the result is
            // null.
            if (cachedItem == null || reload)
            {
                var repoResponse = await LoadContactFromServiceAsync(contactId, cancellationToken).ConfigureAwait(false);
                return repoResponse;
            }
            else
            {
                return cachedItem;
            }
        }

        // The contact lists below are the account's contacts, kept in the Cache under the
        // list's name; reload is the caller's flag, and these loaders always go to the service.
        private Task<IEnumerable<Contact>> LoadContactsFromRepositoryAsync(bool reload, CancellationToken cancellationToken)
        {
            // All three list loaders call the same GetContacts request and differ only in the key
            // the result is kept under.
            return FetchContactsAsync($"contacts-{PersistentData.ProjectId}-{PersistentData.EstimateId}", cancellationToken);
        }

        private Task<IEnumerable<Contact>> LoadQuoteContactsFromRepositoryAsync(bool reload, CancellationToken cancellationToken)
        {
            return FetchContactsAsync($"quote-contacts-{PersistentData.QuoteId}", cancellationToken);
        }

        private Task<IEnumerable<Contact>> LoadProjectContactsFromRepositoryAsync(int projectId, bool reload, CancellationToken cancellationToken)
        {
            return FetchContactsAsync($"contacts-{projectId}", cancellationToken);
        }

        /// <summary>
        /// Fetches the contacts and keeps them under cacheName, sorted by name; a failed fetch
        /// gives an empty list and keeps nothing.
        /// </summary>
        private async Task<IEnumerable<Contact>> FetchContactsAsync(string cacheName, CancellationToken cancellationToken)
        {
            // The client is built before the request and disposed after the cache insert, so the
            // whole fetch-and-store happens inside one client's lifetime.
            using (var apiClient = await BuildApiClientAsync(false).ConfigureAwait(false))
            {
                var response = await apiClient.GetContacts(cancellationToken).ConfigureAwait(false);
                if (response == null || !response.Success || !response.HasResult())
                    return new List<Contact>();

                // The items are mapped to view models, sorted by NameFormatted and materialised
                // once. The same list object is then both stored and returned.
                var contacts = response.Result.Select(x => x.ToViewModel()).OrderBy(x => x.NameFormatted).ToList();
                await Cache.InsertObject<IEnumerable<Contact>>(cacheName, contacts);
                return contacts;
            }
        }

        private async Task<Contact> LoadContactFromServiceAsync(int contactId, CancellationToken cancellationToken)
        {
            using (var apiClient = await BuildApiClientAsync(false).ConfigureAwait(false))
            {
                var response = await apiClient.GetContact(contactId, cancellationToken).ConfigureAwait(false);
                // Gives null when the response is null or has no successful result, which
                // LoadContactAsync passes straight to its caller.
                return response != null && response.SuccessfulWithResult() ? response.Result.ToViewModel() : null;
            }
        }

        /// <summary>
        /// Drops every Cache entry whose key holds name, in any letter case, e.g. "Contacts" drops
        /// every "contacts-..." and "quote-contacts-..." list.
        /// </summary>
        private async Task InvalidateAsync(string name)
        {
            // Keys are listed from BlobCache.LocalMachine and each match is invalidated through
            // Cache. ToList takes a snapshot of the matches before the first invalidation runs.
            var keys = await BlobCache.LocalMachine.GetAllKeys();
            foreach (var key in keys.Where(k => k.IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0).ToList())
                await Cache.Invalidate(key);
        }

        /// <summary>
        /// Returns 1 when the service reports success and 0 otherwise. A non-positive id returns 0
        /// without calling the service.
        /// </summary>
        public async Task<int> DeleteContactAsync(int contactId, CancellationToken cancellationToken)
        {
            if (contactId <= 0)
                return 0;

            using (var apiClient = await BuildApiClientAsync(false))
            {
                var response = await apiClient.DeleteContact(contactId, cancellationToken).ConfigureAwait(false);
                if (response.Success)
                {
                    // Clears every stored contact list, not only the one the contact came from,
                    // because the same contact can sit under several project, estimate and quote
                    // keys.
                    await InvalidateAsync("Contacts");
                    return 1;
                }

                return 0;
            }
        }

        /// <summary>
        /// Returns the service's own boolean on success and false otherwise. No stored contact list
        /// is cleared here.
        /// </summary>
        public async Task<bool> DeleteEstimateContactAsync(int estimateContactId, CancellationToken cancellationToken)
        {
            using (var apiClient = await BuildApiClientAsync(false).ConfigureAwait(false))
            {
                if (estimateContactId <= 0)
                    return false;

                var response = await apiClient.DeleteEstimateContact(estimateContactId, cancellationToken).ConfigureAwait(false);
                return response.Success ? response.Result : false;
            }
        }

        /// <summary>
        /// The view model is mapped to the API model before the client is built. On success, every
        /// stored contact list is cleared and the saved copy the service returns is mapped back.
        /// Any other response gives null.
        /// </summary>
        public async Task<Contact> SaveContactAsync(Contact contact, CancellationToken cancellationToken)
        {
            var contactModel = contact.ToModel();
            using (var apiClient = await BuildApiClientAsync(false).ConfigureAwait(false))
            {
                var response = await apiClient.SaveContact(contactModel, cancellationToken).ConfigureAwait(false);
                if (response != null && response.IsSuccess && response.HasResult())
                {
                    await InvalidateAsync("Contacts");
                    return response.Result.ToViewModel();
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// When "UserClassifications" isn't stored yet, one request checks whether the service has
        /// any entries. Only a non-empty answer leads to the cached fetch, which asks the service a
        /// second time and maps each entry through Mapper.Map.
        /// </summary>
        public async Task<IEnumerable<UserClassification>> LoadUserClassificationsAsync(CancellationToken cancellationToken, bool reload = false)
        {
            if (!await DataCache.ExistsAsync("UserClassifications"))
            {
                try
                {
                    using (var apiClient = await BuildApiClientAsync(false).ConfigureAwait(false))
                    {
                        var response = await apiClient.GetUserClassifications(cancellationToken).ConfigureAwait(false);

                        if (response.Success && response.Result != null && response.Result.Any())
                            return await Cache.GetAndFetchLatest(
                                "UserClassifications"
                                , () => apiClient.GetUserClassifications(cancellationToken).ToObservable()
                                    .Select(v => (IEnumerable<UserClassification>)v.Result.Select(Mapper.Map<UserClassification>).ToList())
                                , v => v.Any()
                            );
                        else
                        {
                            // A successful but empty answer gives an empty list and stores
                            // nothing, so the next call asks the service again.
                            return new List<UserClassification>();
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            // Reached when the entry already exists, or after any exception above was swallowed.
            // The fetch function here only yields an empty list and never contacts the service,
            // and FirstAsync takes the first value the call emits.
            return await Cache.GetAndFetchLatest(
                "UserClassifications"
                , () => Observable.Return(Enumerable.Empty<UserClassification>())
                , v => v.Any()
            ).FirstAsync();
        }

        /// <summary>
        /// The ContactTypeModelToContactTypeViewModel mapper is created per call and applied to
        /// each result. An unsuccessful response or a null result gives an empty list, and nothing
        /// is cached.
        /// </summary>
        public async Task<IList<ContactTypeViewModel>> LoadContactTypes(CancellationToken cancellationToken)
        {
            using (var apiClient = await BuildApiClientAsync(false).ConfigureAwait(false))
            {
                var response = await apiClient.GetContactTypes(cancellationToken).ConfigureAwait(false);
                if (response.Success && response.Result != null)
                {
                    var map = new ContactTypeModelToContactTypeViewModel();
                    return response.Result.Select(map.Map).ToList();
                }

                return new List<ContactTypeViewModel>();
            }
        }

        /// <summary>
        /// Returns the service's result flag for the token and platform as given, without reading
        /// Success.
        /// </summary>
        public async Task<bool> RegisterForPushNotifications(string token, DevicePlatformType devicePlatform, CancellationToken cancellationToken)
        {
            using (var apiClient = await BuildApiClientAsync().ConfigureAwait(false))
            {
                var response = await apiClient.RegisterPushNotification(token, devicePlatform, cancellationToken).ConfigureAwait(false);
                return response.Result;
            }
        }

        public async Task<IList<TechAssignment>> LoadTechAssignmentsByEstimate(int estimateId, CancellationToken cancellationToken = default(CancellationToken))
        {
            using (var apiClient = await BuildApiClientAsync(false).ConfigureAwait(false))
            {
                var response = await apiClient.GetTechAssignmentsByEstimate(estimateId, cancellationToken).ConfigureAwait(false);

                if (response == null || !response.Success || !response.HasResult())
                    return Enumerable.Empty<TechAssignment>().ToList();

                // The mapping runs on the thread pool under the caller's token. If that token is
                // already cancelled, the awaited task is cancelled and throws instead of returning
                // a list.
                var techAssignments = await Task.Run(() => response.Result.Select(techAssignment =>
                    techAssignment.ToViewModel()).ToList(), cancellationToken).ConfigureAwait(false);

                return techAssignments;
            }
        }

        /// <summary>
        /// Asks the service whether an estimate exists for the VIN. A failed or empty response
        /// gives false, the same answer as "no estimate".
        /// </summary>
        public async Task<bool> EstimateExistsAsync(string vin, CancellationToken cancellationToken = default(CancellationToken))
        {
            using (var apiClient = await BuildApiClientAsync(false).ConfigureAwait(false))
            {
                var response = await apiClient.EstimateExistsAsync(vin, cancellationToken).ConfigureAwait(false);
                if (response == null || !response.Success || !response.HasResult())
                {
                    return false;
                }
                else
                {
                    return response.Result;
                }
            }
        }

        /// <summary>
        /// The same flow as LoadTechAssignmentsByEstimate, narrowed to one account: an empty list
        /// on failure, and mapping on the thread pool.
        /// </summary>
        public async Task<IList<TechAssignment>> LoadTechAssignmentsByEstimateAndAccount(int estimateId, int accountId, CancellationToken cancellationToken = default(CancellationToken))
        {
            using (var apiClient = await BuildApiClientAsync(false).ConfigureAwait(false))
            {
                var response = await apiClient.GetTechAssignmentsByEstimateAndAccount(estimateId, accountId, cancellationToken).ConfigureAwait(false);

                if (response == null || !response.Success || !response.HasResult())
                    return Enumerable.Empty<TechAssignment>().ToList();

                var techAssignments = await Task.Run(() => response.Result.Select(techAssignment =>
                    techAssignment.ToViewModel()).ToList(), cancellationToken).ConfigureAwait(false);

                return techAssignments;
            }
        }

        /// <summary>
        /// Commissions for an estimate follow the same pattern: an empty list when the response is
        /// null, unsuccessful or empty, and otherwise each item mapped to a view model on the
        /// thread pool.
        /// </summary>
        public async Task<IList<TechCommission>> LoadTechCommissionsByEstimate(int estimateId, CancellationToken cancellationToken = default(CancellationToken))
        {
            using (var apiClient = await BuildApiClientAsync(false).ConfigureAwait(false))
            {
                var response = await apiClient.GetTechCommissionsByEstimate(estimateId, cancellationToken).ConfigureAwait(false);

                if (response == null || !response.Success || !response.HasResult())
                    return Enumerable.Empty<TechCommission>().ToList();

                var techCommissions = await Task.Run(() => response.Result.Select(techCommission =>
                    techCommission.ToViewModel()).ToList(), cancellationToken).ConfigureAwait(false);

                return techCommissions;
            }
        }
    }
}
