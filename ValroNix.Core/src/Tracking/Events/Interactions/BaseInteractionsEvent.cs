/*
 * Base for interactions events, sent to both destinations, with a helper that adds one drug's
 * product keys.
 */
using ValroNix.Core.Data.Models.Common;

namespace ValroNix.Core.Tracking.Events.Interactions
{
    // ReSharper disable once InheritdocConsiderUsage
    public abstract class BaseInteractionsEvent : TrackingEvent
    {

        protected BaseInteractionsEvent() : base(TrackingDestinationTypes.Both)
        {
        }

        /// <summary>
        /// Adds an internal product id and an external "name [id]" value. Index 0 leaves the keys
        /// unsuffixed, and index 2 gives "ProductId2" and "Product Info2". Reusing an index on one
        /// event throws, since Dictionary.Add rejects duplicate keys.
        /// </summary>
        public void AddProductInfoProperties(InteractionDrugSearchInfo drugSearchInfo, int index = 0)
        {
            if( drugSearchInfo == null )
                return;

            Properties.Add("ProductId" + (index > 0 ? index.ToString() : ""), new TrackingEventProperty() { Destination = TrackingDestinationTypes.Internal, Value = drugSearchInfo.ProductId.ToString() });
            Properties.Add("Product Info" + (index > 0 ? index.ToString() : ""), new TrackingEventProperty() { Destination = TrackingDestinationTypes.External, Value = $"{drugSearchInfo.ProductName} [{drugSearchInfo.ProductId}]" });
        }

    }
}
