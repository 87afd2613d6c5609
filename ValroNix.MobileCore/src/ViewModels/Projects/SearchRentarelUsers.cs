/*
 * Searches accounts through the repository as the user types and lets the user accept one result
 * into the account given to the constructor. Changes to SearchBarFilter are throttled by two
 * seconds, dropped while a search is loading, and passed to SearchAsync on the main thread. Each
 * result's AcceptCommand copies name, email and cell phone onto SelectedUser, then executes
 * NavigateBackCommand, which only emits Unit for a view to respond to. UserResultsCount follows
 * the result list's count.
 */
using EightBot.BigBang.Extensions;
using EightBot.BigBang.ViewModel;
using FluentValidation;
using ValroNix.MobileCore.ViewModels;
using ReactiveUI;
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace ValroNix.MobileCore.ViewModels.Projects
{
    public class SearchRentarelUsers : ViewModelBase<SearchRentarelUsers>
    {
        private ObservableAsPropertyHelper<int> _userResultsCount;

        public ReactiveList<Account> DisplayedUsers { get; private set; }

        public override string Title { get { return "Search RENTAREL Users"; } }

        public int UserResultsCount { get { return _userResultsCount.Value; } }

        public override AbstractValidator<SearchRentarelUsers> Validator { get { return null; } }


        private Account _selectedUser;
        public Account SelectedUser
        {
            get { return _selectedUser; }
            set { this.RaiseAndSetIfChanged(ref _selectedUser, value); }
        }

        private string _searchPlaceholder;
        public string SearchPlaceholder
        {
            get { return _searchPlaceholder; }
            set { this.RaiseAndSetIfChanged(ref _searchPlaceholder, value); }
        }

        private string _searchBarFilter;
        public string SearchBarFilter
        {
            get { return _searchBarFilter; }
            set { this.RaiseAndSetIfChanged(ref _searchBarFilter, value); }
        }

        public ReactiveCommand<Unit> NavigateBackCommand { get; private set; }

        /// <summary>
        /// The accept handler writes into this object's fields, so SelectedUser must not be null
        /// when a result is accepted.
        /// </summary>
        public SearchRentarelUsers(Account selectedUser) : base()
        {
            SelectedUser = selectedUser;
        }

        protected override void Initialize()
        {
            SearchPlaceholder = "Search by First Name, Last Name, Email, or Phone";
            DisplayedUsers = new ReactiveList<Account>();
        }

        protected override void RegisterObservables()
        {
            NavigateBackCommand = ReactiveCommand.CreateAsyncTask(async (_) => await Task.FromResult(Unit.Default));

            // Throttle emits only after two quiet seconds. Typing "smith" quickly therefore yields
            // one search for "smith" rather than five partial searches.
            this.WhenAnyValue(x => x.SearchBarFilter)
                .Throttle(TimeSpan.FromSeconds(2))
                .Where(x => !IsLoading)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(async (searchTerm) =>
                {
                    try
                    {
                        await SearchAsync(searchTerm);
                    }
                    catch (Exception)
                    {
                        // A failed or cancelled search leaves the current results and keeps listening.
                    }
                });

            // ToProperty backs UserResultsCount, so it raises a change notification whenever the
            // list count changes.
            this.WhenAnyObservable(x => x.DisplayedUsers.CountChanged)
                .ToProperty(this, vm => vm.UserResultsCount, out _userResultsCount);
        }

        protected async Task SearchAsync(string searchTerm)
        {
            // A null or empty term clears the results immediately, without calling the repository
            // or setting IsLoading.
            if (string.IsNullOrEmpty(searchTerm))
            {
                DisplayedUsers.Clear();
                return;
            }
            try
            {
                IsLoading = true;
                var searchData = await ValroNixRepository.Current.SearchRentarelAccounts(searchTerm, CancellationToken);

                // With no matches the previous results stay displayed rather than the list being
                // emptied.
                if (searchData == null || !searchData.Any())
                    return;

                using (DisplayedUsers.SuppressChangeNotifications())
                {
                    DisplayedUsers.Clear();
                    DisplayedUsers.AddRange(searchData);
                }

                // Merge combines the AcceptCommand of every displayed account, so whichever row is
                // accepted reaches this one handler. A new subscription is added after each
                // successful search and disposed with ViewModelBindings.
                Observable.Merge(DisplayedUsers.Select(e => e.AcceptCommand))
                    .Subscribe(
                    (u) =>
                    {
                        // The fields are copied onto the existing SelectedUser instead of
                        // replacing it, so the caller that holds that object sees the chosen
                        // values.
                        SelectedUser.FirstName = u.FirstName;
                        SelectedUser.LastName = u.LastName;
                        SelectedUser.EmailAddress = u.EmailAddress;
                        SelectedUser.CellPhone = u.CellPhone;

                        // The null parameter is ignored; the command simply emits Unit.Default.
                        NavigateBackCommand.Execute(null);
                    }
                   ).DisposeWith(ViewModelBindings.Value);
            }
            finally
            {
                IsLoading = false;
            }
        }
    }
}
