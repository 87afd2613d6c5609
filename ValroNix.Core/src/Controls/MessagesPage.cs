/*
 * Page subclass that adds nothing beyond an empty constructor.
 */
using Xamarin.Forms;

namespace ValroNix.Core.Controls
{
    public class MessagesPage : Page
    {
        public MessagesPage()
        {
        }
    }
}
