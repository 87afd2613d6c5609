/*
 * Lets the user pick contacts for one estimate or a set of estimates, add extra email addresses by
 * hand, and attach the picked contacts to an estimate. LoadEstimateContactsCommand fills
 * AllContacts from the repository. DisplayContacts and SelectedContacts are live filtered views of
 * AllContacts, rebuilt when SearchBarFilter changes or when an item's IsSelected flips.
 * AddContactCommand appends a pre-selected contact built from EmailToAdd. ImportContactCommand
 * sends each selected contact to the repository and removes it from AllContacts.
 * RegisterObservables reads AllContacts, so Initialize must have created it first.
 */
using EightBot.BigBang.Extensions;
using EightBot.BigBang.ViewModel;
using FluentValidation;
using ValroNix.MobileCore.Enums;
using ValroNix.MobileCore.Helpers;
using ValroNix.MobileCore.Values;
using ValroNix.MobileCore.ViewModels.Contacts;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;

namespace ValroNix.MobileCore.ViewModels.Estimates
{
    public class ContactSelectList : ViewModelBase<ContactSelectList>
    {
        private int _estimateId;
        /// <summary>
        /// Copied onto the EmailRequired flag of every contact that is loaded or added by hand.
        /// </summary>
        private bool _emailMode;
        /// <summary>
        /// Copied onto ShowContactType only for contacts that LoadEstimates brings in, not for ones
        /// added through AddContactCommand.
        /// </summary>
        private bool _showContactType;
        /// <summary>
        /// Guards ImportContactCommand against a second run starting while one is still going.
        /// </summary>
        private bool _isImporting;
        private IEnumerable<int> _estimateIds;
        private ContactType _selectedContactType;
        private bool _displaySearchBar;
        private string _searchBarFilter;
        private string _emailToAdd;

        public bool IsImporting
        {
            get => _isImporting;
            set => this.RaiseAndSetIfChanged(ref _isImporting, value);
        }

        public override AbstractValidator<ContactSelectList> Validator => null;

        public int EstimateId
        {
            get => _estimateId;
            set => this.RaiseAndSetIfChanged(ref _estimateId, value);
        }

        public IEnumerable<int> EstimateIds
        {
            // Lazily becomes an empty list, so the single-id constructor leaves it empty and
            // LoadEstimates then falls back to EstimateId.
            get => _estimateIds ?? (_estimateIds = new List<int>());
            set => this.RaiseAndSetIfChanged(ref _estimateIds, value);
        }

        public ContactType SelectedContactType
        {
            get => _selectedContactType;
            set => this.RaiseAndSetIfChanged(ref _selectedContactType, value);
        }

        public ReactiveList<SelectableContact> AllContacts { get; private set; }

        public IReactiveDerivedList<SelectableContact> DisplayContacts { get; private set; }

        public IReactiveDerivedList<SelectableContact> SelectedContacts { get; private set; }

        public override string Title => Strings.EmailEstimate_Title;

        public bool DisplaySearchBar
        {
            get => _displaySearchBar;
            set => this.RaiseAndSetIfChanged(ref _displaySearchBar, value);
        }

        public string SearchBarFilter
        {
            get => _searchBarFilter;
            set => this.RaiseAndSetIfChanged(ref _searchBarFilter, value);
        }

        public string EmailToAdd
        {
            get => _emailToAdd;
            set => this.RaiseAndSetIfChanged(ref _emailToAdd, value != null ? value.Trim() : null);
        }

        public ReactiveCommand<Unit> LoadEstimateContactsCommand { get; private set; }

        public ReactiveCommand<Unit> ImportContactCommand { get; private set; }

        public ReactiveCommand<Unit> FilterEstimateContactCommand { get; private set; }

        public ReactiveCommand<bool> AddContactCommand { get; private set; }

        public ContactSelectList(int estimateId, ContactType contactType, bool emailMode = false, bool showContactType = false)
        {
            EstimateId = estimateId;
            SelectedContactType = contactType;
            _emailMode = emailMode;
            _showContactType = showContactType;
        }

        public ContactSelectList(IEnumerable<int> estimateIds, ContactType contactType, bool emailMode = false, bool showContactType = false)
        {
            EstimateIds = estimateIds.ToList();
            SelectedContactType = contactType;
            _emailMode = emailMode;
            _showContactType = showContactType;
        }

        protected override void Initialize()
        {
            // Created here because the derived lists in RegisterObservables are built on top of
            // this instance.
            AllContacts = new ReactiveList<SelectableContact>();
        }

