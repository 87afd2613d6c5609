/*
 * A Button subclass that adds no members or behaviour of its own.
 */
using Xamarin.Forms;

namespace ValroNix.Core.Controls
{
    public class CustomButton : Button
    {
        public CustomButton() 
		{
        }
    }
}
