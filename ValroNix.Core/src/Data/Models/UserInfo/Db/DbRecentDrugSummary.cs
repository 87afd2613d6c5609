/*
 * Maps a RecentDrugSummary row; Id is auto-incremented, so the same DrugSummaryId may sit in more
 * than one row.
 */
using SQLite;
using ValroNix.Core.Data.Models.Common.Interfaces;

namespace ValroNix.Core.Data.Models.UserInfo.Db
{
    [Table("RecentDrugSummary")]
    public class DbRecentDrugSummary : IRecentDrugSummary
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public int DrugSummaryId { get; set; }
    }
}
