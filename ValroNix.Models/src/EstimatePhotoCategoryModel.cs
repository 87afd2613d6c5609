/*
 * Names a photo category within one estimate, with a Required flag and an Amount count. Required
 * is an ordinary bool property, not the validation attribute.
 */
using System.ComponentModel.DataAnnotations;

namespace ValroNix.Models
{
    public class EstimatePhotoCategoryModel : BaseModel
    {
        public override int Id { get; set; }

        public int EstimateId { get; set; }

        [StringLength(250)]
        public string Name { get; set; }

        public bool Required { get; set; }

        public int Amount { get; set; }
    }
}
