/*
 * Backs a screen where estimates are loaded in pages of ten, narrowed by a free-text filter and
 * ticked for selection. Estimates holds every loaded row wrapped with a selection flag.
 * FilteredEstimates and SelectedEstimates are live views over that list, and EstimateCount follows
 * the filtered view. LoadCommand replaces the list with the first page and re-arms paging, while
 * LoadMoreEstimatesCommand appends later pages, using the current list length as the offset.
 * NavigateToVerificationCommand can run only while a tech account is set and at least one estimate
 * is selected; its body just completes with Unit.
 */
using System;
using System.Linq;
using EightBot.BigBang.ViewModel;
using ReactiveUI;
using System.Threading.Tasks;
using FluentValidation;
using System.Reactive.Linq;
using ValroNix.MobileCore.ViewModels.Estimates;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using EightBot.BigBang.Extensions;

namespace ValroNix.MobileCore.ViewModels.Techs
{
    public class TechEstimateSelect : ViewModelBase<TechEstimateSelect>
    {
        /// <summary>
        /// Number of estimates requested per repository call, used for the first page and for every
        /// later page.
        /// </summary>
        private const int PageSize = 10;
        private string _filter;

        private Account _techAccount;

        public string Filter
        {
            get { return _filter; }
            set { this.RaiseAndSetIfChanged(ref _filter, value); }
        }

        public Account TechAccount { get { return _techAccount; } set { this.RaiseAndSetIfChanged(ref _techAccount, value); } }
        private ObservableAsPropertyHelper<int> _estimateCount;
        public int EstimateCount { get { return _estimateCount.Value; } }
        private bool _isLoadingMore;
        public bool IsLoadingMore { get { return _isLoadingMore; } set { this.RaiseAndSetIfChanged(ref _isLoadingMore, value); } }

        private bool _nextPageLoaded;
        /// <summary>
        /// Set true when a later-page request comes back null or empty, which stops
        /// LoadMoreEstimatesCommand from asking again until LoadCommand clears it.
        /// </summary>
        public bool NextPageLoaded { get { return _nextPageLoaded; } set { this.RaiseAndSetIfChanged(ref _nextPageLoaded, value); } }
        private bool _firstPageLoaded;
        public bool FirstPageLoaded { get { return _firstPageLoaded; } set { this.RaiseAndSetIfChanged(ref _firstPageLoaded, value); } }

        public override string Title
        {
            get
            {
                return "Select Estimates";
            }
        }

        public override AbstractValidator<TechEstimateSelect> Validator
        {
            get
            {
                return null;
            }
        }


        public ReactiveList<SelectableViewModel<EstimateListSummary>> Estimates
        {
            get;
            private set;
        }

        public IReactiveDerivedList<SelectableViewModel<EstimateListSummary>> FilteredEstimates { get; private set; }
        public IReactiveDerivedList<EstimateListSummary> SelectedEstimates { get; private set; }



        public ReactiveCommand<bool> LoadCommand { get; private set; }
        public ReactiveCommand<System.Reactive.Unit> LoadMoreEstimatesCommand { get; private set; }
        public ReactiveCommand<System.Reactive.Unit> NavigateToVerificationCommand { get; private set; }

        public TechEstimateSelect(Account techAccount)
        {
            TechAccount = techAccount;
        }

