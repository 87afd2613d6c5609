/*
 * Holds one summary section's heading and content, whether it is collapsed and whether it has
 * detail.
 */
namespace ValroNix.Core.Models
{
    public class DrugSummarySectionModel
    {
        #region Properties

        public string SectionHeader { get; set; }

        public string SectionContent { get; set; }

        public bool Collapsed { get; set; }

        public bool HasDetail { get; set; }

        #endregion
    }
}
