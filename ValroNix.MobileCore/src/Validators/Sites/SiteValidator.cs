/*
 * Requires a Site to have a non-empty name and a positive project id, while its SiteId may be zero
 * but not negative.
 */
using FluentValidation;
using ValroNix.MobileCore.ViewModels.Sites;

namespace ValroNix.MobileCore.Validators.Sites
{
    public class SiteValidator : AbstractValidator<Site>
    {
        public SiteValidator()
        {
            RuleFor(vm => vm.Name).NotEmpty();
            RuleFor(vm => vm.ProjectId).GreaterThan(0);
            RuleFor(vm => vm.SiteId).GreaterThanOrEqualTo(0);
        }
    }
}
