/*
 * Maps a DrugSummaryGeneric row: one generic name and its brand names, tied to a drug summary
 * through DrugSummaryId.
 */
using SQLite;

namespace ValroNix.Core.Data.Models.RentarelNet.Db
{
    [Table("DrugSummaryGeneric")]
    public class DbDrugSummaryGeneric
    {
        [PrimaryKey]
        public int DrugSummaryGenericId { get; set; }
        public int DrugSummaryId { get; set; }
        public string GenericName { get; set; }
        public string BrandNames { get; set; }
    }
}
