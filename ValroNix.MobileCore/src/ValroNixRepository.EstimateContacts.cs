/*
 * Loads and saves an estimate's contacts and photo notes through the API client, mapping between
 * API models and view models with AutoMapper. Each public method builds its own API client in a
 * using block, calls one or more endpoints, and turns a failed or empty response into an empty
 * sequence, null or false; the only explicit throw is for a non-positive estimate id when saving a
 * photo note. Mapping runs on the thread pool through Task.Run and is materialized with ToList, so
 * it finishes there. Estimate contact lists go through a small helper that keeps a fetched list in
 * Akavache's in-memory cache for one second, so lookups made close together share one fetch.
 * Saving a contact creates or updates the contact first, and only then the estimate link that
 * refers to it.
 */
using System;
using ValroNix.API.Client;
using ValroNix.Models;
using System.Threading.Tasks;
using System.Threading;
using Akavache;
using System.Reactive.Linq;
using ValroNix.MobileCore.Services;
using AutoMapper;
using ValroNix.MobileCore.ViewModels.Estimates;
using ValroNix.MobileCore.Values;
using ValroNix.MobileCore.Enums;
using ValroNix.MobileCore.Exceptions;
using System.Collections.Generic;
using ValroNix.MobileCore.Extensions;
using System.Linq;
using Humanizer;
using ValroNix.MobileCore.ViewModels;
using System.Net.Http;
using System.Security.Cryptography;
using ValroNix.MobileCore.Converters;
using Newtonsoft.Json;

