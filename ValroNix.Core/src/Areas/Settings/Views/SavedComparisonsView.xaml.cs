/*
 * Lists the user's saved comparison groups, deletes one or all, and opens a comparison when a
 * group is tapped. The list loads through SavedComparisonsViewModel at construction on a
 * background task, on each appearance, after a single delete, and when a "CompareGroupsChanged"
 * message arrives while the page is visible. Each load refreshes the view model's data. Then, on
 * the main thread, it either binds the grouped list or shows an empty-state message and clears the
 * toolbar.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using ValroNix.Core.Areas.Compare.Views;
using ValroNix.Core.Areas.Settings.ViewModels;
using ValroNix.Core.Data.Models.UserInfo.Db;
using ValroNix.Core.Tracking.Events;
using ValroNix.Core.Tracking.Events.Compare;
using ValroNix.Core.Tracking.Events.Settings;
using ValroNix.Core.Tracking.Interfaces;
using ValroNix.Core.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValroNix.Core.Areas.Settings.Views
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class SavedComparisonsView : ContentPage, ITrackingPage
    {
        public SavedComparisonsViewModel ViewModel
        {
            get => BindingContext as SavedComparisonsViewModel;
            set => BindingContext = value;
        }

        public SavedComparisonsView()
        {
            InitializeComponent();

            ViewModel = new SavedComparisonsViewModel();

            DeleteAll.Command = new Command(async () =>
                {
                    // Delete All asks for confirmation first; declining leaves the saved groups
                    // untouched.
                    if (!await UserDialogs.Instance.ConfirmAsync("Would you like to delete the entire Saved Comparisions list?", "", "Delete All"))
                    {
                        return;
                    }

                    await ViewModel.ClearSavedComparisonItems();
                }
            );
            // Starts the first load on a thread-pool thread. A load that starts while
            // ViewModel.IsBusy is true returns false without loading.
            Task.Run(InitializeView);
        }
        public TrackingEvent GetPageViewEvent()
        {
            return new SavedComparisonsViewEvent();
        }
    
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            await LoadSavedComparisonList();
            

            // The subscription is made here and removed in OnDisappearing, so a message reloads
            // the list only while the page is shown.
            MessagingCenter.Subscribe<MessageSender, string>(this, "CompareGroupsChanged", async (sender, args) =>
            {
                await InitializeView();
            });
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            MessagingCenter.Unsubscribe<MessageSender, string>(this, "CompareGroupsChanged");
        }
        private async Task<bool> InitializeView()
        {
            await LoadSavedComparisonList();
            
            return true;
        }
        private async Task<bool> LoadSavedComparisonList()
        {
            if (ViewModel.IsBusy)
            {
                return false;
            }
            await ViewModel.LoadSavedComparisonItems();

            // UI changes are marshalled to the main thread because this method can run on the
            // background task started by the constructor.
            Device.BeginInvokeOnMainThread(() =>
            {
                lstCompareGroups.ItemsSource = null;
                lblMessage.Text = "";
                // With three saved groups, the list shows and the message panel hides. With none,
                // the message shows and every toolbar item is removed.
                if (ViewModel.SavedGroups.Count > 0)
                {
                    lstCompareGroups.ItemsSource = ViewModel.CompareListGrouped;
                }
                else
                {
                    lblMessage.Text = "There are no Saved Comparisons available.";
                    ToolbarItems.Clear();
                }
                lstCompareGroups.IsVisible = ViewModel.SavedGroups.Count > 0;
                lblMessageStackLayout.IsVisible = lblMessage.Text.Length > 0;
                lblMessage.IsVisible = lblMessage.Text.Length > 0;
            });
            
            return true;
        }
        private async void OnItemDelete(object sender, EventArgs args)
        {
            if (ViewModel.IsBusy)
            {
                return;
            }

            // The group comes from the context menu item's CommandParameter, and other senders are
            // ignored. A group without an Id isn't removed, but the list still reloads.
            var item = (sender as MenuItem)?.CommandParameter as DbDrugCompareGroup;
            if (item == null)
            {
                return;
            }

            if (item.Id.HasValue)
            {
                await ViewModel.RemoveSavedComparisonItem(item.Id.Value);
            }

            await LoadSavedComparisonList();
        }
        private async void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            var item = (DbDrugCompareGroup)e.Item;

            if (!item.Id.HasValue)
            {
                return;
            }

            var groupId = item.Id.Value;
            // Items are loaded into App.CompareItems before tracking, so the compare-start event
            // carries the group's items, and then the comparison page opens for that id.
            await App.LoadCompareItems(groupId);

            await App.Tracking.TrackEventAsync(new CompareStartEvent(App.CompareItems));

            await Navigation.PushAsync(new ComparisonView(groupId));
        }
	}
}