        protected override void Initialize()
        {
            Estimates = new ReactiveList<SelectableViewModel<EstimateListSummary>>();
            // Rows are kept by a case-insensitive substring test over nine vehicle and contact
            // fields. A null field counts as no match because the null-conditional yields null and
            // GetValueOrDefault turns it into false. For example, Filter "for" keeps a row whose
            // make is "Ford". An empty or null Filter keeps every row, and each change to Filter
            // signals a reset so the whole list is tested again.
            FilteredEstimates = Estimates.CreateDerivedCollection(x => x,
                x =>
                {
                    bool isMatch = true;
                    if (!string.IsNullOrEmpty(Filter)) //Filter if filter is set
                        isMatch =
                            (
                           ((x.ViewModel.VehicleMake?.Contains(Filter, StringComparison.OrdinalIgnoreCase)).GetValueOrDefault()) ||
                           (x.ViewModel.VehicleModel?.Contains(Filter, StringComparison.OrdinalIgnoreCase)).GetValueOrDefault() ||
                           (x.ViewModel.VehicleVin?.Contains(Filter, StringComparison.OrdinalIgnoreCase)).GetValueOrDefault() ||
                           (x.ViewModel.VehicleYear?.Contains(Filter, StringComparison.OrdinalIgnoreCase)).GetValueOrDefault() ||
                           (x.ViewModel.VehicleJobNumber?.Contains(Filter, StringComparison.OrdinalIgnoreCase)).GetValueOrDefault() ||
                           (x.ViewModel.VehicleStock?.Contains(Filter, StringComparison.OrdinalIgnoreCase)).GetValueOrDefault() ||
                           (x.ViewModel.FormattedVehicleName?.Contains(Filter, StringComparison.OrdinalIgnoreCase)).GetValueOrDefault() ||
                           (x.ViewModel.PrimaryContactLastName?.Contains(Filter, StringComparison.OrdinalIgnoreCase)).GetValueOrDefault() ||
                           (x.ViewModel.PrimaryContactFirstName?.Contains(Filter, StringComparison.OrdinalIgnoreCase)).GetValueOrDefault());

                    return isMatch;
                },
                signalReset: this.WhenAnyValue(vm => vm.Filter));

            // Until the filtered view first reports a count change, this property holds the
            // default of 0.
            _estimateCount = FilteredEstimates.CountChanged.ToProperty(this, vm => vm.EstimateCount);

            // Projects the ticked rows back to their plain summaries. It relies on the change
            // tracking enabled below to notice when an item's IsSelected flips.
            SelectedEstimates = Estimates.CreateDerivedCollection(x => x.ViewModel,
                filter: x => x.IsSelected,
                signalReset: this.WhenAnyValue(vm => vm.Estimates.ItemChanged)
            );

            Estimates.ChangeTrackingEnabled = true; //Enables selecting/deselecting items by changing the view model property
        }

        protected override void RegisterObservables()
        {
            LoadCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                try
                {
                    IsLoading = true;
                    // Offset 0 always fetches the first page, so the same command serves both the
                    // initial load and a refresh.
                    var estimatesData = await ValroNixRepository.Current.LoadEstimatesForListAsync(0, PageSize, true, CancellationToken);

                    // A null result leaves the current list untouched and reports false.
                    if (estimatesData == null)
                        return false;

                    // Clear and AddRange are batched so observers, including both derived views,
                    // see one reset instead of one change per item. Rows are ordered newest first
                    // by Id, and all start unselected.
                    using (Estimates.SuppressChangeNotifications())
                    {
                        Estimates.Clear();
                        Estimates.AddRange(estimatesData.OrderByDescending(x => x.Id).Select(e => new SelectableViewModel<EstimateListSummary>(e, false)));
                    }

                    // Re-arms paging after a refresh, so a later load-more can fetch again.
                    NextPageLoaded = false;

                    return true;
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
                    IsLoading = true;
                    // Prevents overlapping page requests and stops requests once an empty page has
                    // been seen.
                    if (IsLoadingMore || NextPageLoaded)
                        return;

                    IsLoadingMore = true;

                    // The current row count serves as the offset: after a first page of 10, the
                    // next request starts at row 10.
                    var estimatesData = await ValroNixRepository.Current.LoadEstimatesForListAsync(Estimates.Count, PageSize, true, CancellationToken);

                    if (estimatesData != null && estimatesData.Any())
                    {
                        AppendEstimatesAsync(estimatesData);
                    }
                    else //No more
                    {
                        NextPageLoaded = true;
                    }

                    IsLoadingMore = false;
                }
                catch (Exception)
                {
                    // Any failure is swallowed here, and the busy flag is cleared so a later call
                    // can retry.
                    IsLoadingMore = false;
                }
                finally
                {
                    IsLoading = false;
                }
            });

            //Go to verification screen
            NavigateToVerificationCommand = ReactiveCommand.CreateAsyncTask(this.WhenAnyObservable(x => x.SelectedEstimates.CountChanged).Select(count => TechAccount != null && count > 0),
                _ => Task.FromResult(System.Reactive.Unit.Default));
        }



        /// <summary>
        /// Adds a fetched page to the end of Estimates as unselected rows, in the order given and
        /// without re-sorting. It runs synchronously, batched under suppressed notifications.
        /// </summary>
        protected void AppendEstimatesAsync(IEnumerable<EstimateListSummary> estimates)
        {
            using (Estimates.SuppressChangeNotifications())
            {
                Estimates.AddRange(estimates.Select(e => new SelectableViewModel<EstimateListSummary>(e, false)));
            }
        }
    }
}
