/*
 * Requires a Contact's FirstName and LastName to be non-empty; for strings, FluentValidation's
 * NotEmpty also rejects null and whitespace-only values.
 */
namespace ValroNix.MobileCore.Validators.Contacts
{
    using FluentValidation;
    using ViewModels.Contacts;

    internal class ContactValidator : AbstractValidator<Contact>
    {
        public ContactValidator()
        {
            RuleFor(c => c.FirstName).NotEmpty();
            RuleFor(c => c.LastName).NotEmpty();
        }
    }
}
