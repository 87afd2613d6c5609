/*
 * Fetches, caches and deletes a single contact through the API client and the local Akavache blob
 * cache. GetContact calls the API with a timeout and retries, and falls back to an empty model.
 * GetContactInformationAsync caches that result under a per-contact key and maps it to Contact.
 * DeleteContactById deletes through the API and, on success, invalidates that contact's entry and
 * several list caches.
 */
using System;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;
using Humanizer;
using ValroNix.API.Client;
using ValroNix.Models;
using ValroNix.MobileCore.ViewModels.Contacts;

namespace ValroNix.MobileCore
{
	public partial class ValroNixRepository
	{
		#region Accounts 

		public async Task<ContactModel> GetContact(int contactId, CancellationToken cancellationToken)
		{
			using (var apiClient = await BuildApiClientAsync(false).ConfigureAwait(false))
			{
				// Each attempt times out after 10 seconds; Retry(5) allows five attempts in all,
				// and any final error, cancellation included, becomes a null response instead of
				// throwing.
				var response = await Observable.FromAsync(() => apiClient.GetContact(contactId, cancellationToken))
												.Timeout(TimeSpan.FromSeconds(10))
												.Retry(5)
												.Catch<APIResponse<ContactModel>, Exception>(_ => { return Observable.Return<APIResponse<ContactModel>>(default(APIResponse<ContactModel>)); });
				// A null, failed or result-less response yields a new empty ContactModel, so this
				// method does not return null.
				return response != null && response.Success && response.HasResult() ? response.Result : new ContactModel();
			}
		}

		public async Task<Contact> GetContactInformationAsync(int contactId, bool reload, CancellationToken cancellationToken)
		{
			if (reload)
			{
				// Dropping the entry forces GetOrFetchObject below to call the API again.
				await Akavache.BlobCache.LocalMachine.Invalidate("Contact_{0}".FormatWith(contactId));
			}

			var contactInformation = await Akavache.BlobCache.LocalMachine.GetOrFetchObject("Contact_{0}".FormatWith(contactId),
																							async () => 
																							{
																								return await GetContact(contactId, cancellationToken);
																							},
																							DateTime.Now.Add(Constants.Caching.CacheTimeSpanShort));
			if (contactInformation != null)
			{
				// The token is checked only before mapping starts.
				return await Task.Run(() =>
				{
					return Mapper.Map<Contact>(contactInformation);
				}, cancellationToken).ConfigureAwait(false);
			}
			return null;
		}

		public async Task<int> DeleteContactById(int contactId, CancellationToken cancellationToken)
		{
			using (var apiClient = await BuildApiClientAsync(false).ConfigureAwait(false))
			{
				// Ids of zero or below skip the API call and return -1, the same value a failed
				// delete returns.
				if (contactId > 0)
				{
					var deleteReponse = await apiClient.DeleteContact(contactId, cancellationToken).ConfigureAwait(false);

					// Cached contact lists could still hold the deleted contact, so each is
					// invalidated.
					if (deleteReponse.Success)
					{
						// Clear cache of all contacts
						await Akavache.BlobCache.LocalMachine.Invalidate("Contact_{0}".FormatWith(contactId));
						await Akavache.BlobCache.LocalMachine.Invalidate("AllGlobalContacts");
						await Akavache.BlobCache.LocalMachine.Invalidate("AllCompanyContacts");
						await Akavache.BlobCache.LocalMachine.Invalidate("QuoteContacts");
						await InvalidateAsync("ProjectContacts");
					}

					return deleteReponse.Success ? contactId : -1;
				}
				return -1;
			}
		}
		#endregion
	}
}
