/*
 * Holds the sign-up form for a new account as reactive properties, keeps a live IsValid flag from
 * the form validator, and submits the form through a command that runs three named rule sets
 * before handing the view model itself to the repository. Some setters normalise input on the way
 * in: the email fields are trimmed and State is upper-cased. RegisterObservables builds the
 * validity pipeline and every command, so IsValid and the commands stay unset until it has run.
 * IsLoading is raised during submission, which also forces IsValid to false.
 */
using FluentValidation;

using ReactiveUI;

using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;

using EightBot.BigBang.ViewModel;

using ValroNix.MobileCore.Validators.CreateNewAccount;
using ValroNix.MobileCore.Values;

namespace ValroNix.MobileCore.ViewModels.CreateNewAccount
{
    public class CreateNewAccount : ViewModelBase<CreateNewAccount>
    {
        #region private backing fields

        /// <summary>
        /// One validator instance per view model, reused for the live IsValid check and for each
        /// rule set checked on submit.
        /// </summary>
        private readonly CreateNewAccountValidator _createNewAccountValidator = new CreateNewAccountValidator();
        private string _region;
        private string _firstName;
        private string _lastName;
        private string _companyName;
        private string _emailAddress;
        private string _confirmEmailAddress;
        private string _streetAddress1;
        private string _streetAddress2;
        private string _city;
        private string _state;
        private string _zip;
        private string _countryCode;
        private string _cellPhone;
        private string _otherPhone;
        private string _temporaryPassword;
        private string _password;
        private string _passwordConfirm;
        private bool _termsAndConditionsAccepted;
        private int? _userClassificationId;
        
        private string _termsAndConditions;

        #endregion

        public override AbstractValidator<CreateNewAccount> Validator => _createNewAccountValidator;
        
        #region Properties

        public string Region
        {
            get { return _region; }
            set { this.RaiseAndSetIfChanged(ref _region, value); }
        }

        public string FirstName
        {
            get { return _firstName; }
            set { this.RaiseAndSetIfChanged(ref _firstName, value); }
        }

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
            // Leading and trailing whitespace is trimmed here, but spaces inside the address stay
            // until CreateAccountCommand strips them. Null passes through as null.
            set { this.RaiseAndSetIfChanged(ref _emailAddress, value?.Trim()); }
        }

        public string ConfirmEmailAddress
        {
            get { return _confirmEmailAddress; }
            set { this.RaiseAndSetIfChanged(ref _confirmEmailAddress, value?.Trim()); }
        }

        public string StreetAddress1
        {
            get { return _streetAddress1; }
            set { this.RaiseAndSetIfChanged(ref _streetAddress1, value); }
        }

        public string StreetAddress2
        {
            get { return _streetAddress2; }
            set { this.RaiseAndSetIfChanged(ref _streetAddress2, value); }
        }

        public string City
        {
            get { return _city; }
            set { this.RaiseAndSetIfChanged(ref _city, value); }
        }

