/*
 * Shows a technician Account as a single text cell in an adapter list. The account's Name is bound
 * one way into the cell's text view, and that binding is tied to ControlBindings.Value for
 * disposal.
 */
using EightBot.BigBang.Droid.AdapterViews;
using EightBot.BigBang.Extensions;
using Android.Content;
using Android.Views;
using ValroNix.MobileCore.ViewModels;
using Android.Widget;
using ReactiveUI;

namespace ValroNix.Droid.AdapterViews.Techs
{
    public class TechSelectView : AdapterViewBase<Account>
    {
        TextView Techs_TechSelectCell_cbItem { get; set; }

        public TechSelectView (Account viewModel, Context ctx, ViewGroup parent) : base(ctx, Resource.Layout.Techs_TechSelectCell, parent, false, true)
        {
            ViewModel = viewModel;

            this.OneWayBind (ViewModel, vm => vm.Name, c => c.Techs_TechSelectCell_cbItem.Text).DisposeWith(ControlBindings.Value);
        }
    }
}
