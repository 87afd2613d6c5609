using System;
using SQLite;

namespace ValroNix.Core.Data.Models.RentarelNet.Db
{
    /// <summary>
    /// NeedsData stays true until the section HTML has been downloaded into SectionHtml.
    /// </summary>
    [Table("DrugSummarySection")]
    public class DbDrugSummarySection
    {
        [PrimaryKey]
        public int DrugSummarySectionId { get; set; }
        public int DrugSummaryId { get; set; }
        public int LookupDrugSummarySectionId { get; set; }
        public string Url { get; set; }
        public string SectionHtml { get; set; }
        public bool NeedsData { get; set; }
        public DateTime? LastSyncAttempt { get; set; }
    }
}
