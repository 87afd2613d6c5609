/*
 * Shows one vehicle type as a list row whose only content is the type's name. The name is bound
 * one way into the title text view, and the binding is disposed through ControlBindings.Value.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using EightBot.BigBang.Droid.AdapterViews;
using EightBot.BigBang.Extensions;
using ValroNix.MobileCore.ViewModels;
using ValroNix.MobileCore.ViewModels.Vehicles;
using Splat;
using System.Reactive.Linq;
using System.Reactive;
using ValroNix.MobileCore.ViewModels.Settings;
using ReactiveUI;
using ZXing;

namespace ValroNix.Droid.AdapterViews.Estimates
{
    public class VehicleTypeView : AdapterViewBase<VehicleType>
    {
        #region Property Declarations

        TextView rentarelMenu_title { get; set; }
        #endregion
        public VehicleTypeView(VehicleType viewModel, Context ctx, ViewGroup parent)
                : base(ctx, Resource.Layout.AdapterView_Vehicle_Types, parent)
        {
            ViewModel = viewModel;

            // Later changes to Name update the text, but nothing written to the TextView goes back
            // to the view model.
            this.OneWayBind(ViewModel, vm => vm.Name, c => c.rentarelMenu_title.Text).DisposeWith(ControlBindings.Value);
        }
    }
}
