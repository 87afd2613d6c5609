/*
 * Maps a row of the reference data's DrugClass table: one drug class, keyed by its given id.
 */
using SQLite;
using ValroNix.Core.Data.Models.Common.Interfaces;

namespace ValroNix.Core.Data.Models.RentarelNet.Db
{
    [Table("DrugClass")]
    public class DbDrugClass : IDrugClass
    {
        [PrimaryKey]
        public int DrugClassId { get; set; }
        public string ClassName { get; set; }
    }
}
