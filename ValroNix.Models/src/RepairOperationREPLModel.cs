using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace ValroNix.Models
{
    /// <summary>
    /// Replaced-parts operation. Body labour, paint labour and parts totals are kept apart from the
    /// overall total.
    /// </summary>
    public class RepairOperationREPLModel : BaseModel
    {
        public override int Id { get; set; }
        public IList<RepairOperationREPLPartModel> Parts { get; set; }

        /// <summary>
        /// Another name for Parts (not sent again as data, where a reader would add the parts twice).
        /// </summary>
        [System.Runtime.Serialization.IgnoreDataMember]
        public IList<RepairOperationREPLPartModel> RepairOperationREPLParts { get { return Parts; } set { Parts = value; } }
        public double? TotalLaborHours { get; set; }
        public double? TotalPaintLaborHours { get; set; }
        public double? TotalPriceLabor { get; set; }
        public double? TotalPricePaintLabor { get; set; }
        public double? TotalPriceParts { get; set; }
        public double? TotalPrice { get; set; }
    }
}
