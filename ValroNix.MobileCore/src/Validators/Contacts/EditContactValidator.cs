/*
 * Accepts an EditContact only when its Contact reports IsValid as true; the contact's individual
 * fields are not checked here.
 */
namespace ValroNix.MobileCore.Validators.Contacts
{
    using FluentValidation;
    using ViewModels.Contacts;
    internal class EditContactValidator : AbstractValidator<EditContact>
    {
        public EditContactValidator()
        {
            RuleFor(vc => vc.Contact.IsValid).Equal(true);
        }
    }
}
