/*
 * Maps a row of the DrugLabel table: one drug label with its brand and generic names, maker and
 * Hidden flag, keyed by a DrugLabelId the row is given, not generated.
 */
using SQLite;
using ValroNix.Core.Data.Models.Common.Interfaces;

namespace ValroNix.Core.Data.Models.RentarelNet.Db
{
    [Table("DrugLabel")]
    public class DbDrugLabel : IDrugLabel
    {
        [PrimaryKey]
        public int DrugLabelId { get; set; }
        public int DrugLabelVersionId { get; set; }
        public string BrandName { get; set; }
        public string GenericName { get; set; }
        public string Manufacturer { get; set; }
        public bool Hidden { get; set; }
    }
}
