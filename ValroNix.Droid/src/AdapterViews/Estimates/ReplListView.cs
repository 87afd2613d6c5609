/*
 * Draws one REPL item row with the item's name, a checkbox bound both ways to Selected, and an
 * edit button. The button's text follows TotalPrice and its opacity follows Selected. A click on
 * the button runs the item's EditCommand. All bindings and subscriptions go into ControlBindings,
 * so they are released together.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using EightBot.BigBang.Droid.AdapterViews;
using ValroNix.MobileCore.ViewModels.RepairOperation;
using ReactiveUI;
using System.Reactive.Linq;
using Android.Content.PM;
using Android.Provider;
using EightBot.BigBang.Extensions;

namespace ValroNix.Droid.AdapterViews.Estimates
{
	public class ReplListView : AdapterViewBase<REPLItem>
	{
		public CheckBox ReplListViewCell_Check { get; set; }
		public TextView ReplListViewCell_NameLabel { get; set; }
		public Button ReplListViewCell_EditButton { get; set; }

		public ReplListView(REPLItem viewModel, Context context, ViewGroup parent) : base(context, Resource.Layout.ReplListViewCell, parent, false, true)
		{
			Initialize();

			ViewModel = viewModel;

            this.OneWayBind(ViewModel, vm => vm.Name, c => c.ReplListViewCell_NameLabel.Text)
            .DisposeWith(ControlBindings.Value);

            // This binding is two-way, so ticking the box sets Selected on the item. That change
            // also drives the edit button's opacity below.
            this.Bind(ViewModel, vm => vm.Selected, c => c.ReplListViewCell_Check.Checked)
            .DisposeWith(ControlBindings.Value);

            this.WhenAnyValue(x => x.ViewModel.TotalPrice)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(price => {
                    // A null price shows "N/A". A value is formatted as currency in the current
                    // culture, so 12.5 under en-US gives "$12.50".
                    string buttonText = price.HasValue ? price.Value.ToString("C") : "N/A";
                    ReplListViewCell_EditButton.Text = buttonText;
                })
                .DisposeWith(ControlBindings.Value);

            this.WhenAnyValue(x => x.ViewModel.Selected)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(selected => {
                    // Alpha 0 hides the button visually but keeps its layout space, so the row
                    // does not reflow when the item is selected.
                    ReplListViewCell_EditButton.Alpha = selected ? 1 : 0;
                })
                .DisposeWith(ControlBindings.Value);

            // Button clicks are turned into an observable and fed to EditCommand. InvokeCommand
            // runs the command only while it can execute.
            ReplListViewCell_EditButton.Events().Click
                .ObserveOn(RxApp.MainThreadScheduler)
                .InvokeCommand(this, vm => vm.ViewModel.EditCommand)
                .DisposeWith(ControlBindings.Value);
		}

		private void Initialize()
		{
		}
	}
}
