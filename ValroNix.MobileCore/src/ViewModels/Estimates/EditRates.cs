/*
 * Edits the labor, PM and tax rate settings of an existing estimate, backing a screen that shows
 * the estimate, its site and a list of rate matrices to pick from. LoadCommand fetches the rate
 * matrices, the estimate details and the site, then fills the display list, and the observables
 * set up in RegisterObservables keep the selected matrix index, validity and input enabling
 * current. SaveCommand sends the edited estimate to the repository and runs NavigateBackCommand
 * only when the save returns a saved estimate. The view model keeps a single Estimate instance
 * throughout and copies loaded data into it with Remap, so bindings on it stay attached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using EightBot.BigBang.Extensions;
using EightBot.BigBang.ViewModel;
using FluentValidation;
using ValroNix.MobileCore.Extensions;
using ValroNix.MobileCore.ViewModels.Sites;
using ValroNix.MobileCore.Validators.Estimates;
using ValroNix.MobileCore.Values;
using ReactiveUI;
using Strings = ValroNix.MobileCore.Values.Strings;
using ValroNix.MobileCore.ViewModels.RateMatrix;

namespace ValroNix.MobileCore.ViewModels.Estimates
{
    public class EditRates : ViewModelBase<EditRates>
    {
        bool _isSaving;

        public bool IsSaving
        {
            get { return _isSaving; }
            set { this.RaiseAndSetIfChanged(ref _isSaving, value); }
        }

        public override string Title => Strings.EstimateRates_Title;

        public override AbstractValidator<EditRates> Validator => _validator;
        private readonly EditRatesValidator _validator = new EditRatesValidator();

        Estimate _estimate;
        public Estimate Estimate
        {
            get { return _estimate; }
            set { this.RaiseAndSetIfChanged(ref _estimate, value); }
        }

        Site _site;
        public Site Site
        {
            get { return _site; }
            set { this.RaiseAndSetIfChanged(ref _site, value); }
        }

        ObservableAsPropertyHelper<int> _selectedRateMatrixIdIndexInRateMatriciesForDisplay;
        public int SelectedRateMatrixIdIndexInRateMatriciesForDisplay
            => _selectedRateMatrixIdIndexInRateMatriciesForDisplay.Value;

        ObservableAsPropertyHelper<bool> _inputFieldsEnabled;
        public bool InputFieldsEnabled
            => _inputFieldsEnabled.Value;

        public ReactiveList<RateMatrix.RateMatrix> RateMatriciesForDisplay { get; private set; }

        public ReactiveCommand<Unit> NavigateBackCommand { get; private set; }
        public ReactiveCommand<Unit> LoadCommand { get; private set; }
        public ReactiveCommand<Unit> SaveCommand { get; private set; }

        public EditRates(int estimateId) : this(new Estimate() { EstimateId = estimateId }) { }

        public EditRates(Estimate estimate)
        {
            // Copies the given estimate into the existing Estimate instance rather than replacing
            // it, so this relies on Estimate already being non-null here.
            Estimate.Remap(estimate);
        }

        protected override void Initialize()
        {
            Estimate = new Estimate();
            RateMatriciesForDisplay = new ReactiveList<RateMatrix.RateMatrix>();
        }

        protected override void RegisterObservables()
        {
            // Recomputes the index whenever either the estimate's RateMatrixId or the list
            // changes, looking up the matrix whose RateMatrixId equals the estimate's. StartWith
            // gives CombineLatest an initial list signal, so an index is produced before the list
            // first changes.
            this.WhenAny(vm => vm.Estimate.RateMatrixId, rateMatrixId => rateMatrixId.Value)
                .CombineLatest(RateMatriciesForDisplay.Changed.Select(_ => Unit.Default).StartWith(Unit.Default),
                (rateMatrixId, rmfd) =>
                    RateMatriciesForDisplay.FindIndex(rm => rm.RateMatrixId.Equals(rateMatrixId))).ToProperty
                (this, vm => vm.SelectedRateMatrixIdIndexInRateMatriciesForDisplay, out _selectedRateMatrixIdIndexInRateMatriciesForDisplay);

            NavigateBackCommand = ReactiveCommand.CreateAsyncTask(async _ => await Task.FromResult(Unit.Default));

            LoadCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                // An estimate id of 0 means there is nothing to load, so the command finishes
                // without touching IsLoading.
                if (Estimate == null || Estimate.EstimateId == 0)
                {
                    return Unit.Default;
                }

                try
                {
                    IsLoading = true;

                    // One token is passed to all three repository calls below.
                    var cancellationTokenSource = new CancellationTokenSource();

                    // Matrices are fetched first but filtered only after the estimate is remapped,
                    // because the filter depends on Estimate.RateMatrixId.
                    var rateMatricies = await ValroNixRepository.Current.LoadRateMatriciesAsync(cancellationTokenSource.Token);

                    // Load the estimate
                    var estimateResult = await ValroNixRepository.Current.GetEstimateDetailInformationAsync(Estimate.EstimateId, cancellationTokenSource.Token, reload: false);
                    // A null result leaves the current estimate values in place.
                    if (estimateResult != null)
                    {
                        Estimate.Remap(estimateResult);
                    }

                    // Load the site
                    if (Estimate.SiteId.HasValue)
                    {
                        var site =
                            await ValroNixRepository.Current.LoadSiteAsync(
                                Estimate.SiteId.Value,
                                cancellationTokenSource.Token);

                        Site = site;
                    }

                    using (RateMatriciesForDisplay.SuppressChangeNotifications())
                    {
                        RateMatriciesForDisplay.Clear();
                        // Keeps every matrix that is not soft-deleted plus the estimate's own
                        // matrix even if it is. Example: matrices 1 (active), 2 (deleted) and 3
                        // (deleted) with RateMatrixId 2 give the list 1, 2.
                        rateMatricies = rateMatricies.Where(x => x.RateMatrixId == Estimate.RateMatrixId || !x.IsSoftDeleted).ToList();
                        RateMatriciesForDisplay.AddRange(rateMatricies);
                    }
                }
                finally
                {
                    // Runs even when a repository call throws, so a failed load does not leave
                    // IsLoading set.
                    IsLoading = false;
                }

                return Unit.Default;
            });

            SaveCommand = ReactiveCommand.CreateAsyncTask(async obj =>
                {
                    try
                    {
                        IsSaving = true;

                        var cancellationTokenSource = new CancellationTokenSource();
                        var result =
                            await ValroNixRepository.Current.SaveEstimateSettingsAsync(Estimate,
                                cancellationTokenSource.Token);
                        // Navigation back happens only for a non-null result with a positive
                        // EstimateId; otherwise the screen stays open with the edits.
                        if (result != null && result.EstimateId > 0)
                        {
                            NavigateBackCommand.Execute(null);
                        }
                    }
                    finally
                    {
                        IsSaving = false;
                    }
                });

            // Validity is re-evaluated when any of the four rate fields or IsLoading changes. It
            // is false while loading, and otherwise runs the validator against the whole view
            // model.
            this.WhenAnyValue(mr => mr.Estimate.LaborRate,
                mr => mr.Estimate.PMRate,
                mr => mr.Estimate.TaxRate,
                tl => tl.Estimate.TaxLabor,
                l => l.IsLoading,
                (lr, pmr, tr, tl, isLoading) => !isLoading && Validator.Validate(this).IsValid).ToProperty(this,
                v => v.IsValid,
                out _isValid);

            // Inputs stay enabled while no site is loaded or when the site is retail, and are
            // disabled for a non-retail site.
            this.WhenAnyValue(vm => vm.Site,
                (site) =>
                {
                    if (site == null || site.IsRetail)
                    {
                        return true;
                    }

                    return false;
                }).ToProperty(this,
                vm => vm.InputFieldsEnabled,
                out _inputFieldsEnabled);
        }
    }
}
