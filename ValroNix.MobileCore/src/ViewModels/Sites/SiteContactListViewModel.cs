/*
 * Keeps the contact list for one project site. Loading fetches the saved contacts from the
 * repository and appends the pending existing and new contacts held in the shared ContactsHelper
 * singleton, so unsaved choices show alongside saved ones. Saving checks that a list of more than
 * one contact has an invoicing contact, links each pending existing contact to the site, creates
 * each pending new contact, drops each from its pending list once its call returns, and then
 * reloads. Removing either discards a pending entry or asks the repository to delete the saved
 * link. Each row's view and remove commands are merged and forwarded into ViewContactCommand and
 * RemoveCommand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using EightBot.BigBang.Extensions;
using EightBot.BigBang.ViewModel;
using FluentValidation;
using ValroNix.API.Client.Exceptions;
using ValroNix.MobileCore.Values;
using ValroNix.Models.Enums;
using ValroNix.MobileCore.ViewModels.Contacts;
using ReactiveUI;

namespace ValroNix.MobileCore.ViewModels.Sites
{
    public class SiteContactListViewModel : ViewModelBase<SiteContactListViewModel>
    {
        #region bindings

        /// <summary>
        /// Holds saved contacts, then pending existing contacts, then pending new contacts;
        /// UpdateAllContacts rebuilds it as a whole and RemoveCommand shrinks it one item at a
        /// time.
        /// </summary>
        public ReactiveList<SiteContactViewModel> AllContacts { get; private set; }

        #endregion bindings

        #region commands

        public ReactiveCommand<bool> LoadContactsCommand { get; private set; }

        public ReactiveCommand<bool> SelectContactCommand { get; private set; }

        public ReactiveCommand<bool> RemoveCommand { get; private set; }

        public ReactiveCommand<bool> SaveContactsCommand { get; private set; }

        public ReactiveCommand<bool> AddContactCommand { get; private set; }

        public ReactiveCommand<SiteContactViewModel> ViewContactCommand { get; private set; }

        public ReactiveCommand<bool> NavigateBackCommand { get; private set; }

        #endregion commands

        /// <summary>
        /// Together with SiteId, identifies the site whose contacts are loaded, linked and deleted;
        /// both are fixed by the constructor.
        /// </summary>
        public int ProjectId { get; private set; }

        public int SiteId { get; private set; }

        /// <summary>
        /// Becomes true after any load, save or remove finishes, even one that threw, because each
        /// sets it in a finally block.
        /// </summary>
        private bool _isInitialized = false;

        public SiteContactListViewModel(int projectId, int siteId)
        {
            ProjectId = projectId;
            SiteId = siteId;
        }

        public override string Title
        {
            get { return string.Empty; }
        }

        public override AbstractValidator<SiteContactListViewModel> Validator
        {
            get { throw new NotImplementedException(); }
        }

        public bool IsInitialized
        {
            get { return _isInitialized; }
            set { this.RaiseAndSetIfChanged(ref _isInitialized, value); }
        }

        /// <summary>
        /// The query is lazy, so it reflects AllContacts when it is enumerated, not when the
        /// property is read, and it includes the negative ids of pending new contacts.
        /// </summary>
        public IEnumerable<int> ContactsIds
        {
            get
            {
                return AllContacts.Select(o => o.ContactId)
                    .AsEnumerable();
            }
        }

        protected override void Initialize()
        {
            // UpdateAllContacts clears and refills this same instance rather than replacing it.
            AllContacts = new ReactiveList<SiteContactViewModel>();
        }

        protected override void RegisterObservables()
        {
            // IsInitialized is set in finally, so the view leaves its initial state even when the
            // fetch fails, while the exception still reaches the command.
            LoadContactsCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                try
                {
                    IsLoading = true;

                    var cancellationTokenSource = new CancellationTokenSource();
                    var contacts = await ValroNixRepository.Current.LoadProjectSiteContactsAsync(ProjectId, SiteId, cancellationTokenSource.Token);

                    await UpdateAllContacts(contacts);
                }
                finally
                {
                    IsLoading = false;
                    IsInitialized = true;
                }

                return true;
            });

            SaveContactsCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                // When ContactsHelper reports no contacts, the command returns without calling the
                // repository or reloading.
                if (!ContactsHelper.Instance.HasContacts)
                    return true;


                // The count includes pending rows. A single contact passes without an invoicing
                // type, but two or more need one; for example, two contacts of another type show
                // the alert and nothing is saved.
                if (AllContacts.Count > 1 && !AllContacts.Any(o => o.Contact.ContactTypeId == (int)ContactTypes.InvoicingContact))
                {
                    await UserDialogs.Instance.AlertAsync("There should be at least 1 Invoicing contact");
                    return true;
                }

                try
                {
                    IsLoading = true;
                    var cancellationTokenSource = new CancellationTokenSource();

                    // Loops over a copy because each entry is removed from the helper's list
                    // inside the loop; since removal follows the call, a failing call leaves that
                    // entry and later ones pending for another save.
                    var contactsToAdd = ContactsHelper.Instance.ExistingContactsToAdd.ToList();
                    if (contactsToAdd.Any())
                    {
                        foreach (var contact in contactsToAdd)
                        {
                            await ValroNixRepository.Current.AddProjectSiteContact(ProjectId, SiteId, contact.ContactId, null, cancellationTokenSource.Token);
                            ContactsHelper.Instance.ExistingContactsToAdd.Remove(contact);
                        }
                    }

                    var newContactsToAdd = ContactsHelper.Instance.NewContactsToAdd.ToList();
                    if (newContactsToAdd.Any())
                    {
                        foreach (var contact in newContactsToAdd)
                        {
                            // RemoveCommand treats negative ids as pending new contacts; the id is
                            // replaced here before saving, and the entry is then removed from the
                            // pending list as the same object.
                            contact.ContactId = 0; //create new contact
                            var savedContact = await ValroNixRepository.Current.SaveContactAsync(contact, CancellationToken);
                            ContactsHelper.Instance.NewContactsToAdd.Remove(contact);
                        }
                    }

                    // Execute does not wait, so the command returns true before the refreshed list
                    // arrives; the reload then merges whatever pending entries remain.
                    LoadContactsCommand.Execute(null);
                }
                finally
                {
                    IsLoading = false;
                    IsInitialized = true;
                }

                return true;
            });

            // Returns true only when the contact was taken out of a pending list or the repository
            // delete reported success; any exception is caught and reported as false, leaving
            // AllContacts unchanged.
            RemoveCommand = ReactiveCommand.CreateAsyncTask(async contactObject =>
            {
                try
                {
                    var contact = contactObject as SiteContactViewModel;

                    var removeInList = false;

                    // A negative id marks a contact that exists only in NewContactsToAdd, so it is
                    // discarded locally; if First finds no match it throws, and the catch turns
                    // that into false.
                    if (contact.ContactId < 0)
                    {
                        var newContactInList =
                            ContactsHelper.Instance.NewContactsToAdd.First(o => o.ContactId == contact.ContactId);

                        ContactsHelper.Instance.NewContactsToAdd.Remove(newContactInList);
                        removeInList = true;
                    }
                    else if (ContactsHelper.Instance.ExistingContactsToAdd.Any(o=>o.ContactId == contact.ContactId))
                    {
                        var newContactInList = ContactsHelper.Instance.ExistingContactsToAdd.First(o => o.ContactId == contact.ContactId);
                        ContactsHelper.Instance.ExistingContactsToAdd.Remove(newContactInList);
                        removeInList = true;
                    }
                    else
                    {
                        // Only contacts already linked on the server reach the repository, and its
                        // returned flag decides whether the row leaves the list.
                        IsLoading = true;
                        var cancellationTokenSource = new CancellationTokenSource();
                        removeInList =
                            await
                                ValroNixRepository.Current.DeleteProjectSiteContactAsync(ProjectId, SiteId,
                                    contact.ContactId, cancellationTokenSource.Token);

                    }

                    if (removeInList)
                    {
                        AllContacts.Remove(contact);
                    }

                    return removeInList;
                }
                catch (Exception)
                {
                    return false;
                }
                finally
                {
                    IsLoading = false;
                    IsInitialized = true;
                }
            });

            // Registers handling of AuthenticationException from loading, using the authentication
            // failure title and message strings.
            LoadContactsCommand.CatchAndThrowUserError<AuthenticationException>(Strings.Exception_AuthenticationFailureTitle, Strings.Exception_AuthenticationFailure);

            // AddContact, NavigateBack and SelectContact complete at once with true and do no work
            // here.
            AddContactCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                return await Task.FromResult(true);
            });

            // Passes the row through unchanged, so subscribers receive the contact to show.
            ViewContactCommand = ReactiveCommand.CreateAsyncTask(async contact =>
            {
                return await Task.FromResult((SiteContactViewModel)contact);
            });

            NavigateBackCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                return await Task.FromResult(true);
            });

            SelectContactCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                return await Task.FromResult(true);
            });
        }

        /// <summary>
        /// Suppressing notifications while clearing and adding means observers see one reset
        /// instead of one change per item; the work runs synchronously and a completed task is
        /// returned.
        /// </summary>
        private Task UpdateAllContacts(IEnumerable<SiteContactViewModel> contacts)
        {
            using (AllContacts.SuppressChangeNotifications())
            {
                AllContacts.Clear();
                AllContacts.AddRange(contacts);

                // Pending contacts are wrapped in new row view models that copy the id, names and
                // type, so a pending new contact keeps the id RemoveCommand matches on.
                AllContacts.AddRange(
                    ContactsHelper.Instance.ExistingContactsToAdd.Select(o => new SiteContactViewModel
                    {
                        Contact = o,
                        ContactId = o.ContactId,
                        FirstName = o.FirstName,
                        LastName = o.LastName,
                        ContactTypeId = o.ContactTypeId
                    }));

                AllContacts.AddRange(
                    ContactsHelper.Instance.NewContactsToAdd.Select(o => new SiteContactViewModel
                    {
                        Contact = o,
                        ContactId = o.ContactId,
                        FirstName = o.FirstName,
                        LastName = o.LastName,
                        ContactTypeId = o.ContactTypeId
                    }));

                // Subscribes to the view command of each row present at this moment and forwards
                // the chosen row to ViewContactCommand; the subscription is disposed with
                // ViewModelBindings.
                Observable.Merge(AllContacts.Select(c => c.ViewContactCommand))
                    .Subscribe(x => NavigateToViewContact(x))
                    .DisposeWith(ViewModelBindings.Value);

                // Likewise forwards a row's remove request to RemoveCommand, which updates the
                // pending lists or the server.
                Observable.Merge(AllContacts.Select(c => c.RemoveContactCommand))
                    .Subscribe(x => RemoveContact(x))
                    .DisposeWith(ViewModelBindings.Value);
            }

            return Task.FromResult(Unit.Default);
        }

        private void NavigateToViewContact(SiteContactViewModel contact)
        {
            ViewContactCommand.Execute(contact);
        }

        private void RemoveContact(SiteContactViewModel contact)
        {
            RemoveCommand.Execute(contact);
        }
    }
}
