/*
 * Validates the card held in the view model's Account: the card type is required, and the number
 * must pass FluentValidation's credit card checksum. The security code must be numeric and 3 or 4
 * characters, and the expiry date must be later than a cutoff one month back.
 */
using System;
using FluentValidation;
using ValroNix.MobileCore.ViewModels.Settings;

using EightBot.BigBang.Extensions;
using ValroNix.MobileCore.Constants;

namespace ValroNix.MobileCore.Validators.Settings
{
    internal class ManagePaymentInfoValidator : AbstractValidator<ManagePaymentInfo>
    {
        public ManagePaymentInfoValidator()
        {
            RuleFor(vm => vm.Account.CardType)
                .NotEmpty();
            RuleFor(vm => vm.Account.CardNumber)
                .CreditCard();
            RuleFor(vm => vm.Account.SecurityCode)
                .Numeric()
                .Length(3, 4);
            // The cutoff is computed once, when the validator is built, so a long-lived instance
            // keeps an older date.
            RuleFor(vm => vm.Account.ExpirationDate)
                .GreaterThan(DateTime.Now.Date.AddMonths(-1));
        }
    }
}
