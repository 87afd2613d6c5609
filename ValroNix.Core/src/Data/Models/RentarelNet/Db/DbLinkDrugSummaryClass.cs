/*
 * Maps a LinkDrugSummaryClass row, which ties one drug summary to one drug class by their ids.
 */
using SQLite;

namespace ValroNix.Core.Data.Models.RentarelNet.Db
{
    [Table("LinkDrugSummaryClass")]
    public class DbLinkDrugSummaryClass
    {
        [PrimaryKey]
        public int LinkDrugSummaryClassId { get; set; }
        public int DrugSummaryId { get; set; }
        public int DrugClassId { get; set; }
    }
}
