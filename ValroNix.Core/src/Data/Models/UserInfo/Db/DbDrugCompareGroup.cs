using SQLite;

namespace ValroNix.Core.Data.Models.UserInfo.Db
{
    /// <summary>
    /// A saved comparison list. SortGroup 0 marks the user's own lists, any other value the
    /// popular (sample) ones.
    /// </summary>
    [Table("DrugCompareGroup")]
    public class DbDrugCompareGroup
    {
        [PrimaryKey, AutoIncrement, Column("_id")]
        public int? Id { get; set; }
        public string Name { get; set; }
        public int SortOrder { get; set; }
        public int SortGroup { get; set; }
    }
}
