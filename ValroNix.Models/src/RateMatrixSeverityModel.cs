/*
 * Names one severity band of a rate matrix, with integer Min and Max values. Price cells refer to
 * it through RateMatrixSeverityId.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ValroNix.Models
{
    public class RateMatrixSeverityModel : BaseModel
    {
        public override int Id { get; set; }
        public int RateMatrixId { get; set; }
        [StringLength(250)]
        [Required()]
        public string Name { get; set; }
        public int Min { get; set; }
        public int Max { get; set; }

        public DateTimeOffset? CreatedDate { get; set; }
        public DateTimeOffset? UpdatedDate { get; set; }
    }

}
