using System.Linq;
using ReactiveUI;
using ValroNix.MobileCore.ViewModels.ProjectSiteUsers;
using ValroNix.Models;

namespace ValroNix.MobileCore.Maps.ModelToViewModel.ProjectSiteInvite {
    /// <summary>
    /// Copies a site invitation into the screen model.
    /// </summary>
    public class InviteProjectSiteAccountModelToProjectSiteUserInvite : IMapToNew<InviteProjectSiteAccountModel, ProjectSiteUserInvite>, IMapToExisting<InviteProjectSiteAccountModel, ProjectSiteUserInvite> {
        #region IMapToNew
        /// <summary>
        /// Map(source, target) returns early on null, so a null source yields a blank invite.
        /// </summary>
        public ProjectSiteUserInvite Map(InviteProjectSiteAccountModel source) {
            ProjectSiteUserInvite target = new ProjectSiteUserInvite();
            Map(source, target);
            return target;
        }
        #endregion

        #region IMapToExisting
        public void Map(InviteProjectSiteAccountModel source, ProjectSiteUserInvite target) {
            if(source == null) {
                return;
            }
            target.CellPhone = source.CellPhone;
            target.Email = source.Email;
            target.FirstName = source.FirstName;
            target.InviteNotes = source.InviteNotes;
            target.InviteStatus = source.InviteStatus;
            target.LastName = source.LastName;
            target.ProjectSiteRole = source.ProjectSiteRole;
            target.ResponseNotes = source.ResponseNotes;
            target.IsProjectOwner = source.IsProjectOwner;
            // SiteIds and Sites are copied into new ReactiveLists so the screen can observe changes;
            // a null source list leaves the target's current list as it is. Sites holds the rates as
            // the screen enters them: the commission and each percent rate as a whole percentage
            // (0.45 becomes 45), the flat rates as they are.
            if (source.SiteIds != null)
                target.SiteIds = new ReactiveList<int>(source.SiteIds);
            if (source.SiteAccountInvites != null)
                target.Sites = new ReactiveList<SiteAccountInvite>(source.SiteAccountInvites.Select(o => new SiteAccountInvite {
                    SiteId = o.SiteId ?? 0, SiteName = o.SiteName, IsSiteManager = o.IsSiteManager, ShowSingleCommission = o.ShowSiteCommission, Commission = o.Commission * 100,
                    TechRateCar = o.IsTechRateCarPercent ? o.TechRateCar * 100 : o.TechRateCar, IsTechRateCarPercent = o.IsTechRateCarPercent,
                    TechRateSuv = o.IsTechRateSuvPercent ? o.TechRateSuv * 100 : o.TechRateSuv, IsTechRateSuvPercent = o.IsTechRateSuvPercent,
                    TechRateVan = o.IsTechRateVanPercent ? o.TechRateVan * 100 : o.TechRateVan, IsTechRateVanPercent = o.IsTechRateVanPercent,
                    TechRateTruck = o.IsTechRateTruckPercent ? o.TechRateTruck * 100 : o.TechRateTruck, IsTechRateTruckPercent = o.IsTechRateTruckPercent }));
        }
        #endregion
    }
}
