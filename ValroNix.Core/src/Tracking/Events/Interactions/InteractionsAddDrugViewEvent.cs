/*
 * Interactions event with no properties of its own; EventType reads "InteractionsAddDrugView".
 */
namespace ValroNix.Core.Tracking.Events.Interactions
{
    public class InteractionsAddDrugViewEvent : BaseInteractionsEvent 
    {
    }
}
