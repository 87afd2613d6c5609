using SQLite;

namespace ValroNix.Core.Data.Models.UserInfo.Db
{
    /// <summary>
    /// Whether a one-time feature (tip, sample data) has been shown; Name is an AppFeatureNames name.
    /// </summary>
    [Table("AppFeature")]
    public class DbAppFeature
    {
        [PrimaryKey]
        public string Name { get; set; }
        public bool HasBeenShown { get; set; }
    }
}
