/*
 * Defines one add-on charge within the rate matrix named by RateMatrixId. Value is a flat amount,
 * or a factor on a base price when IsMultiplier is set. RepairOperationAddOnModel.TotalPriceCalc
 * applies it that way and caps the result at a panel maximum.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ValroNix.Models
{
    public class RateMatrixAddOnModel : BaseModel
    {
        public override int Id { get; set; }
        public int RateMatrixId { get; set; }
        [StringLength(250)]
        [Required]
        public string Name { get; set; }
        [StringLength(1000)]
        public string Description { get; set; }
        public double Value { get; set; }
        public bool IsMultiplier { get; set; }
        public bool IsSoftDeleted { get; set; }
        public int? MaxOccurrences { get; set; }
        public double? MaxPanelValue { get; set; }
        public double? MaxVehicleValue { get; set; }

        public DateTimeOffset? CreatedDate { get; set; }
        public DateTimeOffset? UpdatedDate { get; set; }
    }
}
