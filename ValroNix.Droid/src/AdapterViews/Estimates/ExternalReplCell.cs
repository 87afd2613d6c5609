/*
 * Shows one REPLItem replacement part as an Android list cell and lets the user toggle its
 * selection. The constructor sets the view model first, then wires its bindings: the checkbox
 * two-way to Selected, description and formatted price one-way, and a name label built from the
 * part type. Taps on the row layout also flip Selected. Every subscription goes into
 * ControlBindings so they are released together.
 */
using System;
using System.Linq;
using EightBot.BigBang.Droid.AdapterViews;
using Android.Widget;
using Android.Content;
using ValroNix.MobileCore.ViewModels.RepairOperation;
using System.Linq.Expressions;
using ReactiveUI;
using EightBot.BigBang.Extensions;
using System.Reactive.Linq;

namespace ValroNix.Droid.AdapterViews.Estimates
{
    public class ExternalReplCell : AdapterViewBase<REPLItem>
    {
        #region Control Properties

        public CheckBox ReplPartSelectView_Check { get; set; }

        public LinearLayout ReplPartSelectView_LinearLayout { get; set; }

        public TextView ReplPartSelectView_NameLabel { get; set; }

        public TextView ReplPartSelectView_PriceLabel { get; set; }

        public TextView ReplPartSelectView_DescriptionLabel { get; set; }

        #endregion

        #region Initializers

        public ExternalReplCell(REPLItem viewModel, Context context, Android.Views.ViewGroup parent) : base(context, Resource.Layout.ExternalREPLPartSelectViewCell, parent, false, true)
        {
            Initialize();

            this.ViewModel = viewModel;

            // Because this binding is two-way, a checkbox tap and a row tap both end up writing
            // Selected, and the checkbox mirrors either.
            this.Bind(ViewModel, x => x.Selected, x => x.ReplPartSelectView_Check.Checked)
                                .DisposeWith(ControlBindings);

            this.OneWayBind(ViewModel, x => x.Description, x => x.ReplPartSelectView_DescriptionLabel.Text)
                .DisposeWith(ControlBindings);

            this.OneWayBind(ViewModel, x => x.PriceFormatted, x => x.ReplPartSelectView_PriceLabel.Text)
                .DisposeWith(ControlBindings);

            // This reacts only to ViewModel being replaced, so later changes to PartType or Name
            // on the same item do not refresh the label.
            this.WhenAnyValue(x => x.ViewModel)
                .IsNotNull()
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(x =>
                {
                    // For example, PartType "Aftermarket" and Name "Bumper" give "[A/M] Bumper".
                    // An empty PartType gives " Bumper", with a leading space.
                    var partType = string.IsNullOrEmpty(x.PartType) ? string.Empty : $"[{(x.PartType == "Aftermarket" ? "A/M" : x.PartType)}]";
                    this.ReplPartSelectView_NameLabel.Text = $"{partType} {x.Name}";
                })
                .DisposeWith(ControlBindings);

            // Each row click reads the current Selected and writes its negation, toggling the
            // item.
            Observable.FromEventPattern(
                    (EventHandler h) => this.ReplPartSelectView_LinearLayout.Click += h,
                    (EventHandler h) => this.ReplPartSelectView_LinearLayout.Click -= h)
                      .ObserveOn(RxApp.MainThreadScheduler)
                      .Select(_ => !ViewModel.Selected)
                      .BindTo(ViewModel, x => x.Selected)
                      .DisposeWith(ControlBindings);
        }

        private void Initialize()
        {
        }

        #endregion
    }
}
