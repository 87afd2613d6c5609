using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace ValroNix.Models
{
    /// <summary>
    /// RENTAREL operation: the dent items and their rolled-up totals.
    /// </summary>
    public class RepairOperationRENTARELModel : BaseModel
    {
        public override int Id { get; set; }
        public IList<RepairOperationRENTARELItemModel> Items { get; set; }
        public double? TotalLaborHours { get; set; }
        public double? TotalPriceLabor { get; set; }
        public double? TotalPrice { get; set; }
    }
}
