/*
 * Describes a part belonging to one panel, by PanelId with an optional loaded Panel. Price and
 * LaborHours are non-nullable and read 0 when unset.
 */
using System.ComponentModel.DataAnnotations;

namespace ValroNix.Models
{
    public class PartModel : BaseModel
    {
        public override int Id { get; set; }

        public int PanelId { get; set; }

        public PanelModel Panel { get; set; }

        [Required]
        [StringLength(250)]
        public string Name { get; set; }

        [StringLength(1000)]
        public string Description { get; set; }

        public double Price { get; set; }

        public double LaborHours { get; set; }
    }
}
