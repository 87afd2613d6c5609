/*
 * Lists the estimates of one quote so the user can pick one, then signals where to go next.
 * LoadCommand fetches the estimates for QuoteId from the repository and replaces Estimates with
 * unselected SelectableEstimate wrappers. EstimateCount follows the list's count changes. Firing
 * an item's SelectCommand recounts the selected items and executes NavigateToCommissionListCommand
 * with that estimate's id. That command, NextCommand and NavigateBackCommand only emit a value, so
 * any navigation is left to their subscribers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using EightBot.BigBang;
using EightBot.BigBang.ViewModel;
using FluentValidation;
using ValroNix.MobileCore.ViewModels.Estimates;
using ReactiveUI;

namespace ValroNix.MobileCore.ViewModels.Invoicing
{
    public class SelectEstimateList : ViewModelBase<SelectEstimateList>
    {
        public int _quoteId;
        private bool _nextEnabled;
        private int _selectedEstimateCount;
        private ObservableAsPropertyHelper<int> _estimateCount;

        public int QuoteId
        {
            get { return _quoteId; }
            set
            {
                this.RaiseAndSetIfChanged(ref _quoteId, value);
            }
        }

        public bool NextEnabled
        {
            get { return _nextEnabled; }
            set { this.RaiseAndSetIfChanged(ref _nextEnabled, value); }
        }

        public int SelectedEstimateCount
        {
            get { return _selectedEstimateCount; }
            set { this.RaiseAndSetIfChanged(ref _selectedEstimateCount, value); }
        }

        public ReactiveList<SelectableEstimate> Estimates { get; private set; }

        public override string Title
        {
            get { return "Select Estimate"; }
        }

        public override AbstractValidator<SelectEstimateList> Validator
        {
            get { return null; }
        }

        public int EstimateCount
        {
            get { return _estimateCount.Value; }
        }

        public ReactiveCommand<bool> LoadCommand { get; private set; }

        public ReactiveCommand<Unit> NextCommand { get; private set; }

        public ReactiveCommand<Unit> NavigateBackCommand { get; private set; }

        public ReactiveCommand<int> NavigateToCommissionListCommand { get; private set; }

        public SelectEstimateList(int quoteId)
        {
            QuoteId = quoteId;
        }

        protected override void Initialize()
        {
            Estimates = new ReactiveList<SelectableEstimate>();
        }

        protected override void RegisterObservables()
        {
            // The command's result is false when the repository returns null and true once the
            // list has been replaced.
            LoadCommand = ReactiveCommand.CreateAsyncTask(async _ => await LoadAsync());
            // Both commands just produce Unit; their effect depends entirely on who subscribes.
            NextCommand = ReactiveCommand.CreateAsyncTask(async _ => await Observable.Return(Unit.Default));
            NavigateBackCommand = ReactiveCommand.CreateAsyncTask(async _ => await Observable.Return(Unit.Default));

            // The parameter is passed through as the result, so it must be a boxed int or the cast
            // throws.
            NavigateToCommissionListCommand = ReactiveCommand.CreateAsyncTask(async estimateId => await Observable.Return((int)estimateId));

            // WhenAnyObservable follows the Estimates property itself, so counting would continue
            // if a new list were assigned.
            this.WhenAnyObservable(vm => vm.Estimates.CountChanged).ToProperty(this, vm => vm.EstimateCount,
                out _estimateCount);
        }

        private async Task<bool> LoadAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            try
            {
                // IsLoading is cleared in the finally block even when the repository call throws
                // or is cancelled.
                IsLoading = true;
                var estimates = await ValroNixRepository.Current.LoadEstimatesByQuote(QuoteId, cancellationToken);

                // A null result leaves the current list and selection untouched.
                if (estimates == null)
                {
                    return false;
                }

                SetEstimates(estimates);

                return true;
            }
            finally
            {
                IsLoading = false;
            }
        }

        private void SetEstimates(IEnumerable<Estimate> estimates)
        {
            // Suppression turns the clear and add into a single reset notification rather than one
            // per item.
            using (Estimates.SuppressChangeNotifications())
            {
                Estimates.Clear();
                Estimates.AddRange(estimates.Select(x => new SelectableEstimate
                {
                    Estimate = x,
                    IsSelected = false
                }));

                // Every item starts unselected, so this sets SelectedEstimateCount to 0.
                UpdateSelectedEstimateCount();

                // Subscribes to each item's SelectCommand, and a selection then updates the count
                // and navigates with that item's estimate id.
                Observable.Merge(Estimates.Select(x => x.SelectCommand)).Subscribe(x =>
                {
                    UpdateSelectedEstimateCount();
                    NavigateToCommissionListCommand.Execute(x.Estimate.EstimateId);
                });
            }
        }

        private void UpdateSelectedEstimateCount()
        {
            // With three items of which two are selected, the sum is 2.
            SelectedEstimateCount = Estimates.Sum(x => x.IsSelected ? 1 : 0);
        }
    }
}
