/*
 * Holds the summary of one quote as a reactive view model. Its backed properties raise change
 * notifications only when a value actually differs. Initialize supplies a blank PrimaryContact and
 * an empty Estimates list. RegisterObservables builds three commands that each emit the current
 * QuoteId, plus two read-only formatted strings: TotalPriceFormatted follows TotalPrice, and
 * VehicleDisplayInformationFormatted follows VehicleDisplay and VehicleCount. The commands and
 * both formatted strings exist only after RegisterObservables has run.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using EightBot.BigBang.ViewModel;
using ValroNix.MobileCore.Validators.Quotes;
using ValroNix.MobileCore.ViewModels.Contacts;
using ValroNix.MobileCore.ViewModels.Estimates;
using ReactiveUI;

namespace ValroNix.MobileCore.ViewModels.Quotes
{
    public class QuoteSummary : ViewModelBase<QuoteSummary>
    {
        /// <summary>
        /// Created along with the view model, so Validator returns this one instance from
        /// construction onward.
        /// </summary>
        readonly QuoteSummaryValidator quoteSummaryValidator = new QuoteSummaryValidator();

        #region Fields

        private int _quoteId;
        private ObservableAsPropertyHelper<string> _title;
        private int _number;
        private string _name;
        private string _vehicleDisplay;
        private IList<string> _vehicleDisplays;
        private int _primaryContactId;
        private Contact _primaryContact;
        private bool _isInvoiced;
        private double? _perVehiclePrice;
        private double? _totalPrice;
        private ObservableAsPropertyHelper<string> _totalPriceFormatted;
        private int _vehicleCount;
        private DateTimeOffset? _createdDate;
        private ObservableAsPropertyHelper<string> _vehicleDisplayInformationFormatted;
        #endregion

        #region Properties

        public int QuoteId
        {
            get { return _quoteId; }
            set { this.RaiseAndSetIfChanged(ref _quoteId, value); }
        }

        /// <summary>
        /// The null-conditional read means a null helper or a null helper value both yield an empty
        /// string instead of throwing.
        /// </summary>
        public override string Title
        {
            get { return _title?.Value ?? string.Empty; }
        }

        public override FluentValidation.AbstractValidator<QuoteSummary> Validator
        {
            get { return this.quoteSummaryValidator; }
        }

        public int Number
        {
            get { return _number; }
            set { this.RaiseAndSetIfChanged(ref _number, value); }
        }

        public string Name
        {
            get { return _name; }
            set { this.RaiseAndSetIfChanged(ref _name, value); }
        }

        public string VehicleDisplay
        {
            get { return _vehicleDisplay; }
            set { this.RaiseAndSetIfChanged(ref _vehicleDisplay, value); }
        }

        public IList<string> VehicleDisplays
        {
            get { return _vehicleDisplays; }
            set { this.RaiseAndSetIfChanged(ref _vehicleDisplays, value); }
        }

        public int PrimaryContactId
        {
            get { return _primaryContactId; }
            set { this.RaiseAndSetIfChanged(ref _primaryContactId, value); }
        }

        public Contact PrimaryContact
        {
            get { return _primaryContact; }
            set { this.RaiseAndSetIfChanged(ref _primaryContact, value); }
        }

        public bool IsInvoiced
        {
            get { return _isInvoiced; }
            set { this.RaiseAndSetIfChanged(ref _isInvoiced, value); }
        }

        public double? PerVehiclePrice
        {
            get { return _perVehiclePrice; }
            set { this.RaiseAndSetIfChanged(ref _perVehiclePrice, value); }
        }

        public double? TotalPrice
        {
            get { return _totalPrice; }
            set { this.RaiseAndSetIfChanged(ref _totalPrice, value); }
        }

        /// <summary>
        /// This reads the helper directly, so it requires RegisterObservables to have assigned
        /// _totalPriceFormatted.
        /// </summary>
        public string TotalPriceFormatted => _totalPriceFormatted.Value;

        public int VehicleCount
        {
            get { return _vehicleCount; }
            set { this.RaiseAndSetIfChanged(ref _vehicleCount, value); }
        }

        public DateTimeOffset? CreatedDate
        {
            get { return _createdDate; }
            set { this.RaiseAndSetIfChanged(ref _createdDate, value); }
        }

        /// <summary>
        /// The coalescing covers only a null value from the helper, not a null helper, so
        /// RegisterObservables must still have run.
        /// </summary>
        public string VehicleDisplayInformationFormatted => _vehicleDisplayInformationFormatted.Value ?? string.Empty;

        #endregion

        public ReactiveList<Estimate> Estimates { get; private set; }
        /// <summary>
        /// Each command ignores its parameter and emits QuoteId as read at execution time.
        /// </summary>
        public ReactiveCommand<int> AcceptCommand { get; private set; }
        public ReactiveCommand<int> DeleteCommand { get; private set; }
        public ReactiveCommand<int> ViewQuoteCommand { get; private set; }

        protected override void Initialize()
        {
            base.Initialize();

            // Set through the property, so a change notification is raised and bindings start with
            // a non-null contact until another one is assigned.
            PrimaryContact = new Contact();

            Estimates = new ReactiveList<Estimate>();
        }

        protected override void RegisterObservables()
        {
            AcceptCommand = ReactiveCommand.CreateAsyncTask<int>(async _ =>
            {
                return await System.Threading.Tasks.Task.FromResult(QuoteId);
            });

            DeleteCommand = ReactiveCommand.CreateAsyncTask<int>(async _ =>
            {
                return await System.Threading.Tasks.Task.FromResult(QuoteId);
            });

            ViewQuoteCommand = ReactiveCommand.CreateAsyncTask<int>(async _ =>
            {
                return await System.Threading.Tasks.Task.FromResult(QuoteId);
            });

            // A null TotalPrice is formatted as zero. The "C" specifier uses the current culture,
            // so 1234.5 gives "$1,234.50" under en-US.
            this.WhenAnyValue(vm => vm.TotalPrice,
                              totalPrice => string.Format("{0:C}", totalPrice ?? 0d))
                .ToProperty(this, vm => vm.TotalPriceFormatted, out _totalPriceFormatted);

            this.WhenAnyValue(x => x.VehicleDisplay, x => x.VehicleCount,
                              (vehicleDisplay, vehicleCount) =>
                              {
                                  // A zero count takes priority over any VehicleDisplay text.
                                  if (vehicleCount == 0)
                                      return "No Vehicles Selected";

                                  // This interpolates the VehicleDisplay property rather than the
                                  // lambda argument. A count of 3 with display "Van" gives
                                  // "Multiple Vehicles (Van)".
                                  if (vehicleCount > 1)
                                      return $"Multiple Vehicles ({VehicleDisplay})";

                                  // Reached for a count of exactly 1 or any negative count. Null
                                  // or empty display text gives the fallback message instead.
                                  return !string.IsNullOrEmpty(vehicleDisplay) ? vehicleDisplay : "Unknown Vehicles Selected";
                              })
                     .ToProperty(this, x => x.VehicleDisplayInformationFormatted, out _vehicleDisplayInformationFormatted);
        }
    }
}
