/*
 * Maps a SavedDrugSummary row; DrugSummaryId is the key, so each summary is saved once.
 */
using SQLite;

namespace ValroNix.Core.Data.Models.UserInfo.Db
{
    [Table("SavedDrugSummary")]
    public class DbSavedDrugSummary
    {
        [PrimaryKey]
        public int DrugSummaryId { get; set; }
    }
}
