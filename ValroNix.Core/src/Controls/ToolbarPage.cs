/*
 * Content page with overridable toolbar handlers. The action and settings handlers do nothing by
 * default. The search handler returns to the root of the home stack.
 */
using System;
using Xamarin.Forms;

namespace ValroNix.Core.Controls
{
    public class ToolbarPage  :  ContentPage
    {
        public bool SubscribeToToolbarChanges
        {
            get; set;
        }
        public virtual void OnStandardToolbarItemActionClicked()
        {

        }

        public virtual async  void OnStandardToolbarItemSearchClicked()
        {
            // The page is switched to HomeStack first, so the pop that follows acts on that
            // stack's navigation.
            App.MainView.CurrentPage = App.MainView.HomeStack;
            await App.MainView.CurrentPage.Navigation.PopToRootAsync(true);
        }

        public virtual void OnStandardToolbarItemSettingsClicked()
        {

        }
    }
}
