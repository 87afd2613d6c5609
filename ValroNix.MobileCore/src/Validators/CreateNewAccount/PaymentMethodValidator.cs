/*
 * Checks the card expiry month, expiry year and security code of a payment method. Each is
 * required, and the month and year must have the exact lengths set in the shared constants. The
 * security code has no length or format rule here.
 */
using FluentValidation;
using ValroNix.MobileCore.ViewModels.CreateNewAccount;
using ValroNix.MobileCore.Constants;

namespace ValroNix.MobileCore.Validators.CreateNewAccount
{
    class PaymentMethodValidator : AbstractValidator<PaymentMethod>
    {
        public PaymentMethodValidator()
        {
            RuleFor(paymentMethod => paymentMethod.ExpirationMonth)
                .NotEmpty();
            // Length with a single argument demands exactly that many characters.
            RuleFor(paymentMethod => paymentMethod.ExpirationMonth)
                .Length(Validation.CreditCardExpirationMonthLength)
                ;
            RuleFor(paymentMethod => paymentMethod.ExpirationYear)
                .NotEmpty();
            RuleFor(paymentMethod => paymentMethod.ExpirationYear)
                .Length(Validation.CreditCardExpirationYearLength)
                ;
            RuleFor(paymentMethod => paymentMethod.SecurityCode)
                .NotEmpty();
        }
    }
}
