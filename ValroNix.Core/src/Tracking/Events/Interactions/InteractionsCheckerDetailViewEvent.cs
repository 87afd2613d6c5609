/*
 * Detail-view event carrying each listed drug's product keys plus the interaction count, for both
 * destinations.
 */
using System.Collections.Generic;
using ValroNix.Core.Data.Models.Common;

namespace ValroNix.Core.Tracking.Events.Interactions
{
    public class InteractionsCheckerDetailViewEvent : BaseInteractionsCheckEvent 
    {

        public InteractionsCheckerDetailViewEvent(List<InteractionDrugSearchInfo> drugs, int interactionsCount) : base(drugs, interactionsCount)
        {
        }

    }
}
