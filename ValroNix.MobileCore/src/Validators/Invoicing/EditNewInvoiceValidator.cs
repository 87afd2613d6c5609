/*
 * Checks the Invoice inside an EditNewInvoice. The default rules require a non-empty number and a
 * total of zero or more, while the 0 to 100 discount bounds sit in a named rule set.
 */
using FluentValidation;
using ValroNix.MobileCore.Constants;
using ValroNix.MobileCore.Exceptions;
using ValroNix.MobileCore.ViewModels.Invoicing;

namespace ValroNix.MobileCore.Validators.Invoicing
{
    internal class EditNewInvoiceValidator : AbstractValidator<EditNewInvoice>
    {
        /// <summary>
        /// A validate call must name this rule set to run the discount rules; without it they are
        /// skipped.
        /// </summary>
        public const string RuleSet_Discount = "Discount";

        public EditNewInvoiceValidator()
        {
            RuleFor(vm => vm.Invoice.Number)
                .NotEmpty()
                .WithMessage("Invoice Number cannot be blank");

            RuleFor(vm => vm.Invoice.TotalPrice)
                .GreaterThanOrEqualTo(0d)
                .WithMessage("Total Price cannot be negative.");

            RuleSet(RuleSet_Discount, () =>
            {
                // A discount of 120 fails here and -5 fails the next rule, while 0 and 100 pass
                // both.
                RuleFor(vm => vm.Invoice.Discount)
                .LessThanOrEqualTo(100).WithMessage("Discount cannot be more than 100%");

                RuleFor(vm => vm.Invoice.Discount)
                    .GreaterThanOrEqualTo(0).WithMessage("Discount cannot be less than 0%");
            });

        }
    }
}