namespace ValroNix.MobileCore
{
    public partial class ValroNixRepository
    {
        /// <summary>
        /// Notes are requested with NoteType.Photo and the photo id, so only that photo's notes on
        /// the estimate come back.
        /// </summary>
        public async Task<IEnumerable<ValroNix.MobileCore.ViewModels.Note>> LoadEstimatePhotoNotesAsync(int estimateId, int photoId, CancellationToken cancellationToken)
        {
            using (var apiClient = await this.BuildApiClientAsync().ConfigureAwait(continueOnCapturedContext: false))
            {
                APIResponse<IList<NoteModel>> response = await apiClient.GetNotes(estimateId, NoteType.Photo, photoId, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
                // A failed call and a successful call with no result are handled alike: the caller
                // gets an empty sequence, not null and not an exception.
                if (!response.Success || !response.HasResult())
                {
                    return Enumerable.Empty<ValroNix.MobileCore.ViewModels.Note>();
                }
                return await Task.Run(() => this.GetNotes(response.Result), cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
            }
        }

        public async Task<ValroNix.MobileCore.ViewModels.Note> SaveEstimatePhotoNoteAsync(int estimateId, ValroNix.MobileCore.ViewModels.Note note, CancellationToken cancellationToken)
        {
            // The id is checked before any client is built, so zero or a negative id fails at once
            // with InvalidIdentifier and makes no network call.
            if (estimateId <= 0)
            {
                throw new RepositoryException(ValroNix.MobileCore.Values.Strings.Exception_ValidEstimateIdMustBeProvided, RepositoryExceptionType.InvalidIdentifier);
            }
            using (var apiClient = await this.BuildApiClientAsync().ConfigureAwait(continueOnCapturedContext: false))
            {
                NoteModel apiNoteModel = await Task.Run(() =>
                {
                    return Mapper.Map<NoteModel>(note);
                }, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
                // Set after mapping so it overrides whatever type the mapping produced; the note
                // is always saved as a photo note.
                apiNoteModel.Type = NoteType.Photo;

                APIResponse<NoteModel> updated = await apiClient.AddNote(estimateId, apiNoteModel, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
                // Any failure or a null result falls through to return null, so callers must treat
                // null as "not saved".
                if (updated.Success && updated.Result != null)
                {
                    return await Task.Run(() => this.CreateNote(updated.Result), cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
                }
            }

            return null;
        }

        /// <summary>
        /// The API call is passed as a callback, so it runs only when the cache has no list for
        /// this estimate. A failed or empty response returns null from the callback, which LoadAll
        /// turns into an empty sequence, so this method does not return null.
        /// </summary>
        private async Task<IEnumerable<EstimateContactModel>> LoadEstimateContactModelsAsync(int estimateId, CancellationToken cancellationToken)
        {
            IEnumerable<EstimateContactModel> estimateContactModels = await this.estimateContactModelRepository.LoadAll(estimateId, async () =>
            {
                using (var apiClient = await this.BuildApiClientAsync().ConfigureAwait(continueOnCapturedContext: false))
                {
                    APIResponse<IList<EstimateContactModel>> response = await apiClient.GetEstimateContacts(estimateId, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);

                    if (!response.Success || !response.HasResult())
                    {
                        return null;
                    }

                    return response.Result;
                }
            }, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);

            return estimateContactModels;
        }

        public async Task<IEnumerable<ValroNix.MobileCore.ViewModels.Estimates.EstimateContact>> LoadEstimateContactsAsync(int estimateId, CancellationToken cancellationToken)
        {
            var contactInformation = await this.LoadEstimateContactModelsAsync(estimateId, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);

            // An empty list skips the Task.Run hop and returns a fresh empty sequence.
            if (!contactInformation.Any())
            {
                return Enumerable.Empty<ValroNix.MobileCore.ViewModels.Estimates.EstimateContact>();
            }
               
            return await Task.Run(() => this.CreateContactModels(contactInformation), cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
        }

        public async Task<IEnumerable<ValroNix.MobileCore.ViewModels.Estimates.SelectableContact>> LoadEmailContactsAsync(int estimateId, ValroNix.MobileCore.Enums.ContactType selectedContactType, CancellationToken cancellationToken)
        {
            // Starts empty so every branch that breaks out of the switch still has a value to
            // sort.
            IEnumerable<ValroNix.MobileCore.ViewModels.Estimates.SelectableContact> emailContacts = Enumerable.Empty<ValroNix.MobileCore.ViewModels.Estimates.SelectableContact>();

            using (var apiClient = await this.BuildApiClientAsync().ConfigureAwait(continueOnCapturedContext: false))
            {
                // Estimate gives only contacts already on the estimate,
                // GlobalButNotEstimateContacts gives account or owner contacts not yet on it, and
                // any other value gives all contacts from GetContacts.
                switch (selectedContactType)
                {
                    case ValroNix.MobileCore.Enums.ContactType.Estimate:
                        {
                            var estimateContactInformation = await this.LoadEstimateContactModelsAsync(estimateId, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);

                            if (!estimateContactInformation.Any())
                            {
                                return Enumerable.Empty<ValroNix.MobileCore.ViewModels.Estimates.SelectableContact>();
                            }

                            // Passing false leaves every estimate contact unselected in the list.
                            emailContacts = await Task.Run(() => this.CreateSelectableContactsFromEstimateContactModels(estimateContactInformation, false), cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
                            break;
                        }
                    case ValroNix.MobileCore.Enums.ContactType.GlobalButNotEstimateContacts:
                        {
                            // The estimate contacts are loaded only to exclude them; if none
                            // exist, nothing is excluded and every account or owner contact is
                            // kept.
                            var estimateContacts = await this.LoadEstimateContactModelsAsync(estimateId, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);

                            var nonEstimateContacts = await apiClient.GetAccountOrOwnerContacts(cancellationToken).ConfigureAwait(continueOnCapturedContext: false);

                            // Only the account/owner call decides the early return; an estimate
                            // with no contacts does not stop this branch.
                            if (!nonEstimateContacts.Success || !nonEstimateContacts.HasResult())
                            {
                                return Enumerable.Empty<ValroNix.MobileCore.ViewModels.Estimates.SelectableContact>();
                            }

                            emailContacts = await Task.Run(() => this.CreateSelectableContactsFromGlobalMinusEstimateContacts(estimateContacts, nonEstimateContacts.Result), cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
                            break;
                        }
                    default:
                        {
                            var contactInformation = await apiClient.GetContacts(cancellationToken).ConfigureAwait(continueOnCapturedContext: false);

                            if (!contactInformation.Success || !contactInformation.HasResult())
                            {
                                return Enumerable.Empty<ValroNix.MobileCore.ViewModels.Estimates.SelectableContact>();
                            }

                            emailContacts = await Task.Run(() => this.CreateSelectableContacts(contactInformation.Result), cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
                            break;
                        }
                }

                // Sorting is applied to every branch's result, and ToList fixes the order once so
                // callers can enumerate it repeatedly.
                return emailContacts.OrderBy(c => c.Contact.LastName).ToList();
            }
        }

        public async Task<bool> AddContactToEstimate(int estimateId, int contactId, CancellationToken cancellationToken)
        {
            using (var apiClient = await this.BuildApiClientAsync().ConfigureAwait(continueOnCapturedContext: false))
            {
                // Only the two ids are sent; the server links an existing contact to the estimate.
                EstimateContactModel model = new EstimateContactModel()
                {
                    ContactId = contactId,
                    EstimateId = estimateId,
                };

                APIResponse<EstimateContactModel> estimateContactInformation = await apiClient.AddEstimateContact(model, cancellationToken).ConfigureAwait(false);

                // True needs both a successful response and a returned record; a success with no
                // body counts as failure.
                return estimateContactInformation.Success && estimateContactInformation.Result != null;
            }
        }

        public async Task<ValroNix.MobileCore.ViewModels.Estimates.EstimateContact> SaveEstimateContactAsync(ValroNix.MobileCore.ViewModels.Estimates.EstimateContact contact, CancellationToken cancellationToken)
        {
            using (var apiClient = await this.BuildApiClientAsync().ConfigureAwait(continueOnCapturedContext: false))
            {
                var mappedContact = await Task.Run(() =>
                {
                    return Mapper.Map<EstimateContactModel>(contact);
                }, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);

                // A ContactId of 0 marks a contact that does not exist yet, so it is created as a
                // one-time contact instead of updated.
                if (contact.ContactId == 0)
                {
                    mappedContact.Contact.IsOneTime = true;

                    var contactInformation = await apiClient.AddContact(mappedContact.Contact, cancellationToken).ConfigureAwait(false);

                    if (contactInformation.Success && contactInformation.HasResult())
                    {
                        // The server's contact and its new Id replace the mapped ones before the
                        // link is added, because the link must carry the id the server assigned;
                        // without this the link would still carry ContactId 0.
                        mappedContact.Contact = contactInformation.Result;
                        mappedContact.ContactId = contactInformation.Result.Id;

                        var estimateContactInformation = await apiClient.AddEstimateContact(mappedContact, cancellationToken).ConfigureAwait(false);

                        if (estimateContactInformation.Success && estimateContactInformation.Result != null)
                        {
                            return await Task.Run(() => this.CreateEstimateContact(estimateContactInformation.Result), cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
                        }
                    }
                }
                else
                {
                    // The contact is updated first; if that fails the estimate link is not touched
                    // and null is returned.
                    var contactInformation = await apiClient.UpdateContact(mappedContact.Contact, cancellationToken).ConfigureAwait(false);
                    if (contactInformation.Success && contactInformation.Result != null)
                    {
                        var estimateContactInformation = await apiClient.UpdateEstimateContact(mappedContact, cancellationToken).ConfigureAwait(false);

                        if (estimateContactInformation.Success && estimateContactInformation.Result != null)
                        {
                            return await Task.Run(() => this.CreateEstimateContact(estimateContactInformation.Result)).ConfigureAwait(continueOnCapturedContext: false);
                        }
                    }
                }

                // Reached whenever any step in either path fails, so null means the save did not
                // complete.
                return null;
            }
        }

        public async Task<bool> EmailEstimateContacts(int estimateId, IList<string> emailAddresses, CancellationToken cancellationToken)
        {
            using (var apiClient = await this.BuildApiClientAsync().ConfigureAwait(continueOnCapturedContext: false))
            {
                // Sends the estimate to the given addresses; only the success flag is used and the
                // response body is ignored.
                APIResponse<object> emailResponse = await apiClient.EmailEstimate(estimateId, emailAddresses, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);

                return emailResponse.Success;
            }
        }

        /// <summary>
        /// The field holds no list itself; entries live in Akavache's shared in-memory cache under
        /// a key made from the estimate id.
        /// </summary>
        readonly EstimateContactModelRepository estimateContactModelRepository = new EstimateContactModelRepository();

        /// <summary>
        /// Shares one fetch of an estimate's contact models between the loads made together: a
        /// fetched list is kept in memory for a second. A fetch that gives nothing is not kept.
        /// </summary>
        class EstimateContactModelRepository
        {
            public async Task<IEnumerable<EstimateContactModel>> LoadAll(int estimateId, Func<Task<IList<EstimateContactModel>>> fetch, CancellationToken cancellationToken)
            {
                // For example, estimate 42 gives the key "EstimateContacts_EstimateId_42", so each
                // estimate has its own entry.
                var key = "EstimateContacts_EstimateId_{0}".FormatWith(estimateId);
                try
                {
                    // Akavache signals a missing or expired key with KeyNotFoundException, which
                    // is caught below so the code falls through to a fresh fetch.
                    return await BlobCache.InMemory.GetObject<IList<EstimateContactModel>>(key);
                }
                catch (KeyNotFoundException) { }

                var models = await fetch().ConfigureAwait(false);
                if (models == null)
                    return Enumerable.Empty<EstimateContactModel>();

                // The one-second expiry means a second load for the same estimate within that
                // second reuses this list; after that the next load fetches again.
                await BlobCache.InMemory.InsertObject(key, models, TimeSpan.FromSeconds(1));
                return models;
            }
        }

        IEnumerable<ValroNix.MobileCore.ViewModels.Note> GetNotes(IEnumerable<NoteModel> models)
        {
            // ToList forces every note to be mapped now, inside the caller's Task.Run, instead of
            // later when the result is enumerated.
            return models.Select(this.CreateNote).ToList();
        }

        ValroNix.MobileCore.ViewModels.Note CreateNote(NoteModel model)
        {
            return Mapper.Map<ValroNix.MobileCore.ViewModels.Note>(model);
        }

        EstimateContact CreateEstimateContact(EstimateContactModel model)
        {
            return Mapper.Map<EstimateContact>(model);
        }

        /// <summary>
        /// Materialized with ToList for the same reason as GetNotes: mapping happens on the
        /// background thread.
        /// </summary>
        IEnumerable<EstimateContact> CreateContactModels(IEnumerable<EstimateContactModel> models)
        {
            return models.Select(this.CreateEstimateContact).ToList();
        }

        IEnumerable<SelectableContact> CreateSelectableContactsFromEstimateContactModels(IEnumerable<EstimateContactModel> models, bool isSelected)
        {
            return models.Select(model =>
            {
                // Each selectable contact is mapped from the estimate contact model, not from a
                // bare ContactModel as in CreateSelectableContacts.
                var contact = Mapper.Map<SelectableContact>(model);
                contact.IsSelected = isSelected;
                return contact;
            }).ToList();
        }

        /// <summary>
        /// The contacts that are not already on the estimate.
        /// </summary>
        IEnumerable<SelectableContact> CreateSelectableContactsFromGlobalMinusEstimateContacts(IEnumerable<EstimateContactModel> estimateContacts, IEnumerable<ContactModel> contacts)
        {
            // Matching compares each contact's Id with every estimate contact's ContactId; for
            // example, with estimate contacts 3 and 7 and contacts 1, 3, 5 and 7, only 1 and 5
            // remain.
            return this.CreateSelectableContacts(contacts.Where(c => !estimateContacts.Any(ec => ec.ContactId == c.Id)));
        }

        IEnumerable<SelectableContact> CreateSelectableContacts(IEnumerable<ContactModel> contacts)
        {
            // Uses the same mapping for every contact and leaves IsSelected as the mapping sets
            // it.
            return contacts.Select(Mapper.Map<SelectableContact>).ToList();
        }
    }
}
