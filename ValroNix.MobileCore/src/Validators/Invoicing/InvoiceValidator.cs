/*
 * FluentValidation validator for Invoice; its constructor registers no rules, so any instance
 * passes.
 */
using FluentValidation;
using ValroNix.MobileCore.ViewModels.Invoicing;

namespace ValroNix.MobileCore.Validators.Invoicing
{
    internal class InvoiceValidator : AbstractValidator<Invoice>
    {
        public InvoiceValidator()
        {
        }
    }
}
