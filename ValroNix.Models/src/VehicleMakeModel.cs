/*
 * A vehicle make with a required name of at most 250 characters.
 */
using System.ComponentModel.DataAnnotations;

namespace ValroNix.Models
{
    public class VehicleMakeModel : BaseModel
    {
        public override int Id { get; set; }
        [Required]
        [StringLength(250)]
        public string Name { get; set; }
    }
}
