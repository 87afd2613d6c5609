/*
 * Names one size column of a rate matrix. Price cells refer to it through RateMatrixSizeId, and
 * its name is required and capped at 250 characters.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ValroNix.Models
{
    public class RateMatrixSizeModel : BaseModel
    {
        public override int Id { get; set; }

        public int RateMatrixId { get; set; }
        [StringLength(250)]
        [Required()]
        public string Name { get; set; }

        public DateTimeOffset? CreatedDate { get; set; }
        public DateTimeOffset? UpdatedDate { get; set; }
    }

}
