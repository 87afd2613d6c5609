/*
 * Describes a tech's link to an estimate: contact details, whether the tech is assigned, an
 * optional role, and a nullable tech rate that is read together with the IsTechRatePercent flag.
 */
using System.ComponentModel.DataAnnotations;

namespace ValroNix.Models
{
    public class EstimateTechModel
    {
        public int AccountId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public bool IsAssigned { get; set; }
        public string EmailAddress { get; set; }
        public string CellPhone { get; set; }
        public string OtherPhone { get; set; }
        public double? TechRate { get; set; }
        public ProjectSiteRoleType? ProjectSiteRoleType { get; set; }
        public bool IsTechRatePercent { get; set; }
    }
}
