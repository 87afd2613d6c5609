/*
 * Which side a panel is on, with display descriptions, numbered 1 and 2.
 */
using System.ComponentModel.DataAnnotations;

namespace ValroNix.Models
{
    public enum PanelLocationType
    {
        [Display(Description = "Left")]
        Left = 1,
        [Display(Description = "Right")]
        Right = 2
    }
}
