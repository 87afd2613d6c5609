/*
 * Drives a screen that fetches and shows one quote's report as raw bytes. LoadCommand asks
 * ValroNixRepository for the report, passing IncludePhotos. It records whether a report came back
 * in NoQuoteReportFound, QuoteReportHasLoaded and QuoteReport. QuoteReportHasLoaded then gates
 * PrintCommand and the reload that follows an IncludePhotos change, so neither can run until a
 * load has returned a report. The navigation commands do no work of their own beyond emitting
 * Unit.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using EightBot.BigBang.ViewModel;
using ValroNix.API.Client.Exceptions;
using ValroNix.MobileCore.Extensions;
using ValroNix.MobileCore.Values;
using ReactiveUI;
using FluentValidation;
using System.Reactive.Threading.Tasks;
using EightBot.BigBang.Extensions;

namespace ValroNix.MobileCore.ViewModels.Quotes
{
    public class PreviewQuote : ViewModelBase<PreviewQuote>
    {
        byte[] _quoteReport;
        bool _noQuoteReportFound;
        bool _quoteReportHasLoaded;
        int? _quoteId;
        bool _includePhotos;

        public override string Title
        {
            get { return "Preview Quote"; }
        }

        public override AbstractValidator<PreviewQuote> Validator
        {
            get { return null; }
        }

        public byte[] QuoteReport
        {
            get
            {
                return _quoteReport;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _quoteReport, value);
            }
        }

        public bool NoQuoteReportFound
        {
            get
            {
                return _noQuoteReportFound;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _noQuoteReportFound, value);
            }
        }

        public bool QuoteReportHasLoaded
        {
            get
            {
                return _quoteReportHasLoaded;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _quoteReportHasLoaded, value);
            }
        }

        public int? QuoteId
        {
            get
            {
                return _quoteId;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _quoteId, value);
            }
        }

        public bool IncludePhotos
        {
            get
            {
                return _includePhotos;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _includePhotos, value);
            }
        }

        public ReactiveCommand<Unit> LoadCommand { get; private set; }

        public ReactiveCommand<Unit> NavigateBackCommand { get; private set; }

        public ReactiveCommand<Unit> PrintCommand { get; private set; }

        public ReactiveCommand<Unit> NavigateToPrintCommand { get; private set; }

        public PreviewQuote ()
        {
        }

        /// <summary>
        /// Chains to the parameterless constructor first; a null quoteId leaves LoadCommand with
        /// nothing to do.
        /// </summary>
        public PreviewQuote(int? quoteId)
            : this ()
        {
            QuoteId = quoteId;
        }

        /// <summary>
        /// Builds every command and the photo-toggle reload. The IncludePhotos pipeline is
        /// throttled by 0.5 s, so several quick toggles end in one LoadCommand run. It then moves
        /// to RxApp.MainThreadScheduler and drops changes made before a report has loaded,
        /// including the initial value that WhenAnyValue emits.
        /// </summary>
        protected override void RegisterObservables ()
        {
            LoadCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                // Without a QuoteId the command completes at once and leaves every report property
                // untouched.
                if(QuoteId.HasValue)
                {
                    // The finally block resets IsLoading even when the repository call throws, so
                    // a failed load does not leave the busy state on.
                    try
                    {
                        IsLoading = true;

                        var quoteReport = await ValroNixRepository.Current.GetQuoteReport(QuoteId.Value, IncludePhotos);

                        // A null result counts as not found. A missing report sets
                        // NoQuoteReportFound true, QuoteReportHasLoaded false and QuoteReport
                        // null, which also disables PrintCommand and stops later photo toggles
                        // from reloading.
                        NoQuoteReportFound = quoteReport == null;
                        QuoteReportHasLoaded = !NoQuoteReportFound;
                        QuoteReport = quoteReport;
                    }
                    finally
                    {
                        IsLoading = false;
                    }
                }
            });

            // Authentication failures from the load go through CatchAndThrowUserError with the
            // authentication strings; other exception types are not handled here.
            LoadCommand.CatchAndThrowUserError<Unit, AuthenticationException> (
                Strings.Exception_AuthenticationFailureTitle,
                Strings.Exception_AuthenticationFailure);

            // Emits Unit immediately without touching any state.
            NavigateBackCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                return await Task.FromResult(Unit.Default);
            });

            // Enabled only while QuoteReportHasLoaded is true. NavigateToPrintCommand is assigned
            // below; this works because the lambda reads that property when it executes, not when
            // it is created.
            PrintCommand = ReactiveCommand.CreateAsyncTask(
                this.WhenAnyValue(x => x.QuoteReportHasLoaded),
                async _ =>
                {
                    return await NavigateToPrintCommand.ExecuteAsync();
                });

            // Emits a single Unit and does nothing else; PrintCommand returns whatever this
            // command yields.
            NavigateToPrintCommand = ReactiveCommand.CreateAsyncTask(async _ =>
                {
                    return await Observable.Return(Unit.Default);
                });

            // When IncludePhotos changes, re-load the report with photos or without them.
            this.WhenAnyValue(x => x.IncludePhotos)
                .Throttle(TimeSpan.FromSeconds(0.5))
                .ObserveOn(RxApp.MainThreadScheduler)
                .Where(x => QuoteReportHasLoaded)
                .Subscribe(_ => LoadCommand.Execute(null));
        }
    }
}
