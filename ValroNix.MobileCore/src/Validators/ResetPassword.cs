/*
 * Requires a present, well-formed reset-password email address and holds static regular
 * expressions for phone, zip and email formats.
 */
using System.Text.RegularExpressions;
using FluentValidation;
using FluentValidation.Validators;
using ValroNix.MobileCore.Constants;
using ValroNix.MobileCore.ViewModels;

namespace ValroNix.MobileCore.Validators
{
	internal class ResetPasswordValidator : AbstractValidator<ResetPassword>
	{
		public ResetPasswordValidator()
		{
			RuleFor(resetPassword => resetPassword.EmailAddress).NotEmpty();

			RuleFor(resetPassword => resetPassword.EmailAddress).EmailAddress();
		}
	}

	internal static class RegularExpressions
	{
		/// <summary>
		/// Takes an optional numeric prefix, then a three-digit area code with or without
		/// parentheses, so "+1 555-123-4567" matches.
		/// </summary>
		internal static Regex PhoneRegex =
			new Regex(@"^(\+?\d+[ -]?)?(\(\d{3}\)|\d{3})[ -]?\d{3}[ -]?\d{4}$");

		/// <summary>
		/// Takes five digits, optionally followed by four more, so "12345" and "12345-6789" both
		/// match.
		/// </summary>
		internal static Regex ZipRegex = new Regex(@"^\d{5}([ -]?\d{4})?$");

		internal static Regex EmailRegex =
			new Regex(@"^[a-zA-Z0-9!#$%&'*+-/=?^_`{|}~]+(\.[a-zA-Z0-9!#$%&'*+-/=?^_`{|}~]+)*@[a-zA-Z_0-9]+(\.[a-zA-Z_0-9]+)+$");
	}
}
