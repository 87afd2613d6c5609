/*
 * Keeps a flat list of contacts loaded from the repository, a live filtered view of it driven by
 * the search text, and a copy of that view grouped by the first letter of the last name.
 * RegisterObservables builds the filtered list over AllContacts and then wires the grouping and
 * the commands, so it relies on Initialize having created both lists first. LoadContactsCommand
 * swaps in a new set of contacts in one batch. That change flows through FilteredContacts into a
 * full rebuild of GroupedContacts. Taps and deletes raised by single contacts are merged and sent
 * back into ViewContactCommand, or removed from AllContacts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Disposables;
using System.Threading.Tasks;

using EightBot.BigBang.ViewModel;

using ReactiveUI;

using Splat;

using Humanizer;

using FluentValidation;
using FluentValidation.Results;

using Acr.UserDialogs;

using ValroNix.API.Client.Exceptions;
using ValroNix.Models;
using ValroNix.MobileCore.Validators.Contacts;
using ValroNix.MobileCore.Values;
using EightBot.BigBang.Extensions;
using System.Threading;


namespace ValroNix.MobileCore.ViewModels.Contacts
{
    public class ContactList : ViewModelBase<ContactList>
    {
        #region Validator

        /// <summary>
        /// One validator per view model instance, handed out through the Validator override.
        /// </summary>
        readonly ContactListValidator _contactListValidator = new ContactListValidator();
        public override AbstractValidator<ContactList> Validator => _contactListValidator;

        #endregion

        #region Fields

        private ContactModel _primaryContact;

        /// <summary>
        /// List of all of the contacts
        /// </summary>
        public ReactiveList<Contact> AllContacts { get; private set; }

        /// <summary>
        /// Built in RegisterObservables, so it is null until that runs; it only reflects
        /// AllContacts and is never edited directly.
        /// </summary>
        public IReactiveDerivedList<Contact> FilteredContacts { get; private set; }

        /// <summary>
        /// Cleared and refilled on every change of FilteredContacts, with one group per last-name
        /// initial.
        /// </summary>
        public ReactiveList<GroupedContact> GroupedContacts { get; private set; }


        #endregion

        #region Title

        /// <summary>
        /// Title.  We will never update this, so we just
        /// return the localized strings directly
        /// </summary>
        public override string Title => Strings.ContactList_Title;

        #endregion

        #region Primary Contact

        public ContactModel PrimaryContact
        {
            get => _primaryContact;
            // RaiseAndSetIfChanged notifies only when the new value differs from the stored one.
            set => this.RaiseAndSetIfChanged(ref _primaryContact, value);
        }

        #endregion

        #region Display SearchBar

        private bool _displaySearchBar;

        public bool DisplaySearchBar
        {
            get => _displaySearchBar;
            set => this.RaiseAndSetIfChanged(ref _displaySearchBar, value);
        }

        #endregion

        #region Form Fields

        private string _searchBarFilter;

        /// <summary>
        /// Each change resets FilteredContacts through signalReset, which runs the filter again for
        /// every contact.
        /// </summary>
        public string SearchBarFilter
        {
            get => _searchBarFilter;
            set => this.RaiseAndSetIfChanged(ref _searchBarFilter, value);
        }

        #endregion

        #region Data Loader State

        /// <summary>
        /// Set to true after the first load attempt, whether it succeeded or threw, and never set
        /// back here.
        /// </summary>
        private bool _isInitialized;

        /// <summary>
        /// If IsInitialized, we are ready to display real data.  Otherwise, we are loading the data
        /// </summary>
        public bool IsInitialized
        {
            get => _isInitialized;
            set => this.RaiseAndSetIfChanged(ref _isInitialized, value);
        }

        #endregion

        #region Commands

        private void SetupCommands()
        {
            LoadContactsCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                // The finally clears IsLoading and sets IsInitialized even when loading throws, so
                // the view leaves its loading state on failure too; the exception still propagates
                // out of the command.
                try
                {
                    // Set IsLoading
                    IsLoading = true;

                    // A new source is made for each execution, and nothing in this method cancels
                    // it.
                    var cancellationTokenSource = new CancellationTokenSource();

                    // Load Contacts
                    var tempContacts = await ValroNixRepository.Current
                        .LoadContactsAsync(cancellationTokenSource.Token, false);

                    await UpdateAllContacts(tempContacts);
                }
                finally
                {
                    IsLoading = false;
                    IsInitialized = true;
                }
                return true;
            });

            // An AuthenticationException from the load is surfaced with the localized
            // authentication-failure title and message.
            LoadContactsCommand.CatchAndThrowUserError<bool, AuthenticationException>(
                title: Strings.Exception_AuthenticationFailureTitle,
                message: Strings.Exception_AuthenticationFailure);

            // Completes with true at once, so subscribers only react to the fact that it ran.
            AddContactCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                var result = await Task.FromResult(true);
                return result;
            });

            // Casts the parameter and emits it as the result; a null parameter comes out as null.
            ViewContactCommand = ReactiveCommand.CreateAsyncTask(async contact =>
            {
                var result = await Task.FromResult(
                    (Contact)contact);

                return result;
            });

            FilterContactCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                // Toggles the bar. Hiding it triggers a reload, while showing it does not.
                DisplaySearchBar = !DisplaySearchBar;
                if (!DisplaySearchBar)
                {
                    // Execute starts the load without awaiting it, so this command completes
                    // before the reload finishes.
                    LoadContactsCommand.Execute(null);
                }
                 var result = await Task.FromResult(true);
                return result;
            });

            NavigateBackCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                var result = await Task.FromResult(true);
                return result;
            });
        }

        public ReactiveCommand<bool> LoadContactsCommand { get; private set; }
        public ReactiveCommand<bool> AddContactCommand { get; private set; }
        public ReactiveCommand<Contact> ViewContactCommand { get; private set; }
        public ReactiveCommand<bool> FilterContactCommand { get; private set; }
        public ReactiveCommand<bool> NavigateBackCommand { get; private set; }

        #endregion

        #region Initialize

        /// <summary>
        /// Initialize the Contact View Model
        /// </summary>
        protected override void Initialize()
        {
            // Both lists must exist before RegisterObservables, which builds the derived
            // collection over AllContacts and fills GroupedContacts.
            AllContacts = new ReactiveList<Contact>();
            GroupedContacts = new ReactiveList<GroupedContact>();
        }

        #endregion

        #region RegisterObservables

        /// <summary>
        /// Create observables for each of the fields so that we can keep track
        /// of modifications.
        /// </summary>
        protected override void RegisterObservables()
        {
            // The filter reads SearchBarFilter on every call, so each change of that property must
            // reset the derived list through signalReset; otherwise contacts already in
            // the list would keep the old filter result.
            FilteredContacts = AllContacts.CreateDerivedCollection(
                selector: x => x,
                filter: x =>
                {
                    // If the filter is empty, every contact passes
                    var currentFilter = SearchBarFilter;
                    // Whitespace-only text counts as no filter.
                    if (string.IsNullOrWhiteSpace(currentFilter))
                    {
                        return true;
                    }

                    // If name contains filtered, return TRUE
                    if (!(string.IsNullOrEmpty(x.FirstName)) && x.FirstName.IndexOf(currentFilter, StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        return true;
                    }
                    if (!(string.IsNullOrEmpty(x.LastName)) && x.LastName.IndexOf(currentFilter, StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        return true;
                    }
                    if (!(string.IsNullOrEmpty(x.CompanyName)) && x.CompanyName.IndexOf(currentFilter, StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        return true;
                    }
                    if (!(string.IsNullOrEmpty(x.EmailAddress)) && x.EmailAddress.IndexOf(currentFilter, StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        return true;
                    }
                    return false;
                },
                signalReset:
                    this.WhenAnyValue(vm => vm.SearchBarFilter));


            // WhenAnyObservable follows the FilteredContacts property, so the subscription also
            // tracks a reassigned list.
            this.WhenAnyObservable(x => x.FilteredContacts.Changed)
                .Subscribe(_ => 	// Collection Changed
            {
                // Suppressing notifications makes the view see a single reset instead of a Clear
                // followed by every single add.
                using (GroupedContacts.SuppressChangeNotifications())
                {

                    var gContacts = FilteredContacts
                        .GroupBy(x =>
                        {
                            // The key is the upper-cased first letter, so "smith" goes under "S";
                            // a null or empty last name gives the empty key, which OrderBy puts
                            // ahead of every letter.
                            return !(string.IsNullOrEmpty(x.LastName))
                                ? x.LastName.Substring(startIndex: 0, length: 1).ToUpper()
                                : string.Empty;
                        })
                        .OrderBy(x => x.Key)
                        .Select((item) =>
                        {
                            // Within a group, contacts are ordered by full last name.
                            return new GroupedContact(item.Key, item.ToList().OrderBy(x => x.LastName));
                        });

                    GroupedContacts.Clear();
                    GroupedContacts.AddRange(gContacts);
                }
            });

            SetupCommands();
        }

        private Task UpdateAllContacts(IEnumerable<Contact> contacts)
        {
            // Under suppression the Clear and AddRange reach FilteredContacts as one reset, so
            // grouping runs once per load.
            using (AllContacts.SuppressChangeNotifications())
            {
                AllContacts.Clear();
                AllContacts.AddRange(contacts);

                // Subscribe to 'tap' events on all of the summaries
                AllContacts.Select(c => c.ViewContactCommand)
                    .Merge()
                    .Subscribe(x => { NavigateToViewContact(x); })
                    .DisposeWith(ViewModelBindings.Value);

                // Subscribe to delete events on all of the summaries
                AllContacts.Select(c => c.DeleteContactCommand)
                    .Merge()
                    .Subscribe(x => { DeleteEstimateContact(x); })
                    .DisposeWith(ViewModelBindings.Value);
            }

            // All work above is synchronous, so an already completed task is returned.
            return Task.FromResult(Unit.Default);
        }

        #endregion

        #region Deleting

        private void DeleteEstimateContact(int contactId)
        {
            // Walks from the end and removes only the last contact with a matching id, then stops;
            // the removal flows on through FilteredContacts and GroupedContacts.
            for (int i = AllContacts.Count - 1; i >= 0; i--)
            {
                if (AllContacts[i].ContactId == contactId)
                {
                    AllContacts.RemoveAt(i);
                    return;
                }
            }
        }

        #endregion

        #region Navigating

        private void NavigateToViewContact(Contact contact)
        {
            // Re-emits the tapped contact through this view model's own ViewContactCommand, so
            // navigation listens to a single command.
            ViewContactCommand.Execute(contact);
        }

        #endregion
    }
}
