/*
 * Backs an estimate list screen. It pages estimate summaries from ValroNixRepository.Current into
 * AllEstimates, and a subscription regroups them into OpenEstimates by local creation date, with a
 * price total for each day. LoadCommand fetches the user's account, subscription access flags and
 * monthly limits. It then replaces the list with a first page whose request GetRequest builds from
 * the shared filter, the current project/site scope and the search text. LoadMoreEstimatesCommand
 * appends further pages until an empty page comes back, while each row's own commands are merged
 * into this class's view, delete and more commands. A VIN scan flow checks a scanned VIN, looks up
 * its vehicle, branches to result commands and can create an estimate tied to the current project
 * and site.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Reactive;
using System.Threading.Tasks;
using EightBot.BigBang.Extensions;
using EightBot.BigBang.Interfaces;
using EightBot.BigBang.ViewModel;
using FluentValidation;
using Humanizer;
using ValroNix.API.Client.Exceptions;
using ValroNix.Models;
using ValroNix.MobileCore.Constants;
using ValroNix.MobileCore.Helpers;
using ValroNix.MobileCore.Interfaces;
using ValroNix.MobileCore.Validators.Estimates;
using ValroNix.MobileCore.ViewModels.Projects;
using ValroNix.MobileCore.ViewModels.Sites;
using ValroNix.MobileCore.ViewModels.Vehicles;
using ReactiveUI;
using Splat;

using ValroNix.MobileCore.Values;
 
namespace ValroNix.MobileCore.ViewModels.Estimates
{
    /// <summary>
    /// View model state shared by the commands below: IsLoading is raised around network calls, and
    /// FirstPageLoaded, NextPageLoaded and IsLoadingMore gate paging and the add and scan commands.
    /// </summary>
    [DataContract]
    public class EstimateList : ViewModelBase<EstimateList>
    {
        /// <summary>
        /// Returned through Validator; each list holds its own instance.
        /// </summary>
        private readonly EstimateListValidator _estimateListValidator = new EstimateListValidator();
        /// <summary>
        /// Called only by ClearProjectSiteCommand and released in Dispose.
        /// </summary>
        private IEstimateListRemoveProjectAndSite _removeProjectAndSite;
        /// <summary>
        /// Number of summaries requested per page by both the first load and each load-more; with
        /// 20 rows already listed, the next request is Skip 20, Take 10.
        /// </summary>
        private const int PageSize = 10;

        /// <summary>
        /// Toggled by FilterCommand and forced on whenever SearchBarFilter becomes non-empty.
        /// </summary>
        public bool DisplaySearchBar
        {
            get { return _displaySearchBar; }
            set { this.RaiseAndSetIfChanged(ref _displaySearchBar, value); }
        }

        public bool VinScanning
        {
            get { return _vinScanning; }
            set { this.RaiseAndSetIfChanged(ref _vinScanning, value); }
        }

        /// <summary>
        /// Free text sent as the request's SearchString when not blank; FilterByVinCommand fills it
        /// with the last scanned VIN.
        /// </summary>
        public string SearchBarFilter
        {
            get { return _searchBarFilter; }
            set { this.RaiseAndSetIfChanged(ref _searchBarFilter, value); }
        }

        /// <summary>
        /// Set only after a scan passes the length check; CreateNewEstimateFromScannedVinCommand
        /// reads it and does nothing while it is empty.
        /// </summary>
        public string MostRecentScannedVin
        {
            get { return _mostRecentScannedVin; }
            set { this.RaiseAndSetIfChanged(ref _mostRecentScannedVin, value); }
        }

        /// <summary>
        /// Holds the filter settings GetRequest reads; Initialize points it at the shared static
        /// instance.
        /// </summary>
        public EstimateListFilter EstimateListFilter
        {
            get { return _estimateListFilter; }
            set { this.RaiseAndSetIfChanged(ref _estimateListFilter, value); }
        }

        /// <summary>
        /// Derived in RegisterObservables as true when SearchBarFilter is non-null and non-empty,
        /// so whitespace-only text makes it true although GetRequest sends no search string for it.
        /// </summary>
        public bool HasSearchBarFilter => _hasSearchBarFilter.Value;

        /// <summary>
        /// Project scope for requests and new estimates; GetRequest prefers it over the filter's
        /// project, and a subscription keeps it in step with the filter's ProjectId.
        /// </summary>
        public int? CurrentProjectId
        {
            get { return _currentProjectId; }
            set { this.RaiseAndSetIfChanged(ref _currentProjectId, value); }
        }

        /// <summary>
        /// Site scope, used by GetRequest only when the filter supplies no site ids; a subscription
        /// sets it from the first of the filter's SiteIds.
        /// </summary>
        public int? CurrentSiteId
        {
            get { return _currentSiteId; }
            set { this.RaiseAndSetIfChanged(ref _currentSiteId, value); }
        }



        /// <summary>
        /// Copied onto every loaded summary together with MoreVisible and AddOrViewEstimates, so
        /// rows reflect the subscription access fetched by LoadCommand.
        /// </summary>
        public bool RoStatusVisible
        {
            get { return _roStatusVisible; }
            set { this.RaiseAndSetIfChanged(ref _roStatusVisible, value); }
        }

        public bool MoreVisible
        {
            get { return _moreVisible; }
            set { this.RaiseAndSetIfChanged(ref _moreVisible, value); }
        }

        /// <summary>
        /// Also gates AddEstimateCommand and ScanVinCommand; copied onto a summary, it decides
        /// whether that row's delete and more actions are replaced by a user error.
        /// </summary>
        public bool AddOrViewEstimates
        {
            get { return _addOrViewEstimates; }
            set { this.RaiseAndSetIfChanged(ref _addOrViewEstimates, value); }
        }

        public bool TechAssignmentsVisible
        {
            get { return _techAssignmentsVisible; }
            set { this.RaiseAndSetIfChanged(ref _techAssignmentsVisible, value); }
        }

        /// <summary>
        /// Keeps LoadMoreEstimatesCommand from starting a second request while one is in flight;
        /// cleared after both success and failure.
        /// </summary>
        public bool IsLoadingMore
        {
            get { return _isLoadingMore; }
            set { this.RaiseAndSetIfChanged(ref _isLoadingMore, value); }
        }

        

        /// <summary>
        /// Set when a load-more returns no items; while it is true LoadMoreEstimatesCommand returns
        /// at once, and LoadCommand resets it.
        /// </summary>
        public bool NextPageLoaded
        {
            get { return _nextPageLoaded; }
            set { this.RaiseAndSetIfChanged(ref _nextPageLoaded, value); }
        }

        /// <summary>
        /// False from the start of LoadCommand until UpdateEstimatesAsync has filled the list;
        /// while false, AddEstimateCommand and ScanVinCommand cannot execute.
        /// </summary>
        public bool FirstPageLoaded
        {
            get { return _firstPageLoaded; }
            set { this.RaiseAndSetIfChanged(ref _firstPageLoaded, value); }
        }

        /// <summary>
        /// Follows OpenEstimates.CountChanged, so it counts date groups, not individual estimates.
        /// </summary>
        public int EstimateCount
        {
            get { return _estimateCount; }
            set { this.RaiseAndSetIfChanged(ref _estimateCount, value); }
        }

        public int? MonthlyFreeEstimatesLimit
        {
            get { return _monthlyFreeEstimatesLimit; }
            set { this.RaiseAndSetIfChanged(ref _monthlyFreeEstimatesLimit, value); }
        }

        public int? MonthlyFreeEstimatesWarning
        {
            get { return _monthlyFreeEstimatesWarning; }
            set { this.RaiseAndSetIfChanged(ref _monthlyFreeEstimatesWarning, value); }
        }

        /// <summary>
        /// Replaced by LoadCommand; CheckDeleteCommand compares its AccountId with the owner of an
        /// estimate.
        /// </summary>
        public Account UserAccount
        {
            get => _userAccount;
            set { this.RaiseAndSetIfChanged(ref _userAccount, value); }
        }

        


        /// <summary>
        /// Flat list of loaded summaries in the order they arrived; every change rebuilds
        /// OpenEstimates from it.
        /// </summary>
        [DataMember]
        public ReactiveList<EstimateListSummary> AllEstimates { get; private set; }

        /// <summary>
        /// Date groups derived from AllEstimates, newest day first; rebuilt from scratch on each
        /// change, so edits made to it directly do not last.
        /// </summary>
        [DataMember]
        public ReactiveList<GroupedEstimatesViewModel> OpenEstimates { get; private set; }

        public override string Title => Strings.EstimateList_Title;

        public override AbstractValidator<EstimateList> Validator => _estimateListValidator;

        /// <summary>
        /// Reloads the access flags and replaces the list with the first page; several commands run
        /// it after changing server data.
        /// </summary>
        public ReactiveCommand<Unit> LoadCommand { get; private set; }

        public ReactiveCommand<Unit> LoadMoreEstimatesCommand { get; private set; }

        public ReactiveCommand<int> ViewEstimateCommand { get; private set; }

        public ReactiveCommand<int> CheckDeleteCommand { get; private set; }

        public ReactiveCommand<int> DeleteEstimateCommand { get; private set; }

        public ReactiveCommand<int> MoreEstimateCommand { get; private set; }

        public ReactiveCommand<Unit> FilterCommand { get; private set; }

        public ReactiveCommand<Unit> AddEstimateCommand { get; private set; }

        public ReactiveCommand<Unit> ScanVinCommand { get; private set; }

        public ReactiveCommand<Unit> VinScannedCommand { get; private set; }

        public ReactiveCommand<Unit> NavigateBackCommand { get; private set; }

        public ReactiveCommand<Unit> VehicleNotFoundFromVinScanCommand { get; private set; }

        public ReactiveCommand<Unit> NewVehicleFoundFromVinScanCommand { get; private set; }

        public ReactiveCommand<Unit> OldVehicleFoundFromVinScanCommand { get; private set; }

        public ReactiveCommand<Unit> InvalidVinScanCommand { get; private set; }

        public ReactiveCommand<Unit> CreateNewEstimateFromScannedVinCommand { get; private set; }

        public ReactiveCommand<Tuple<int, int>> NavigateToAddEditVehicleCommand { get; private set; }

        public ReactiveCommand<Tuple<int?, string>> NavigateToAddEditVehicleOnlyVinCommand { get; private set; }

        public ReactiveCommand<Unit> FilterByVinCommand { get; private set; }

        public ReactiveCommand<Unit> PresentFiltersCommand { get; private set; }

        public ReactiveCommand<Unit> ViewFilteringProjectOrSiteCommand { get; private set; }

        public ReactiveCommand<Unit> FilterEstimatesCommand { get; private set; }

        public ReactiveCommand<Unit> NavigateToEstimateListFilterCommand { get; private set; }

        public ReactiveCommand<int> GetRepairOrderConfirmationCommand { get; private set; }
        public ReactiveCommand<bool> CreateRepairOrderCommand { get; private set; }

        public ReactiveCommand<int> GetVehicleCheckInConfirmationCommand { get; private set; }
        public ReactiveCommand<bool> VehicleCheckInCommand { get; private set; }

        public ReactiveCommand<int> AssignTechsCommand { get; private set; }
        public ReactiveCommand<bool> UnassignTechsCommand { get; private set; }

        public ReactiveCommand<bool> AddToProjectSiteCommand { get; private set; }
        public ReactiveCommand<bool> RemoveFromProjectSiteCommand { get; private set; }
        public ReactiveCommand<Unit> ClearProjectSiteCommand { get; private set; }

        public ReactiveCommand<bool> CheckVersionUpgradeCommand { get; private set; }

        /// <summary>
        /// Takes the dependency used to clear the project/site scope, plus an optional starting
        /// project and site.
        /// </summary>
        public EstimateList(IEstimateListRemoveProjectAndSite removeProjectAndSite, int? currentProjectId = default(int?), int? currentSiteId = default(int?))
        {
            _removeProjectAndSite = removeProjectAndSite;
            CurrentProjectId = currentProjectId;
            CurrentSiteId = currentSiteId;
        }

        protected override void Initialize()
        {
            // A shared static instance, so filter values set through it elsewhere are seen by
            // GetRequest here.
            EstimateListFilter = EstimateListFilter.Instance;

            AllEstimates = new ReactiveList<EstimateListSummary>();
            OpenEstimates = new ReactiveList<GroupedEstimatesViewModel>();
            UserAccount = new Account();
            // Paging flags start cleared, and LoadCommand clears them again on every reload.
            FirstPageLoaded = false;
            NextPageLoaded = false;
        }

        /// <summary>
        /// Sets up derived state and creates every command; handlers read commands at run time,
        /// including ones assigned further down, so each must be assigned before its first use.
        /// </summary>
        protected override void RegisterObservables()
        {
            // Monitoring all estimates, and if there is a change, then add all estimate to the open estimates
            this.WhenAnyObservable(x => x.AllEstimates.Changed)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ =>
                {
                    // Notifications are held back while the groups are rebuilt, so the view is not
                    // told about each intermediate Clear and Add.
                    using (OpenEstimates.SuppressChangeNotifications())
                    {
                        OpenEstimates.Clear();

                        // An empty list asks for more rows; once a load-more has come back empty,
                        // NextPageLoaded makes later calls return without a request.
                        if (!AllEstimates.Any())
                        {
                            LoadMoreEstimatesCommand.Execute(null);
                            return;
                        }

                        // Newest first, so groups are created in descending date order and items
                        // within each group keep that order.
                        foreach (var estimate in AllEstimates.OrderByDescending(e => e.CreatedDate))
                        {
                            // The long date pattern of the local date is the group key: estimates
                            // created at 09:00 and 18:00 local time on one day share a group,
                            // while ones on either side of local midnight fall into two groups.
                            var formattedDate = estimate.CreatedDate.ToLocalTime().LocalDateTime.ToString("D");

                            // Group titles are compared ignoring case; a group starts with a zero
                            // total the first time its date appears.
                            if (!OpenEstimates.Any(oe => oe.GroupTitle.Equals(formattedDate, StringComparison.OrdinalIgnoreCase)))
                            {
                                OpenEstimates.Add(new GroupedEstimatesViewModel()
                                {
                                    GroupTitle = formattedDate,
                                    GroupTotalPrice = 0
                                });
                            }

                            var groupedEstimateList = OpenEstimates.First(oe => oe.GroupTitle.Equals(formattedDate, StringComparison.OrdinalIgnoreCase));

                            // An estimate already in the group is skipped, so its price is not
                            // counted twice.
                            if (!groupedEstimateList.Items.Contains(estimate))
                            {
                                groupedEstimateList.Items.Add(estimate);

                                // Estimates without a tax-inclusive price add nothing: prices of
                                // 120.50 and null on one day give a group total of 120.50.
                                if (estimate.TotalPriceWithTax != null)
                                {
                                    groupedEstimateList.GroupTotalPrice += estimate.TotalPriceWithTax.Value;
                                }
                            }
                        }
                    }
                });

            // A non-empty filter, such as the VIN set by FilterByVinCommand, opens the search bar;
            // clearing the filter does not close it.
            this.WhenAnyValue(x => x.SearchBarFilter)
                .Where(sbf => !string.IsNullOrEmpty(sbf))
                .Subscribe(_ => DisplaySearchBar = true);

            this.WhenAnyValue(x => x.SearchBarFilter, x => !string.IsNullOrEmpty(x))
                .ToProperty(this, x => x.HasSearchBarFilter, out _hasSearchBarFilter);

            // Moved to the main thread before the bound count is updated.
            this.WhenAnyObservable(x => x.OpenEstimates.CountChanged)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(count => EstimateCount = count);

            LoadCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                try
                {
                    IsLoading = true;

                    // Both paging flags drop, so the add and scan commands are disabled and
                    // load-more is allowed again until the new first page is in.
                    FirstPageLoaded = false;
                    NextPageLoaded = false;

                    var tokenSource = new CancellationTokenSource();

                    // The account and access lookups run one after another, each result stored
                    // before the next call; an exception skips the remaining steps and leaves the
                    // earlier values in place.
                    var user = await ValroNixRepository.Current.GetUserAccountAsync(tokenSource.Token);
                    UserAccount = user;

                    var roStatusAccess = await ValroNixRepository.Current.GetSubscriptionAccess(SubscriptionAccess.Estimates_EstimateList_RepairOrderStatus);
                    RoStatusVisible = roStatusAccess;

                    var moreAccess = await ValroNixRepository.Current.GetSubscriptionAccess(SubscriptionAccess.Estimates_EstimateList_MoreSettings);
                    MoreVisible = moreAccess;

                    var addViewAccess = await ValroNixRepository.Current.GetSubscriptionAccess(SubscriptionAccess.Access_Estimates_AddOrViewEstimates);
                    AddOrViewEstimates = addViewAccess;

                    var monthlyLimit = await ValroNixRepository.Current.GetMonthlyEstimatesLimit();
                    MonthlyFreeEstimatesLimit = monthlyLimit;

                    var monthlyWarning = await ValroNixRepository.Current.GetMonthlyEstimatesWarning();
                    MonthlyFreeEstimatesWarning = monthlyWarning;

                    var techAssignmentsAccess = await ValroNixRepository.Current.GetSubscriptionAccess(SubscriptionAccess.TechAssignments);
                    TechAssignmentsVisible = techAssignmentsAccess;

                    var request = GetRequest();
                    // Reset to page 1
                    request.Skip = 0;
                    request.Take = PageSize;

                    var cachedEstimates = await ValroNixRepository.Current.LoadEstimatesForListAsync(request, tokenSource.Token);

                    // Access flags are stamped on every row before it is listed, because the row
                    // handlers check AddOrViewEstimates.
                    cachedEstimates.ForEach(x =>
                    {
                        x.RoStatusVisible = RoStatusVisible;
                        x.MoreVisible = MoreVisible;
                        x.AddOrViewEstimates = AddOrViewEstimates;
                    });

                    // Replaces the current rows rather than appending, and sets FirstPageLoaded.
                    UpdateEstimatesAsync(cachedEstimates);
                }
                finally
                {
                    IsLoading = false;
                }
            });

            LoadMoreEstimatesCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                try
                {
                    // IsLoading is raised even when the guard below returns early; the finally
                    // block lowers it again.
                    IsLoading = true;

                    // Ignored while a page is loading, or after an empty page has marked the end.
                    if (IsLoadingMore || NextPageLoaded)
                    {
                        return;
                    }

                    IsLoadingMore = true;

                    var request = GetRequest();

                    // The offset is the number of rows already held: with 10 listed, the request
                    // is Skip 10, Take 10.
                    request.Skip = AllEstimates.Count;
                    request.Take = PageSize;

                    // Uses the view model's CancellationToken rather than a fresh token source.
                    var newEstimates = await ValroNixRepository.Current.LoadEstimatesForListAsync(request, CancellationToken);

                    if (newEstimates.Any())
                    {
                        newEstimates.ForEach(x =>
                        {
                            x.RoStatusVisible = RoStatusVisible;
                            x.MoreVisible = MoreVisible;
                            x.AddOrViewEstimates = AddOrViewEstimates;
                        });

                        await AppendEstimatesAsync(newEstimates);
                    }
                    else
                    {
                        // An empty page marks the end, so later calls stop early until LoadCommand
                        // resets the flag.
                        NextPageLoaded = true;
                    }

                    IsLoadingMore = false;
                }
                catch (Exception)
                {
                    // Errors are swallowed; only the in-flight flag is cleared, so a later call
                    // can try again.
                    IsLoadingMore = false;
                }
                finally
                {
                    IsLoading = false;
                }
            });

            // Returns the id it receives unchanged; each row's AcceptCommand is routed here, so
            // subscribers to this command's results learn which estimate was chosen.
            ViewEstimateCommand = ReactiveCommand.CreateAsyncTask<int>(async estimateId => await Task.FromResult((int)estimateId));

            // Returns the id when the delete may go ahead and -1 otherwise.
            CheckDeleteCommand = ReactiveCommand.CreateAsyncTask<int>(async id =>
            {
                try
                {
                    var estimate = AllEstimates.FirstOrDefault(e => e.Id == (int)id);

                    // Ids that are not in the loaded list also give -1.
                    if (estimate == null)
                    {
                        return -1;
                    }

                    // If the estimate is a part of a project, then check to see if the logged-in user can delete
                    if (estimate.AccountId != UserAccount.AccountId && estimate.ProjectId != null)
                    {
                        // An estimate owned by another account but not in a project is allowed; a
                        // denied request raises a user error and then falls through to -1.
                        await
                            UserError.Throw(
                                "You do not have permission to delete this estimate.  Contact the project owner for assistance.");
                    }
                    else
                    {
                        return (int)id;
                    }
                }
                catch (Exception) { }

                // Any exception, including one coming from the user error, also ends here with -1.
                return -1;
            });

            // Returns the id whether or not the server reported success; only a successful delete
            // removes the row, which in turn regroups OpenEstimates.
            DeleteEstimateCommand = ReactiveCommand.CreateAsyncTask<int>(async id =>
            {
                var estimateId = (int)id;

                var tokenSource = new CancellationTokenSource();
                var result = await ValroNixRepository.Current.DeleteEstimateAsync(estimateId, tokenSource.Token);

                if (result)
                {
                    AllEstimates.Remove(AllEstimates.FirstOrDefault(x => x.Id == estimateId));
                }

                return estimateId;
            });

            // Returns unchanged the id of a row whose MoreCommand was executed.
            MoreEstimateCommand = ReactiveCommand.CreateAsyncTask<int>(async estimateId => await Task.FromResult((int) estimateId));

            FilterCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                // Flips the bar's visibility; it is also forced on whenever SearchBarFilter
                // becomes non-empty.
                DisplaySearchBar = !DisplaySearchBar;

                return await Task.FromResult(Unit.Default);
            });

            // Can execute only after the first page is in and while the account may add or view
            // estimates.
            AddEstimateCommand = ReactiveCommand.CreateAsyncTask(
                this.WhenAnyValue(x => x.FirstPageLoaded, x => x.AddOrViewEstimates).Select(tuple => tuple.Item1 && tuple.Item2),
                async _ => await Observable.Return(Unit.Default)); // we don't want to create new estimates when the free limit has been hit. This is verified BEFORE they navigate to this screen

            // Same gate as AddEstimateCommand.
            ScanVinCommand = ReactiveCommand.CreateAsyncTask(
                this.WhenAnyValue(x => x.FirstPageLoaded, x => x.AddOrViewEstimates).Select(tuple => tuple.Item1 && tuple.Item2),
                async _ => await Observable.Return(Unit.Default)); // we don't need need to verify this when they were to scan a VIN -- they CAN scan the VIN, possible get a new Vehicle Profile, but then they HAVE to go into the Estimate form (i.e. you can't create an Estimate without a Vehicle, and the system auto-creates a Vehicle given a valid VIN) to Save it

            // Result-only command; VinScannedCommand executes it for a VIN whose length is out of
            // range.
            InvalidVinScanCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                return await Task.FromResult(Unit.Default);
            });

            // Checks the scanned VIN and executes one of the invalid, not-found, old-vehicle or
            // new-vehicle commands; if a repository call throws, none of them runs.
            VinScannedCommand = ReactiveCommand.CreateAsyncTask(async scannedVin =>
            {
                var parsedScannedVin = scannedVin as string;

                // Formatting runs before the length check, so the length measured is that of the
                // VIN after VinHelper has formatted it.
                parsedScannedVin = VinHelper.FormatScannedVin(parsedScannedVin);

                // check for valid VIN (now using the name "13 character ID" instead)... still haven't seen a total length outside of 17
                if (parsedScannedVin.Length < VinHelper.MinimumVinLength || parsedScannedVin.Length > VinHelper.MaximumVinLength)
                {
                    InvalidVinScanCommand.Execute(null);

                    return Unit.Default;
                }

                // Stored only for a VIN that passed the length check.
                MostRecentScannedVin = parsedScannedVin;

                try
                {
                    IsLoading = true;

                    var tokenSource = new CancellationTokenSource();

                    var vehicle = await ValroNixRepository.Current.LoadVehicleViaVinScanAsync(parsedScannedVin,
                        tokenSource.Token);

                    // check vehicle not found...
                    if (vehicle == null)
                    {
                        VehicleNotFoundFromVinScanCommand.Execute(null);
                        return Unit.Default;
                    }

                    // check to see if this scan was created before
                    bool foundEstimateFromPastVin = await ValroNixRepository.Current.EstimateExistsAsync(parsedScannedVin);

                    // An earlier estimate for this VIN selects the old-vehicle command, and
                    // otherwise the new-vehicle command runs.
                    if (foundEstimateFromPastVin)
                    {
                        OldVehicleFoundFromVinScanCommand.Execute(null);
                    }
                    else
                    {
                        NewVehicleFoundFromVinScanCommand.Execute(null);
                    }
                }
                finally
                {
                    IsLoading = false;
                }

                return Unit.Default;
            });

            VehicleNotFoundFromVinScanCommand = ReactiveCommand.CreateAsyncTask(async _ => await Task.FromResult(Unit.Default));

            NewVehicleFoundFromVinScanCommand = ReactiveCommand.CreateAsyncTask(async _ => await Task.FromResult(Unit.Default));

            // Creates an estimate from MostRecentScannedVin within the current project and site,
            // then passes the resulting ids to NavigateToAddEditVehicleCommand.
            CreateNewEstimateFromScannedVinCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                var scannedVinString = MostRecentScannedVin;

                if (string.IsNullOrEmpty(scannedVinString))
                {
                    return Unit.Default;
                }

                try
                {
                    IsLoading = true;

                    // make an estimate based on this vin scan...
                    var tokenSource = new CancellationTokenSource();

                    var newlyCreatedEstimate =
                        await
                            ValroNixRepository.Current.CreateEstimateFromVin(scannedVinString, CurrentProjectId, CurrentSiteId,
                                tokenSource.Token);

                    // Only a non-null result with a positive EstimateId counts as created.
                    if (newlyCreatedEstimate != null && newlyCreatedEstimate.EstimateId > 0)
                    {
                        // Skipped unless both the project and site ids are positive; see
                        // UpdateEstimateProjectSite.
                        await UpdateEstimateProjectSite(newlyCreatedEstimate.EstimateId, CurrentProjectId, CurrentSiteId);

                        // check for missing Year/Make/Model...
                        if (!string.IsNullOrEmpty(newlyCreatedEstimate.Model) && !string.IsNullOrEmpty(newlyCreatedEstimate.Year))
                        {
                            // return with the estimate ID... so that we can transfer to the AddEditVehicle screen...
                            NavigateToAddEditVehicleCommand.Execute(new Tuple<int, int>(newlyCreatedEstimate.EstimateId, newlyCreatedEstimate.VehicleId));
                        }
                        else
                        {
                            // return with the estimate ID... so that we can transfer to the AddEditVehicle screen...
                            NavigateToAddEditVehicleCommand.Execute(new Tuple<int, int>(newlyCreatedEstimate.EstimateId, newlyCreatedEstimate.VehicleId));
                        }
                    }
                    else
                    {
                        // return original tuple without estimate id... so that we can transfer to the AddEditVehicle screen...
                        NavigateToAddEditVehicleCommand.Execute(new Tuple<int, int>(0, 0));
                    }
                }
                finally
                {
                    IsLoading = false;
                }

                return Unit.Default;
            });

            // Result-only command that returns Unit for its subscribers.
            NavigateBackCommand = ReactiveCommand.CreateAsyncTask(async _ => await Task.FromResult(Unit.Default));

            // Expects a Tuple<int, int> of estimate id and vehicle id, applies the current project
            // and site to that estimate and returns the tuple unchanged; a zero estimate id skips
            // the assignment.
            NavigateToAddEditVehicleCommand = ReactiveCommand.CreateAsyncTask(async ids =>
            {
                var tIds = (Tuple<int, int>)ids;

                await UpdateEstimateProjectSite(tIds.Item1, CurrentProjectId, CurrentSiteId);

                return await Task.FromResult(tIds);
            });

            // Saves a blank Estimate, applies the current project and site to it and returns its
            // id paired with the input VIN; a null save result returns null instead of a tuple.
            NavigateToAddEditVehicleOnlyVinCommand = ReactiveCommand.CreateAsyncTask(async (vin) =>
            {
                // create an estimate and the VIN, but then go to the specific vehicle profile instead of the estimate...
                var tokenSource = new CancellationTokenSource();

                // make new estimate first...
                var newEstimate = new Estimate();

                var updateEstimate =
                    await ValroNixRepository.Current.SaveEstimateAsync(newEstimate, tokenSource.Token);

                if (updateEstimate == null)
                {
                    return null;
                }
                
                await UpdateEstimateProjectSite(updateEstimate.EstimateId, CurrentProjectId, CurrentSiteId);
                
                return await Task.FromResult(new Tuple<int?, string>(updateEstimate.EstimateId, (string)vin));
            });
            
            OldVehicleFoundFromVinScanCommand = ReactiveCommand.CreateAsyncTask(async _ => await Task.FromResult(Unit.Default));

            // Clears the filter toggles, puts the last scanned VIN in the search bar and reloads;
            // CurrentProjectId and CurrentSiteId are left alone, so an active project/site scope
            // still narrows the results.
            FilterByVinCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                ResetFilter();

                DisplaySearchBar = true;
                SearchBarFilter = MostRecentScannedVin;

                LoadCommand.Execute(null);

                return await Task.FromResult(Unit.Default);
            });

            PresentFiltersCommand = ReactiveCommand.CreateAsyncTask(async _ => await Task.FromResult(Unit.Default));

            ViewFilteringProjectOrSiteCommand = ReactiveCommand.CreateAsyncTask(async _ => await Task.FromResult(Unit.Default));

            // Waits for the navigation command to finish before completing.
            FilterEstimatesCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                await NavigateToEstimateListFilterCommand.ExecuteAsync();

                return await Task.FromResult(Unit.Default);
            });

            NavigateToEstimateListFilterCommand = ReactiveCommand.CreateAsyncTask(async _ => await Task.FromResult(Unit.Default));

            GetRepairOrderConfirmationCommand = ReactiveCommand.CreateAsyncTask(async estimateId => await Task.FromResult((int)estimateId));
            // Sets the estimate's repair order status to Open; a null reply raises a user error
            // and returns false, and the finally block reloads the list whatever the outcome,
            // exceptions included.
            CreateRepairOrderCommand = ReactiveCommand.CreateAsyncTask(async estimateId =>
            {
                try
                {
                    var estimate = await ValroNixRepository.Current.UpdateEstimateROStatusAsync((int)estimateId, ROStatusType.Open,
                        CancellationToken);

                    if (estimate == null)
                    {
                        await UserError.Throw("Could not create Repair Order on this estimate. Please check your network connection.");

                        return false;
                    }

                    return true;
                }
                finally
                {
                    LoadCommand.Execute(null);
                }
            });

            GetVehicleCheckInConfirmationCommand = ReactiveCommand.CreateAsyncTask(async estimateId => await Task.FromResult((int)estimateId));
            // Makes the same status change as CreateRepairOrderCommand, but only for an id in the
            // loaded list; an unknown id returns false without a request, and the list reloads in
            // every case.
            VehicleCheckInCommand = ReactiveCommand.CreateAsyncTask(async estimateId =>
            {
                try
                {
                    var estId = (int)estimateId;

                    var estimateItem = AllEstimates.FirstOrDefault(e => e.Id == estId);

                    if (estimateItem != null)
                    {
                        var estimate =
                            await ValroNixRepository.Current.UpdateEstimateROStatusAsync(estimateItem.Id, ROStatusType.Open,
                                CancellationToken);

                        if (estimate == null)
                        {
                            await
                                UserError.Throw(
                                    "Could not check-in this vehicle. Please check your network connection.");

                            return false;
                        }

                        return true;
                    }

                    return false;
                }
                finally
                {
                    LoadCommand.Execute(null);
                }
            });

            AssignTechsCommand = ReactiveCommand.CreateAsyncTask(async estimateId => await Task.FromResult((int)estimateId));

            // Removes the estimate's tech commissions and assignments on the server, then on
            // success clears the row's AssignedTechs locally instead of reloading; failures and
            // exceptions return false.
            UnassignTechsCommand = ReactiveCommand.CreateAsyncTask(async estimateId => {
                try
                {
                    IsLoading = true;

                    var estId = (int)estimateId;

                    var result =
                        await ValroNixRepository.Current.DeleteAllTechCommissionsAndTechAssignmentsFromEstimate(estId, CancellationToken);

                    if (result)
                    {
                        // removing tech assignments worked, so update this item in the list too...
                        AllEstimates.FirstOrDefault(e => e.Id == estId).AssignedTechs = string.Empty;

                        return true;
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    IsLoading = false;
                }

                return false;
            });

            AddToProjectSiteCommand = ReactiveCommand.CreateAsyncTask(async _ => await Task.FromResult(false));

            // Removes the project/site link on the server and clears those four fields on the
            // loaded row; an exception skips the return inside the try block, shows a user error
            // and returns false.
            RemoveFromProjectSiteCommand = ReactiveCommand.CreateAsyncTask(async estimateId =>
            {
                try
                {
                    IsLoading = true;

                    var estId = (int) estimateId;

                    var result =
                        await ValroNixRepository.Current.UnassignProjectSiteToEstimateAsync(estId, CancellationToken);

                    if (result)
                    {
                        // removing projec/site worked, so update this item in the list too...
                        var item = AllEstimates.FirstOrDefault(e => e.Id == estId);

                        item.ProjectId = null;
                        item.ProjectName = null;
                        item.SiteName = null;
                        item.SiteId = null;
                    }

                    return true;
                }
                catch
                {
                }
                finally
                {
                    IsLoading = false;
                }

                // Reached only after an exception was caught above, by which time IsLoading has
                // already been lowered.
                await
                    UserError.Throw("Could not unassign Project/Site from estimate. Please try again.");

                return false;
            });

            // Delegates to the injected remover; only a true result clears the current scope and
            // reloads.
            ClearProjectSiteCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                var result = await _removeProjectAndSite.RemoveProjectAndSite();

                if (result)
                {
                    CurrentProjectId = null;
                    CurrentSiteId = null;

                    LoadCommand.Execute(null);
                }
            });

            // Looks up IDeviceInfo through Splat and asks whether a newer build exists for the
            // given platform name; any exception, a missing service included, returns false.
            CheckVersionUpgradeCommand = ReactiveCommand.CreateAsyncTask(async (platform) =>
            {
                try
                {
                    var deviceInfo = Locator.CurrentMutable.GetService<IDeviceInfo>();

                    return await ValroNixRepository.Current.CheckVersionUpdateAvailable(platform as string, deviceInfo.ApplicationBuildNumber,
                    CancellationToken);
                }
                catch
                {
                }

                return false;
            });

            // set up project site one-way binding from the filter...
            this.WhenAnyValue(x => x.EstimateListFilter.Filter.ProjectId).Subscribe(projectId =>
            {
                // WhenAnyValue also emits the current value when subscribed, so CurrentProjectId
                // takes the filter's project as soon as this is wired, and a null filter project
                // clears it.
                CurrentProjectId = projectId;
            });

            // set up site only added had from the filter...
            this.WhenAnyValue(x => x.EstimateListFilter.Filter.SiteIds).Select(siteIds =>
            {
                // Only the first site id becomes CurrentSiteId: ids [7, 9] give 7, while a null or
                // empty list gives null. Clearing and re-adding items in the same collection is no
                // property change, so it does not re-run this; SetProjectSiteFilter sets
                // CurrentSiteId directly.
                if (siteIds != null && siteIds.Any())
                {
                    return siteIds.FirstOrDefault();
                }
                return (int?)null;
            }).Subscribe(siteId =>
            {
                CurrentSiteId = siteId;
            });

            // Authentication failures from LoadCommand are passed to CatchAndThrowUserError along
            // with the authentication failure title and message.
            LoadCommand.CatchAndThrowUserError<Unit, AuthenticationException>(Strings.Exception_AuthenticationFailureTitle, Strings.Exception_AuthenticationFailure);
        }

        /// <summary>
        /// Turns off every filter toggle but keeps the stored filter values; GetRequest then
        /// ignores those values, except that IsFilteringSupplement is copied as false.
        /// </summary>
        private void ResetFilter()
        {
            if (EstimateListFilter != null && EstimateListFilter.Filter != null)
            {
                EstimateListFilter.Filter.IsFilteringDate = false;
                EstimateListFilter.Filter.IsFilteringProjectSite = false;
                EstimateListFilter.Filter.IsFilteringInvoiceStatus = false;
                EstimateListFilter.Filter.IsFilteringRepairOrderStatus = false;
                EstimateListFilter.Filter.IsFilteringSupplement = false;
                EstimateListFilter.Filter.IsFilteringEstimator = false;
            }
        }

        /// <summary>
        /// Runs synchronously despite its name. Replaces the whole list in one suppressed batch,
        /// then merges every row's Accept, Delete and More commands into this view model's
        /// commands; rows whose AddOrViewEstimates is false get a user error instead of a delete
        /// check or the more menu. The subscriptions are tied to ViewModelBindings for disposal.
        /// </summary>
        private void UpdateEstimatesAsync(IEnumerable<EstimateListSummary> estimates)
        {
            using (AllEstimates.SuppressChangeNotifications())
            {
                AllEstimates.Clear();
                AllEstimates.AddRange(estimates);

                AllEstimates.Select(e => e.AcceptCommand).Merge().Subscribe(x => ViewEstimateCommand.Execute(x.Id)).DisposeWith(ViewModelBindings.Value);
                AllEstimates.Select(e => e.DeleteCommand).Merge().Subscribe(x =>
                {
                    if (!x.AddOrViewEstimates)
                    {
                        UserError.Throw("Free accounts cannot delete estimates.");
                    }
                    else
                    {
                        CheckDeleteCommand.Execute(x.Id);
                    }
                }).DisposeWith(ViewModelBindings.Value);

                AllEstimates.Select(e => e.MoreCommand).Merge().Subscribe(x =>
                {
                    if (!x.AddOrViewEstimates)
                    {
                        UserError.Throw("Free accounts don't have access to the More menu.");
                    }
                    else
                    {
                        MoreEstimateCommand.Execute(x.Id);
                    }
                }).DisposeWith(ViewModelBindings.Value);
            }

            // Set once the rows are in, which enables AddEstimateCommand and ScanVinCommand.
            FirstPageLoaded = true;
        }

        /// <summary>
        /// Adds a page and wires Accept, Delete and More only for rows whose ids were not listed
        /// before: with ids 1 and 2 present and 3 and 4 arriving, only 3 and 4 are subscribed.
        /// Completes synchronously.
        /// </summary>
        private Task AppendEstimatesAsync(IEnumerable<EstimateListSummary> estimates)
        {
            using (AllEstimates.SuppressChangeNotifications())
            {
                // Snapshot taken before AddRange, so the new rows can be told apart afterwards.
                var existingEstimateIds = AllEstimates.Select(e => e.Id).ToList();

                AllEstimates.AddRange(estimates);

                AllEstimates.Where(e => !existingEstimateIds.Contains(e.Id)).Select(e => e.AcceptCommand).Merge().Subscribe(x => ViewEstimateCommand.Execute(x.Id)).DisposeWith(ViewModelBindings.Value);
                AllEstimates.Where(e => !existingEstimateIds.Contains(e.Id)).Select(e => e.DeleteCommand).Merge().Subscribe(x => CheckDeleteCommand.Execute(x.Id)).DisposeWith(ViewModelBindings.Value);
                AllEstimates.Where(e => !existingEstimateIds.Contains(e.Id)).Select(e => e.MoreCommand).Merge().Subscribe(x => MoreEstimateCommand.Execute(x.Id)).DisposeWith(ViewModelBindings.Value);
            }

            return Task.FromResult(Unit.Default);
        }

        /// <summary>
        /// Assigns the project and site only when all three ids are positive, then reloads the
        /// list: (12, 3, 5) assigns and reloads, while (12, 3, null) or (0, 3, 5) does nothing.
        /// </summary>
        public async Task UpdateEstimateProjectSite(int estimateId, int? projectId, int? siteId)
        {
            var tokenSource = new CancellationTokenSource();

            if (estimateId > 0 && projectId.HasValue && siteId.HasValue &&
                projectId.Value > 0 && siteId.Value > 0)
            {
                // need to update this new estimate's project/site id... quick!
                await
                    ValroNixRepository.Current.AssignProjectSiteToEstimateAsync(estimateId, projectId.Value, siteId.Value,
                        tokenSource.Token);

                LoadCommand.Execute(null);
            }
        }

        /// <summary>
        /// Applies a project and an optional site to both the current scope and the shared filter,
        /// without reloading; a null project changes nothing, and a null site leaves any earlier
        /// site filters as they were.
        /// </summary>
        public void SetProjectSiteFilter(Project project, Site site = null)
        {
            if (project == null)
            {
                return;
            }

            CurrentProjectId = project.ProjectId;

            EstimateListFilter.Filter.IsFilteringProjectSite = true;
            EstimateListFilter.EstimateListProjectSiteFilter.ProjectFilter = project;
            EstimateListFilter.Filter.ProjectId = project.ProjectId;

            if (site == null)
            {
                return;
            }

            CurrentSiteId = site.SiteId;

            // Both site lists are replaced by this single site, so the filter's SiteIds take
            // precedence over CurrentSiteId in GetRequest.
            EstimateListFilter.EstimateListProjectSiteFilter.SiteFilters.Clear();
            EstimateListFilter.EstimateListProjectSiteFilter.SiteFilters.Add(site);

            EstimateListFilter.Filter.SiteIds.Clear();
            EstimateListFilter.Filter.SiteIds.Add(site.SiteId);
        }

        /// <summary>
        /// Drops the reference to the injected remover before base disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _removeProjectAndSite = null;
            }

            base.Dispose(disposing);
        }

        private bool MatchesInvoiceFilterStatus(EstimateListSummary item)
        {
            if (!EstimateListFilter.Filter.InvoiceStatus.HasValue)
            {
                return false;
            }

            switch (EstimateListFilter.Filter.InvoiceStatus.Value)
            {
                case InvoiceFilterStatusType.Paid:
                    return (item.HasInvoice && !item.IsInvoicePaid) ||
                        (item.ROStatus.HasValue && !item.IsInvoicePaid) ||
                        (item.ROStatus.HasValue && !item.HasInvoice);
                case InvoiceFilterStatusType.Unpaid:
                    return !item.HasInvoice && !item.ROStatus.HasValue;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Builds the server request from the shared filter, the current scope and the search text,
        /// copying each filter part only when its toggle is on; callers set Skip and Take.
        /// </summary>
        private EstimateFilteredRequestModel GetRequest()
        {
            var estimateFilteredRequestModel = new EstimateFilteredRequestModel();

            // standard filters...
            if (EstimateListFilter != null)
            {
                if (EstimateListFilter.Filter.IsFilteringDate)
                {
                    estimateFilteredRequestModel.FromDate = EstimateListFilter.Filter.FromDate;
                    estimateFilteredRequestModel.ToDate = EstimateListFilter.Filter.ToDate;
                }

                // CurrentProjectId comes first, then the filter's project when project/site
                // filtering is on: with CurrentProjectId 4 and filter project 9, the request uses
                // 4.
                if (CurrentProjectId.HasValue)
                {
                    estimateFilteredRequestModel.ProjectId = CurrentProjectId;
                }
                else if (EstimateListFilter.Filter.IsFilteringProjectSite)
                {
                    estimateFilteredRequestModel.ProjectId = EstimateListFilter.Filter.ProjectId;
                }

                // only filter by current project/site if you're not searching for ones in the "Filter" menu...
                if (EstimateListFilter.Filter.IsFilteringProjectSite && EstimateListFilter.Filter.SiteIds.Any())
                {
                    // Sites take the opposite order: the filter's site ids when project/site
                    // filtering is on and the list has any, otherwise the single CurrentSiteId.
                    estimateFilteredRequestModel.SiteIds = EstimateListFilter.Filter.SiteIds;
                }
                else if (CurrentSiteId.HasValue)
                {
                    estimateFilteredRequestModel.SiteIds = new[] {CurrentSiteId.Value};
                }

                if (EstimateListFilter.Filter.IsFilteringInvoiceStatus)
                {
                    estimateFilteredRequestModel.InvoiceStatus = EstimateListFilter.Filter.InvoiceStatus;
                }

                if (EstimateListFilter.Filter.IsFilteringRepairOrderStatus)
                {
                    estimateFilteredRequestModel.RepairOrderStatus = EstimateListFilter.Filter.RepairOrderStatus;
                }

                // Copied whether or not it is set, unlike the other toggles.
                estimateFilteredRequestModel.IsFilteringSupplement = EstimateListFilter.Filter.IsFilteringSupplement;

                // An estimator filter applies only when it is enabled and an estimator is chosen.
                if (EstimateListFilter.Filter.IsFilteringEstimator && EstimateListFilter.Filter.Estimator != null)
                {
                    estimateFilteredRequestModel.EstimatorAccountId = EstimateListFilter.Filter.Estimator.AccountId;
                }
            }

            // search bar filter...
            if (!string.IsNullOrWhiteSpace(SearchBarFilter))
            {
                // Whitespace-only text is not sent, though HasSearchBarFilter still reports it.
                estimateFilteredRequestModel.SearchString = SearchBarFilter;
            }

            return estimateFilteredRequestModel;
        }


        /// <summary>
        /// Backing fields for the notifying properties above; _hasSearchBarFilter is filled by
        /// ToProperty in RegisterObservables.
        /// </summary>
        private bool _displaySearchBar;
        private bool _vinScanning;
        private string _searchBarFilter;
        private string _mostRecentScannedVin;
        private EstimateListFilter _estimateListFilter;
        private ObservableAsPropertyHelper<bool> _hasSearchBarFilter;
        private int? _currentProjectId;
        private int? _currentSiteId;
        private bool _roStatusVisible;
        private bool _moreVisible;
        private bool _addOrViewEstimates;
        private bool _techAssignmentsVisible;
        private bool _isLoadingMore;
        private bool _nextPageLoaded;
        private bool _firstPageLoaded;
        private int _estimateCount;
        private int? _monthlyFreeEstimatesLimit;
        private int? _monthlyFreeEstimatesWarning;
        private Account _userAccount;
    }
}
