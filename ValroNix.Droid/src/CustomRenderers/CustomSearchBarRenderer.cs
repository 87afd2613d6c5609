/*
 * Sets the text field inside a CustomSearchBar to 12sp. UpdateUI runs when the element is set and
 * again when SearchKeyType or BackgroundColor changes, finding the platform search text view by
 * its framework id.
 */
using Android.Content;
using Android.Widget;
using ValroNix.Core.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(ValroNix.Core.Controls.CustomSearchBar), typeof(ValroNix.Droid.CustomRenderers.CustomSearchBarRenderer))]

namespace ValroNix.Droid.CustomRenderers
{
    public class CustomSearchBarRenderer : SearchBarRenderer
    {
        public CustomSearchBarRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<SearchBar> e)
        {
            base.OnElementChanged(e);

            UpdateUI();
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == CustomSearchBar.SearchKeyTypeProperty.PropertyName ||
                e.PropertyName == VisualElement.BackgroundColorProperty.PropertyName)
            {
                UpdateUI();
            }
        }

        private void UpdateUI()
        {
            // A plain SearchBar reaching this renderer is left alone, as is the case where the
            // native control does not exist yet.
            if (Element is CustomSearchBar && Control != null)
            {
                // GetIdentifier returns 0 when the id is not found; FindViewById then yields no
                // AutoCompleteTextView and nothing is changed.
                var searchTextId = Control.Context.Resources.GetIdentifier("android:id/search_src_text", null, null);

                if (Control.FindViewById(searchTextId) is AutoCompleteTextView searchText)
                {
                    searchText.SetTextSize(Android.Util.ComplexUnitType.Sp, 12f);
                }
            }
        }
    }
}
