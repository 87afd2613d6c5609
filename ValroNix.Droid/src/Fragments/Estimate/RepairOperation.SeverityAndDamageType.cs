using System.Reactive.Linq;
using Android.Views;
using Android.Widget;
using EightBot.BigBang.Droid.Fragments;
using EightBot.BigBang.Droid.Interfaces;
using EightBot.BigBang.Droid.Views;
using ValroNix.Models.Enums;
using ReactiveUI;
using Severity = ValroNix.MobileCore.ViewModels.RateMatrix.Severity;
using System;
using System.Reactive.Disposables;

namespace ValroNix.Droid.Fragments.Estimate
{
    public partial class RepairOperation : SupportFragmentBase<MobileCore.ViewModels.Estimates.RepairOperation>, IFragmentNavigatingBack
    {
        /// <summary>
        /// The lists sit inside the scroll view, so each is made as tall as all of its rows.
        /// </summary>
        void SetListViewHeightBasedOnChildren(ListView listView)
        {
            var adapter = listView.Adapter;
            if (adapter == null)
                return;

            var totalHeight = 0;
            for (var i = 0; i < adapter.Count; i++)
            {
                var item = adapter.GetView(i, null, listView);
                item.Measure(0, 0);
                totalHeight += item.MeasuredHeight;
            }

            var layoutParameters = listView.LayoutParameters ?? new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, 0);
            layoutParameters.Height = totalHeight + listView.DividerHeight * (adapter.Count - 1);
            listView.LayoutParameters = layoutParameters;
            listView.RequestLayout();
        }

        /// <summary>
        /// Highlights the button of the current type of damage; the others go back to normal.
        /// </summary>
        void SetTypeOfDamage(DamageType typeOfDamage)
        {
            _noDamageTypeButton.HighlightedState = typeOfDamage == DamageType.None;
            _rentarelTypeButton.HighlightedState = typeOfDamage == DamageType.RENTAREL;
            _comboTypeButton.HighlightedState = typeOfDamage == DamageType.Combination;
            _conventionalTypeButton.HighlightedState = typeOfDamage == DamageType.Conventional;
        }

        /// <summary>
        /// Shows one row of up to three severities: each button reads its severity's range, is
        /// highlighted while that severity is the selected one and selects it when tapped. A button
        /// without a severity is hidden.
        /// </summary>
        void BindSeverityRow(StateButton button1, StateButton button2, StateButton button3, Severity severity1, Severity severity2, Severity severity3)
        {
            BindSeverityButton(button1, severity1);
            BindSeverityButton(button2, severity2);
            BindSeverityButton(button3, severity3);
        }

        void BindSeverityButton(StateButton button, Severity severity)
        {
            button.Visibility = severity == null ? ViewStates.Invisible : ViewStates.Visible;
            if (severity == null)
                return;

            button.Text = severity.NameFormatted;

            this.WhenAnyValue(x => x.ViewModel.RENTARELItem.RateMatrixSeverityId)
                .Select(id => id == severity.Id)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(selected => button.HighlightedState = selected)
                .DisposeWith(_severityDisposables);

            Observable.FromEventPattern(x => button.Click += x, x => button.Click -= x)
                .Subscribe(_ => ViewModel.RENTARELItem.RateMatrixSeverityId = severity.Id)
                .DisposeWith(_severityDisposables);
        }

        /// <summary>
        /// Once the panel is loaded its REPL parts are in the list, which is then sized to them.
        /// </summary>
        void BindReplListView(bool initialized) => SetListViewHeightBasedOnChildren(_replList);

        void BindRIListView(bool initialized) => SetListViewHeightBasedOnChildren(_riList);
    }
}
