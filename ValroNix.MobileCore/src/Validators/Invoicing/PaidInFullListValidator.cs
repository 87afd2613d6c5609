/*
 * Requires a PaidInFullList to have at least one selected invoice; a SelectedInvoiceCount of zero
 * or less fails with the default message.
 */
using FluentValidation;
using ValroNix.MobileCore.ViewModels.Invoicing;

namespace ValroNix.MobileCore.Validators.Invoicing
{
   public class PaidInFullListValidator : AbstractValidator<PaidInFullList>
    {
       public PaidInFullListValidator()
       {
           RuleFor(x => x.SelectedInvoiceCount)
              .GreaterThan(0);
       }
    }
}
