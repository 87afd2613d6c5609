using SQLite;

namespace ValroNix.Core.Data.Models.UserInfo.Db
{
    /// <summary>
    /// A drug of a comparison list; the unique index keeps a drug once per list.
    /// </summary>
    [Table("DrugCompareItem")]
    public class DbDrugCompareItem
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        [Indexed(Name = "GroupDrug", Order = 1, Unique = true)]
        public int GroupId { get; set; }
        [Indexed(Name = "GroupDrug", Order = 2, Unique = true)]
        public int DrugSummaryId { get; set; }
        public int SortOrder { get; set; }
    }
}
