/*
 * Loads device contacts through the injected IDeviceContactLoader into AllContacts and exposes two
 * live views of that list. DisplayContacts holds the valid contacts that match SearchBarFilter,
 * plus any selected ones. SelectedContacts holds the contacts whose IsSelected is true. The
 * expected flow is to load the list, let the user toggle IsSelected and type a filter, then run
 * the import command. That command saves each selected contact through the repository and then
 * deselects them all. IsImporting guards against overlapping imports, and the inherited IsLoading
 * flag is raised while loading or importing.
 */
namespace ValroNix.MobileCore.ViewModels.Contacts
{
    #region Using Statements
    using EightBot.BigBang.Extensions;
    using EightBot.BigBang.ViewModel;
    using FluentValidation;
    using ValroNix.API.Client.Exceptions;
    using ValroNix.MobileCore.Enums;
    using ValroNix.MobileCore.Values;
    using ReactiveUI;
    using System;
    using System.Linq;
    using System.Reactive;
    using System.Reactive.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    #endregion

    public class DeviceContactSelectList : ViewModelBase<DeviceContactSelectList>
    {
        /// <summary>
        /// Supplies the device contacts that LoadDeviceContacts copies into AllContacts.
        /// </summary>
        IDeviceContactLoader _deviceContactLoader;
        ContactType _selectedContactType;
        bool _isNavigating;
        bool _isImporting;
        bool _deviceContactsLoaded;
        bool _displaySearchBar;
        string _searchBarFilter;

        #region Overrides

        public override AbstractValidator<DeviceContactSelectList> Validator { get { return null; } }

        #endregion

        #region Properties

        public ContactType SelectedContactType
        {
            get { return _selectedContactType; }
            set { this.RaiseAndSetIfChanged(ref _selectedContactType, value); }
        }

        public bool IsNavigating
        {
            get { return _isNavigating; }
            set { this.RaiseAndSetIfChanged(ref _isNavigating, value); }
        }

        public bool IsImporting
        {
            get { return _isImporting; }
            set { this.RaiseAndSetIfChanged(ref _isImporting, value); }
        }

        public bool DeviceContactsLoaded
        {
            get { return _deviceContactsLoaded; }
            set { this.RaiseAndSetIfChanged(ref _deviceContactsLoaded, value); }
        }

        public ReactiveList<SelectableContact> AllContacts
        {
            get;
            private set;
        }

        public IReactiveDerivedList<SelectableContact> DisplayContacts
        {
            get;
            private set;
        }

        public IReactiveDerivedList<SelectableContact> SelectedContacts
        {
            get;
            private set;
        }

        public override string Title { get { return Strings.DeviceContactSelectList_Title; } }

        public bool DisplaySearchBar
        {
            get { return _displaySearchBar; }
            set { this.RaiseAndSetIfChanged(ref _displaySearchBar, value); }
        }

        public string SearchBarFilter
        {
            get { return _searchBarFilter; }
            set { this.RaiseAndSetIfChanged(ref _searchBarFilter, value); }
        }

        #endregion

        #region Commands

        public ReactiveCommand<Unit> LoadDeviceContactsCommand { get; private set; }

        public ReactiveCommand<Unit> ImportDeviceContactCommand { get; private set; }

        public ReactiveCommand<Unit> FilterDeviceContactCommand { get; private set; }

        #endregion

        public DeviceContactSelectList(IDeviceContactLoader deviceContactLoader)
        {
            _deviceContactLoader = deviceContactLoader;
            // Defaults to Device, so a load fetches device contacts unless the type is set to
            // Custom first.
            SelectedContactType = ContactType.Device;
        }

        protected override void Initialize()
        {
            AllContacts = new ReactiveList<SelectableContact>();
        }

