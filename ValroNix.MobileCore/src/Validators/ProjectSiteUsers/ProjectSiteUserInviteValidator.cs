/*
 * Validates an invitation: first name, last name and email are required, the email must be well
 * formed, a phone is checked only when given, and new users need a site.
 */
using FluentValidation;
using FluentValidation.Results;
using System;
using ValroNix.MobileCore.Constants;
using ValroNix.MobileCore.ViewModels.ProjectSiteUsers;


namespace ValroNix.MobileCore.Validators.ProjectSiteUsers
{
	public class ProjectSiteUserInviteValidator : AbstractValidator<ProjectSiteUserInvite>
	{
		/// <summary>
		/// Treats the user as existing, so the site rule is not added.
		/// </summary>
		public ProjectSiteUserInviteValidator() : this(false) { }

		public ProjectSiteUserInviteValidator(bool isNewUser)
		{
			// StopOnFirstFailure skips NotEmpty after a null, and WithMessage only replaces
			// NotEmpty's message, so a null keeps the default text.
			RuleFor(vm => vm.FirstName)
				.Cascade(CascadeMode.StopOnFirstFailure)
				.NotNull()
				.NotEmpty()
				.WithMessage("First Name is required");

			RuleFor(vm => vm.LastName)
				.Cascade(CascadeMode.StopOnFirstFailure)
				.NotNull()
				.NotEmpty()
				.WithMessage("Last Name is required");

			// The two Email rules run separately, because the cascade only stops checks inside one
			// rule.
			RuleFor(vm => vm.Email).Cascade(CascadeMode.StopOnFirstFailure).NotEmpty().WithMessage("Email is required");
			RuleFor(vm => vm.Email).Cascade(CascadeMode.StopOnFirstFailure).EmailAddress().WithMessage("Invalid email address");

			// A null or empty phone skips the pattern check, and "(555) 123-4567" matches it.
			RuleFor(vm => vm.CellPhone).Matches(RegularExpressions.PhoneRegex).When(x => !String.IsNullOrEmpty(x.CellPhone))
				.WithMessage("Invalid phone number");

			if (isNewUser)
				RuleFor(vm => vm.SiteIds)
			.Cascade(CascadeMode.StopOnFirstFailure).NotEmpty().WithMessage("At least one site is required.");
		}
	}
}
