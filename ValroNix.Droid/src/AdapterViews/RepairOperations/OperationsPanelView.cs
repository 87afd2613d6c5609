/*
 * An Android list-item view that shows one vehicle panel group as three state buttons (left,
 * center and right) and sends the user's choices to that group's view model. The constructor sets
 * up the click, long-click and view-model subscriptions first and assigns the view model last. A
 * tap sets SelectedVehiclePanel and runs VehiclePanelSelectedCommand. A long press goes through
 * PromptExtraOptions, which shows a popup menu and runs NoDamageCommand or ConventionalCommand for
 * the matching panel. Every subscription is disposed with ControlBindings.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Android.Content;
using Android.Runtime;
using Android.Support.V4.Widget;
using Android.Views;
using ReactiveUI;
using EightBot.BigBang.Droid.AdapterViews;
using Android.Net;
using ValroNix.MobileCore.Values;
using EightBot.AnimExt.Droid;
using ValroNix.Droid.Themes;
using EightBot.BigBang.Extensions;
using ValroNix.MobileCore.ViewModels.Vehicles;
using Splat;
using ValroNix.MobileCore.ViewModels;
using EightBot.BigBang.Droid.Views;
using EightBot.BigBang.Droid;
using Android.Widget;
using Android.Graphics;
using ValroNix.Models;

namespace ValroNix.Droid.AdapterViews.RepairOperations
{
	public class OperationsPanelView : AdapterViewBase<VehiclePanelGroup>
	{
		public StateButton RENTARELPanelSelection_Center { get; private set; }
		public StateButton RENTARELPanelSelection_Left { get; private set; }
		public StateButton RENTARELPanelSelection_Right { get; private set; }


		/// <summary>
		/// The subscriptions are wired before ViewModel is assigned at the end, so the WhenAnyValue
		/// pipeline reacts to that first assignment.
		/// </summary>
		public OperationsPanelView (VehiclePanelGroup viewModel, Context ctx, ViewGroup parent) : base (ctx, Resource.Layout.RENTARELPanelSelectionView, parent, false, true)
		{
			RENTARELPanelSelection_Left.Events ().Click.ObserveOn (RxApp.MainThreadScheduler).Subscribe (_ => 
			{
				// If no open panel has the Left type, SelectedVehiclePanel becomes null and the
				// command still runs.
				ViewModel.SelectedVehiclePanel = ViewModel.OpenVehiclePanels.FirstOrDefault (ovp => ovp.VehiclePanelType == PanelLocationType.Left);

				ViewModel.VehiclePanelSelectedCommand.Execute (null);

			}).DisposeWith (ControlBindings.Value);

			RENTARELPanelSelection_Right.Events ().Click.ObserveOn (RxApp.MainThreadScheduler).Subscribe (_ => 
			{
				ViewModel.SelectedVehiclePanel = ViewModel.OpenVehiclePanels.FirstOrDefault (ovp => ovp.VehiclePanelType == PanelLocationType.Right);
				ViewModel.VehiclePanelSelectedCommand.Execute (null);

			}).DisposeWith (ControlBindings.Value);

			RENTARELPanelSelection_Center.Events ().Click.ObserveOn (RxApp.MainThreadScheduler).Subscribe (_ => 
			{
				// The center button matches panels with no VehiclePanelType (null), not a separate
				// center value.
				ViewModel.SelectedVehiclePanel = ViewModel.OpenVehiclePanels.FirstOrDefault (ovp => ovp.VehiclePanelType == null);

				ViewModel.VehiclePanelSelectedCommand.Execute (null);

			}).DisposeWith (ControlBindings.Value);

			RENTARELPanelSelection_Left.Events ().LongClick.ObserveOn (RxApp.MainThreadScheduler).Subscribe (async _ => 
			{
				await PromptExtraOptions (RENTARELPanelSelection_Left, PanelLocationType.Left);

			}).DisposeWith (ControlBindings.Value);

			RENTARELPanelSelection_Right.Events ().LongClick.ObserveOn (RxApp.MainThreadScheduler).Subscribe (async _ => 
			{
				await PromptExtraOptions (RENTARELPanelSelection_Right, PanelLocationType.Right);

			}).DisposeWith (ControlBindings.Value);

			RENTARELPanelSelection_Center.Events ().LongClick.ObserveOn (RxApp.MainThreadScheduler).Subscribe (async _ => 
			{
				// Null here makes PromptExtraOptions look for a panel without a location.
				await PromptExtraOptions (RENTARELPanelSelection_Center, null);

			}).DisposeWith (ControlBindings.Value);


			// The Where drops the null that WhenAnyValue emits on subscribe, before the view model
			// is assigned.
			this.WhenAnyValue (x => x.ViewModel).Where (viewModelIn => viewModelIn != null).ObserveOn (RxApp.MainThreadScheduler).Subscribe (viewModelIn =>
			{

				// styling to match up with model.
				RENTARELPanelSelection_Right.StylizeButtonHighlighted = RENTARELPanelSelection_Center.StylizeButtonHighlighted = RENTARELPanelSelection_Left.StylizeButtonHighlighted = ButtonThemes.StylizeButtonOrangeFill;
				RENTARELPanelSelection_Right.StylizeButtonNormal  = RENTARELPanelSelection_Center.StylizeButtonNormal = RENTARELPanelSelection_Left.StylizeButtonNormal = ButtonThemes.StylizeButtonWhiteFill;

				RENTARELPanelSelection_Center.Text = ViewModel.Title;

				// Every button starts disabled and the side buttons start hidden. Each open panel
				// then re-enables its own button, so a side with no open panel stays invisible and
				// can't be tapped. The center button keeps its alpha but stays disabled unless an
				// untyped panel exists.
				RENTARELPanelSelection_Right.Alpha = RENTARELPanelSelection_Left.Alpha = 0;
				RENTARELPanelSelection_Right.Enabled = RENTARELPanelSelection_Left.Enabled = RENTARELPanelSelection_Center.Enabled = false;

				RENTARELPanelSelection_Center.SetBackgroundColor (Colors.Clear.ToNative ());
				RENTARELPanelSelection_Center.SetTextColor (Colors.Black.ToNative ());

				foreach (VehiclePanel panel in viewModelIn.OpenVehiclePanels)
				{

					// A null HasOperation counts as not highlighted. For example, null gives false
					// and true gives true.
					bool highlighted = panel.HasOperation == null ? false : panel.HasOperation.Value;

					if (panel.VehiclePanelType == PanelLocationType.Left) {
						RENTARELPanelSelection_Left.HighlightedState = highlighted;
						RENTARELPanelSelection_Left.Alpha = 1;
						RENTARELPanelSelection_Left.Enabled = true;

					} else if (panel.VehiclePanelType == PanelLocationType.Right) {
						RENTARELPanelSelection_Right.HighlightedState = highlighted;
						RENTARELPanelSelection_Right.Alpha = 1;
						RENTARELPanelSelection_Right.Enabled = true;

					} else {
						// This branch takes any type other than Left or Right. When several panels
						// map to one button, the last one in the list sets its highlight.
						RENTARELPanelSelection_Center.HighlightedState = highlighted;
						RENTARELPanelSelection_Center.Enabled = true;
					}
				}		
			}).DisposeWith (ControlBindings.Value);

			ViewModel = viewModel;

		}

		async Task PromptExtraOptions(StateButton btn, PanelLocationType? panelLocation){

			// The match uses PanelLocationType. A null location finds the first panel without one,
			// and any other value needs an equal location. If nothing matches, panel stays null
			// and that null is passed to the commands.
			VehiclePanel panel = ViewModel.OpenVehiclePanels.FirstOrDefault (vp => panelLocation == null ? vp.PanelLocationType == null : vp.PanelLocationType != null && vp.PanelLocationType.Value.Equals(panelLocation));

			// The menu is anchored to the pressed button and disposed once the selection has been
			// handled.
			using (var popupMenu = new Android.Widget.PopupMenu (Android.App.Application.Context, btn)) {

				popupMenu.Inflate (Resource.Menu.PanelSelectionOptionsMenu);

				var result = await ModalPopupMenu.ShowModalPopupMenuAsync (Android.App.Application.Context, popupMenu);

				// A null result means the menu closed without a choice, so nothing is run.
				if (result != null) {

					switch (result.ItemId) {

					case Resource.Id.No_panel_damage_btn:
						// Only the no-damage choice sets the highlight directly, before its
						// command runs. The conventional choice leaves the highlight as it was.
						btn.HighlightedState = true;
						ViewModel.NoDamageCommand.Execute (panel);
						break;

					case Resource.Id.Conventional_panel_repair_btn:

						ViewModel.ConventionalCommand.Execute (panel);
						break;

					}

				}
			}

		}
	}
}
