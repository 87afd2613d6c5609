/*
 * Renders one Vehicle as a list row from the Vehicle_Cell layout, storing it as the view model and
 * binding its Title one way into a single text view, with the binding disposed through
 * ControlBindings.Value.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using ValroNix.MobileCore.ViewModels.Vehicles;
using EightBot.BigBang.Droid.AdapterViews;
using EightBot.BigBang.Extensions;
using ReactiveUI;

namespace ValroNix.Droid.AdapterViews.Estimates
{
    public class VehicleView : AdapterViewBase<Vehicle>
    {

        TextView Vehicle_Cell_Name { get; set; }

        public VehicleView(Vehicle viewModel, Context ctx, ViewGroup parent) :
                base(ctx, Resource.Layout.Vehicle_Cell, parent, attachToRoot: false, loadBindings: true)
        {
            this.ViewModel = viewModel;

            this.OneWayBind(ViewModel, vm => vm.Title, c => c.Vehicle_Cell_Name.Text).DisposeWith(ControlBindings.Value);
        }
    }
}
