/*
 * Fetches contact lists for the account or industry owner and for a project's owner. Both lists
 * come from Akavache's LocalMachine cache, and the API is called only when the cached list is
 * empty or a reload is requested. Each fetch caches every raw ContactModel under its own
 * per-contact key, projects the models to Contact, and stores the projected list under a list key.
 * Details for a single contact come straight from the API with no caching, and a separate method
 * maps a ContactModel to Contact through AutoMapper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Akavache;
using AutoMapper;
using Humanizer;
using ValroNix.API.Client;
using ValroNix.Models;
using ValroNix.MobileCore.Constants;
using ValroNix.MobileCore.ViewModels.Contacts;

namespace ValroNix.MobileCore
{
  public partial class ValroNixRepository
  {
    public async Task<IEnumerable<Contact>> GetContactsForAccountOrIndustryOwner(System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken), bool reload = false)
    {
      IEnumerable<Contact> results;
      var foundContacts = new List<Contact>();
      try
      {
        // Akavache's GetObject throws KeyNotFoundException when the key is absent; the empty catch
        // leaves foundContacts as the empty list, which then triggers the API fetch.
        foundContacts = await BlobCache.LocalMachine.GetObject<List<Contact>>("QuoteContacts");
      }
      catch (KeyNotFoundException)
      {
      }

      // An empty cached list counts as a miss, so if the API also returned nothing, the empty list
      // cached below sends every later call back to the API.
      if (!foundContacts.Any() || reload)
      {
        using (var apiClient = await BuildApiClientAsync().ConfigureAwait(false))
        {
          var webResults = await apiClient.GetAccountOrOwnerContacts(cancellationToken).ConfigureAwait(false);

          // A failed call, or one without a result, becomes an empty list instead of an exception,
          // so nothing is cached per contact and an empty list is stored.
          List<ContactModel> foundContacts1 = (webResults.Success && webResults.HasResult()) ? webResults.Result.ToList() : Enumerable.Empty<ContactModel>().ToList();
          if (foundContacts1.Any())
          {
            IBlobCache blobCache = BlobCache.LocalMachine;
            // Keys look like Contact_42 for Id 42; ToDictionary throws if the API returns two
            // models with the same Id.
            var dictionary = foundContacts1.ToDictionary(m => "Contact_{0}".FormatWith(m.Id), m => m);
            TimeSpan cacheTimeSpanLong = Constants.Caching.CacheTimeSpanLong;
            DateTimeOffset? absoluteExpiration = DateTimeOffset.Now.Add(cacheTimeSpanLong);
            await blobCache.InsertObjects(dictionary, absoluteExpiration);
          }
          // Task.Run moves the projection off the calling context, and a token that is already
          // cancelled cancels it before it runs.
          foundContacts = await Task.Run(() => foundContacts1.Select(c => new Contact
          {
            CellPhone = c.PrimaryPhone,
            EmailAddress = c.Email,
            ContactId = c.Id,
            CompanyName = c.CompanyName,
            FirstName = c.FirstName,
            LastName = c.LastName,
            ContactTypeId = c.ContactTypeId
          }).ToList(), cancellationToken).ConfigureAwait(false);
          await BlobCache.LocalMachine.InsertObject("QuoteContacts", foundContacts, Constants.Caching.CacheTimeSpanLong);
        }
      }
      results = foundContacts;

      return results;
    }

    public async Task<IEnumerable<Contact>> GetContactsForProjectOwnerAsync(int projectId, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken), bool reload = false)
    {
      IEnumerable<Contact> results;
      var foundContacts = new List<Contact>();
      try
      {
        // This uses the same cache-then-fetch scheme as the account method; for projectId 7 the
        // lookup key is ProjectContacts_7.
        foundContacts = await BlobCache.LocalMachine.GetObject<List<Contact>>("ProjectContacts_{0}".FormatWith(projectId));
      }
      catch (KeyNotFoundException)
      {
      }

      // Each project's list is cached under its own "ProjectContacts_{projectId}" key.
      if (!foundContacts.Any() || reload)
      {
        using (var apiClient = await BuildApiClientAsync().ConfigureAwait(false))
        {
          var webResults = await apiClient.GetProjectOwnerContacts(projectId, cancellationToken).ConfigureAwait(false);

          List<ContactModel> foundContacts1 = (webResults.Success && webResults.HasResult()) ? webResults.Result.ToList() : Enumerable.Empty<ContactModel>().ToList();
          if (foundContacts1.Any())
          {
            IBlobCache blobCache = BlobCache.LocalMachine;
            var dictionary = foundContacts1.ToDictionary(m => "Contact_{0}".FormatWith(m.Id), m => m);
            TimeSpan cacheTimeSpanLong = Constants.Caching.CacheTimeSpanLong;
            DateTimeOffset? absoluteExpiration = DateTimeOffset.Now.Add(cacheTimeSpanLong);
            await blobCache.InsertObjects(dictionary, absoluteExpiration);
          }
          foundContacts = await Task.Run(() => foundContacts1.Select(c => new Contact
          {
            CellPhone = c.PrimaryPhone,
            EmailAddress = c.Email,
            ContactId = c.Id,
            CompanyName = c.CompanyName,
            FirstName = c.FirstName,
            LastName = c.LastName,
            ContactTypeId = c.ContactTypeId
          }).ToList(), cancellationToken).ConfigureAwait(false);
          await BlobCache.LocalMachine.InsertObject("ProjectContacts_{0}".FormatWith(projectId), foundContacts, Constants.Caching.CacheTimeSpanLong);
        }
      }
      results = foundContacts;

      return results;
    }

    public async Task<ContactModel> GetQuoteContactDetailsAsync(int contactId, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
    {
      ContactModel contactInformation;
      // This always calls the API, and the client is disposed once the contact has been read.
      using (APIClient apiClient = await BuildApiClientAsync())
        contactInformation = await apiClient.GetContact(contactId, cancellationToken);
      return contactInformation;
    }

    public Contact MapQuoteContactModelToContactModel(ContactModel contactInformation)
    {
      // This relies on AutoMapper's static Mapper rather than the hand-written projection used by
      // the list methods, so the result depends on the ContactModel-to-Contact mapping configured
      // there.
      return Mapper.Map<Contact>(contactInformation);
    }
  }
}
