/*
 * Pairs a PanelLocationType value with a required display Name of up to 100 characters and a
 * required ShortName of up to 10.
 */
using ValroNix.Models.Enums;
using System.ComponentModel.DataAnnotations;

namespace ValroNix.Models
{
    public class PanelLocationModel : BaseModel
    {
        public override int Id { get; set; }

        public PanelLocationType Location { get; set; }

        [Required]
        [StringLength(100)]
        public string Name { get; set; }

        [Required]
        [StringLength(10)]
        public string ShortName { get; set; }
    }
}
