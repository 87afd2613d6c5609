/*
 * Declares a FluentValidation validator for ContactSearch with no rules, so validation reports no
 * failures.
 */
namespace ValroNix.MobileCore.Validators.Contacts
{
    using FluentValidation;
    using ViewModels.Contacts;
    internal class ContactSearchValidator : AbstractValidator<ContactSearch>
    {
        public ContactSearchValidator()
        {

        }
    }
}
