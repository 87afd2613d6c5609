/*
 * Lists the contacts of one estimate and offers a search-filtered view of them. Loading creates
 * the estimate first when EstimateId is 0, then replaces AllContacts with the repository's
 * results. After loading, each contact's view and delete commands are subscribed back into the
 * list. Viewing is re-emitted through the list's own ViewEstimateContactCommand, and a delete
 * removes the matching entry. The add command yields a new EstimateContact for the current
 * EstimateId, and the filter command toggles the search bar.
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
using ValroNix.MobileCore.Validators.Estimates;
using ValroNix.MobileCore.Values;
using ReactiveUI;

namespace ValroNix.MobileCore.ViewModels.Estimates
{
    public class EstimateContactList : ViewModelBase<EstimateContactList>
    {
        private int _estimateId;
        private bool _displaySearchBar;
        private string _searchBarFilter;

        private readonly EstimateContactListValidator _contactListValidator = new EstimateContactListValidator();

        public override AbstractValidator<EstimateContactList> Validator => _contactListValidator;

        public int EstimateId
        {
            get { return _estimateId; }
            set
            {
                this.RaiseAndSetIfChanged(ref _estimateId, value);
            }
        }

        public IReactiveDerivedList<EstimateContact> FilteredContacts { get; private set; }

        public ReactiveList<EstimateContact> AllContacts { get; private set; }

        public override string Title => Strings.ContactList_Title;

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

        public ReactiveCommand<Unit> LoadEstimateContactsCommand { get; private set; }

        public ReactiveCommand<EstimateContact> AddEstimateContactCommand { get; private set; }

        public ReactiveCommand<EstimateContact> ViewEstimateContactCommand { get; private set; }

        public ReactiveCommand<Unit> FilterEstimateContactCommand { get; private set; }

        public EstimateContactList(int estimateId)
        {
            // Writes the field directly, so no property-change notification is raised during
            // construction.
            _estimateId = estimateId;
        }

        #region ViewModel

        protected override void Initialize()
        {
            AllContacts = new ReactiveList<EstimateContact>();
        }

        protected override void RegisterObservables()
        {
            // Keeps entries whose first name, last name, company or email contains the filter,
            // ignoring case. A null, empty or whitespace filter shows every contact. signalReset
            // re-runs the filter over AllContacts on each SearchBarFilter change, since the filter
            // value is read inside the predicate rather than observed.
            FilteredContacts = AllContacts.CreateDerivedCollection(
                x => x,
                x =>
                {
                    var filter = SearchBarFilter;

                    if (String.IsNullOrWhiteSpace(filter))
                        return true;

                    return
                            x.Contact.FirstName.Contains(filter, StringComparison.OrdinalIgnoreCase)
                            || x.Contact.LastName.Contains(filter, StringComparison.OrdinalIgnoreCase)
                            || x.Contact.CompanyName.Contains(filter, StringComparison.OrdinalIgnoreCase)
                            || x.Contact.EmailAddress.Contains(filter, StringComparison.OrdinalIgnoreCase);
                },
                signalReset: this.WhenAnyValue(vm => vm.SearchBarFilter));

            LoadEstimateContactsCommand = ReactiveCommand.CreateAsyncTask(
                async _ =>
                {
                    try
                    {
                        IsLoading = true;
                        var ct = new CancellationTokenSource();

                        // A new estimate is adopted only when the save returns one and
                        // CurrentEstimatesMenu exists. Otherwise EstimateId stays 0 and the
                        // contacts are loaded for id 0.
                        if (EstimateId == 0)
                        {
                            var drive = await ValroNixRepository.Current.SaveEstimateAsync(new Estimate(), ct.Token);

                            if (drive != null && ValroNixRepository.Current.CurrentEstimatesMenu != null)
                            {
                                EstimateId = drive.EstimateId;
                                ValroNixRepository.Current.CurrentEstimatesMenu.EstimateId = EstimateId;
                            }
                        }

                        var items = await ValroNixRepository.Current.LoadEstimateContactsAsync(EstimateId, ct.Token);

                        // The clear and refill raise a single reset when the using block ends.
                        // FilteredContacts is rebuilt from that reset.
                        using (AllContacts.SuppressChangeNotifications())
                        {
                            AllContacts.Clear();
                            AllContacts.AddRange(items);

                            // Wiring happens on every load for the newly loaded instances. Delete
                            // results are moved to the main thread because DeleteEstimateContact
                            // changes AllContacts, which drives the UI.
                            foreach (var contact in AllContacts)
                            {
                                contact.ViewEstimateContactCommand.Subscribe(NavigateToViewEstimateContact);
                                contact.DeleteEstimateContactCommand.ObserveOn(RxApp.MainThreadScheduler).Subscribe(DeleteEstimateContact);
                            }
                        }
                    }
                    finally
                    {
                        IsLoading = false;
                    }
                });

            // An AuthenticationException from the load is tied to the authentication-failure title
            // and message strings through this extension.
            LoadEstimateContactsCommand.CatchAndThrowUserError<Unit, AuthenticationException>(
                Strings.Exception_AuthenticationFailureTitle, Strings.Exception_AuthenticationFailure);

            // The new contact carries the current EstimateId. Its own save creates the estimate if
            // that id is still 0.
            AddEstimateContactCommand = ReactiveCommand.CreateAsyncTask(async _ => await Task.FromResult(new EstimateContact(EstimateId)));

            ViewEstimateContactCommand = ReactiveCommand.CreateAsyncTask(
                async estimateContact => await Task.FromResult((EstimateContact)estimateContact));

            // Only flips DisplaySearchBar; the filter text itself is left unchanged.
            FilterEstimateContactCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                DisplaySearchBar = !DisplaySearchBar;
                return await Task.FromResult(Unit.Default);
            });
        }

        #endregion ViewModel

        private async Task UpdateContactsAsync(IEnumerable<EstimateContact> contacts)
        {
            await Task.FromResult(false);
        }

        private void NavigateToViewEstimateContact(EstimateContact estimateContact)
        {
            ViewEstimateContactCommand.Execute(estimateContact);
        }

        /// <summary>
        /// The parameter is the value emitted by a contact's delete command: its ContactId on
        /// success, or 0. Entries are matched on ContactId, not EstimateContactId.
        /// </summary>
        private void DeleteEstimateContact(int estimateContactId)
        {
            using (AllContacts.SuppressChangeNotifications())
            {
                for (var i = 0; i < AllContacts.Count; i++)
                {
                    if (AllContacts[i].ContactId.Equals(estimateContactId))
                        AllContacts.RemoveAt(i);
                }
            }
        }
    }
}
