/*
 * Maps a LinkDrugSummaryDrugLabel row, which ties one drug summary to one drug label by their ids.
 */
using SQLite;

namespace ValroNix.Core.Data.Models.RentarelNet.Db
{
    [Table("LinkDrugSummaryDrugLabel")]
    public class DbLinkDrugSummaryDrugLabel
    {
        [PrimaryKey]
        public int LinkDrugSummaryDrugLabelId { get; set; }
        public int DrugSummaryId { get; set; }
        public int DrugLabelId { get; set; }
    }
}
