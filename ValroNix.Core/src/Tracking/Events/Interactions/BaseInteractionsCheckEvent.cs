/*
 * Base for events that list several drugs plus an interaction count, numbering each drug's product
 * keys by its list position.
 */
using System.Collections.Generic;
using ValroNix.Core.Data.Models.Common;

namespace ValroNix.Core.Tracking.Events.Interactions
{
    public abstract class BaseInteractionsCheckEvent : BaseInteractionsEvent
    {

        protected BaseInteractionsCheckEvent(List<InteractionDrugSearchInfo> drugs, int interactionsCount)
        {
            LoadProperties(drugs, interactionsCount);
        }

        private void LoadProperties(List<InteractionDrugSearchInfo> drugs, int interactionsCount)
        {
            // With no drugs, the interaction count is not recorded either.
            if( drugs == null || drugs.Count == 0 )
                return;

            // Position 0 gets unsuffixed keys, so three drugs give "ProductId", "ProductId1" and
            // "ProductId2".
            for( var x = 0; x < drugs.Count; x++ )
            {
                AddProductInfoProperties(drugs[x], x);
            }

            Properties.Add("InteractionsCount", interactionsCount.ToString());
        }

    }
}
