/*
 * Loads vehicle models for a make and two contact lists, each from Akavache's local-machine cache
 * first, falling back to the API client and writing results back. Vehicle models use
 * GetOrFetchObject with a seven-day expiry and a time-limited, retried call; a failed fetch yields
 * an empty list that is then evicted so the next call refetches. Global and company contacts read
 * a mapped list under a fixed key and return it when non-empty unless reload is set. Otherwise
 * they fetch, cache each raw contact under a per-id key, map to Contact and cache the mapped list.
 * Company contacts choose between all company contacts and the user's own prospects by admin
 * status, under a loading dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Akavache;
using EightBot.BigBang.Extensions;
using Humanizer;
using JetBrains.Annotations;
using ValroNix.API.Client;
using ValroNix.MobileCore.Constants;
using ValroNix.MobileCore.Maps.ModelToViewModel.Contacts;
using ValroNix.MobileCore.Maps.ModelToViewModel.Products;
using ValroNix.MobileCore.Maps.ModelToViewModel.Vehicles;
using ValroNix.MobileCore.Maps.ViewModelToModel.Contacts;
using ValroNix.MobileCore.Repository;
using ValroNix.MobileCore.ViewModels.Contacts;
using ValroNix.MobileCore.ViewModels.Products;
using ValroNix.MobileCore.ViewModels.Vehicles;
using ValroNix.Models;
using ProductModel = ValroNix.MobileCore.ViewModels.Products.ProductModel;

namespace ValroNix.MobileCore
{
    /// <summary>
    /// A class that knows how to request structured data from the API service
    /// </summary>
    public partial class ValroNixRepository
    {
        /// <summary>
        /// The cache key includes the make, so "Ford" is stored under VehicleModelList_Ford and
        /// each make expires independently.
        /// </summary>
        public async Task<IList<VehicleModel>> GetVehicleModelsByVehicleMakeAsync([NotNull] string vehicleMake, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Captured by the fetch lambda; it stays true on a cache hit because the lambda never
            // runs then.
            var success = true;
            var result = await BlobCache.LocalMachine.GetOrFetchObject<IList<VehicleModelModel>>($"VehicleModelList_{vehicleMake}",
                async () =>
                {
                    using (var apiClient = await BuildApiClientAsync().ConfigureAwait(false))
                    {
                        // Each attempt is limited to ten seconds, Retry resubscribes so the API
                        // call is reissued, and Catch turns the final error into a null response
                        // instead of throwing.
                        var response = await Observable.FromAsync(() => apiClient.GetVehicleModelsByMakeName(vehicleMake, cancellationToken))
                            .Timeout(TimeSpan.FromSeconds(10))
                            .Retry(5)
                            .Catch<APIResponse<IList<VehicleModelModel>>, Exception>(_ => Observable.Return<APIResponse<IList<VehicleModelModel>>>(null));

                        // The empty list returned here is still handed to GetOrFetchObject, which
                        // stores it like any result.
                        if (response == null || !response.Success || !response.HasResult())
                        {
                            success = false;
                            return Enumerable.Empty<VehicleModelModel>().ToList();
                        }
                        // Keeps the first model for each Name and drops later ones with the same
                        // name.
                        var models = response.Result.DistinctBy(x => x.Name).ToList();
                        return models;
                    }
                }, DateTimeOffset.Now.AddDays(7));
            if (!success)
            {
                // Evicts the empty list stored on failure; without this an outage would show no
                // models for this make for seven days.
                await BlobCache.LocalMachine.Invalidate($"VehicleModelList_{vehicleMake}");
            }
            var mapper = new VehicleModelModelToVehicleModel();
            // Mapping happens after caching, so the cache holds API models and each call maps
            // afresh.
            return result.Select(mapper.Map).ToList();
        }
        public async Task<IEnumerable<Contact>> GetGlobalContactsAsync(bool reload = false, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Starting empty lets a missing key, whose KeyNotFoundException is swallowed, fall
            // through to the fetch.
            IList<Contact> result = new List<Contact>();
            try
            {
                result = await BlobCache.LocalMachine.GetObject<List<Contact>>("AllGlobalContacts");
            }
            catch (KeyNotFoundException)
            {
            }
            // An empty cached list counts as a miss, so an empty result is refetched on every
            // call.
            if (result.Any() && reload == false)
            {
                return result;
            }

            using (var apiClient = await BuildApiClientAsync().ConfigureAwait(false))
            {
                IList<ContactModel> foundContacts;
                // Unlike the vehicle call there is no timeout or retry, and nothing here catches
                // an exception from this request.
                var response = await apiClient.GetContacts(cancellationToken).ConfigureAwait(false);
                foundContacts = response.Success && response.HasResult()
                    ? response.Result.ToList()
                    : Enumerable.Empty<ContactModel>().ToList();

                // Each raw contact is stored under its id, e.g. id 42 under Contact_42, with an
                // absolute expiry of now plus the long span.
                if (foundContacts.Any())
                {
                    // write to blob cache
                    await BlobCache.LocalMachine.InsertObjects(foundContacts.ToDictionary(m => "Contact_{0}".FormatWith(m.Id), m => m),
                        DateTimeOffset.Now.Add(Caching.CacheTimeSpanLong));
                }

                // Mapping runs on the thread pool; the token only stops it from starting.
                result = await Task.Run(() => foundContacts.Select(c => new Contact()
                {
                    CellPhone = c.PrimaryPhone,
                    EmailAddress = c.Email,
                    ContactId = c.Id,
                    CompanyName = c.CompanyName,
                    FirstName = c.FirstName,
                    LastName = c.LastName
                }).ToList(), cancellationToken).ConfigureAwait(false);
                // Written even when empty, which the check above then treats as a miss.
                await BlobCache.LocalMachine.InsertObject("AllGlobalContacts", result, Caching.CacheTimeSpanLong);
            }

            return result;
        }
        public async Task<IEnumerable<Contact>> GetCompanyContactsAsync(bool reload = false, CancellationToken cancellationToken = default(CancellationToken))
        {
            IList<Contact> result = new List<Contact>();
            try
            {
                result = await BlobCache.LocalMachine.GetObject<IList<Contact>>("AllCompanyContacts");
            }
            catch (KeyNotFoundException)
            {
            }
            if (result.Any() && reload == false)
            {
                return result;
            }
            // The loading dialog is hidden once both requests return, and again on any exit.
            UserDialogs.Instance.ShowLoading("Loading...", MaskType.None);
            // The try begins after ShowLoading, so failures while building the client or checking
            // admin status still hide the dialog.
            try
            {
            using (var apiClient = await BuildApiClientAsync())
            {
                // Admins get every company contact; others get only prospects for the current
                // CompanyId and UserId from Settings.
                var isAdmin = await IsUserAdminForCurrentCompany();
                List<ContactModel> foundContacts;

                if (isAdmin)
                {
                    var response = await apiClient.GetCompanyContacts(cancellationToken).ConfigureAwait(false);
                    foundContacts = response.Success && response.HasResult()
                        ? response.Result.ToList()
                        : Enumerable.Empty<ContactModel>().ToList();
                }
                else
                {
                    var response =
                        await
                            apiClient.GetMyProspects(Settings.CompanyId, Settings.UserId, cancellationToken)
                                .ConfigureAwait(false);

                    foundContacts = response.Success && response.HasResult()
                        ? response.Result.ToList()
                        : Enumerable.Empty<ContactModel>().ToList();
                }

                // Hidden as soon as the response arrives, before caching and mapping.
                UserDialogs.Instance.HideLoading();

                if (foundContacts.Any())
                {
                    // write to blob cache
                    await BlobCache.LocalMachine.InsertObjects(foundContacts.ToDictionary(m => "Contact_{0}".FormatWith(m.Id), m => m),
                        DateTimeOffset.Now.Add(Caching.CacheTimeSpanLong));
                }

                // Unlike the global list, ContactTypeId is carried over here.
                result = await Task.Run(() => foundContacts.Select(c => new Contact()
                {
                    CellPhone = c.PrimaryPhone,
                    EmailAddress = c.Email,
                    ContactId = c.Id,
                    CompanyName = c.CompanyName,
                    FirstName = c.FirstName,
                    LastName = c.LastName,
                    ContactTypeId = c.ContactTypeId
                }).ToList(), cancellationToken).ConfigureAwait(false);
                await BlobCache.LocalMachine.InsertObject("AllCompanyContacts", result, Caching.CacheTimeSpanLong);
            }
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
            return result;
        }
    }
}
