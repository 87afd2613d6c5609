/*
 * Label that adds a bindable TextIsSelectable flag, defaulting to false and bound one-way by
 * default. HtmlLabel builds on this class.
 */
using Xamarin.Forms;

namespace ValroNix.Core.Controls
{
    public class SelectableLabel : Label
    {
        public static readonly BindableProperty TextIsSelectableProperty = BindableProperty.Create("TextIsSelectable", typeof(bool), typeof(SelectableLabel), false, BindingMode.OneWay);

        public SelectableLabel() : base()
        {
        }

        public bool TextIsSelectable
        {
            get { return (bool)GetValue(TextIsSelectableProperty); }
            set { SetValue(TextIsSelectableProperty, value); }
        }
    }
}
