/*
 * Holds the editable account and rate data for the account screens as a ReactiveUI view model,
 * with each value in a backing field whose property raises change notifications. Numeric settings
 * are edited through string twins whose setters parse the text into the typed property, while
 * subscriptions made in RegisterObservables push some typed values back into their strings, build
 * two display names from the first and last name, and recompute IsValid from AccountValidator.
 * SaveRates hands this instance to the repository's SaveAccountRatesAsync and, on success, runs
 * NavigateBackCommand. The commands and the derived Name and LastNameFirstName are unset until
 * RegisterObservables has run, so they can only be used after that.
 */
using System;
using FluentValidation;
using ValroNix.MobileCore.Validators;
using ValroNix.MobileCore.Values;
using System.Reactive;
using ReactiveUI;
using System.Threading.Tasks;
using System.Threading;
using EightBot.BigBang.ViewModel;
using EightBot.BigBang.Extensions;
using System.Reactive.Linq;

namespace ValroNix.MobileCore.ViewModels
{
    /// <summary>
    /// Account view model shared by the account, rates and invoice screens. Each numeric value has
    /// a text twin bound to an entry, which is parsed into the typed property as the user types.
    /// </summary>
    public class Account : ViewModelBase<Account>
    {
        private const int defaultLateInvoiceDays = 30;

        private string _firstName;
        private string _lastName;
        private string _companyName;
        private string _emailAddress;
        private string _city;
        private string _state;
        private string _zip;
        private string _countryCode;
        private string _cellPhone;
        private string _otherPhone;
        private string _temporaryPassword;
        private string _userClassificationName;
        private string _cardType;
        private string _cardNumber;
        private string _securityCode;
        private bool _termsAndConditionsAccepted;
        private bool _taxLabor;
        private int _accountId;
        private int? _userClassificationId;
        private int? _rateMatrixId;
        private int? _ownerAccountId;
        private double? _laborRate;
        private double? _paintLaborRate;
        private double? _pmRate;
        /// <summary>
        /// _taxRate and _taxRateLabor hold fractions, so 8.5 percent is stored as 0.085, while the
        /// other rates hold the number exactly as parsed.
        /// </summary>
        private double? _taxRate;
        private double? _taxRateLabor;
        private double? _commissionPercent;
        private DateTime _expirationDate;
        private int _userId;
        private bool _isTrial;
        private string _rateMatrixField;
        /// <summary>
        /// Each numeric value from here down is paired with a string field that keeps the entry
        /// text as typed, next to the parsed typed value.
        /// </summary>
        private int _daysUntilLateInvoice;
        private string _daysUntilLateInvoiceField;
        private string _laborRateField;
        private string _pmRateField;
        private string _paintLaborRateField;
        private string _taxRateLaborField;
        private string _taxRateField;
        private double? _latitude;
        private double? _longitude;
        private int? _invoiceNumberSeed;
        private string _invoiceNumberSeedField;
        private int? _quoteNumberSeed;
        private string _quoteNumberSeedField;
        /// <summary>
        /// One validator per view model, handed out through Validator; the IsValid pipeline calls
        /// Validate on this whole object each time one of its six trigger properties changes.
        /// </summary>
        private readonly AccountValidator _accountValidator = new AccountValidator();

        #region AccountProperties

        public override AbstractValidator<Account> Validator => _accountValidator;

        public int AccountId
        {
            get { return _accountId; }
            set { this.RaiseAndSetIfChanged(ref _accountId, value); }
        }

        public int? OwnerAccountId
        {
            get { return _ownerAccountId; }
            set { this.RaiseAndSetIfChanged(ref _ownerAccountId, value); }
        }

        public int UserId
        {
            get { return _userId; }
            set { this.RaiseAndSetIfChanged(ref _userId, value); }
        }

        public bool IsTrial
        {
            get { return _isTrial; }
            set { this.RaiseAndSetIfChanged(ref _isTrial, value); }
        }

