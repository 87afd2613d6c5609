/*
 * Base class for tracking events. It holds the destination flag, the drug summary ids and a lazily
 * created property dictionary, and derives the event name from the runtime class name. Subclasses
 * fill Properties in their constructors, and AppTracking later calls
 * GetFilteredPropertiesDictionary once per destination.
 */
using System.Collections.Generic;
using System.Linq;
using ValroNix.Core.Data.Models.Common.Interfaces;
using ValroNix.Core.Data.Models.UserInfo.Interfaces;

namespace ValroNix.Core.Tracking.Events
{
    public abstract class TrackingEvent
    {

        private TrackingEvent()
        {
        }

        protected TrackingEvent(TrackingDestinationTypes destination) : this()
        {
            Destination = destination;
        }

        private TrackingEventPropertyDictionary _properties;

        public TrackingDestinationTypes Destination { get; set; }

        public int DrugSummaryId { get; set; }

        public int DrugSummaryVersionId { get; set; }

        public string EventType
        {
            get
            {
                // Uses the runtime type, so a "DoPillIdSearchEvent" instance yields
                // "DoPillIdSearch"; a name without the suffix is returned unchanged.
                var eventType = GetType().Name;
                return eventType.EndsWith("Event") ? eventType.Remove(eventType.Length - "Event".Length) : eventType;
            }
        }

        public bool ExternalTrackingEnabled
        {
            get { return  Destination == TrackingDestinationTypes.Both || Destination == TrackingDestinationTypes.External; }
        }

        public bool InternalTrackingEnabled
        {
            get { return Destination == TrackingDestinationTypes.Both || Destination == TrackingDestinationTypes.Internal; }
        }

        public TrackingEventPropertyDictionary Properties
        {
            // Creates an empty dictionary on first use, including after null is assigned, so the
            // getter never returns null.
            get { return _properties ?? (_properties = new TrackingEventPropertyDictionary()); }
            set { _properties = value; }
        }

        /// <summary>
        /// Keeps properties marked Both or the given destination, mapped to their plain values, and
        /// returns null rather than an empty dictionary. For example, "ProductId" (Internal) and
        /// "Product Info" (External) filtered for External give only "Product Info". Passing Both
        /// keeps only Both-marked properties.
        /// </summary>
        public Dictionary<string, string> GetFilteredPropertiesDictionary(TrackingDestinationTypes destination)
        {
            if( Properties == null || !Properties.Any() )
                return null;

            var results = Properties.Where(p => p.Value.Destination == TrackingDestinationTypes.Both || p.Value.Destination == destination).ToDictionary(k => k.Key, v => v.Value.Value);

            return !results.Any() ? null : results;
        }

        protected void LoadDrugSummaryProperties(IDrugSummary drugSummary)
        {
            if( drugSummary == null )
                return;

            // The ids are also copied onto the event, where AppTracking sends them as request
            // fields.
            DrugSummaryId = drugSummary.DrugSummaryId;
            DrugSummaryVersionId = drugSummary.DrugSummaryVersionId;

            Properties.AddDrugSummaryInfo(drugSummary);
        }

        protected void LoadRecentOrSavedItemProperties(IRecentOrSavedItem recentItem)
        {
            if( recentItem == null )
                return;

            Properties.AddRecentOrSavedItemInfo(recentItem);
        }

    }
}
