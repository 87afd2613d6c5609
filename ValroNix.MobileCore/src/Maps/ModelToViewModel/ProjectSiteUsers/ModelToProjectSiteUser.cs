/*
 * Copies a user's project or site membership from the server model into the view model. The
 * account is converted with its own mapper, and Sites is assigned directly, without a mapper. A
 * null source gives an empty object, or leaves the target untouched.
 */
using ValroNix.MobileCore.ViewModels.ProjectSiteUsers;
using ValroNix.Models;

namespace ValroNix.MobileCore.Maps.ModelToViewModel.ProjectSiteUsers
{
    /// <summary>
    /// Maps a user's membership of a project, or of some of its sites.
    /// </summary>
    public class
        ModelToProjectSiteUser :
            IMapToNew<ProjectSiteAccountModel, ProjectSiteUser>,
            IMapToExisting<ProjectSiteAccountModel, ProjectSiteUser>
    {

        public ProjectSiteUser Map(ProjectSiteAccountModel source)
        {
            var entity = new ProjectSiteUser();

            if (source != null)
                Map(source, entity);

            return entity;
        }

        public void Map(ProjectSiteAccountModel source, ProjectSiteUser target)
        {
            if (source == null)
                return;

            // The model's Id becomes ProjectSiteUserId.
            target.ProjectSiteUserId = source.Id;
            target.ProjectId = source.ProjectId;
            target.SiteId = source.SiteId;
            target.AccountId = source.AccountId;
            // Unlike the invoice mapper, this passes Account to the mapper without checking it for
            // null first.
            target.Account = new AccountModelToAccount().Map(source.Account);
            target.InviteStatus = source.InviteStatus;
            target.ProjectSiteRole = source.ProjectSiteRole;
            target.Sites = source.Sites;
        }
    }
}
