/*
 * Registers the Android renderer for CreateAccountTableView, which draws the table with the stock
 * renderer but sets the native list's divider height to zero, so no lines show between rows.
 */
using Android.Content;
using ValroNix.Core.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(ValroNix.Core.Controls.CreateAccountTableView), typeof(ValroNix.Droid.CustomRenderers.CreateAccountTableViewRenderer))]

namespace ValroNix.Droid.CustomRenderers
{
    public class CreateAccountTableViewRenderer : TableViewRenderer
    {
        public CreateAccountTableViewRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.TableView> e)
        {
            // The base call must run first, because it creates the native list that the divider
            // setting is applied to.
            base.OnElementChanged(e);
            // Control can be null when the element is being detached.
            if (Control == null) return;
            Control.DividerHeight = 0;
        }
    }
}
