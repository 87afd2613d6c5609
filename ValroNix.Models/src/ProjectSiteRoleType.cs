/*
 * Roles a person can hold at a project site; the values are not contiguous, and three roles carry
 * display descriptions.
 */
using System.ComponentModel.DataAnnotations;

namespace ValroNix.Models
{
    public enum ProjectSiteRoleType
    {
        Owner = 0,
        /// <summary>
        /// No member takes 1, 2 or 3, so Estimator jumps from Owner's 0 to 4.
        /// </summary>
        Estimator = 4,
        [Display(Description = "R&I Tech")]
        RiTech = 5,
        [Display(Description = "RENTAREL Tech")]
        RentarelTech = 6,
        [Display(Description = "CONV Tech")]
        ConvTech = 7,
        RepairInstaller = 8,
        RepairTechnician = 9,
        Rep = 10,
        None = 11,
        Unknown = 12,
        Technician = 13,
        Installer = 14,
        ScannerSales = 15,
        ProjectManager = 16,
        Admin = 17,
        EstimatorManager = 18,
        RestTech = 19,
        RiTechnician = 20,
        ViewerOnly = 21,
        Unusable = 22
    }
}
