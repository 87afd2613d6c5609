/*
 * Requires a first and last name. Each phone number is checked against the shared phone pattern
 * only when one has been entered.
 */
using FluentValidation;
using ValroNix.MobileCore.ViewModels.Settings;

using System;
using ValroNix.MobileCore.Constants;

namespace ValroNix.MobileCore.Validators.Settings
{
    internal class ProfileValidator : AbstractValidator<Profile>
    {
        public ProfileValidator()
        {
            RuleFor(ma => ma.FirstName)
                .NotEmpty();
            RuleFor(ma => ma.LastName)
                .NotEmpty();
            RuleFor(ma => ma.CellPhone)
                .Matches(RegularExpressions.PhoneRegex)
                .When(ma => !String.IsNullOrEmpty(ma.CellPhone), ApplyConditionTo.AllValidators);
            RuleFor(ma => ma.OtherPhone)
                .Matches(RegularExpressions.PhoneRegex)
                .When(ma => !String.IsNullOrEmpty(ma.OtherPhone), ApplyConditionTo.AllValidators);
        }
    }
}
