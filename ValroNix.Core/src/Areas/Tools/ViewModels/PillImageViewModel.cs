/*
 * Wraps one DrugIdentifier so a pill image page can bind to its properties; the constructor only
 * stores the item.
 */
using ValroNix.Core.Areas.Common.ViewModels;

using ValroNix.Api.ServiceContract.Portable.Mobile.Info;

namespace ValroNix.Core.Areas.Tools.ViewModels
{
    public class PillImageViewModel : BaseViewModel
    {
        public DrugIdentifier PillProperties { get; set; }

        public PillImageViewModel(DrugIdentifier item)
        {
            PillProperties = item;
        }
    }
}
