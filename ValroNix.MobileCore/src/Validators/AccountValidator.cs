/*
 * FluentValidation validator for Account; its constructor registers no rules, so any instance
 * validates without failures.
 */
using FluentValidation;
using FluentValidation.Validators;
using Humanizer;
using ValroNix.MobileCore.Constants;
using ValroNix.MobileCore.ViewModels;

namespace ValroNix.MobileCore.Validators
{
	internal class AccountValidator : AbstractValidator<Account>
	{
		public AccountValidator()
		{
		}
	}
}
