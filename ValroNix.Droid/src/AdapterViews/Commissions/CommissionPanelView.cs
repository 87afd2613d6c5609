/*
 * Renders one selectable panel row in a commission list. The check box shows the panel name,
 * tracks the panel's selection in both directions, and is enabled and coloured by the panel's
 * availability.
 */
using System;

using Android.Widget;

using EightBot.BigBang.Droid.AdapterViews;

using ValroNix.MobileCore.Values;
using ValroNix.MobileCore.ViewModels.Commissions;

using ReactiveUI;

using Splat;
using EightBot.BigBang.Extensions;

namespace ValroNix.Droid.AdapterViews.Commissions
{
	public class CommissionPanelView : AdapterViewBase<Panel>
	{
		CheckBox CommissionPanelList_Cell_Item { get; set; }

		public CommissionPanelView (Panel viewModel, Android.Content.Context ctx, Android.Views.ViewGroup parent) : base (ctx, Resource.Layout.CommissionPanelList_Cell, parent)
		{
			ViewModel = viewModel;

			this.OneWayBind (ViewModel, vm => vm.PanelName, c => c.CommissionPanelList_Cell_Item.Text)
			    .DisposeWith(ControlBindings.Value);

			// This binding is two-way, so ticking the box writes IsSelected back to the panel as
			// well as showing it.
			this.Bind (ViewModel, vm => vm.IsSelected, c => c.CommissionPanelList_Cell_Item.Checked)
			    .DisposeWith(ControlBindings.Value);

			this.WhenAnyValue (x => x.ViewModel.IsAvailable)
				.Subscribe (isAvailable => {
				
					// An unavailable panel is disabled and greyed out, but its checked state is
					// left as it is.
					CommissionPanelList_Cell_Item.Enabled = isAvailable;

					CommissionPanelList_Cell_Item.SetTextColor(isAvailable ? Colors.Black.ToNative() : Colors.LightGray.ToNative());
				})
				.DisposeWith (ControlBindings.Value);			
		}
	}
}
