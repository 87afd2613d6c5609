/*
 * A vehicle type with three required fields, each capped at 250 characters: its name, a name for a
 * VIN API, and a URL.
 */
using System.ComponentModel.DataAnnotations;

namespace ValroNix.Models
{
    public class VehicleTypeModel : BaseModel
    {
        public override int Id { get; set; }
        [Required]
        [StringLength(250)]
        public string Name { get; set; }
        [Required]
        [StringLength(250)]
        public string VINAPIName { get; set; }
        [Required]
        [StringLength(250)]
        public string FilletUrl {get;set;}
    }
}
