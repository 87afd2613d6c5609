/*
 * Maps a FullLabelSection row: one section of a drug label, found by DrugLabelId, with its code,
 * name and Url.
 */
using SQLite;
using ValroNix.Core.Data.Models.Common.Interfaces;

namespace ValroNix.Core.Data.Models.RentarelNet.Db
{
    [Table("FullLabelSection")]
    public class DbFullLabelSection : IFullLabelSection
    {
        [PrimaryKey]
        public int FullLabelSectionId { get; set; }
        public int DrugLabelId { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string Url { get; set; }
        /// <summary>
        /// Gives the section's place within its label; the mapping itself puts no order on the
        /// rows.
        /// </summary>
        public int SortOrder { get; set; }
    }
}
