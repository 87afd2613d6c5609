/*
 * Wraps one page of results: a summary whose type derives from PagedSummaryBase and the page's
 * items. Both type arguments need public parameterless constructors.
 */
using System.Collections.Generic;

namespace ValroNix.Models
{
    public class PagedResultModel<TSummary, TData> where TSummary : PagedSummaryBase, new() where TData : new()
    {
        public PagedResultModel()
        {
        }

        public PagedResultModel(TSummary summary, IEnumerable<TData> data)
        {
            Summary = summary;
            Data = data;
        }

        public TSummary Summary { get; set; }
        public IEnumerable<TData> Data { get; set; }
    }
}
