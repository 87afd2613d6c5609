/*
 * Links a contact to a project and a site, holding both the id and the object reference for each,
 * with an optional sales commission percent.
 */
using System.ComponentModel.DataAnnotations;

namespace ValroNix.Models
{
    public class ProjectSiteContactModel : BaseModel
    {
        public override int Id { get; set; }

        public int ProjectId { get; set; }
        public ProjectModel Project { get; set; }

        public int SiteId { get; set; }
        public SiteModel Site { get; set; }

        public int ContactId { get; set; }
        public ContactModel Contact { get; set; }

        public double? SalesCommissionPercent { get; set; }
    }
}
