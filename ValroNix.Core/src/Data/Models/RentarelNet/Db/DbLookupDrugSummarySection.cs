/*
 * Maps a LookupDrugSummarySection row: a kind of drug summary section, named by Code, with its
 * default SortOrder and its Hidden and Active flags.
 */
using SQLite;

namespace ValroNix.Core.Data.Models.RentarelNet.Db
{
    [Table("LookupDrugSummarySection")]
    public class DbLookupDrugSummarySection
    {
        [PrimaryKey]
        public int LookupDrugSummarySectionId { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
        public int SortOrder { get; set; }
        public bool Hidden { get; set; }
        public bool Active { get; set; }
    }
}
