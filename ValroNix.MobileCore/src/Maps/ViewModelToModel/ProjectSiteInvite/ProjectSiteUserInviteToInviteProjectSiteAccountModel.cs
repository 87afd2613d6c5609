/*
 * Builds an InviteProjectSiteAccountModel from a ProjectSiteUserInvite, copying the invitee's
 * details, notes and status, and turns each nested site invite into a model through
 * SiteAccountInviteToSiteAccountInviteModel, which scales its rates.
 */
namespace ValroNix.MobileCore.Maps.ViewModelToModel.ProjectSiteInvite
{
    using System.Collections.Generic;
    using System.Linq;
    using MobileCore.ViewModels.ProjectSiteUsers;
    using Models;
    public class ProjectSiteUserInviteToInviteProjectSiteAccountModel : IMapToNew<ProjectSiteUserInvite, InviteProjectSiteAccountModel>, IMapToExisting<ProjectSiteUserInvite, InviteProjectSiteAccountModel>
    {
        public InviteProjectSiteAccountModel Map(ProjectSiteUserInvite source)
        {
            var target = new InviteProjectSiteAccountModel();
            Map(source, target);
            return target;
        }

        public void Map(ProjectSiteUserInvite source, InviteProjectSiteAccountModel target)
        {
            if (source == null)
                return;

            target.CellPhone = source.CellPhone;
            target.Email = source.Email;
            target.FirstName = source.FirstName;
            target.InviteNotes = source.InviteNotes;
            target.InviteStatus = source.InviteStatus;
            target.LastName = source.LastName;
            target.ProjectSiteRole = source.ProjectSiteRole;
            target.ResponseNotes = source.ResponseNotes;
            // A null SiteIds or Sites leaves the matching target property as it was, which matters
            // when mapping onto an existing model.
            if (source.SiteIds != null)
            {
                // The list is assigned by cast rather than rebuilt, so its runtime object must
                // implement IList<int>.
                target.SiteIds = (IList<int>)source.SiteIds;
            }


            if (source.Sites != null)
            {
                var mapper = new SiteAccountInviteToSiteAccountInviteModel();
                // A null entry in Sites becomes a default SiteAccountInviteModel, because the
                // nested one-argument Map creates a target before its null check.
                target.SiteAccountInvites = source.Sites.Select(o => mapper.Map(o)).ToList();
            }
        }
    }
}
