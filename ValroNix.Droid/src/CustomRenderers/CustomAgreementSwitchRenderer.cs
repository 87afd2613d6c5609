/*
 * Shows a CustomAgreementSwitch as a native Android CheckBox and keeps the two in step both ways:
 * the element's IsToggled seeds the box, and each check change writes back to IsToggled.
 */
using Android.Content;
using Android.Widget;
using ValroNix.Core.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Switch = Xamarin.Forms.Switch;
using CheckBox = Android.Widget.CheckBox;

[assembly: ExportRenderer(typeof(ValroNix.Core.Controls.CustomAgreementSwitch), typeof(ValroNix.Droid.CustomRenderers.CustomAgreementSwitchRenderer))]

namespace ValroNix.Droid.CustomRenderers
{
    public class CustomAgreementSwitchRenderer : ViewRenderer<CustomAgreementSwitch, CheckBox>
    {
        public CustomAgreementSwitchRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<CustomAgreementSwitch> e)
        {
            base.OnElementChanged(e);

            // The CheckBox is created and hooked up once; later element changes reuse it.
            if (Control == null)
            {
                var checkBox = new CheckBox(Context);
                checkBox.CheckedChange += CheckBoxCheckedChange;
                SetNativeControl(checkBox);
            }

            // e.NewElement is null on detach, so the state is only read while attached.
            if (e.NewElement != null)
                Control.Checked = ((Switch) e.NewElement).IsToggled;
        }

        /// <summary>
        /// Also runs when OnElementChanged sets Control.Checked to a new value, writing the same
        /// value back to the element.
        /// </summary>
        private void CheckBoxCheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            ((Switch) Element).IsToggled = e.IsChecked;
        }
    }
}
