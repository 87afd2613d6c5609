/*
 * Declares a FluentValidation validator for ContactList with no rules, so validation reports no
 * failures.
 */
namespace ValroNix.MobileCore.Validators.Contacts
{
    using FluentValidation;
    using ViewModels.Contacts;

    internal class ContactListValidator : AbstractValidator<ContactList>
    {
        public ContactListValidator()
        {

        }
    }
}
