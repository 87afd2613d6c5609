/*
 * Whether a panel is front or rear, with display descriptions, numbered 1 and 2.
 */
using System.ComponentModel.DataAnnotations;

namespace ValroNix.Models
{
    public enum PanelSectionType
    {
        [Display(Description = "Front")]
        Front = 1,
        [Display(Description = "Rear")]
        Rear = 2
    }
}
