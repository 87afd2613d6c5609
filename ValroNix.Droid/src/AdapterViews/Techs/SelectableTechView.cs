/*
 * Shows one technician as a selectable row. The checkbox text shows the technician's name, and a
 * separate label shows the formatted role. The checked state is bound both ways to the wrapper's
 * IsSelected. A subscription to SelectionEnabled controls whether the checkbox can be tapped and
 * dims the row when it cannot.
 */
using System;
using ReactiveUI;
using Android.Content;
using Android.Views;
using EightBot.BigBang.Droid.AdapterViews;
using EightBot.BigBang.Extensions;
using ValroNix.MobileCore.ViewModels.Commissions;
using Android.Widget;
using ValroNix.MobileCore.ViewModels;
using System.Reactive.Linq;

namespace ValroNix.Droid.AdapterViews.Techs
{
    public class SelectableTechView : AdapterViewBase<SelectableViewModel<EstimateTech>>
    {
        CheckBox Techs_SelectableTechAccountListCell_cbItem { get; set; }
        TextView Techs_SelectableTechAccountListCell_textViewRole { get; set; }

        public SelectableTechView (SelectableViewModel<EstimateTech> viewModel, Context ctx, ViewGroup parent) : base(ctx, Resource.Layout.Techs_SelectableTechAccountListCell, parent, false, true)
        {
            ViewModel = viewModel;

            this.OneWayBind (ViewModel, vm => vm.ViewModel.Name, c => c.Techs_SelectableTechAccountListCell_cbItem.Text).DisposeWith(ControlBindings.Value);
            // This binding is two-way: tapping the checkbox writes IsSelected on the wrapper, and
            // changes to IsSelected update the checkbox.
            this.Bind (ViewModel, vm => vm.IsSelected, c => c.Techs_SelectableTechAccountListCell_cbItem.Checked).DisposeWith(ControlBindings.Value);
            this.OneWayBind (ViewModel, vm => vm.ViewModel.RoleFormatted, c => c.Techs_SelectableTechAccountListCell_textViewRole.Text).DisposeWith(ControlBindings.Value);


            // WhenAnyValue first emits the current SelectionEnabled, so the row starts in the
            // right state, and then emits again on each change. ObserveOn moves the view updates
            // onto the UI thread.
            this.WhenAnyValue (c => c.ViewModel.SelectionEnabled)
                .ObserveOn (RxApp.MainThreadScheduler)
                .Subscribe (isSelectable => {
                    // An unclickable checkbox cannot toggle IsSelected through the two-way binding
                    // above.
                    Techs_SelectableTechAccountListCell_cbItem.Clickable = isSelectable;
                    // For example, false gives an Alpha of 0.5 (a dimmed row) and true gives an
                    // Alpha of 1.
                    View.Alpha = isSelectable ? 1f : 0.5f;
                })
                .DisposeWith (ControlBindings.Value);
        }
    }
}
