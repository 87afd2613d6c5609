/*
 * Lets the user pick estimates from a grouped, searchable list. Loaded estimates fill
 * AllEstimates, and two derived collections track it: FilteredEstimates, which the search text
 * narrows, and SelectedEstimates, which follows each item's IsSelected flag. Every change to the
 * filtered set rebuilds VisibleEstimates as date-titled groups. Every change to the selection
 * rewrites SelectedEstimateIds. Those ids come in through the constructor and are re-applied after
 * each load, so the selection survives reloads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using EightBot.BigBang.Extensions;
using EightBot.BigBang.ViewModel;
using FluentValidation;
using ValroNix.MobileCore.ViewModels.Estimates;
using ValroNix.MobileCore.Values;
using ReactiveUI;
using Strings = ValroNix.MobileCore.Values.Strings;

namespace ValroNix.MobileCore.ViewModels.Quotes
{
    public class EstimateSelectList : ViewModelBase<EstimateSelectList>
    {
        private int? _quoteId;
        private string _searchBarFilter;
        private string _mostRecentScannedVin;
        private bool _initialLoadComplete;
        private Estimate _selectedEstimate;

       
		public int? QuoteId
        {
            get { return _quoteId; }
            set { this.RaiseAndSetIfChanged(ref _quoteId, value); }
        }
		
        public string SearchBarFilter
        {
            get { return _searchBarFilter; }
            set { this.RaiseAndSetIfChanged(ref _searchBarFilter, value); }
        }

        public string MostRecentScannedVin
        {
            get { return _mostRecentScannedVin; }
            set { this.RaiseAndSetIfChanged(ref _mostRecentScannedVin, value); }
        }

        public bool InitialLoadComplete
        {
            get { return _initialLoadComplete; }
            set { this.RaiseAndSetIfChanged(ref _initialLoadComplete, value); }
        }

        public ReactiveList<SelectableEstimate> AllEstimates { get; private set; }
		
        public ReactiveList<GroupedViewModelBase<SelectableEstimate>> VisibleEstimates { get; private set; }

        public IReactiveDerivedList<SelectableEstimate> FilteredEstimates { get; private set; }

        public IReactiveDerivedList<Estimate> SelectedEstimates { get; private set; }

        public ReactiveList<int> SelectedEstimateIds { get; private set; }

        public Estimate SelectedEstimate
        {
            get { return _selectedEstimate; }
            set { this.RaiseAndSetIfChanged(ref _selectedEstimate, value); }
        }

        public override string Title
        {
            get { return "Select Estimate"; }
        }

        public override AbstractValidator<EstimateSelectList> Validator
        {
            get { return null; }
        }

        public ReactiveCommand<Unit> LoadEstimatesCommand { get; private set; }

        public ReactiveCommand<Unit> FilterCommand { get; private set; }

        public ReactiveCommand<Unit> NavigateBackCommand { get; private set; }

        public ReactiveCommand<Unit> FilterEstimatesCommand { get; private set; }

        public ReactiveCommand<Unit> DoneCommand { get; private set; }

        /// <summary>
        /// SelectedEstimateIds must already exist when this body runs, because AddRange is called
        /// on it directly. It is created in Initialize.
        /// </summary>
        public EstimateSelectList(List<int> estimateIds)
        {
            SelectedEstimateIds.AddRange(estimateIds);
        }

        protected override void Initialize()
        {
            InitialLoadComplete = false;
            AllEstimates = new ReactiveList<SelectableEstimate>();
            // Change tracking lets item property changes reach derived collections. Without it,
            // toggling IsSelected on an item would not update SelectedEstimates.
            AllEstimates.ChangeTrackingEnabled = true;
            SelectedEstimateIds = new ReactiveList<int>();
            VisibleEstimates = new ReactiveList<GroupedViewModelBase<SelectableEstimate>>();
        }

        protected override void RegisterObservables()
        {
            // An empty or whitespace search text keeps every item. Otherwise an item is kept when
            // any of the checked text fields contains the text, ignoring case; null fields are
            // skipped. Passing the SearchBarFilter observable as the last argument re-runs the
            // predicate over all items each time the text changes. For example, "civ" keeps an
            // item whose Model is "Civic".
            FilteredEstimates = AllEstimates.CreateDerivedCollection(x => x, x =>
            {
                if (string.IsNullOrWhiteSpace(SearchBarFilter))
                {
                    return true;
                }

                if(x.Estimate.Make != null && x.Estimate.Make.Contains(SearchBarFilter, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }

                if(x.Estimate.Model != null && x.Estimate.Model.Contains(SearchBarFilter, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }

                if(x.Estimate.Vin != null && x.Estimate.Vin.Contains(SearchBarFilter, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }

                if(x.Estimate.Year != null && x.Estimate.Year.Contains(SearchBarFilter, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }

                if(x.Estimate.VehicleDescriptionFormatted != null && x.Estimate.VehicleDescriptionFormatted.Contains(SearchBarFilter, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }

                if(x.Estimate.PrimaryContactLastName != null && x.Estimate.PrimaryContactLastName.Contains(SearchBarFilter, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }

                if(x.Estimate.Title != null && x.Estimate.Title.Contains(SearchBarFilter, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }

                return false;
            }, null, this.WhenAnyValue(vm => vm.SearchBarFilter));

            // Projects only the selected wrappers down to their Estimate. Membership changes as
            // IsSelected flips on items in AllEstimates.
            SelectedEstimates = AllEstimates.CreateDerivedCollection(x => x.Estimate, x => x.IsSelected);

            // The groups are rebuilt from scratch on each change rather than patched.
            // OrderByDescending puts dated estimates newest first, and null dates sort lowest, so
            // they come last. Because of that order, groups are added newest first and the no-date
            // group is added last.
            this.WhenAnyObservable(x => x.FilteredEstimates.Changed).Subscribe(_ =>
            {
                this.VisibleEstimates.Clear();

                var ordered = this.FilteredEstimates.OrderByDescending(e => e.Estimate.CreatedDate);

                foreach(var estimate in ordered)
                {
                    if(!estimate.Estimate.CreatedDate.HasValue)
                    {
                        // The group is created on first use and then found again by its title,
                        // compared without regard to case.
                        if(!this.VisibleEstimates.Any(oe => oe.GroupTitle.Equals(Strings.EstimateList_NODATE, StringComparison.OrdinalIgnoreCase)))
                        {
                            this.VisibleEstimates.Add(new GroupedViewModelBase<SelectableEstimate> { GroupTitle = Strings.EstimateList_NODATE });
                        }

                        this.VisibleEstimates.First(oe => oe.GroupTitle.Equals(Strings.EstimateList_NODATE, StringComparison.OrdinalIgnoreCase))
                            .Items.Add(estimate);
                    }
                    else
                    {
                        // Estimates are grouped by local calendar day. The "D" long-date pattern
                        // depends on the current culture, so two estimates created at different
                        // times on the same local day share one group title.
                        var groupDate = estimate.Estimate.CreatedDate.Value.ToLocalTime();
                        var formattedDate = groupDate.LocalDateTime.ToString("D");
                        if(!this.VisibleEstimates.Any(oe => oe.GroupTitle.Equals(formattedDate, StringComparison.OrdinalIgnoreCase)))
                        {
                            this.VisibleEstimates.Add(new GroupedViewModelBase<SelectableEstimate> { GroupTitle = formattedDate });
                        }

                        this.VisibleEstimates.First(oe => oe.GroupTitle.Equals(formattedDate, StringComparison.OrdinalIgnoreCase))
                            .Items.Add(estimate);
                    }
                }
            });

            // InitialLoadComplete is set in the finally block, so it becomes true even when
            // loading or updating throws. IsLoading is reset there as well.
            LoadEstimatesCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                try
                {
                    IsLoading = true;
                    var cancellationToken = new System.Threading.CancellationTokenSource();

                    var estimates = await ValroNixRepository.Current.LoadOwnedEstimatesAsync(cancellationToken.Token);

                    await UpdateEstimatesAsync(estimates);
                }
                finally
                {
                    InitialLoadComplete = true;
                    IsLoading = false;
                }
            });

            FilterCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                return await Task.FromResult(Unit.Default);
            });

            // Completing selection only triggers NavigateBackCommand. NavigateBackCommand is
            // looked up when this command runs, so assigning it after this point is fine.
            DoneCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                NavigateBackCommand.Execute(null);

                return await Task.FromResult(Unit.Default);
            });

            NavigateBackCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                return await Task.FromResult(Unit.Default);
            });

            // Keeps SelectedEstimateIds mirroring the current selection, in AllEstimates order.
            // The next load uses these ids to restore selections.
            this.WhenAnyObservable(x => x.SelectedEstimates.Changed).Subscribe(_ =>
            {
                SelectedEstimateIds.Clear();
                SelectedEstimateIds.AddRange(SelectedEstimates.Select(e => e.EstimateId).ToList());
            });

        }

        /// <summary>
        /// Replaces the contents of AllEstimates on the main-thread scheduler. Notifications are
        /// held back until the using block ends after the await, so the clear and the refill reach
        /// subscribers together instead of as one event per item.
        /// </summary>
        private async Task UpdateEstimatesAsync(IEnumerable<Estimate> estimates)
        {
            using (AllEstimates.SuppressChangeNotifications())
            {
                await Observable.Start(() =>
                {
                    AllEstimates.Clear();
                    // Estimates that have an invoice are left out entirely, so they cannot be
                    // shown or selected.
                    AllEstimates.AddRange(estimates.Where(x => !x.HasInvoice).Select(e => new SelectableEstimate { Estimate = e }));                    
                
                    if (SelectedEstimateIds != null && SelectedEstimateIds.Any())
                    {
                        // The matches are collected with ToList before any flag is set. That way
                        // the loop works from a fixed set, even if setting IsSelected leads to
                        // SelectedEstimateIds being rebuilt.
                        foreach (var thisSelectedEstimate in AllEstimates.Where(e => SelectedEstimateIds.Contains(e.Estimate.EstimateId)).ToList())
                        {
                            thisSelectedEstimate.IsSelected = true;
                        }
                    }
                }, RxApp.MainThreadScheduler);
            }
        }
    }
}