        protected override void RegisterObservables()
        {
            // Both derived lists read AllContacts, so this method depends on Initialize having
            // created it already. The filter is re-run whenever SearchBarFilter changes.
            DisplayContacts = AllContacts.CreateDerivedCollection<SelectableContact, SelectableContact, string>(x => x, x =>
            {
                // A contact whose Contact.IsValid is false is hidden under every filter, even when
                // it is selected.
                if (!x.Contact.IsValid)
                {
                    return false;
                }

                // The filter is read each time it is evaluated, so a re-filter always uses the
                // current text.
                var searchFilter = SearchBarFilter;

                // With a blank filter every valid contact is shown. Selected contacts stay visible
                // whatever the filter is, so a search never hides a choice already made.
                if (string.IsNullOrWhiteSpace(searchFilter) || x.IsSelected)
                {
                    return true;
                }

                // Matching is a case-insensitive substring test on four fields, and null fields
                // are skipped. For example, the filter "ann" matches a contact whose last name is
                // "Hanna".
                if ((x.Contact.FirstName != null && x.Contact.FirstName.Contains(searchFilter, StringComparison.OrdinalIgnoreCase)) ||
                    (x.Contact.LastName != null && x.Contact.LastName.Contains(searchFilter, StringComparison.OrdinalIgnoreCase)) ||
                    (x.Contact.CompanyName != null && x.Contact.CompanyName.Contains(searchFilter, StringComparison.OrdinalIgnoreCase)) ||
                    (x.Contact.EmailAddress != null && x.Contact.EmailAddress.Contains(searchFilter, StringComparison.OrdinalIgnoreCase)))
                {
                    return true;
                }

                return false;
            }, null, this.WhenAnyValue(vm => vm.SearchBarFilter));

            // The reset signal is rebuilt on every change to AllContacts. Each rebuild subscribes
            // to the IsSelected changes of the contacts currently in the list, and Switch drops
            // the subscriptions made for the previous contents. Skip(1) ignores the current value
            // that WhenAny emits on subscription, and StartWith forces one refresh straight after
            // each rebuild. Any value the signal emits makes the derived list re-check IsSelected.
            SelectedContacts = AllContacts.CreateDerivedCollection(x => x, x => x.IsSelected, null, this.WhenAnyObservable(x => x.AllContacts.Changed).Select(acc =>
            {
                return
                    AllContacts.Select(x => x.WhenAny(y => y.IsSelected, _ => Unit.Default).Skip(1)) // observable that fires when any contact's IsSelect property changes
                               .Merge().StartWith(new[] { Unit.Default }) // make it fire once to start us out
                               .Select(_ => AllContacts.Any(x => x.IsSelected)); // select if any contacts are selected
            }).Switch());

            LoadDeviceContactsCommand = ReactiveCommand.CreateAsyncTask(async _ => await LoadDeviceContacts());

            FilterDeviceContactCommand = ReactiveCommand.CreateAsyncTask<Unit>(async _ => 
                {
                    DisplaySearchBar = !DisplaySearchBar;
                    return await Task.FromResult(Unit.Default);
                });

            ImportDeviceContactCommand = ReactiveCommand.CreateAsyncTask(async _ =>
                {
                    try
                    {
                        // When an import is already running, this run saves nothing.
                        if (!IsImporting)
                        {
                            IsLoading = IsImporting = true;
                            var cancellationSource = new CancellationTokenSource();

                            // Contacts are saved one after another, and each save is awaited
                            // before the next begins. If a save throws, the loop stops there and
                            // the contacts remain selected.
                            foreach (var selectedContact in SelectedContacts)
                            {
                                var response = await ValroNixRepository.Current.SaveContactAsync(selectedContact.Contact, cancellationSource.Token);
                            }

                            // Clearing IsSelected fires the reset signal above, so
                            // SelectedContacts empties once the import completes.
                            foreach (var importedContact in AllContacts.Where(c => c.IsSelected).ToList())
                            {
                                importedContact.IsSelected = false;
                            }
                        }
                    }
                    finally
                    {
                        // Runs after both success and failure, so a failed save still clears the
                        // busy flags.
                        IsLoading = IsImporting = false;
                    }
                });
        }

        /// <summary>
        /// Loads at most once while the list is non-empty. If an earlier load produced no contacts,
        /// Count is 0 and the next call loads again.
        /// </summary>
        private async Task LoadDeviceContacts()
        {
            try
            {
                if (DeviceContactsLoaded && AllContacts.Count > 0)
                {
                    return;
                }

                // Set before the fetch, so a list that is later filled will not be fetched again.
                DeviceContactsLoaded = true;
                IsLoading = true;

                var cancellationSource = new CancellationTokenSource();

                // With a Custom type nothing is fetched and AllContacts keeps its current
                // contents, although DeviceContactsLoaded is still set.
                if (SelectedContactType != ContactType.Custom)
                {
                    var contacts = await _deviceContactLoader.GetDeviceContacts(cancellationSource.Token);

                    // Suppressing notifications turns the clear and the add into one reset, so
                    // each derived list rebuilds once rather than once per contact.
                    using (AllContacts.SuppressChangeNotifications())
                    {
                        AllContacts.Clear();
                        AllContacts.AddRange(contacts);
                    }
                }

            }
            finally
            {
                // Also runs on the early return above and when the loader throws.
                IsLoading = false;
            }
        }

    }
}
