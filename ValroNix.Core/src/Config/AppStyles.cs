/*
 * Fetches a named Style from the current application's resources, giving null when the entry is
 * not a Style.
 */
using Xamarin.Forms;

namespace ValroNix.Core.Config
{
    public static class AppStyles
    {
        public static Style GetStyle(string styleName)
        {
            return Application.Current.Resources[styleName] as Style;
        }
    }
}
