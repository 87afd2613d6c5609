/*
 * Requires a Project to have a non-empty Name; NotEmpty rejects null, empty and whitespace-only
 * strings.
 */
using FluentValidation;
using ValroNix.MobileCore.ViewModels.Projects;

namespace ValroNix.MobileCore.Validators.Projects
{
    public class ProjectValidator : AbstractValidator<Project>
    {
        public ProjectValidator()
        {
            RuleFor(vm => vm.Name).NotEmpty();
        }
    }
}
