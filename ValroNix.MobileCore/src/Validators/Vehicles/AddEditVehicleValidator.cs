/*
 * Passes an AddEditVehicle only when its Vehicle reports IsValid as true, so a false value fails
 * with the default message.
 */
using FluentValidation;
using ValroNix.MobileCore.Constants;
using ValroNix.MobileCore.Exceptions;
using ValroNix.MobileCore.ViewModels.Vehicles;

namespace ValroNix.MobileCore.Validators.Vehicles
{
    internal class AddEditVehicleValidator : AbstractValidator<AddEditVehicle>
    {
        public AddEditVehicleValidator()
        {            
            RuleFor(vm => vm.Vehicle.IsValid).Equal(true);
        }
    }
}
