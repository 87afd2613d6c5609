/*
 * Interactions check event: each listed drug's product keys plus the interaction count, sent to
 * both destinations.
 */
using System.Collections.Generic;
using ValroNix.Core.Data.Models.Common;

namespace ValroNix.Core.Tracking.Events.Interactions
{
    public class DoInteractionsCheckEvent : BaseInteractionsCheckEvent
    {

        public DoInteractionsCheckEvent(List<InteractionDrugSearchInfo> drugs, int interactionsCount) : base(drugs, interactionsCount)
        {
        }

    }
}
