/*
 * Describes a project owned by an account: a required name and address, optional coordinates, a
 * non-nullable radius, a site count, whether it has users, and the current user's role on it.
 */
using ValroNix.Models.Enums;
using System.ComponentModel.DataAnnotations;

namespace ValroNix.Models
{
    public class ProjectModel : BaseModel
    {
        public override int Id { get; set; }

        public int AccountId { get; set; }

        [Required]
        [StringLength(250)]
        public string Name { get; set; }

        [StringLength(250)]
        [Required]
        public string Address { get; set; }

        public double? Latitude { get; set; }

        public double? Longitude { get; set; }

        [Required]
        public double Radius { get; set; }

        public int SitesCount { get; set; }

        public bool HasUsers { get; set; }

        public ProjectSiteRoleType CurrentUserRole { get; set; }
    }
}
