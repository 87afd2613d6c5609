using System;
using SQLite;

namespace ValroNix.Core.Data.Models.RentarelNet.Db
{
    /// <summary>
    /// The single row (Id 1) holding the version the reference data was last synchronized to.
    /// </summary>
    [Table("DatabaseVersion")]
    public class DbDatabaseVersion
    {
        [PrimaryKey]
        public int Id { get; set; }
        public long VersionId { get; set; }
        public DateTime LocalLastUpdatedUtc { get; set; }
        public string AppVersion { get; set; }
    }
}
