/*
 * Describes a panel by a required Name of up to 250 characters and an optional Description of up
 * to 1000.
 */
using System.ComponentModel.DataAnnotations;

namespace ValroNix.Models
{
    public class PanelModel : BaseModel
    {
        public override int Id { get; set; }

        [Required]
        [StringLength(250)]
        public string Name { get; set; }

        [StringLength(1000)]
        public string Description { get; set; }
    }
}
