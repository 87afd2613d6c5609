using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace ValroNix.Models
{
    /// <summary>
    /// Remove and install operation: its parts and their labour totals.
    /// </summary>
    public class RepairOperationRIModel : BaseModel
    {
        public override int Id { get; set; }
        public IList<RepairOperationRIPartModel> Parts { get; set; }

        /// <summary>
        /// Another name for Parts (not sent again as data, where a reader would add the parts twice).
        /// </summary>
        [System.Runtime.Serialization.IgnoreDataMember]
        public IList<RepairOperationRIPartModel> RepairOperationRIParts { get { return Parts; } set { Parts = value; } }
        public double? TotalLaborHours { get; set; }
        public double? TotalPriceLabor { get; set; }
        public double? TotalPrice { get; set; }
    }
}