        /// <summary>
        /// A change here recomputes Name, LastNameFirstName and IsValid through the subscriptions
        /// in RegisterObservables.
        /// </summary>
        public string FirstName
        {
            get { return _firstName; }
            set { this.RaiseAndSetIfChanged(ref _firstName, value); }
        }

        /// <summary>
        /// Like FirstName, a change recomputes both derived names and IsValid.
        /// </summary>
        public string LastName
        {
            get { return _lastName; }
            set { this.RaiseAndSetIfChanged(ref _lastName, value); }
        }

        public string CompanyName
        {
            get { return _companyName; }
            set { this.RaiseAndSetIfChanged(ref _companyName, value); }
        }

        public string EmailAddress
        {
            get { return _emailAddress; }
            // Trimmed so stray spaces from the keyboard do not reach validation or the server.
            // Null stays null.
            set { this.RaiseAndSetIfChanged(ref _emailAddress, value?.Trim()); }
        }

        /// <summary>
        /// The models' name for EmailAddress.
        /// </summary>
        public string UserName
        {
            // Both accessors go through EmailAddress, so a value set here is trimmed too, but the
            // change is raised under the name EmailAddress and never under UserName.
            get { return EmailAddress; }
            set { EmailAddress = value; }
        }

        // The account's profile as the service describes it; nothing here derives from them.
        public string DisplayName { get; set; }
        /// <summary>
        /// Like DisplayName above, these auto-properties raise no change notification, so a bound
        /// view sees only the value present when it reads them.
        /// </summary>
        public string Prefix { get; set; }
        public string Suffix { get; set; }
        public string Status { get; set; }
        public string GeneralInfo { get; set; }
        public string MaskedPassword { get; set; }
        public int LanguageLCID { get; set; }
        public int DefaultIndex { get; set; }

        public string City
        {
            get { return _city; }
            set { this.RaiseAndSetIfChanged(ref _city, value); }
        }

        public string State
        {
            get { return _state; }
            set { this.RaiseAndSetIfChanged(ref _state, value); }
        }

        public string Zip
        {
            get { return _zip; }
            set { this.RaiseAndSetIfChanged(ref _zip, value); }
        }

        public string CountryCode
        {
            get { return _countryCode; }
            set { this.RaiseAndSetIfChanged(ref _countryCode, value); }
        }

        /// <summary>
        /// One of the six properties whose change re-runs validation.
        /// </summary>
        public string CellPhone
        {
            get { return _cellPhone; }
            set { this.RaiseAndSetIfChanged(ref _cellPhone, value); }
        }

        public string OtherPhone
        {
            get { return _otherPhone; }
            set { this.RaiseAndSetIfChanged(ref _otherPhone, value); }
        }

        /// <summary>
        /// Also a validation trigger; toggling it recomputes IsValid.
        /// </summary>
        public bool TermsAndConditionsAccepted
        {
            get { return _termsAndConditionsAccepted; }
            set { this.RaiseAndSetIfChanged(ref _termsAndConditionsAccepted, value); }
        }

        public string TemporaryPassword
        {
            get { return _temporaryPassword; }
            set { this.RaiseAndSetIfChanged(ref _temporaryPassword, value); }
        }

        public int? UserClassificationId
        {
            get { return _userClassificationId; }
            set { this.RaiseAndSetIfChanged(ref _userClassificationId, value); }
        }

        public string UserClassificationName
        {
            get { return _userClassificationName; }
            set { this.RaiseAndSetIfChanged(ref _userClassificationName, value); }
        }

        /// <summary>
        /// Unlike the other text fields, this one is stored as is and has no parsed twin;
        /// RateMatrixId is set separately and never derived from it.
        /// </summary>
        public string RateMatrixField
        {
            get { return _rateMatrixField; }
            set { this.RaiseAndSetIfChanged(ref _rateMatrixField, value); }
        }

        public int? RateMatrixId
        {
            get { return _rateMatrixId; }
            set { this.RaiseAndSetIfChanged(ref _rateMatrixId, value); }
        }

