/*
 * Saves a contact through the API client while keeping the local blob cache in step, and fetches
 * user classifications with a bounded retry. A contact with id 0 is added and any other id is
 * updated. Either path first drops the cached contact lists, then maps the contact to the API
 * model, and on a successful response caches the returned model under a per-id key and maps it
 * back. An unsuccessful response yields null for contacts and an empty sequence for
 * classifications.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;
using ValroNix.API.Client;
using ValroNix.Models;
using ValroNix.MobileCore.Constants;
using ValroNix.MobileCore.ViewModels.Contacts;
using Humanizer;
using System.Reactive.Linq;
using Akavache;

namespace ValroNix.MobileCore
{
    public partial class ValroNixRepository
    {
        #region Contacts

        #region Contact Classifications

        public async Task<Contact> AddContact(Contact contact, CancellationToken cancellationToken = default(CancellationToken))
        {
            // The list caches are dropped before the API call, so they are cleared even when the
            // save then fails.
            await BlobCache.LocalMachine.Invalidate("AllGlobalContacts");

            await BlobCache.LocalMachine.Invalidate("QuoteContacts");

            await InvalidateAsync("ProjectContacts");

            using (var apiClient = await BuildApiClientAsync().ConfigureAwait(false))
            {
                ContactModel model = await Task.Run(() => Mapper.Map<ContactModel>(contact)).ConfigureAwait(false);

                // Id 0 marks a contact that has not yet been stored, e.g. ContactId 0 goes to
                // AddContact and ContactId 42 goes to UpdateContact.
                if (contact.ContactId == 0)
                {
                    var contactInformation = await apiClient.AddContact(model, cancellationToken).ConfigureAwait(false);

                    if (contactInformation.Success && contactInformation.Result != null)
                    {
                        // The key uses the id from the response, not the id of the input contact.
                        await BlobCache.LocalMachine.InsertObject("Contact_{0}".FormatWith(contactInformation.Result.Id),
                                contactInformation.Result,
                                Caching.CacheTimeSpanShort);

                        return await Task.Run(() => Mapper.Map<Contact>(contactInformation.Result)).ConfigureAwait(false);
                    }
                }
                else
                {
                    var contactInformation = await apiClient.UpdateContact(model, cancellationToken).ConfigureAwait(false);

                    if (contactInformation.Success && contactInformation.Result != null)
                    {
                        // The existing entry for this id is removed before the fresh model is
                        // written with the short cache lifetime.
                        await BlobCache.LocalMachine.Invalidate("Contact_{0}".FormatWith(contactInformation.Result.Id));

                        await BlobCache.LocalMachine.InsertObject("Contact_{0}".FormatWith(contactInformation.Result.Id),
                                contactInformation.Result,
                                Caching.CacheTimeSpanShort);

                        return await Task.Run(() => Mapper.Map<Contact>(contactInformation.Result)).ConfigureAwait(false);
                    }
                }
            }

            // Reached when the response is unsuccessful or carries no result.
            return null;
        }
        #endregion

        #region User Classifications

        public async Task<IEnumerable<UserClassification>> GetUserClassifications(CancellationToken cancellationToken = default(CancellationToken))
        {
            var success = true;

            using (var apiClient = await BuildApiClientAsync().ConfigureAwait(false))
            {
                // Each attempt times out after 10 seconds, and Retry(5) makes the call at most
                // five times. If every attempt fails, Catch turns the error into a null response
                // instead of throwing.
                var result = await Observable.FromAsync(() => apiClient.GetUserClassifications(cancellationToken)).Timeout(TimeSpan.FromSeconds(10)).Retry(5)
                    .Catch<ValroNix.API.Client.APIResponse<IList<ValroNix.Models.UserClassificationModel>>, Exception>(_ => Observable.Return<ValroNix.API.Client.APIResponse<IList<ValroNix.Models.UserClassificationModel>>>(null));

                if (result == null || !result.Success || !result.HasResult())
                {
                    success = false;
                    return Enumerable.Empty<UserClassification>();
                }

                // Mapping runs on a thread-pool task and is materialised with ToList, so the
                // caller gets a finished list.
                return await Task.Run(() => result.Result.Select(r => Mapper.Map<UserClassification>(r)).ToList()).ConfigureAwait(false);
            }
        }

        #endregion
        #endregion


    }
}
