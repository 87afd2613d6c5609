/*
 * Carries the user name for a password reset; the name is required and limited to 250 characters.
 */
using System.ComponentModel.DataAnnotations;

namespace ValroNix.Models
{
    public class ResetPasswordModel
    {
        [StringLength(250)]
        [Required]
        public string UserName { get; set; }
    }
}