        /// <summary>
        /// Starts at 0, so when RegisterObservables subscribes, DaysUntilLateInvoiceField is set to
        /// "0" unless a value was assigned earlier.
        /// </summary>
        public int DaysUntilLateInvoice
        {
            get { return _daysUntilLateInvoice; }
            set { this.RaiseAndSetIfChanged(ref _daysUntilLateInvoice, value); }
        }

        public string DaysUntilLateInvoiceField
        {
            get { return _daysUntilLateInvoiceField; }
            set
            {
                // Text that does not parse, or empty text, leaves the previous day count in place
                // rather than clearing it, because the target is a non-nullable int.
                var value2 = value.ParseNullable<int>(int.TryParse);
                if (value2 != null)
                    DaysUntilLateInvoice = value2.Value;
                // This assignment runs after any re-entrant write. If the user types "045", the
                // day count becomes 45, the subscription writes "45" into this field, and this
                // outer line then stores "045", so the entry keeps the user's text.
                this.RaiseAndSetIfChanged(ref _daysUntilLateInvoiceField, value);
            }
        }

        public string LaborRateField
        {
            get { return _laborRateField; }
            set
            {
                // Unlike the day count, text that does not parse sets the rate to null, so
                // clearing the field clears the rate.
                LaborRate = value.ParseNullable<double>(double.TryParse);
                this.RaiseAndSetIfChanged(ref _laborRateField, value);
            }
        }

        /// <summary>
        /// Set either directly or through LaborRateField; this class writes no text back into
        /// LaborRateField when the rate changes.
        /// </summary>
        public double? LaborRate
        {
            get { return _laborRate; }
            set { this.RaiseAndSetIfChanged(ref _laborRate, value); }
        }

        public string PMRateField
        {
            get { return _pmRateField; }
            set
            {
                // Same rule as LaborRateField, and like it the number is kept as parsed, with no
                // percentage scaling.
                PMRate = value.ParseNullable<double>(double.TryParse);
                this.RaiseAndSetIfChanged(ref _pmRateField, value);
            }
        }

        public string PaintLaborRateField
        {
            get { return _paintLaborRateField; }
            set
            {
                // Same pattern again: the parsed number goes to PaintLaborRate unscaled, and the
                // raw text is kept.
                PaintLaborRate = value.ParseNullable<double>(double.TryParse);
                this.RaiseAndSetIfChanged(ref _paintLaborRateField, value);
            }
        }

        public double? PaintLaborRate
        {
            get { return _paintLaborRate; }
            set { this.RaiseAndSetIfChanged(ref _paintLaborRate, value); }
        }

        public double? PMRate
        {
            get { return _pmRate; }
            set { this.RaiseAndSetIfChanged(ref _pmRate, value); }
        }

        public string TaxRateLaborField
        {
            get { return _taxRateLaborField; }
            set
            {
                var value2 = value.ParseNullable<double>(double.TryParse);
                // The field holds a percentage and the property holds a fraction. For example,
                // "8.5" gives 0.085, and text that does not parse gives null.
                TaxRateLabor = value2.HasValue ? (double?)(value2.Value / 100) : null;
                this.RaiseAndSetIfChanged(ref _taxRateLaborField, value);
            }
        }

        /// <summary>
        /// Holds a fraction, such as 0.085, when filled through TaxRateLaborField; a value assigned
        /// directly is not written back into that field.
        /// </summary>
        public double? TaxRateLabor
        {
            get { return _taxRateLabor; }
            set { this.RaiseAndSetIfChanged(ref _taxRateLabor, value); }
        }

        public string TaxRateField
        {
            get { return _taxRateField; }
            set
            {
                var value2 = value.ParseNullable<double>(double.TryParse);
                // Same percentage-to-fraction rule as TaxRateLaborField: "7.25" gives 0.0725.
                TaxRate = value2.HasValue ? (double?)(value2.Value / 100) : null;
                this.RaiseAndSetIfChanged(ref _taxRateField, value);
            }
        }

        /// <summary>
        /// Holds a fraction like TaxRateLabor; a direct assignment leaves TaxRateField unchanged.
        /// </summary>
        public double? TaxRate
        {
            get { return _taxRate; }
            set { this.RaiseAndSetIfChanged(ref _taxRate, value); }
        }

