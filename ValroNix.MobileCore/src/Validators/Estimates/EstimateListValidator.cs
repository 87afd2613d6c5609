/*
 * Declares no rules, so any EstimateList instance passes validation until RuleFor calls are added.
 */
using FluentValidation;
using ValroNix.MobileCore.ViewModels.Estimates;

using ValroNix.MobileCore.Constants;

namespace ValroNix.MobileCore.Validators.Estimates
{
    internal class EstimateListValidator : AbstractValidator<EstimateList>
    {
        public EstimateListValidator()
        {
        }
    }
}
