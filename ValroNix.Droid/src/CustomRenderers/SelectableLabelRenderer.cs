/*
 * Lets a SelectableLabel's text be selected by the user by passing its TextIsSelectable value to
 * the native TextView. The element is cached in view on each element change, and UpdateUI
 * reapplies the value then and whenever that property changes.
 */
using Android.Content;
using ValroNix.Core.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(ValroNix.Core.Controls.SelectableLabel), typeof(ValroNix.Droid.CustomRenderers.SelectableLabelRenderer))]

namespace ValroNix.Droid.CustomRenderers
{
    public class SelectableLabelRenderer : LabelRenderer
    {
        SelectableLabel view;

        public SelectableLabelRenderer(Context context) :
            base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Label> e)
        {
            base.OnElementChanged(e);

            // Null for any other Label this renderer receives, so UpdateUI then does nothing.
            view = this.Element as SelectableLabel;

            UpdateUI();
        }

        protected override void OnElementPropertyChanged (object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged (sender, e);

            if (e.PropertyName == SelectableLabel.TextIsSelectableProperty.PropertyName)
                UpdateUI ();
        }

        private void UpdateUI()
        {
            if (view != null && Control != null)
            {
                Control.SetTextIsSelectable(view.TextIsSelectable);
            }
        }
    }
}
