/*
 * Adds no field checks of its own. It passes only when the nested Profile reports IsValid as true.
 */
using FluentValidation;
using ValroNix.MobileCore.ViewModels.Settings;

using ValroNix.MobileCore.Constants;

namespace ValroNix.MobileCore.Validators.Settings
{
    internal class ManageProfileValidator : AbstractValidator<ManageProfile>
    {
        public ManageProfileValidator()
        {
            RuleFor(ma => ma.Profile.IsValid)
                .Equal(true)
                ;
        }
    }
}
