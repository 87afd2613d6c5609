/*
 * Event for both destinations carrying a drug class's id (internal only) and "name [id]" (external
 * only); a null class adds no properties.
 */
using ValroNix.Core.Data.Models.Common.Interfaces;

namespace ValroNix.Core.Tracking.Events.Drugs
{
    public class DrugClassViewEvent : TrackingEvent
    {

        public DrugClassViewEvent(IDrugClass drugClass) : base(TrackingDestinationTypes.Both)
        {
            LoadProperties(drugClass);
        }

        private void LoadProperties(IDrugClass drugClass)
        {
            if( drugClass != null )
                Properties.AddDrugClassInfo(drugClass);
        }

    }
}
