using SQLite;

namespace ValroNix.Core.Data.Models.UserInfo.Db
{
    /// <summary>
    /// The user's own place for a drug summary section, where it differs from the lookup order.
    /// </summary>
    [Table("DrugSummarySectionOrder")]
    public class DbDrugSummarySectionOrder
    {
        [PrimaryKey]
        public int LookupDrugSummarySectionId { get; set; }
        public int SortOrder { get; set; }
    }
}
