/*
 * Renders one selectable item in a commissions list as a checkbox cell bound to a
 * ConventionalItem. The item's formatted name feeds the checkbox label, the checked state stays in
 * sync with IsSelected both ways, and IsAvailable drives whether the checkbox can be used and how
 * its text is coloured.
 */
using System;
using Akavache;
using Android;
using Android.Graphics;
using EightBot.BigBang.Droid.AdapterViews;
using Android.Locations;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using EightBot.BigBang.Extensions;
using EightBot.BigBang.Droid.Extensions;
using ValroNix.Droid.Extensions;
using ValroNix.MobileCore.Services;
using ValroNix.MobileCore.ViewModels.Commissions;
using ReactiveUI;
using System.Reactive.Linq;
using Splat;
using Color = Android.Graphics.Color;
using Plugin.CurrentActivity;
using static ValroNix.MobileCore.Values.Colors;
using Android.Content;

namespace ValroNix.Droid.AdapterViews.Commissions
{
    public class CommissionConventionalItemView : AdapterViewBase<ConventionalItem>
    { 
        private CheckBox CommissionConventionalItemsList_Cell_Item { get; set; }

        /// <summary>
        /// ViewModel is assigned before any binding is created, so each binding starts from this
        /// item's current values.
        /// </summary>
        public CommissionConventionalItemView(ConventionalItem viewModel, Context ctx, ViewGroup parent) : base(ctx, Resource.Layout.CommissionConventionalItemsListCell, parent, false, true)
        {
            this.ViewModel = viewModel;

            ////////////////////////////
            /// ONE WAY
            this.OneWayBind(ViewModel, vm => vm.NameFormatted , c => c.CommissionConventionalItemsList_Cell_Item.Text)
                .DisposeWith(ControlBindings.Value);
            /////////////////////////////
            /// TWO WAY
            this.Bind(ViewModel, vm => vm.IsSelected, c => c.CommissionConventionalItemsList_Cell_Item.Checked)
                .DisposeWith(ControlBindings.Value);
            /////////////////////////////

            this.WhenAnyValue(x => x.ViewModel.IsAvailable)
                .Subscribe(isAvailable =>
                {
                    CommissionConventionalItemsList_Cell_Item.Enabled   = isAvailable;
                    CommissionConventionalItemsList_Cell_Item.SetTextColor(isAvailable ? Black.ToNative() : LightGray.ToNative());

                })
                .DisposeWith(ControlBindings.Value);

        }
    }
}
