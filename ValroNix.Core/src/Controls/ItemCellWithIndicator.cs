/*
 * Text cell whose detail text defaults to a fixed blue colour.
 */
using Xamarin.Forms;


namespace ValroNix.Core.Controls
{
    public class ItemCellWithIndicator : TextCell
    {
        public ItemCellWithIndicator()
        {
            // This is set in the constructor, so a later setter or binding can replace it.
            DetailColor = Color.FromHex("#3282a4");
        }
    }
}
