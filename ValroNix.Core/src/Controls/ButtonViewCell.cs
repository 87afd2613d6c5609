/*
 * A ViewCell subclass with no members beyond what ViewCell provides.
 */
using Xamarin.Forms;

namespace ValroNix.Core.Controls
{
    public class ButtonViewCell : ViewCell
    {
    }
}