        public string State
        {
            get { return _state; }
            // Null or empty becomes string.Empty, and anything else is upper-cased without culture
            // rules. Typing "ca" stores "CA", and State never reads back null once it has been
            // set.
            set { this.RaiseAndSetIfChanged(ref _state, !string.IsNullOrEmpty(value) ? value.ToUpperInvariant() : string.Empty); }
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

        public string Password
        {
            get { return _password; }
            set { this.RaiseAndSetIfChanged(ref _password, value); }
        }

        public string PasswordConfirm
        {
            get { return _passwordConfirm; }
            set { this.RaiseAndSetIfChanged(ref _passwordConfirm, value); }
        }

        public bool TermsAndConditionsAccepted
        {
            get { return _termsAndConditionsAccepted; }
            set { this.RaiseAndSetIfChanged(ref _termsAndConditionsAccepted, value); }
        }

        public int? UserClassificationId
        {
            get { return _userClassificationId; }
            set { this.RaiseAndSetIfChanged(ref _userClassificationId, value); }
        }

        private string TemporaryPassword
        {
            get { return _temporaryPassword; }
            set { this.RaiseAndSetIfChanged(ref _temporaryPassword, value); }
        }

        #endregion Properties

        #region Commands

        /// <summary>
        /// Output is (success, message). A failed rule set gives false and its first error text;
        /// otherwise the repository's own pair is passed on.
        /// </summary>
        public ReactiveCommand<Tuple<bool, string>> CreateAccountCommand { get; private set; }

        public ReactiveCommand<bool> NavigateBackCommand { get; private set; }

        public ReactiveCommand<bool> NavigateToPasswordSetCommand { get; private set; }

        public ReactiveCommand<Unit> RevealAdditionalInformation { get; private set; }
        #endregion Commands
        
        public string TermsAndConditions
        {
            get { return _termsAndConditions; }
            set { this.RaiseAndSetIfChanged(ref _termsAndConditions, value); }
        }

        public override string Title => Strings.CreateNewAccount_Title;

        /// <summary>
        /// Initializes a new instance of the <see cref="CreateNewAccount" /> class.
        /// </summary>
        public CreateNewAccount()
        {
        }

        protected override void RegisterObservables()
        {
            // Recomputes IsValid whenever one of these ten properties changes, running the whole
            // validator against the current object rather than using the lambda arguments. Region,
            // CompanyName and the street, city, state, zip and country fields are not listed, so
            // editing only those does not refresh IsValid. Validate is called without a rule set
            // name, so FluentValidation runs only rules outside named sets here. While IsLoading
            // is true the flag is false and the validator is not called.
            _isValid = this.WhenAnyValue(
                fn => fn.FirstName,
                ln => ln.LastName,
                e => e.EmailAddress,
                ce => ce.ConfirmEmailAddress,
                cp => cp.CellPhone,
                op => op.OtherPhone,
                tca => tca.TermsAndConditionsAccepted,
                p => p.Password,
                pc => pc.PasswordConfirm,
                l => l.IsLoading,
                (fn, ln, e, ce, cp, op, tca, p, pc, isLoading) => 
                ! isLoading && Validator.Validate(this).IsValid).ToProperty(this, v => v.IsValid);

            CreateAccountCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                try
                {
                    // Set first so IsValid drops to false for the whole submission. The finally
                    // block below clears it on every exit, including early validation returns and
                    // exceptions from the repository.
                    IsLoading = true;

                    EmailAddress = EmailAddress?.Replace(" ", string.Empty);
                    ConfirmEmailAddress = ConfirmEmailAddress?.Replace(" ", string.Empty);

                    // Rule sets run in a fixed order: Default, then Email, then Password. The
                    // first set that fails ends the command, and only its first error is reported,
                    // falling back to a generic message if the result carries no errors.
                    var res = Validator.Validate(this, ruleSet: "Default");

                    if (!res.IsValid)
                    {
                        var errorMsg = res.Errors.FirstOrDefault();
                        return new Tuple<bool, string>(false, errorMsg == null ? "Please review submission" : errorMsg.ErrorMessage);
                    }

                    res = Validator.Validate(this, ruleSet: "Email");

                    if (!res.IsValid)
                    {
                        var errorMsg = res.Errors.FirstOrDefault();
                        return new Tuple<bool, string>(false, errorMsg == null ? "Please review submission" : errorMsg.ErrorMessage);
                    }

                    res = Validator.Validate(this, ruleSet: "Password");

                    if (!res.IsValid)
                    {
                        var errorMsg = res.Errors.FirstOrDefault();
                        return new Tuple<bool, string>(false, errorMsg == null ? "Please review submission" : errorMsg.ErrorMessage);
                    }

                    var cts = new CancellationTokenSource();


                   // The view model itself is the payload, so the repository reads the field
                   // values already normalised above.
                   var result = await ValroNixRepository.Current.CreateNewAccountAsync(this, cts.Token);

                    // Copies the repository's first two items into a new pair of the command's
                    // output type.
                    return new Tuple<bool, string>(result.Item1, result.Item2);
                }
                finally
                {
                    IsLoading = false;
                }
            });

            // This command and the next two complete at once with a fixed value and do nothing
            // else in this class.
            NavigateToPasswordSetCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                var result = await Task.FromResult(true);
                
                return result;
            });

            NavigateBackCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                var result = await Task.FromResult(true);

                return result;
            });

            RevealAdditionalInformation = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                var result = await Task.FromResult(Unit.Default);

                return result;
            });

            // Assigned at the end of registration from the string resources and not changed
            // anywhere else in this class.
            TermsAndConditions = Strings.CreateNewAccount_AcceptTermsAndConditions;
        }
    }
}
