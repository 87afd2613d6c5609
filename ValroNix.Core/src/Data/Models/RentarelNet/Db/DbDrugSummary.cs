/*
 * Maps a row of the DrugSummary table: a monograph with its generic and other brand names, keyed
 * by a given DrugSummaryId that the link tables point at.
 */
using SQLite;
using ValroNix.Core.Data.Models.Common.Interfaces;

namespace ValroNix.Core.Data.Models.RentarelNet.Db
{
    [Table("DrugSummary")]
    public class DbDrugSummary : IDrugSummary
    {
        [PrimaryKey]
        public int DrugSummaryId { get; set; }
        public int DrugSummaryVersionId { get; set; }
        public string MonographName { get; set; }
        public string GenericName { get; set; }
        public string OtherBrandName { get; set; }
    }
}
