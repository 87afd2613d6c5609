/*
 * Holds labor and PM multipliers for a vehicle panel, with optional blend multipliers and notes;
 * the blend values are nullable and the base ones are not.
 */
using System.ComponentModel.DataAnnotations;

namespace ValroNix.Models
{
    public class RENTARELCompareModel : BaseModel
    {
        public override int Id { get; set; }

        public int VehiclePanelId { get; set; }
        public double LaborMultiplier { get; set; }
        public double PMMultiplier { get; set; }
        public double? BlendLaborMultiplier { get; set; }
        public double? BlendPMMultiplier { get; set; }
        public string Notes { get; set; }
    }
}
