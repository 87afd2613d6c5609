/*
 * ViewCell subclass that adds nothing beyond an empty constructor.
 */
using Xamarin.Forms;

namespace ValroNix.Core.Controls
{
    public class ListViewCell : ViewCell
    { 
        public ListViewCell()
        {
        }
    }
}
