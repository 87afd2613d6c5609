/*
 * Validates the account-creation form in three named rule sets: names and terms acceptance, email,
 * and password. Because they are separate, a caller can check each group alone by asking for its
 * rule set name. Every rule carries its own user-facing message. Required checks sit beside the
 * format and length checks because those validators let null values pass. Each confirmation field
 * must also equal its original.
 */
using Humanizer;
using FluentValidation;
using ValroNix.MobileCore.ViewModels.CreateNewAccount;

using ValroNix.MobileCore.Constants;

namespace ValroNix.MobileCore.Validators.CreateNewAccount
{
    class CreateNewAccountValidator : AbstractValidator<MobileCore.ViewModels.CreateNewAccount.CreateNewAccount>
    {
        /// <summary>
        /// Rules inside a named rule set run only when that name is requested, so callers pass
        /// these constants to choose which group to check.
        /// </summary>
        public const string RuleSet_Default = "Default";
        public const string RuleSet_Email = "Email";
        public const string RuleSet_Password = "Password";

        public CreateNewAccountValidator()
        {
            this.RuleSet(RuleSet_Default, () =>
            {
                RuleFor(cna => cna.FirstName)
                    .NotEmpty()
                    .WithMessage("Need first name");
                RuleFor(cna => cna.LastName)
                    .NotEmpty()
                    .WithMessage("Need last name");
                RuleFor(cna => cna.TermsAndConditionsAccepted)
                    .Equal(true)
                    .WithMessage("Please accept terms and conditions");
            });

            this.RuleSet(RuleSet_Email, () =>
            {
                RuleFor(cna => cna.EmailAddress)
                    .NotEmpty()
                    .WithMessage("Need email address");
                // FluentValidation's email check lets null pass, so the NotEmpty rule above is
                // what rejects a missing address.
                RuleFor(cna => cna.EmailAddress)
                    .EmailAddress()
                    .WithMessage("Invalid email address");
                RuleFor(cna => cna.ConfirmEmailAddress)
                    .NotEmpty()
                    .WithMessage("Need confirmation email address");
                RuleFor(cna => cna.ConfirmEmailAddress)
                    .EmailAddress()
                    .WithMessage("Invalid confirmation email address");
                // Compares the two strings exactly, so addresses that differ only in letter case
                // fail. The error is reported against ConfirmEmailAddress.
                RuleFor(cna => cna.ConfirmEmailAddress)
                    .Equal(cna => cna.EmailAddress)
                    .WithMessage("Email addresses do not match");
            });

            this.RuleSet(RuleSet_Password, () =>
            {
                RuleFor(cna => cna.Password)
                    .NotEmpty()
                    .WithMessage("Password cannot be blank");
                // An upper bound of int.MaxValue leaves only the minimum in force. The message is
                // formatted once, when the validator is built: if the minimum were 8, it would
                // read "at least 8 characters".
                RuleFor(cna => cna.Password)
                    .Length(Validation.PasswordMinimumLength, int.MaxValue)
                    .WithMessage("Password need to be at least {0} characters".FormatWith(Validation.PasswordMinimumLength));
                RuleFor(cna => cna.PasswordConfirm)
                    .NotEmpty()
                    .WithMessage("Confirmation password cannot be blank");
                RuleFor(cna => cna.PasswordConfirm)
                    .Length(Validation.PasswordMinimumLength, int.MaxValue)
                    .WithMessage("Confirmation password need to be at least {0} characters".FormatWith(Validation.PasswordMinimumLength));
                // The mismatch error is attached to Password, not PasswordConfirm.
                RuleFor(cna => cna.Password)
                    .Equal(cp => cp.PasswordConfirm)
                    .WithMessage("Passwords do not match");
            });
        }
    }
}
