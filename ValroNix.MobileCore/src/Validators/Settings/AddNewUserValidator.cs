/*
 * Requires a first name, a last name, both email fields in valid address format, and the ownership
 * agreement flag set to true. Null passes FluentValidation's email format check, so the NotEmpty
 * rules are what make each address required.
 */
using FluentValidation;
using ValroNix.MobileCore.ViewModels.Settings;

namespace ValroNix.MobileCore.Validators.Settings
{
    internal class AddNewUserValidator : AbstractValidator<AddNewUser>
    {
        public AddNewUserValidator()
        {
            RuleFor(addNewUser => addNewUser.FirstName).NotEmpty();
            RuleFor(addNewUser => addNewUser.LastName).NotEmpty();
            RuleFor(addNewUser => addNewUser.NewUserEmailAddress).NotEmpty();
            RuleFor(addNewUser => addNewUser.NewUserEmailAddress).EmailAddress();
            RuleFor(addNewUser => addNewUser.NewUserEmailAddressConfirm).NotEmpty();
            RuleFor(addNewUser => addNewUser.NewUserEmailAddressConfirm).EmailAddress();
            RuleFor(addNewUser => addNewUser.AgreeToOwnership).Equal(true);
        }
    }
}
