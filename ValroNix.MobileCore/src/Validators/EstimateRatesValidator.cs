/*
 * FluentValidation validator for EstimateRates; its constructor registers no rules, so any
 * instance validates without failures.
 */
using FluentValidation;
using FluentValidation.Validators;
using ValroNix.MobileCore.Constants;
using ValroNix.MobileCore.ViewModels;

namespace ValroNix.MobileCore.Validators
{
	internal class EstimateRatesValidator : AbstractValidator<EstimateRates>
	{
		public EstimateRatesValidator()
		{
		}
	}
}
