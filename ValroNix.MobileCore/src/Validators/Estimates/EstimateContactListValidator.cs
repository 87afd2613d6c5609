/*
 * Declares no rules, so any EstimateContactList instance passes validation until RuleFor calls are
 * added here.
 */
using FluentValidation;
using ValroNix.MobileCore.ViewModels.Estimates;

using ValroNix.MobileCore.Constants;

namespace ValroNix.MobileCore.Validators.Estimates
{
    internal class EstimateContactListValidator : AbstractValidator<EstimateContactList>
    {
        public EstimateContactListValidator()
        {
        }
    }
}
