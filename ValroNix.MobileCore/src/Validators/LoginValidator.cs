/*
 * Checks login input: the user name must be a non-empty email address, and the password must be
 * non-empty and at least the configured minimum length.
 */
using System;
using FluentValidation;
using FluentValidation.Validators;
using ValroNix.MobileCore.Constants;
using ValroNix.MobileCore.ViewModels;

namespace ValroNix.MobileCore.Validators
{
	internal class LoginValidator : AbstractValidator<Login>
	{
		public LoginValidator()
		{
			RuleFor(login => login.LoginInformation.UserName).NotEmpty();
			RuleFor(login => login.LoginInformation.UserName).EmailAddress();

			RuleFor(login => login.LoginInformation.Password).NotEmpty();
			// Int32.MaxValue as the upper bound leaves only the minimum in force.
			RuleFor(login => login.LoginInformation.Password).Length(Validation.PasswordMinimumLength, Int32.MaxValue);
		}
	}
}
