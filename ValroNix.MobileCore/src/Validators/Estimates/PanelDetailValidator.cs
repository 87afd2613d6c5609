/*
 * Declares no rules, so any PanelDetail instance passes validation until RuleFor calls are added.
 */
using FluentValidation;
using ValroNix.MobileCore.ViewModels.Estimates;

using ValroNix.MobileCore.Constants;

namespace ValroNix.MobileCore.Validators.Estimates
{
    internal class PanelDetailValidator : AbstractValidator<PanelDetail>
    {
        public PanelDetailValidator()
        {
        }
    }
}
