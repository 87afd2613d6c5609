/*
 * Carries an invitation of a person to a project's sites: a role, the chosen site ids or per-site
 * invites, notes from both sides and the invite status. FirstName, LastName and Email are
 * Required. The two lists stay null unless a caller assigns them.
 */
using ValroNix.Models.Enums;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace ValroNix.Models
{
    public class InviteProjectSiteAccountModel
    {
        public int ProjectSiteAccountId { get; set; }

        [Required]
        [StringLength(250)]
        public string FirstName { get; set; }

        [Required]
        [StringLength(250)]
        public string LastName { get; set; }

        [StringLength(250)]
        [Required]
        public string Email { get; set; }

        [StringLength(25)]
        public string CellPhone { get; set; }

        public ProjectSiteRoleType ProjectSiteRole { get; set; }

        public IList<int> SiteIds { get; set; }

        public IList<SiteAccountInviteModel> SiteAccountInvites { get; set; }

        public string InviteNotes { get; set; }

        public string ResponseNotes { get; set; }

        public InviteStatusType InviteStatus { get; set; }

        public bool IsProjectOwner { get; set; }
    }
}
