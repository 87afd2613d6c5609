/*
 * Shows one payable's PDF report and lets the user pay it in full or print it. LoadPayableReport
 * fetches the report bytes from the payable's PdfUrl. PayInFullCommand asks the repository to mark
 * the payable's invoice as paid. Both toggle IsLoading around the call and set HasLoaded when
 * done, even on failure. PrintCommand can run only once HasLoaded is true, and it just forwards to
 * NavigateToPrintCommand, whose subscribers do the printing.
 */
using System;
using ValroNix.MobileCore.Values;
using ValroNix.MobileCore.Extensions;
using EightBot.BigBang.ViewModel;
using EightBot.BigBang.Extensions;
using ReactiveUI;
using System.Threading.Tasks;
using FluentValidation;
using ValroNix.MobileCore.ViewModels.Accounting;
using Humanizer;
using System.Reactive;
using System.Reactive.Linq;

namespace ValroNix.MobileCore.ViewModels.Invoicing
{
    public class ViewPayable : ViewModelBase<ViewPayable>
    {
        private byte[] _payableReport;
        private bool _noPayableReportFound;
        private bool _isPaid;
        private Payable _payable;
        private bool _hasLoaded;

        public byte[] PayableReport
        {
            get => _payableReport;
            set => this.RaiseAndSetIfChanged(ref _payableReport, value);
        }

        public bool NoPayableReportFound
        {
            get => _noPayableReportFound;
            set => this.RaiseAndSetIfChanged(ref _noPayableReportFound, value);
        }

        public bool IsPaid
        {
            get => _isPaid;
            set => this.RaiseAndSetIfChanged(ref _isPaid, value);
        }

        public Payable Payable
        {
            get => _payable;
            set => this.RaiseAndSetIfChanged(ref _payable, value);
        }

        public override string Title => "Payable Report";

        public override AbstractValidator<ViewPayable> Validator => null;

        public ReactiveCommand<Unit> LoadPayableReport { get; private set; }

        public ReactiveCommand<Unit> PrintCommand { get; private set; }
        
        public ReactiveCommand<Unit> NavigateToPrintCommand { get; private set; }

        public ReactiveCommand<Unit> PayInFullCommand { get; private set; }

        public bool HasLoaded
        {
            get => _hasLoaded;
            set => this.RaiseAndSetIfChanged(ref _hasLoaded, value);
        }

        public ViewPayable(Payable payable)
        {
            Payable = payable;
        }

        protected override void RegisterObservables()
        {
            this.LoadPayableReport = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                try
                {
                    IsLoading = true;
                    var payableReport = await ValroNixRepository.Current.GetInvoicePdf(Payable.PdfUrl);
                    // A null result marks the report as missing instead of failing the command.
                    NoPayableReportFound = payableReport == null;
                    PayableReport = payableReport;
                }
                finally
                {
                    // This is set even when the fetch throws, so printing becomes available after
                    // any finished attempt.
                    HasLoaded = true;
                    IsLoading = false;
                }
            });

            this.LoadPayableReport.CatchAndThrowUserError(Strings.Alert_LoadFailed, "Failed to load payable.");

            this.PayInFullCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                try
                {
                    IsLoading = true;
                    var isPaid = await ValroNixRepository.Current.PayPayableInFull(Payable.InvoiceId);
                    IsPaid = isPaid;

                    if (!IsPaid)
                    {
                        // A false result is raised as an error, so the handler attached to this
                        // command below reports it the same way as a thrown call.
                        throw new Exception();
                    }
                }
                finally
                {
                    HasLoaded = true;
                    IsLoading = false;
                }
            });

            this.PayInFullCommand.CatchAndThrowUserError("Failed", "Failed to mark invoice as paid in full.");

            // HasLoaded gates execution, so Print stays disabled until a load or payment attempt
            // has finished.
            this.PrintCommand = ReactiveCommand.CreateAsyncTask<Unit>(this.WhenAnyValue(x => x.HasLoaded), async _ =>
                await NavigateToPrintCommand.ExecuteAsync());
            
            // This is created after PrintCommand, which works because PrintCommand's lambda reads
            // this property only when it runs.
            this.NavigateToPrintCommand = ReactiveCommand.CreateAsyncTask(_ => Task.FromResult(Unit.Default));
        }
    }
}
