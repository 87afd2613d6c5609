/*
 * Loads a project's contacts, hides those passed in as already chosen or already queued in
 * ContactsHelper.Instance.ExistingContactsToAdd, and narrows the rest by search text.
 * LoadContactsCommand refills AllContacts through UpdateAllContacts. FilteredContacts is derived
 * from it, and each change there rebuilds GroupedContacts as letter-headed groups. CompleteCommand
 * queues the selected contacts and then executes NavigateBackCommand. AllContacts must exist
 * before RegisterObservables runs, because the derived collection is built on it.
 */
using System;
using System.Collections. Generic;
using System.Linq;
using System. Reactive.Linq;
using System. Reactive.Subjects;
using System. Reactive.Threading.Tasks;
using System. Threading;
using System.Threading. Tasks;
using EightBot.BigBang.ViewModel;
using FluentValidation;
using ValroNix.API.Client.Exceptions;
using ValroNix.MobileCore.Values;
using ReactiveUI;
using EightBot.BigBang.Extensions;
using ValroNix.MobileCore.ViewModels.Sites;

namespace ValroNix.MobileCore.ViewModels.Contacts
    {
    public class SiteContactsSelectionList : ViewModelBase<SiteContactsSelectionList>
        {
        private bool _ignoreFirstSelection;
        /// <summary>
        /// Held as given, not copied, and enumerated again each time the filter checks a contact.
        /// </summary>
        private readonly IEnumerable<int> _excludeContactIds;

        public int ProjectId { get; set; }
        public int SiteId { get; set; }

        public override AbstractValidator<SiteContactsSelectionList> Validator => null;

        private string _searchBarFilter;
        /// <summary>
        /// Each change resets FilteredContacts through signalReset, so every contact is filtered
        /// again against the new text.
        /// </summary>
        public string SearchBarFilter
            {
            get { return _searchBarFilter; }
            set { this.RaiseAndSetIfChanged(ref _searchBarFilter, value); }
            }

        private bool _displaySearchBar;
        public bool DisplaySearchBar
            {
            get { return _displaySearchBar; }
            set { this.RaiseAndSetIfChanged(ref _displaySearchBar, value); }
            }

        public override string Title => "Select Contacts";

        public ReactiveList<SelectableContact> AllContacts { get; private set; }
        public IReactiveDerivedList<SelectableContact> FilteredContacts { get; private set; }
        public ReactiveList<GroupedViewModelBase<SelectableContact>> GroupedContacts { get; private set; }

        public ReactiveCommand<bool> LoadContactsCommand { get; private set; }
        public ReactiveCommand<System.Reactive.Unit> AddCommand { get; private set; }
        public ReactiveCommand<System.Reactive.Unit> CompleteCommand { get; private set; }
        public ReactiveCommand<System.Reactive.Unit> NavigateBackCommand { get; private set; }
        public ReactiveCommand<System.Reactive.Unit> ToggleFilterCommand { get; private set; }
        public ReactiveCommand<System.Reactive.Unit> ClearSearchCommand { get; private set; }

        public SiteContactsSelectionList(int projectId, int siteId, IEnumerable<int> selectedContactIds)
            {
            this.ProjectId = projectId;
            this.SiteId = siteId;
            this._excludeContactIds = selectedContactIds;
            }

        protected override void Initialize()
            {
            _ignoreFirstSelection = false;

            AllContacts = new ReactiveList<SelectableContact>();
            
            GroupedContacts = new ReactiveList<GroupedViewModelBase<SelectableContact>>();
            }

        protected override void RegisterObservables()
            {
            // An empty filter lets every contact that is not excluded through.
            ClearSearchCommand = ReactiveCommand.CreateAsyncTask(_ =>
            {
            SearchBarFilter = string.Empty;
            return Task.FromResult(System.Reactive.Unit.Default);
            });

           // Exclusion is checked before the search text, so a listed or queued contact stays
           // hidden whatever is typed. For example, "sm" matches last name "Smith", ignoring case.
           // Only SearchBarFilter changes force a reset; adding to ExistingContactsToAdd alone
           // does not filter items again.
           FilteredContacts = AllContacts.CreateDerivedCollection(
                selector: x => x,
                filter: x =>
                    {
                    // Read once, so all three field checks use the same value.
                    var searchBarFilter = SearchBarFilter;

                    if (_excludeContactIds.Contains(x.ContactId))
                        return false;

                    if (ContactsHelper.Instance.ExistingContactsToAdd.Any(o => o.ContactId == x.ContactId))
                        return false;


                    if (string.IsNullOrEmpty(searchBarFilter))
                        {
                        return true;
                        }

                    return x.Contact.FirstName.Contains(searchBarFilter, StringComparison.OrdinalIgnoreCase) ||
                           x.Contact.LastName.Contains(searchBarFilter, StringComparison.OrdinalIgnoreCase) ||
                           x.Contact.CellPhoneFormatted.Contains(searchBarFilter, StringComparison.OrdinalIgnoreCase);
                    },
                signalReset: this.WhenAnyValue(vm => vm.SearchBarFilter));

            // ========== Load Contacts ==========

            LoadContactsCommand = ReactiveCommand.CreateAsyncTask(async _ =>
                {
                try
                    {
                    // The finally block clears IsLoading even if the fetch or the refill throws.
                    IsLoading = true;

                    var cancellationTokenSource = new CancellationTokenSource();
                    // Fetches the project's contacts, then replaces AllContacts with them.
                    await UpdateAllContacts(await ValroNixRepository.Current.LoadProjectContactsAsync(ProjectId, cancellationTokenSource.Token, false));
                    }
                finally
                    {
                    IsLoading = false;
                    }

                return true;
                });

            // An AuthenticationException from loading goes through CatchAndThrowUserError with the
            // authentication-failure title and message strings.
            LoadContactsCommand.CatchAndThrowUserError<bool, AuthenticationException>(ValroNix.MobileCore.Values.Strings.Exception_AuthenticationFailureTitle, ValroNix.MobileCore.Values.Strings.Exception_AuthenticationFailure);

            // ========== Group Data ==========

            this.WhenAnyObservable(x => x.FilteredContacts.Changed)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ =>
                    {
                    // Runs on the main thread after every FilteredContacts change. Suppressing
                    // notifications means the clear and rebuild reach views as one change, not one
                    // per item.
                    using (GroupedContacts.SuppressChangeNotifications())
                        {
                        GroupedContacts.Clear();
                        // Sorting by last name first means groups are created in letter order and
                        // each group's items stay sorted. For example, "adams", "smith", "Stone"
                        // give group "A" [adams], then "S" [smith, Stone].
                        foreach (var contact in FilteredContacts.OrderBy(p => p.Contact.LastName))
                            {
                            // A null or empty last name falls into a group titled with the empty
                            // string.
                            var groupName = (!String.IsNullOrEmpty(contact.Contact.LastName))
                                ? contact.Contact.LastName.Substring(0, 1).ToUpper()
                                : String.Empty;

                            // A group is created only for the first contact with that letter;
                            // later contacts reuse it.
                            if (!GroupedContacts.Any(gp => gp.GroupTitle.Equals(groupName, StringComparison.OrdinalIgnoreCase)))
                                {
                                GroupedContacts.Add(new GroupedViewModelBase<SelectableContact> { GroupTitle = groupName });
                                }

                            GroupedContacts.First(gp => gp.GroupTitle.Equals(groupName, StringComparison.OrdinalIgnoreCase))
                                .Items
                                .Add(contact);
                            }
                        }
                    });
            // ========== Navigation ==========

            AddCommand = ReactiveCommand.CreateAsyncTask(async _ =>
                    {
                    await Task.FromResult(System.Reactive.Unit.Default);
                    }
                );

            CompleteCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                // Selection is taken from AllContacts, not FilteredContacts, so selected contacts
                // hidden by the current search are still queued.
                var contactsToAdd = AllContacts.Where(o => o.IsSelected);
                if (contactsToAdd.Any())
                    {
                    foreach (var contact in contactsToAdd)
                        {
                        // Once queued, these contacts fail the filter on its next reset and drop
                        // out of this list.
                        ContactsHelper.Instance.ExistingContactsToAdd.Add(contact.Contact);
                        }
                    }

                // NavigateBackCommand is assigned further down, but this body only runs on
                // execution, when it is already set.
                NavigateBackCommand.Execute(null);
                await Task.FromResult(System.Reactive.Unit.Default);
            });


            // Does no work of its own and completes at once.
            NavigateBackCommand = ReactiveCommand.CreateAsyncTask(async _ =>
                {
                return await Task.FromResult(System.Reactive.Unit.Default);
                }
                );

            ToggleFilterCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                    // Flips search bar visibility on each execution.
                    DisplaySearchBar = !DisplaySearchBar;

                    return await Task.FromResult(System.Reactive.Unit.Default);
                });
            }


        private async Task UpdateAllContacts(IEnumerable<Contact> contacts)
            {
            using (AllContacts.SuppressChangeNotifications())
                {
                // The list is filled on the main thread, while notifications are suppressed, so
                // bound views never read it halfway through the refill.
                await Observable.Start(() =>
                    {
                    AllContacts.Clear();
                    // Each reload builds fresh SelectableContact wrappers, so selection state on
                    // the previous items does not carry over.
                    AllContacts.AddRange(contacts.Select(c => new SelectableContact
                        {
                        Contact = c,
                        ContactId = c.ContactId,
                        }));
                    }, RxApp.MainThreadScheduler);
                }
            }
        }
    }
