/*
 * Checks a new password and its confirmation: both are required, both must be at least the shared
 * minimum length with no upper limit, and they must be equal. No custom messages are set, so
 * FluentValidation's default messages are used.
 */
using FluentValidation;
using ValroNix.MobileCore.ViewModels.CreateNewAccount;
using ValroNix.MobileCore.Constants;

namespace ValroNix.MobileCore.Validators.CreateNewAccount
{
    class NewPasswordValidator : AbstractValidator<NewPassword>
    {
        public NewPasswordValidator()
        {
            RuleFor(newPassword => newPassword.Password)
                .NotEmpty();
            RuleFor(newPassword => newPassword.Password)
                .Length(Validation.PasswordMinimumLength, int.MaxValue);
            RuleFor(newPassword => newPassword.ConfirmPassword)
                .NotEmpty();
            RuleFor(newPassword => newPassword.ConfirmPassword)
                .Length(Validation.PasswordMinimumLength, int.MaxValue);
            // The mismatch is reported on Password.
            RuleFor(newPassword => newPassword.Password)
                .Equal(cp => cp.ConfirmPassword);
        }
    }
}
