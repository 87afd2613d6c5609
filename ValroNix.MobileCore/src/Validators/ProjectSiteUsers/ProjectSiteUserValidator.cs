/*
 * Checks the ids on a ProjectSiteUser: the project and account ids must be positive.
 */
using FluentValidation;
using FluentValidation.Results;
using ValroNix.MobileCore.Constants;
using ValroNix.MobileCore.ViewModels.ProjectSiteUsers;


namespace ValroNix.MobileCore.Validators.ProjectSiteUsers
{
	public class ProjectSiteUserValidator : AbstractValidator<ProjectSiteUser>
	{
		public ProjectSiteUserValidator()
		{
            // Zero is accepted here, unlike the two ids below; only negative values fail.
            RuleFor(vm => vm.ProjectSiteUserId).GreaterThanOrEqualTo(0);
            RuleFor(vm => vm.ProjectId).GreaterThan(0);
            RuleFor(vm => vm.AccountId).GreaterThan(0);
        }
    }
}
