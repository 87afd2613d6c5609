/*
 * Content page that hides the navigation bar each time it appears.
 */
using Xamarin.Forms;

namespace ValroNix.Core.Controls
{
    public class HiddenNavBarContentPage : ContentPage
    {
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // This runs after the base call and on every appearance, so the bar stays hidden even
            // if it was shown again.
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
