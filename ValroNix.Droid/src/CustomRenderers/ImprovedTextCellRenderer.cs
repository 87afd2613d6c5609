/*
 * Replaces the renderer for all TextCells so that a cell with null or empty Text collapses: its
 * view is hidden, emptied of children and given no minimum height or padding, while cells with
 * text render as usual.
 */
using Android.Content;
using Android.Views;
using ValroNix.Core.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using View = Android.Views.View;

[assembly: ExportRenderer(typeof(Xamarin.Forms.TextCell), typeof(ValroNix.Droid.CustomRenderers.ImprovedTextCellRenderer))]

namespace ValroNix.Droid.CustomRenderers
{
    public class ImprovedTextCellRenderer : TextCellRenderer
    {
        protected override View GetCellCore(Cell item, View convertView, ViewGroup parent, Context context)
        {
            var result = base.GetCellCore(item, convertView, parent, context) as ViewGroup;

            if (string.IsNullOrEmpty((item as TextCell).Text))
            {
                // Gone removes the row from layout as well as hiding it.
                result.Visibility = ViewStates.Gone;

                while (result.ChildCount > 0)
                    result.RemoveViewAt(0);

                result.SetMinimumHeight(0);
                result.SetPadding(0, 0, 0, 0);
            }

            return result;
        }
    }
}
