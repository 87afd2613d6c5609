/*
 * Holds a total count as the base summary of a paged result; other summaries derive from it.
 */
namespace ValroNix.Models
{
    public class PagedSummaryBase
    {
        public int TotalCount { get; set; }
    }
}
