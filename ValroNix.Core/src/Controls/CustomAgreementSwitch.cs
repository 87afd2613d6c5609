/*
 * A Switch subclass that adds no members or behaviour of its own.
 */
using Xamarin.Forms;

namespace ValroNix.Core.Controls
{
    public class CustomAgreementSwitch : Switch
    {
        public CustomAgreementSwitch()
        {
        }	
    }
}
