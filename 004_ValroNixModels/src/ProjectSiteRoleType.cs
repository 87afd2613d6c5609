using System.ComponentModel.DataAnnotations;

namespace ValroNix.Models
{
    /// <summary>
    /// Owner is 0 and the other roles start at 4; the descriptions give the labels shown.
    /// </summary>
    public enum ProjectSiteRoleType
    {
        Owner = 0,
        Estimator = 4,
        [Display(Description = "R&I Tech")]
        RiTech = 5,
        [Display(Description = "RENTAREL Tech")]
        RentarelTech = 6,
        [Display(Description = "CONV Tech")]
        ConvTech = 7
    }
}
