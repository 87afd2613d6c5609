/*
 * Checks a project invite: a positive project id, positive site ids, and a status of Invited or
 * Active.
 */
using FluentValidation;
using ValroNix.Models;
using ValroNix.MobileCore.ViewModels.Projects;

namespace ValroNix.MobileCore.Validators.Projects
{
    public class ProjectInviteValidator : AbstractValidator<ProjectInvite>
    {
        public ProjectInviteValidator()
        {
            RuleFor(vm => vm.ProjectId).GreaterThan(0);
            // Checks each element separately, so an empty SiteIds list passes.
            RuleForEach(vm => vm.SiteIds).GreaterThan(0);
            // Every other InviteStatusType value fails this rule.
            RuleFor(vm => vm.InviteStatus).Must((vm, status, context) => { return status == InviteStatusType.Invited || status == InviteStatusType.Active; });
        }
    }
}
