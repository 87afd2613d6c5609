/*
 * A compare-items tracking event that records the loaded group's name and each compared item.
 */
using System.Collections.Generic;
using ValroNix.Core.Data.Models.Common.Interfaces;

namespace ValroNix.Core.Tracking.Events.Compare
{
    public class CompareGroupLoadedEvent : BaseCompareItemsEvent
    {
        public CompareGroupLoadedEvent(List<IDrugSummaryInfo> compareItems, string groupName) : base(compareItems, groupName)
        {
        }
    }
}
