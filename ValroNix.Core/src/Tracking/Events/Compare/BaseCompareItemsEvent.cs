/*
 * A base tracking event that records a group name and a drug summary entry for each item in a
 * compare list. Both constructors route through LoadProperties.
 */
using System.Collections.Generic;
using ValroNix.Core.Data.Models.Common.Interfaces;

namespace ValroNix.Core.Tracking.Events.Compare
{
    public abstract class BaseCompareItemsEvent : TrackingEvent
    {
        protected BaseCompareItemsEvent(List<IDrugSummaryInfo> compareItems) : base(TrackingDestinationTypes.Both)
        {
            LoadProperties(compareItems);
        }
        
        protected BaseCompareItemsEvent(List<IDrugSummaryInfo> compareItems, string groupName) : base(TrackingDestinationTypes.Both)
        {
            LoadProperties(compareItems, groupName);
        }

        private void LoadProperties(List<IDrugSummaryInfo> compareItems, string groupName = "")
        {
            // GroupName is added before the empty check, so an event always carries it, as "" when
            // the one-argument constructor is used.
            Properties.Add("GroupName", groupName, TrackingDestinationTypes.Both);

            // A null or empty list stops here, leaving GroupName as the only property.
            if (compareItems == null || compareItems.Count == 0)
                return;

            for (var index = 0; index < compareItems.Count; index++)
            {
                // The index is passed with each item, so three items produce entries for positions
                // 0, 1 and 2.
                Properties.AddDrugSummaryInfo(compareItems[index], index);
            }
        }
    }
}
