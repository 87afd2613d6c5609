using System;
using Xamarin.Forms;

namespace ValroNix.Core.Controls
{
    /// <summary>
    /// A row of buttons of which at most one is selected. SelectedItem is the index of the
    /// selected button among the children, -1 when none is. Tapping a button selects it; each
    /// change of SelectedItem, from a tap or from code, raises ItemSelected.
    /// </summary>
    public class SegmentedToggleButtons : StackLayout
    {
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(int), typeof(SegmentedToggleButtons), -1, BindingMode.TwoWay, null, OnSelectedItemChanged);

        public SegmentedToggleButtons()
        {
            Orientation = StackOrientation.Horizontal;
        }

        public event EventHandler ItemSelected;

        public int SelectedItem
        {
            get { return (int)GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        protected override void OnAdded(View view)
        {
            base.OnAdded(view);
            if (view is Button button)
                button.Clicked += OnButtonClicked;
        }

        protected override void OnRemoved(View view)
        {
            base.OnRemoved(view);
            if (view is Button button)
                button.Clicked -= OnButtonClicked;
        }

        private void OnButtonClicked(object sender, EventArgs e)
        {
            SelectedItem = Children.IndexOf((View)sender);
        }

        /// <summary>
        /// The selected button is shown in bold.
        /// </summary>
        private static void OnSelectedItemChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var toggle = (SegmentedToggleButtons)bindable;
            for (var i = 0; i < toggle.Children.Count; i++)
            {
                if (toggle.Children[i] is Button button)
                    button.FontAttributes = i == (int)newValue ? FontAttributes.Bold : FontAttributes.None;
            }
            toggle.ItemSelected?.Invoke(toggle, EventArgs.Empty);
        }
    }
}
