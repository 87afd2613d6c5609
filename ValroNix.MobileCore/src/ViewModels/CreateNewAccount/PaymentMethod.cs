/*
 * Holds the card expiry month, expiry year and security code for a payment step, keeps IsValid in
 * step with the payment validator, and exposes four commands. Every command completes straight
 * away with true and touches no state here, so submitting records nothing in this class. The
 * properties are plain strings with no normalisation in their setters.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using EightBot.BigBang.ViewModel;
using FluentValidation;

using ReactiveUI;

using ValroNix.MobileCore.Validators.CreateNewAccount;
using ValroNix.MobileCore.Values;

namespace ValroNix.MobileCore.ViewModels.CreateNewAccount
{
    public class PaymentMethod : ViewModelBase<PaymentMethod>
    {
        private readonly PaymentMethodValidator _paymentMethodValidator = new PaymentMethodValidator();

        #region Commands

        /// <summary>
        /// Unlike the other view models here, these command properties have public setters, so code
        /// outside the class can replace the instances built in RegisterObservables.
        /// </summary>
        public ReactiveCommand<bool> CreditCardTypesCommand { get; set; }

        public ReactiveCommand<bool> ViewTermsAndConditionsCommand { get; set; }

        public ReactiveCommand<bool> BackCommand { get; set; }

        public ReactiveCommand<bool> SubmitCommand { get; set; }

        #endregion Commands

        #region Private
        private string _expirationMonth;
        private string _expirationYear;
        private string _securityCode;
        #endregion

        public override string Title => Strings.PaymentMethod_Title;

        #region Properties


        public override AbstractValidator<PaymentMethod> Validator => _paymentMethodValidator;


        public string ExpirationMonth
        {
            get { return _expirationMonth; }
            set { this.RaiseAndSetIfChanged(ref _expirationMonth, value); }
        }

        public string ExpirationYear
        {
            get { return _expirationYear; }
            set { this.RaiseAndSetIfChanged(ref _expirationYear, value); }
        }

        public string SecurityCode
        {
            get { return _securityCode; }
            set { this.RaiseAndSetIfChanged(ref _securityCode, value); }
        }

        #endregion Properties

        /// <summary>
        /// Overridden with an empty body, so it adds no setup of its own.
        /// </summary>
        protected override void Initialize()
        {
        }

        protected override void RegisterObservables()
        {
            CreditCardTypesCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                var result = await Task.FromResult(true);

                return result;
            });

            ViewTermsAndConditionsCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                var result = await Task.FromResult(true);

                return result;
            });

            BackCommand = ReactiveCommand.CreateAsyncTask(async _
              => await Task.FromResult(true));

            // Returns true without reading the card fields or checking IsValid.
            SubmitCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                var result = await Task.FromResult(true);

                return result;
            });


            // Re-evaluates on any change to the three card fields or IsLoading. IsLoading is not
            // set in this class, so the flag follows the validator unless something else raises
            // it.
            _isValid = this.WhenAnyValue(
                  em => em.ExpirationMonth,
                  ey => ey.ExpirationYear,
                  cvv => cvv.SecurityCode,
                  l => l.IsLoading,
                  (em, ey, cvv, isLoading) => !isLoading && Validator.Validate(this).IsValid).ToProperty(this, v => v.IsValid);
        }
    }
}
