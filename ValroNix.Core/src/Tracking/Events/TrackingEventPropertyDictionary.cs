/*
 * Dictionary of named tracking values, each tagged Internal, External or Both, with helpers that
 * add the standard keys for drug summaries, drug classes, drug labels and recent or saved items.
 * Each helper adds internal id keys plus one external, readable "name [ids]" key, and a null
 * object adds nothing. Every add ends in Dictionary.Add, so adding an existing key throws
 * ArgumentException; callers number keys with an index suffix or add each key once.
 */
using System;
using System.Collections.Generic;
using ValroNix.Core.Data.Models.Common.Interfaces;
using ValroNix.Core.Data.Models.UserInfo;
using ValroNix.Core.Data.Models.UserInfo.Interfaces;

namespace ValroNix.Core.Tracking.Events
{
    public class TrackingEventPropertyDictionary : Dictionary<string, TrackingEventProperty>
    {

        public void AddDrugSummaryInfo(IDrugSummary drugSummary, int index = 0)
        {
            if( drugSummary == null )
                return;

            // With index 0 the keys carry no number suffix. For example, index
            // 2 adds "DrugSummaryId2", "DrugSummaryVersionId2" and "Drug Summary Info2".
            if( index >= 0 )
            {
                Add("DrugSummaryId" + (index > 0 ? index.ToString() : ""), new TrackingEventProperty() {Destination = TrackingDestinationTypes.Internal, Value = drugSummary.DrugSummaryId.ToString()});
                Add("DrugSummaryVersionId" + (index > 0 ? index.ToString() : ""), new TrackingEventProperty() {Destination = TrackingDestinationTypes.Internal, Value = drugSummary.DrugSummaryVersionId.ToString()});
            }
            
            // Added for any index: a negative index skips the id keys and leaves this key
            // unsuffixed, so -1 adds only "Drug Summary Info". The value reads like "Name
            // [12,34]".
            Add("Drug Summary Info" + (index > 0 ? index.ToString() : ""), new TrackingEventProperty() {Destination = TrackingDestinationTypes.External, Value = $"{drugSummary.MonographName} [{drugSummary.DrugSummaryId},{drugSummary.DrugSummaryVersionId}]"});
        }

        public void AddDrugClassInfo(IDrugClass drugClass)
        {
            if (drugClass == null)
                return;

            // These keys take no index suffix, so adding a second class to the same dictionary
            // throws.
            Add("DrugClassId", new TrackingEventProperty() { Destination = TrackingDestinationTypes.Internal, Value = drugClass.DrugClassId.ToString() });
            Add("Drug Class Info", new TrackingEventProperty() { Destination = TrackingDestinationTypes.External, Value = $"{drugClass.ClassName} [{drugClass.DrugClassId}]" });
        }

        public void AddDrugLabelInfo(IDrugLabel drugLabel)
        {
            if (drugLabel == null)
                return;

            // The ids go internal only, and the external key combines the brand name with both
            // ids.
            Add("DrugLabelId", new TrackingEventProperty() { Destination = TrackingDestinationTypes.Internal, Value = drugLabel.DrugLabelId.ToString() });
            Add("DrugLabelVersionId", new TrackingEventProperty() { Destination = TrackingDestinationTypes.Internal, Value = drugLabel.DrugLabelVersionId.ToString() });
            Add("Drug Label Info", new TrackingEventProperty() { Destination = TrackingDestinationTypes.External, Value = $"{drugLabel.BrandName} [{drugLabel.DrugLabelId},{drugLabel.DrugLabelVersionId}]" });
        }

        public void AddRecentOrSavedItemInfo(IRecentOrSavedItem recentItem)
        {
            if (recentItem == null)
                return;

            Add("ItemId", new TrackingEventProperty() {Destination = TrackingDestinationTypes.Internal, Value = recentItem.ItemId.ToString()});
            // Stores the enum member name rather than its number; Enum.GetName gives null for a
            // value outside the enum.
            Add("ItemType", new TrackingEventProperty() {Destination = TrackingDestinationTypes.Internal, Value = Enum.GetName(typeof(RecentOrSavedItemType), recentItem.ItemType) });
            // Interpolating ItemType also prints its member name here.
            Add("Recent Item Info", new TrackingEventProperty() {Destination = TrackingDestinationTypes.External, Value = $"{recentItem.Heading} [{recentItem.SubHeading},{recentItem.ItemId},{recentItem.ItemType}]"});
        }

        public void Add(string key, string value, TrackingDestinationTypes destination = TrackingDestinationTypes.Both)
        {
            // Null or blank keys and values are skipped without error, which is how events drop
            // optional fields such as a missing error message; the typed helpers above skip this
            // check.
            if( string.IsNullOrWhiteSpace(key) || string.IsNullOrWhiteSpace(value) )
                return;

            Add(key, new TrackingEventProperty() {Destination = destination, Value = value});
        }

    }
}
