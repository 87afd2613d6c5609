/*
 * A vehicle model tied to its make by VehicleMakeId, with a required name and an optional
 * four-character year.
 */
using System.ComponentModel.DataAnnotations;

namespace ValroNix.Models
{
    public class VehicleModelModel : BaseModel
    {
        public override int Id { get; set; }
        public int VehicleMakeId { get; set; }
        public virtual VehicleMakeModel VehicleMake { get; set; }
        [Required]
        [StringLength(250)]
        public string Name { get; set; }
        [StringLength(4)]
        public string Year { get; set; }
    }
}
