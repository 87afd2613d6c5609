/*
 * FluentValidation validator for SetAccountType; its constructor registers no rules, so any
 * instance validates without failures.
 */
using FluentValidation;
using FluentValidation.Validators;
using ValroNix.MobileCore.Constants;
using ValroNix.MobileCore.ViewModels;

namespace ValroNix.MobileCore.Validators
{
	internal class SetAccountTypeValidator : AbstractValidator<SetAccountType>
	{
		public SetAccountTypeValidator()
		{
		}
	}
}
