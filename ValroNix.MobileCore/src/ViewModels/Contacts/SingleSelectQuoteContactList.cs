/*
 * Loads the quote contacts from the repository, wraps each in a SelectableContact and shows them
 * grouped by the upper-cased first letter of the last name. LoadContactsCommand fills AllContacts,
 * and each change of AllContacts rebuilds GroupedContacts on the main thread scheduler. Per-item
 * IsSelected streams keep at most one contact selected and copy it into SelectedContact and
 * SelectedContactId. A new selection then runs CompleteCommand, which in turn runs
 * NavigateBackCommand. An id passed to the constructor preselects that contact on each load, and
 * the notification it raises is skipped instead of completing the screen.
 */
namespace ValroNix.MobileCore.ViewModels.Contacts
{
    #region Using Statements

    using EightBot.BigBang.Extensions;
    using EightBot.BigBang.ViewModel;
    using FluentValidation;
    using ValroNix.API.Client.Exceptions;
    using ValroNix.MobileCore.Values;
    using ReactiveUI;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reactive;
    using System.Reactive.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using ValroNix.MobileCore.Enums;

    #endregion

    /// <summary>
    /// Lets the user pick exactly one quote contact from a list grouped by the first letter of the
    /// last name.
    /// </summary>
    public class SingleSelectQuoteContactList : ViewModelBase<SingleSelectQuoteContactList>
    {
        /// <summary>
        /// Set only when a load finds the preselected contact, and cleared by the next selection
        /// notification that passes the IsSelected filter, so it skips exactly one completion.
        /// </summary>
        bool _ignoreFirstSelection;
        Contact _selectedContact;
        int? _selectedContactId;

        #region Overrides

        public override AbstractValidator<SingleSelectQuoteContactList> Validator { get { return null; } }

        #endregion

        #region Properties

        public Contact SelectedContact
        {
            get { return _selectedContact; }
            set { this.RaiseAndSetIfChanged(ref _selectedContact, value); }
        }

        public int? SelectedContactId
        {
            get { return _selectedContactId; }
            set { this.RaiseAndSetIfChanged(ref _selectedContactId, value); }
        }

        public override string Title { get { return "Select Contact"; } }

        public ReactiveList<SelectableContact> AllContacts { get; private set; }
        public ReactiveList<GroupedViewModelBase<SelectableContact>> GroupedContacts { get; private set; }

        #endregion

        #region Commands

        public ReactiveCommand<bool> LoadContactsCommand { get; private set; }

        public ReactiveCommand<Unit> AddCommand { get; private set; }

        public ReactiveCommand<Unit> CompleteCommand { get; private set; }

        public ReactiveCommand<Unit> NavigateBackCommand { get; private set; }

        #endregion

        /// <summary>
        /// contactId, when given, marks that contact as already chosen once the list loads.
        /// </summary>
        public SingleSelectQuoteContactList(int? contactId)
        {
            SelectedContactId = contactId;
        }

        protected override void Initialize()
        {
            _ignoreFirstSelection = false;
            // SelectedContact starts as an empty Contact, so the id sync below has a value to copy
            // until a real contact is chosen.
            SelectedContact = new Contact();

            AllContacts = new ReactiveList<SelectableContact>();
            GroupedContacts = new ReactiveList<GroupedViewModelBase<SelectableContact>>();
        }

        protected override void RegisterObservables()
        {
            LoadContactsCommand = ReactiveCommand.CreateAsyncTask<bool>(async _ =>
            {
                try
                {
                    IsLoading = true;
                    var cancellationSource = new CancellationTokenSource();
                    var contacts = await ValroNixRepository.Current.LoadQuoteContactsAsync(cancellationSource.Token, false);
                    await UpdateAllContacts(contacts);
                }
                finally
                {
                    IsLoading = false;
                }
                // True is returned only when the load finishes; an exception still clears
                // IsLoading in the finally block and then surfaces from the command.
                return (true);
            });

            // AuthenticationException from the load is turned into a user error with the
            // authentication failure strings.
            LoadContactsCommand.CatchAndThrowUserError<bool, AuthenticationException>(Strings.Exception_AuthenticationFailureTitle, Strings.Exception_AuthenticationFailure);

            // Keeps SelectedContactId in step with SelectedContact; setting it to null leaves the
            // id unchanged.
            this.WhenAnyValue(x => x.SelectedContact).Subscribe(_ =>
            {
                if (SelectedContact != null)
                {
                    SelectedContactId = SelectedContact.ContactId;
                }
            });

            //All selectable contacts are added in the LoadContactsCommand.
            this.WhenAnyObservable(x => x.AllContacts.Changed).Subscribe(async _ =>
            {
                // Rebuilds every group from scratch on each change of AllContacts.
                using (GroupedContacts.SuppressChangeNotifications())
                {
                    // The rebuild is awaited inside the using block, so notifications on
                    // GroupedContacts stay suppressed until the main-thread work has finished.
                    await Observable.Start(() =>
                    {
                        GroupedContacts.Clear();
                        GroupedContacts.AddRange(AllContacts
                                .GroupBy(x => !String.IsNullOrEmpty(x.Contact.LastName) ? x.Contact.LastName.Substring(0, 1).ToUpper() : String.Empty)
                                .OrderBy(x => x.Key)
                                .Select(item => new GroupedViewModelBase<SelectableContact>
                                {
                                    GroupTitle = item.Key,
                                    Items = new ReactiveList<SelectableContact>(item.OrderBy(x => x.Contact.LastName).ToList())
                                }));
                    }, RxApp.MainThreadScheduler);
                }
            });

            // Replacing SelectedContact with a fresh Contact also overwrites SelectedContactId
            // through the subscription above, which copies the new contact's id.
            AddCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                SelectedContact = new Contact();

                await Task.FromResult(Unit.Default);
            });

            CompleteCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                // Completing only triggers NavigateBackCommand.
                NavigateBackCommand.Execute(null);
                await Task.FromResult(Unit.Default);
            });

            // CompleteCommand reads this property only when it executes, so creating
            // NavigateBackCommand after it still works as long as nothing completes before
            // RegisterObservables returns.
            NavigateBackCommand = ReactiveCommand.CreateAsyncTask<Unit>(async _ => await Task.FromResult(Unit.Default));
        }

        /// <summary>
        /// The list is cleared and refilled on the main thread scheduler while notifications are
        /// held back, so the grouping runs once per load.
        /// </summary>
        private async Task UpdateAllContacts(IEnumerable<Contact> contacts)
        {
            using (AllContacts.SuppressChangeNotifications())
            {
                await Observable.Start(() =>
                {
                    AllContacts.Clear();
                    // Every load wraps new SelectableContact objects, so selections from an
                    // earlier load are lost.
                    AllContacts.AddRange(contacts.Select(c => new SelectableContact { Contact = c, ContactId = c.ContactId }));

                    if (SelectedContactId.HasValue)
                    {
                        // If the id is not among the loaded contacts, nothing is marked and
                        // _ignoreFirstSelection stays false, so the first tap completes the
                        // screen.
                        var alreadySelected = AllContacts.FirstOrDefault(c => c.Contact.ContactId == SelectedContactId.Value);

                        if (alreadySelected != null)
                        {
                            // Marks the preselected contact so its own selection does not
                            // auto-complete the screen.
                            _ignoreFirstSelection = true;
                            // This is set before the selection subscriptions exist. WhenAny emits
                            // the current value on subscribe, so this contact produces one
                            // immediate selected notification, which the flag absorbs.
                            alreadySelected.IsSelected = true;
                        }
                    }

                    // Subscriptions are disposed with ViewModelBindings; each load adds
                    // subscriptions for the new items.
                    AllContacts.Select(c => c.WhenAny(x => x.IsSelected, x => x.Sender))
                                .Merge()
                                .Where(c => c.IsSelected)
                                .Subscribe(x =>
                                {
                                    // Setting SelectedContact already syncs the id through the
                                    // earlier subscription; the direct assignment repeats it with
                                    // the same value.
                                    SelectedContact = x.Contact;
                                    SelectedContactId = x.Contact.ContactId;

                                    // Unchecks all others so at most one contact stays selected.
                                    var otherSelected = AllContacts.Where(c => (c.IsSelected) && (c.Contact != x.Contact)).ToList();

                                    if (otherSelected != null && otherSelected.Any())
                                    {
                                        foreach (var item in otherSelected)
                                        {
                                            // Clearing IsSelected makes these items emit again,
                                            // but the IsSelected filter drops false values, so
                                            // unchecking does not feed back into this handler.
                                            item.IsSelected = false;
                                        }
                                    }

                                    // Example: with contact 7 preselected, its initial
                                    // notification clears the flag without completing, and a later
                                    // tap on contact 9 unchecks 7, selects 9 and runs
                                    // CompleteCommand.
                                    if (_ignoreFirstSelection)
                                    {
                                        _ignoreFirstSelection = false;
                                    }
                                    else
                                    {
                                        // Any selection after the preselected one completes the
                                        // screen at once.
                                        CompleteCommand.Execute(null);
                                    }
                                })
                                .DisposeWith(ViewModelBindings.Value);
                }, RxApp.MainThreadScheduler);
            }
        }
    }
}
