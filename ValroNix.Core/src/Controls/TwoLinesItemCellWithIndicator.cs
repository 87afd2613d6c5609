/*
 * A TextCell subclass that adds nothing beyond its base class.
 */
using Xamarin.Forms;

namespace ValroNix.Core.Controls
{
    public class TwoLinesItemCellWithIndicator: TextCell
    {
        public TwoLinesItemCellWithIndicator()
        {
        }
    }
}
