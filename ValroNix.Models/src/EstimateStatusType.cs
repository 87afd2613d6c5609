/*
 * Estimate lifecycle states, each with a display description.
 */
using System.ComponentModel.DataAnnotations;

namespace ValroNix.Models
{
    public enum EstimateStatusType
    {
        [Display(Description = "Assignment")]
        Assignment = 0,
        [Display(Description = "Open")]
        Open = 1,
        /// <summary>
        /// No member has value 2, so Closed is 3.
        /// </summary>
        [Display(Description = "Closed")]
        Closed = 3,
        [Display(Description = "Deleted")]
        Deleted = 4,
    }
}
