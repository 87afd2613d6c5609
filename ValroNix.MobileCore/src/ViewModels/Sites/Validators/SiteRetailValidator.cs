/*
 * Requires the site reached through ContainerViewModel to have body and paint labor rates, a PM
 * rate and a payment type, each failing when null, empty or default.
 */
using ValroNix.Models;
using FluentValidation;

namespace ValroNix.MobileCore.ViewModels.Sites.Validators
{
    public class SiteRetailValidator : AbstractValidator<SiteRetailViewModel>
    {
        public SiteRetailValidator()
        {
            RuleFor(o => o.ContainerViewModel.Site.LaborRateBody).NotEmpty();
            RuleFor(o => o.ContainerViewModel.Site.LaborRatePaint).NotEmpty();
            RuleFor(o => o.ContainerViewModel.Site.PMRate).NotEmpty();
            RuleFor(o => o.ContainerViewModel.Site.PaymentType).NotEmpty();
        }
    }
}
