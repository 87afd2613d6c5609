/*
 * Groups the SUBL items of one operation with nullable labor-hour, labor-price and overall totals.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace ValroNix.Models
{
    public class RepairOperationSUBLModel : BaseModel
    {
        public override int Id { get; set; }
        public IList<RepairOperationSUBLItemModel> Items { get; set; }
        public double? TotalLaborHours { get; set; }
        public double? TotalPriceLabor { get; set; }
        public double? TotalPrice { get; set; }
    }
}
