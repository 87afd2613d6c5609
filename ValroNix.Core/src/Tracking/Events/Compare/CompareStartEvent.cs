/*
 * A compare-items tracking event that records each item, with GroupName left as "".
 */
using System.Collections.Generic;
using ValroNix.Core.Data.Models.Common.Interfaces;

namespace ValroNix.Core.Tracking.Events.Compare
{
    public class CompareStartEvent : BaseCompareItemsEvent
    {
        public CompareStartEvent(List<IDrugSummaryInfo> compareItems) : base(compareItems)
        {
        }
    }
}
