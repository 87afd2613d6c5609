/*
 * A view model that fetches an estimate's report as raw bytes by id from the repository and
 * exposes it with loading, loaded and not-found flags. Loading runs only when LoadEstimateReport
 * is executed, and the constructor does not start it. Once a load has finished, changing
 * IncludePhotos fetches the report again. Printing is enabled only after a load and passes through
 * to NavigateToPrintCommand.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using ReactiveUI;
using EightBot.BigBang.ViewModel;
using ValroNix.MobileCore.Services;
using FluentValidation;
using ValroNix.Models;
using Plugin.Share;
using ValroNix.API.Client;

namespace ValroNix.MobileCore.ViewModels.Estimates
{
    public class ViewEstimateReport : ViewModelBase<ViewEstimateReport>
    {
        private int _estimateId;

        public int EstimateId
        {
            get { return _estimateId; }
            set { this.RaiseAndSetIfChanged(ref _estimateId, value); }
        }

        private byte[] _estimateReport;

        public byte[] EstimateReport
        {
            get { return _estimateReport; }
            set { this.RaiseAndSetIfChanged(ref _estimateReport, value); }
        }

        private bool _noEstimateReportFound;

        public bool NoEstimateReportFound
        {
            get { return _noEstimateReportFound; }
            set { this.RaiseAndSetIfChanged(ref _noEstimateReportFound, value); }
        }

        public override string Title
        {
            get
            {
                return "Estimate Report";
            }
        }

        public override AbstractValidator<ViewEstimateReport> Validator
        {
            get
            {
                return null;
            }
        }

        public ReactiveCommand<Unit> LoadEstimateReport { get; private set; }

        public ReactiveCommand<Unit> PrintCommand { get; private set; }

        public ReactiveCommand<Unit> AddSignatureCommand { get; private set; }

        public ReactiveCommand<Unit> NavigateToPrintCommand { get; private set; }

        private bool _hasLoaded;

        public bool HasLoaded
        {
            get { return _hasLoaded; }
            set { this.RaiseAndSetIfChanged(ref _hasLoaded, value); }
        }

        private bool _includePhotos;

        public bool IncludePhotos
        {
            get { return _includePhotos; }
            set { this.RaiseAndSetIfChanged(ref _includePhotos, value); }
        }

        /// <summary>
        /// Only stores the id; the report stays null until LoadEstimateReport runs.
        /// </summary>
        public ViewEstimateReport(int estimateId)
        {
            this.EstimateId = estimateId;
        }

        protected override void RegisterObservables()
        {
            this.LoadEstimateReport = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                try
                {
                    this.IsLoading = true;
                    
                    var report = await ValroNixRepository.Current.GetEstimateReport(this.EstimateId, this.IncludePhotos);

                    // A null result sets the not-found flag before EstimateReport changes, so both
                    // are up to date once the report notification fires.
                    this.NoEstimateReportFound = report == null;

                    this.EstimateReport = report;
                }
                finally
                {
                    // Runs on success and on failure, so a failed fetch still counts as loaded and
                    // enables PrintCommand; the exception itself is not caught here.
                    this.HasLoaded = true;
                    this.IsLoading = false;
                }
            });

            // NavigateToPrintCommand is read when this runs, not when it is built, so assigning it
            // further down still works.
            this.PrintCommand = ReactiveCommand.CreateAsyncTask(this.WhenAnyValue(x => x.HasLoaded), async _ => 
            {
                return await this.NavigateToPrintCommand.ExecuteAsync();
            });

            this.AddSignatureCommand = ReactiveCommand.CreateAsyncTask(async _ => 
            {
                // Awaiting Observable.Return gives its one value, Unit.Default, right away.
                return await Observable.Return(Unit.Default);
            });

            this.NavigateToPrintCommand = ReactiveCommand.CreateAsyncTask(async _ => 
            {
                return await Observable.Return(Unit.Default);
            });

            // WhenAnyValue also emits the starting value, but the HasLoaded filter drops changes
            // made before the first load. The throttle waits for 0.5 s of no changes, so toggling
            // twice within that time reloads once, with the final value.
            this.WhenAnyValue(x => x.IncludePhotos)
                .Throttle(TimeSpan.FromSeconds(.5))
                .ObserveOn(RxApp.MainThreadScheduler)
                .Where(x => this.HasLoaded)
                .Subscribe(_ => this.LoadEstimateReport.Execute(null));
        }
    }
}