        /// <summary>
        /// Stored on its own; no code here ties this flag to TaxRateLabor.
        /// </summary>
        public bool TaxLabor
        {
            get { return _taxLabor; }
            set { this.RaiseAndSetIfChanged(ref _taxLabor, value); }
        }

        public string CardType
        {
            get { return _cardType; }
            set { this.RaiseAndSetIfChanged(ref _cardType, value); }
        }

        public string CardNumber
        {
            get { return _cardNumber; }
            set { this.RaiseAndSetIfChanged(ref _cardNumber, value); }
        }

        /// <summary>
        /// Non-nullable, so it reads DateTime.MinValue until a value is assigned.
        /// </summary>
        public DateTime ExpirationDate
        {
            get { return _expirationDate; }
            set { this.RaiseAndSetIfChanged(ref _expirationDate, value); }
        }

        public string SecurityCode
        {
            get { return _securityCode; }
            set { this.RaiseAndSetIfChanged(ref _securityCode, value); }
        }

        /// <summary>
        /// Has no text twin and no percentage scaling here, unlike the tax rates.
        /// </summary>
        public double? CommissionPercent
        {
            get { return _commissionPercent; }
            set { this.RaiseAndSetIfChanged(ref _commissionPercent, value); }
        }

        public double? Latitude
        {
            get { return _latitude; }
            set { this.RaiseAndSetIfChanged(ref _latitude, value); }
        }

        public double? Longitude
        {
            get { return _longitude; }
            set { this.RaiseAndSetIfChanged(ref _longitude, value); }
        }

        public int? InvoiceNumberSeed
        {
            get { return _invoiceNumberSeed; }
            set { this.RaiseAndSetIfChanged(ref _invoiceNumberSeed, value); }
        }

        public string InvoiceNumberSeedField
        {
            get { return _invoiceNumberSeedField; }
            set
            {
                // Text that does not parse clears the seed to null.
                InvoiceNumberSeed = value.ParseNullable<int>(int.TryParse);
                this.RaiseAndSetIfChanged(ref _invoiceNumberSeedField, value);
            }
        }

        public int? QuoteNumberSeed
        {
            get { return _quoteNumberSeed; }
            set { this.RaiseAndSetIfChanged(ref _quoteNumberSeed, value); }
        }

        public string QuoteNumberSeedField
        {
            get { return _quoteNumberSeedField; }
            set
            {
                // Same two-way pattern as InvoiceNumberSeedField. Typing "12a" runs the parse, any
                // change to QuoteNumberSeed writes that number's text back into this field, and
                // the outer assignment then restores "12a".
                QuoteNumberSeed = value.ParseNullable<int>(int.TryParse);
                this.RaiseAndSetIfChanged(ref _quoteNumberSeedField, value);
            }
        }

        /// <summary>
        /// Assigned by ToProperty in RegisterObservables, so Name can be read only after that has
        /// run.
        /// </summary>
        private ObservableAsPropertyHelper<string> _name;
        public string Name => _name.Value;

        /// <summary>
        /// Filled the same way as _name, from the same two name properties.
        /// </summary>
        private ObservableAsPropertyHelper<string> _lastNameFirstName;
        public string LastNameFirstName => _lastNameFirstName.Value;
        #endregion

        /// <summary>
        /// A fixed resource string, the same for every screen that uses this view model.
        /// </summary>
        public override string Title => Strings.CreateNewAccount_Title;

        #region Commands
        public ReactiveCommand<Unit> LoadCommand { get; private set; }

        public ReactiveCommand<bool> CreateAccountCommand { get; private set; }

        public ReactiveCommand<Unit> SaveRates { get; private set; }

        public ReactiveCommand<Unit> NavigateBackCommand { get; private set; }

        public ReactiveCommand<Account> AcceptCommand { get; private set; }
        #endregion

