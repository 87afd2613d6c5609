/*
 * A named user classification; the name is required and capped at 250 characters.
 */
using System.ComponentModel.DataAnnotations;

namespace ValroNix.Models
{
    public class UserClassificationModel : BaseModel
    {
        public override int Id { get; set; }

        [Required]
        [StringLength(250)]
        public string Name { get; set; }
    }
}
