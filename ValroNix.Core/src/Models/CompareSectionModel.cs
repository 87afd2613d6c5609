/*
 * Holds a section's name and whether it is currently expanded.
 */
namespace ValroNix.Core.Models
{
    public class CompareSectionModel
    {
        public bool IsExpanded { get; set; }
        public string SectionName { get; set; }
    }
}
