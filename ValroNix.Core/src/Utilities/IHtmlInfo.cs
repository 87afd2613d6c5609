/*
 * Platform helpers for HTML font names and scaled image file names or suffixes.
 */
using Xamarin.Forms;

namespace ValroNix.Core.Utilities
{
    public interface IHtmlInfo
    {
        string GetHtmlFontName(Font font);
        string GetScaledImageName(string imageName);
        string GetScaledImageSuffix();
    }
}
