/*
 * Declares no rules, so every ManageRates instance passes validation.
 */
using FluentValidation;
using ValroNix.MobileCore.ViewModels.Settings;

namespace ValroNix.MobileCore.Validators.Settings
{
    internal class ManageRatesValidator : AbstractValidator<ManageRates>
    {
        public ManageRatesValidator()
        {
        }
    }
}