        protected override void RegisterObservables()
        {
            // set up derived lists

            DisplayContacts = AllContacts.CreateDerivedCollection(display => display, display =>
            {
                var filter = SearchBarFilter;
                // A selected contact stays visible whatever the filter. For example, with the
                // filter "smi" a picked contact named Jones is still listed, so narrowing the
                // search never hides a pick. Otherwise the filter is a case-insensitive substring
                // match on first name, last name, company name or email.
                if (string.IsNullOrWhiteSpace(filter) || display.IsSelected) return true;
                return display.Contact.FirstName.Contains(filter, StringComparison.OrdinalIgnoreCase)
                       || display.Contact.LastName.Contains(filter, StringComparison.OrdinalIgnoreCase)
                       || display.Contact.CompanyName.Contains(filter, StringComparison.OrdinalIgnoreCase)
                       || display.Contact.EmailAddress.Contains(filter, StringComparison.OrdinalIgnoreCase);
            }, signalReset: this.WhenAnyValue(vm => vm.SearchBarFilter));

            // The reset signal re-subscribes to every item's IsSelected whenever AllContacts
            // changes. StartWith forces an immediate reset for the new contents, Skip(1) ignores
            // each item's current value, and Switch drops the subscriptions to the previous set of
            // items. The emitted bool is never used; any emission rebuilds the list.
            SelectedContacts = AllContacts.CreateDerivedCollection(display => display, display => display.IsSelected,
                signalReset: this.WhenAnyObservable(x => x.AllContacts.Changed)
                                .Select(acc => AllContacts.Select(x => x.WhenAny(y => y.IsSelected, _ => Unit.Default).Skip(1)).Merge().StartWith(Unit.Default))
                                .Switch()
                                .Select(_ => AllContacts.Any(x => x.IsSelected)));


            LoadEstimateContactsCommand = ReactiveCommand.CreateAsyncTask(async _ => await LoadEstimates());

            FilterEstimateContactCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                // Only toggles the search bar's visibility and does not clear SearchBarFilter, so
                // a hidden filter still narrows DisplayContacts.
                DisplaySearchBar = !DisplaySearchBar;
                return await Task.FromResult(Unit.Default);
            });
          
            AddContactCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                var validator = new InlineValidator<ContactSelectList>();
                // FluentValidation's EmailAddress rule lets a null value through, which is why the
                // check below also tests for null or whitespace.
                validator.RuleFor(contactList => contactList.EmailToAdd).EmailAddress();

                if (string.IsNullOrWhiteSpace(EmailToAdd) || !validator.Validate(this).IsValid)
                {
                    // UserError.Throw is awaited before the command reports false, so EmailToAdd
                    // is left as typed for correction.
                    await UserError.Throw(new UserError(Strings.SelectContactList_AddInvalidEmailMessage));
                    return await Task.FromResult(false);
                }

                // The new contact starts selected, so it appears in SelectedContacts at once and
                // stays visible in DisplayContacts under any filter.
                AllContacts.Add(new SelectableContact
                {
                    IsSelected = true,
                    Contact = new Contact { EmailAddress = EmailToAdd },
                    EmailRequired = _emailMode
                });
                // Clears the entry field for the next address; after this line the command returns
                // true.
                EmailToAdd = string.Empty;

                return await Task.FromResult(true);
            });

            ImportContactCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                // If an import is already running, the command completes without doing anything.
                if (!IsImporting)
                {
                    try
                    {
                        IsLoading = IsImporting = true;

                        var cancellationSource = new CancellationTokenSource();

                        // Suppressing notifications keeps SelectedContacts from being rebuilt
                        // while it is enumerated and AllContacts shrinks inside the loop.
                        using (AllContacts.SuppressChangeNotifications())
                        using (SelectedContacts.SuppressChangeNotifications())
                        {
                            foreach (var selectableContact in SelectedContacts)
                            {
                                // Each contact is added to EstimateId only, and the cached
                                // estimate is invalidated only when the repository reports
                                // success.
                                if (await ValroNixRepository.Current.AddContactToEstimate(EstimateId, selectableContact.ContactId, cancellationSource.Token))
                                    await ValroNixRepository.Current.InvalidateEstimate(EstimateId);

                                // The contact is removed whether or not the add succeeded.
                                AllContacts.Remove(selectableContact);
                            }
                        }
                    }
                    finally
                    {
                        // Runs even when a repository call throws, so the import guard and the
                        // loading flag are always released.
                        IsLoading = IsImporting = false;
                    }
                }
            });
        }

        private async Task LoadEstimates()
        {
            try
            {
                IsLoading = true;

                var cancellationTokenSource = new CancellationTokenSource();

                // For ContactType.Custom nothing is loaded, and AllContacts keeps whatever it
                // already holds, including contacts added by hand.
                if (SelectedContactType != ContactType.Custom)
                {
                    List<SelectableContact> allEstimateContacts = new List<SelectableContact>();
                    if (EstimateIds.Any())
                    {
                        foreach (int _estimateId in EstimateIds)
                        {
                            var x = await ValroNixRepository.Current.LoadEmailContactsAsync(_estimateId, SelectedContactType, cancellationTokenSource.Token);
                            // Union with SelectableContactComparer merges the per-estimate results
                            // and drops contacts the comparer treats as equal, so a contact shared
                            // by two estimates appears once.
                            allEstimateContacts = allEstimateContacts.Union(x, new SelectableContactComparer()).ToList();
                        }
                    }
                    else
                    {
                        var x = await ValroNixRepository.Current.LoadEmailContactsAsync(EstimateId, SelectedContactType, cancellationTokenSource.Token);
                        allEstimateContacts = x.ToList();
                    }

                    // The whole replacement happens under suppressed notifications, so listeners
                    // see one reset instead of one event per item.
                    using (AllContacts.SuppressChangeNotifications())
                    {
                        foreach (var item in allEstimateContacts)
                        {
                            item.EmailRequired = _emailMode;
                            item.ShowContactType = _showContactType;
                        }
                        // Clearing first makes a reload replace the list rather than append to it,
                        // which also discards contacts added by hand.
                        AllContacts.Clear();

                        AllContacts.AddRange(allEstimateContacts);
                    }
                }
            }
            finally
            {
                IsLoading = false;
            }
        }
    }
}
