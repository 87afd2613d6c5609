/*
 * Names a panel section of a given section type, with a required name of up to 100 characters and
 * a required short name of up to 10.
 */
using System.ComponentModel.DataAnnotations;

namespace ValroNix.Models
{
    public class PanelSectionModel : BaseModel
    {
        public override int Id { get; set; }
        public PanelSectionType Section { get; set; }

        [Required]
        [StringLength(100)]
        public string Name { get; set; }

        [Required]
        [StringLength(10)]
        public string ShortName { get; set; }

    }
}
