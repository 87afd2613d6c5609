/*
 * Navigation page that applies the shared "NavigationBarStyle" style from AppStyles through one
 * Init helper, whichever constructor is used.
 */
using ValroNix.Core.Config;
using Xamarin.Forms;

namespace ValroNix.Core.Controls
{
    public class CustomNavigationPage : NavigationPage
    {
        public CustomNavigationPage()
        {
            Init();
        }

        public CustomNavigationPage(Page root) : base(root)
        {
            Init();
        }

        private void Init()
        {
            Style = AppStyles.GetStyle("NavigationBarStyle");
        }
    }
}
