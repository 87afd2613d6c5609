/*
 * Puts sets of markers on a Google map, clearing the map first unless told not to. The second
 * method gives each marker an icon drawn from the CustomMapMarker layout, labelled with that
 * marker's title.
 */
using Android.Gms.Maps;
using Android.Gms.Maps.Model;

namespace ValroNix.Droid.Extensions
{
    public static class GoogleMapExtensions
    {
        public static void PlotItems(this GoogleMap map, bool clear = true, params MarkerOptions[] markerOptions)
        {
            // With clear left at true, everything already drawn on the map is removed, so only the
            // given markers remain.
            if (clear)
                map.Clear();

            foreach (var data in markerOptions)
                map.AddMarker(data);
        }

        public static void PlotItemsWithCustomMarker(this GoogleMap map, Android.App.Activity activity, bool clear = true ,params MarkerOptions[] markerOptions)
        {
            if (clear)
                map.Clear();

            foreach (var option in markerOptions)
            {
                Android.Views.View markerView = activity.LayoutInflater.Inflate(Resource.Layout.CustomMapMarker, null, false);
                Android.Widget.TextView label = (markerView.FindViewById(Resource.Id.markerLabel) as Android.Widget.TextView);

                label.Text = option.Title;

                // Measuring with unspecified specs lets the view take its natural size. The Layout
                // call at that size is needed before the drawing cache can hold a bitmap.
                markerView.Measure(Android.Views.View.MeasureSpec.MakeMeasureSpec(0, Android.Views.MeasureSpecMode.Unspecified), Android.Views.View.MeasureSpec.MakeMeasureSpec(0, Android.Views.MeasureSpecMode.Unspecified));
                markerView.Layout(0, 0, markerView.MeasuredWidth, markerView.MeasuredHeight);

                markerView.DrawingCacheEnabled = true;
                markerView.BuildDrawingCache();
                var markerBitmap = markerView.DrawingCache;

                // The cached bitmap of the inflated view becomes the icon of the marker just
                // added.
                map.AddMarker(option).SetIcon(BitmapDescriptorFactory.FromBitmap(markerBitmap));
            }
        }
    }
}
