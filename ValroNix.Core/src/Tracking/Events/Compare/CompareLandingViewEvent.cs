/*
 * A compare-items tracking event that records each item. It passes no group, so GroupName is "".
 */
using System.Collections.Generic;
using ValroNix.Core.Data.Models.Common.Interfaces;

namespace ValroNix.Core.Tracking.Events.Compare
{
    public class CompareLandingViewEvent : BaseCompareItemsEvent
    {
        public CompareLandingViewEvent(List<IDrugSummaryInfo> compareItems) : base(compareItems)
        {
        }
    }
}
