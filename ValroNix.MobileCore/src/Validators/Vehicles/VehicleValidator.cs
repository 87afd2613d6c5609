/*
 * Validates vehicle input: an entered year must have exactly the configured length, and the
 * vehicle type id must be above zero. The type and panel selection validators register no rules.
 */
using System;
using FluentValidation;
using Humanizer;
using ValroNix.MobileCore.Constants;
using ValroNix.MobileCore.ViewModels.Estimates;
using ValroNix.MobileCore.ViewModels.Vehicles;
using ValroNix.MobileCore.ViewModels.Operations;

namespace ValroNix.MobileCore.Validators.Vehicles
{
	internal class VehicleValidator : AbstractValidator<Vehicle>
	{
		public VehicleValidator()
		{
			// Humanizer's FormatWith fills in the length once, when the validator is built, and a
			// null or empty year skips the check.
			RuleFor(vehicle => vehicle.Year).Length(Validation.VehicleYearLength).When(vehicle => !
				String.IsNullOrEmpty(vehicle.Year)).WithMessage("Year must be {0} characters long".FormatWith(Validation.VehicleYearLength));
			RuleFor(vehicle => vehicle.VehicleTypeId).GreaterThan(0).WithMessage("Please select a vehicle type");
		}
	}

	internal class VehicleTypeValidator : AbstractValidator<SelectVehicleType>
	{
		public VehicleTypeValidator()
		{
		}
	}

	internal class VehiclePanelValidator : AbstractValidator<SelectVehiclePanel>
	{
		public VehiclePanelValidator()
		{
		}
	}
}
