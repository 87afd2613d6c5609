/*
 * Checks a password and its confirmation on the settings screen: both are required, both must be
 * at least the shared minimum length, and they must be equal. FluentValidation's default messages
 * are used.
 */
using FluentValidation;
using ValroNix.MobileCore.ViewModels.Settings;

using ValroNix.MobileCore.Constants;

namespace ValroNix.MobileCore.Validators.Settings
{
    internal class ManagePasswordValidator : AbstractValidator<ManagePassword>
    {
        public ManagePasswordValidator()
        {
            RuleFor(resetPassword => resetPassword.Password)
                .NotEmpty();
            RuleFor(resetPassword => resetPassword.Password)
                .Length(Validation.PasswordMinimumLength, int.MaxValue);
            RuleFor(resetPassword => resetPassword.ConfirmPassword)
                .NotEmpty();
            RuleFor(resetPassword => resetPassword.ConfirmPassword)
                .Length(Validation.PasswordMinimumLength, int.MaxValue);
            // Unlike the account-creation validators, this one attaches the mismatch error to
            // ConfirmPassword.
            RuleFor(resetPassword => resetPassword.ConfirmPassword)
                .Equal(cp => cp.Password);
        }
    }
}
