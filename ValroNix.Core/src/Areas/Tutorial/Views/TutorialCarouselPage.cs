using Xamarin.Forms;

namespace ValroNix.Core.Areas.Tutorial.Views
{
    /// <summary>
    /// Base class for the tutorial carousels; each tip is one child page. It adds no members of
    /// its own.
    /// </summary>
    public class TutorialCarouselPage : CarouselPage
    {
    }
}
