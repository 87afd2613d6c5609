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
            // SiteIds is copied into a new ReactiveList so the screen can observe changes; a null
            // source list leaves the target's current list as it is.
            if (source.SiteIds != null)
                target.SiteIds = new ReactiveList<int>(source.SiteIds);
        }
        #endregion
    }
}
