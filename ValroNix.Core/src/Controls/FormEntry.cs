/*
 * Subclass of DoneEntry that adds no members or behaviour of its own.
 */
using Xamarin.Forms;

namespace ValroNix.Core.Controls
{
    public class FormEntry : DoneEntry
    {
        public FormEntry()
        {

        }
    }
}
