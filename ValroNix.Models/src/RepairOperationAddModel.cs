/*
 * Groups the add-on lines of a repair operation with a combined total that is nullable, so it can
 * stay unset.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace ValroNix.Models
{
    public class RepairOperationAddModel : BaseModel
    {
        public override int Id { get; set; }
        public IList<RepairOperationAddOnModel> AddOns { get; set; }
        public double? TotalPrice { get; set; }
    }
}
