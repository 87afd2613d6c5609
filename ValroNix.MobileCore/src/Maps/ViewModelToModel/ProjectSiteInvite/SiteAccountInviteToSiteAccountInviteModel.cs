/*
 * Turns a SiteAccountInvite into a SiteAccountInviteModel, dividing the commission and any rate
 * marked as a percent by 100 and passing flat rates through as they are. The per-vehicle percent
 * flags are copied alongside, so the target still shows which rates were scaled.
 */
namespace ValroNix.MobileCore.Maps.ViewModelToModel.ProjectSiteInvite
{
    using MobileCore.ViewModels.ProjectSiteUsers;
    using Models;

    public class SiteAccountInviteToSiteAccountInviteModel : IMapToNew<SiteAccountInvite, SiteAccountInviteModel>, IMapToExisting<SiteAccountInvite, SiteAccountInviteModel>
    {
        public SiteAccountInviteModel Map(SiteAccountInvite source)
        {
            var target = new SiteAccountInviteModel();
            Map(source, target);
            return target;
        }

        public void Map(SiteAccountInvite source, SiteAccountInviteModel target)
        {
            if (source == null)
                return;

            // Commission is divided by 100 unconditionally, and a null Commission becomes 0 rather
            // than null.
            target.Commission = (source.Commission ?? 0) / 100;
            // With the flag set a null rate becomes 0 before dividing; with it clear the rate is
            // copied unchanged, so null stays null and 20 stays 20. The three rates below follow
            // the same rule.
            target.TechRateCar = source.IsTechRateCarPercent
                ? (source.TechRateCar ?? 0) / 100
                : source.TechRateCar;
            target.TechRateSuv = source.IsTechRateSuvPercent
                ? (source.TechRateSuv ?? 0) / 100
                : source.TechRateSuv;
            target.TechRateVan = source.IsTechRateVanPercent
                ? (source.TechRateVan ?? 0) / 100
                : source.TechRateVan;
            target.TechRateTruck = source.IsTechRateTruckPercent
                ? (source.TechRateTruck ?? 0) / 100
                : source.TechRateTruck;
            target.IsTechRateCarPercent = source.IsTechRateCarPercent;
            target.IsTechRateSuvPercent = source.IsTechRateSuvPercent;
            target.IsTechRateVanPercent = source.IsTechRateVanPercent;
            target.IsTechRateTruckPercent = source.IsTechRateTruckPercent;
            target.IsSiteManager = source.IsSiteManager;
            // The target's ShowSiteCommission takes its value from ShowSingleCommission.
            target.ShowSiteCommission = source.ShowSingleCommission;
            target.SiteId = source.SiteId;
            target.SiteName = source.SiteName;
        }
    }
}
