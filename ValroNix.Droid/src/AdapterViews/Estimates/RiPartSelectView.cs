/*
 * Shows one remove-and-install item as a list row, with its name as the checkbox text, selection
 * bound two-way and labour hours bound two-way to a label. The Selected value decides whether the
 * hours label and the plus and minus buttons are shown. Each tap on plus or minus works out a new
 * value from the view model's current hours and writes it back, and the label then updates through
 * its binding. Every subscription is collected in ControlBindings.
 */
using System;
using System.Linq;
using EightBot.BigBang.Droid.AdapterViews;
using Android.Widget;
using Android.Content;
using ValroNix.MobileCore.ViewModels.RepairOperation;
using Android.Views;
using System.Linq.Expressions;
using ReactiveUI;
using EightBot.BigBang.Extensions;
using static Android.Views.View;
using System.Reactive.Linq;

namespace ValroNix.Droid.AdapterViews.Estimates
{
    /// <summary>
    /// Cell for a remove-and-install item, with labour hours adjusted in steps of 0.1.
    /// </summary>
    public class RiPartSelectView : AdapterViewBase<RIItem>
    {
        #region Control Properties

        public CheckBox RiPartSelectViewCell_Check { get; set; }

        public TextView RiPartSelectViewCell_LaborHoursLabel { get; set; }

        public Button RiPartSelectViewCell_Minus { get; set; }

        public Button RiPartSelectViewCell_Plus { get; set; }

        #endregion

        public RiPartSelectView(RIItem viewModel, Context context, ViewGroup parent) : base(context, Resource.Layout.RiPartSelectViewCell, parent, false, true)
        {
            // ViewModel is set first because the bindings below are given it as their source.
            this.ViewModel = viewModel;

            this.OneWayBind(ViewModel, x => x.Name, x => x.RiPartSelectViewCell_Check.Text)
                                    .DisposeWith(ControlBindings);

            // Two-way binding between a number and label text, so the hours shown always follow
            // the plus and minus taps.
            this.Bind(ViewModel, x => x.LaborHours, x => x.RiPartSelectViewCell_LaborHoursLabel.Text)
                             .DisposeWith(ControlBindings);

            this.Bind(ViewModel, x => x.Selected, x => x.RiPartSelectViewCell_Check.Checked)
                             .DisposeWith(ControlBindings);

            // The hours controls are hidden while the item is not selected; Invisible rather than
            // Gone keeps the row layout the same.
            this.WhenAnyValue(x => x.ViewModel.Selected)
                .Select(x => x ? ViewStates.Visible : ViewStates.Invisible)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(visibility =>
                {
                    // The chained assignment gives all three controls the same visibility in one
                    // step.
                    this.RiPartSelectViewCell_Minus.Visibility =
                        this.RiPartSelectViewCell_Plus.Visibility =
                        this.RiPartSelectViewCell_LaborHoursLabel.Visibility = visibility;
                })
                .DisposeWith(ControlBindings);

            // Rounding to two decimals removes floating-point drift: for example, 0.2 + 0.1 is
            // 0.30000000000000004 as a double and is stored as 0.3. No upper limit is applied.
            this.RiPartSelectViewCell_Plus.Events().Click
                .Select(_ => Math.Round(ViewModel.LaborHours + 0.1, 2))
                .ObserveOn(RxApp.MainThreadScheduler)
                .BindTo(viewModel, vm => vm.LaborHours)
                .DisposeWith(ControlBindings);

            // Math.Max stops the hours at zero: from 0.0, the step gives -0.1, which is raised to
            // 0, so this button never makes the hours negative.
            this.RiPartSelectViewCell_Minus.Events().Click
                .Select(_ => Math.Max(0.0, Math.Round(ViewModel.LaborHours - 0.1, 2)))
                .ObserveOn(RxApp.MainThreadScheduler)
                .BindTo(viewModel, vm => vm.LaborHours)
                .DisposeWith(ControlBindings);
        }
    }
}
