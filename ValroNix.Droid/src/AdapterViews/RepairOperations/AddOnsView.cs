/*
 * A list row view that shows an add-on's title and formatted value beside a checkbox tied to its
 * Selected flag. The constructor sets the view model first, then binds each control, disposing
 * every binding with ControlBindings.Value.
 */
using System;
using EightBot.BigBang.Droid.AdapterViews;
using ValroNix.MobileCore.ViewModels.RateMatrix;
using Android.Content;
using ReactiveUI;
using System.Reactive.Linq;
using EightBot.BigBang.ViewModel;
using EightBot.BigBang.Extensions;
using Android.Widget;
using Android.Runtime;

namespace ValroNix.Droid.AdapterViews.RepairOperations
{
    public class AddOnsView : AdapterViewBase<AddOn>
    {
        public CheckBox rentarel_addons_ckitem { get; set; }

        public TextView rentarel_addons_percent { get; set; }

        public AddOnsView(AddOn viewModel, Context ctx, Android.Views.ViewGroup parent) : base(ctx, Resource.Layout.repairoperationslist_addonlistitem, parent, false, true)
        {
            // The view model must be set before the bindings below, since each binding reads from
            // it.
            ViewModel = viewModel;

            this.OneWayBind(ViewModel, vm => vm.Title, c => c.rentarel_addons_ckitem.Text).DisposeWith(ControlBindings.Value);
            
            // This is a two-way binding, so ticking the box writes Selected back to the add-on.
            this.Bind(ViewModel, vm => vm.Selected, c => c.rentarel_addons_ckitem.Checked).DisposeWith(ControlBindings.Value);

            this.OneWayBind(ViewModel, vm => vm.ValueFormatted, c => c.rentarel_addons_percent.Text).DisposeWith(ControlBindings.Value);

            // Changes to Selected are also pushed to the checkbox on the main thread scheduler.
            this.WhenAnyValue(x => x.ViewModel.Selected)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(selected => rentarel_addons_ckitem.Checked = selected)
                .DisposeWith(ControlBindings.Value);
        }
    }
}