        /// <summary>
        /// Every WhenAnyValue subscription here fires once straight away with the current values,
        /// so the text fields, names and IsValid are filled as soon as this runs, before any user
        /// edit.
        /// </summary>
        protected override void RegisterObservables()
        {
            // IsLoading is set for the whole save and cleared in finally, so the validity check
            // never stays stuck on false. The user is sent back only when the repository reports
            // success.
            SaveRates = ReactiveCommand.CreateAsyncTask(async (obj) =>
            {
                try
                {
                    IsLoading = true;

                    var ctx = new CancellationTokenSource();
                    // Passes this live instance rather than a copy, and the command awaits the
                    // result before deciding on navigation.
                    var success = await ValroNixRepository.Current.SaveAccountRatesAsync(this, ctx.Token);

                    if (success)
                    {
                        // Runs only on a true result; a false result leaves the user on the
                        // screen, and an exception skips navigation but still goes through
                        // finally.
                        NavigateBackCommand.Execute(null);
                    }
                }
                finally
                {
                    IsLoading = false;
                }
            });

            // The result of this command is the view model itself, the same instance, so anything
            // observing the command receives this object.
            AcceptCommand = ReactiveCommand.CreateAsyncTask<Account>(async _ =>
            {
                // Task.FromResult completes at once, so the command finishes without real
                // asynchronous work.
                return await Task.FromResult(this);
            });

            // Trim drops the space left when one name part is missing, e.g. only "Ann" gives
            // "Ann".
            this.WhenAnyValue(vm => vm.FirstName, vm => vm.LastName, (fname, lname) => $"{fname ?? string.Empty} {lname ?? string.Empty}".Trim())
                .ToProperty(this, vm => vm.Name, out _name);

            // Trim only removes outer spaces, so a missing first name still leaves a trailing
            // comma, e.g. "Lee,".
            this.WhenAnyValue(vm => vm.FirstName, vm => vm.LastName, (fname, lname) => $"{lname ?? string.Empty}, {fname ?? string.Empty}".Trim())
                .ToProperty(this, vm => vm.LastNameFirstName, out _lastNameFirstName);

            // Pushes the numeric value back into its text field so the entry shows loaded data.
            // The field setter then re-parses the same number, and RaiseAndSetIfChanged stops the
            // loop once the values match.
            this.WhenAnyValue(vm => vm.DaysUntilLateInvoice)
                .Subscribe(_ =>
                {
                    // int.ToString gives plain digits, e.g. 30 becomes "30", which the field
                    // setter parses back to the same 30, so no further change is raised.
                    DaysUntilLateInvoiceField = DaysUntilLateInvoice.ToString();
                });

            // A null seed gives an empty string, which parses back to null, so the round trip
            // stays stable.
            this.WhenAnyValue(vm => vm.InvoiceNumberSeed)
                .Subscribe(_ =>
                {
                    // A seed of 42 gives "42"; a null seed gives "" because ToString on an empty
                    // nullable int returns an empty string.
                    InvoiceNumberSeedField = InvoiceNumberSeed.ToString();
                });

            // Same round trip for the quote seed, also run once at registration with the current
            // value.
            this.WhenAnyValue(vm => vm.QuoteNumberSeed)
                .Subscribe(_ =>
                {
                    // Writing the field re-enters QuoteNumberSeedField's setter, which assigns the
                    // parsed number back to QuoteNumberSeed; an unchanged value raises nothing,
                    // which ends the cycle.
                    QuoteNumberSeedField = QuoteNumberSeed.ToString();
                });

            // Validity is re-checked only when these six properties change, although the validator
            // reads the whole object. While a save is running the form is reported invalid.
            this.WhenAnyValue(
                    fn => fn.FirstName,
                    ln => ln.LastName,
                    cp => cp.CellPhone,
                    op => op.OtherPhone,
                    tca => tca.TermsAndConditionsAccepted,
                    l => l.IsLoading,
                    (fn, ln, cp, op, tca, isLoading) => !isLoading && Validator.Validate(this).IsValid
                )
                .ToProperty(this, v => v.IsValid, out _isValid);
        }
    }
}
