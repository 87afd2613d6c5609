/*
 * Lists the user's saved drugs, with a delete action on each row and a Delete All toolbar command.
 * The constructor makes a new view model the binding context and starts the first load without
 * waiting for it. Every change is written through the view model first and then followed by
 * LoadSavedList. That method re-reads storage and, on the main thread, shows either the list or an
 * empty-state message. Single deletions are also reported to tracking.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ValroNix.Core.Areas.Settings.ViewModels;
using Acr.UserDialogs;
using ValroNix.Core.Data.Models.Common;
using ValroNix.Core.Tracking.Events.Settings;
using ValroNix.Core.Tracking.Interfaces;
using ValroNix.Core.Tracking.Events;

namespace ValroNix.Core.Areas.Settings.Views
{
    public partial class SavedDrugsView : ContentPage, ITrackingPage
    {
	    public SavedDrugsView()
        {
            InitializeComponent();

            ViewModel = new SavedDrugsViewModel();

            // Only a confirmed dialog clears storage. The reload that follows then shows the empty
            // message and removes the toolbar items.
            DeleteAll.Command = new Command(async () =>
            {
                bool ok = await UserDialogs.Instance.ConfirmAsync("Would you like to delete the entire Saved Drugs list?",
                    null, "Delete All", null);
                if (ok)
                {
                    await ViewModel.ClearSavedItems();
                    await LoadSavedList();
                }
            });

            // Fire-and-forget, so the page can appear before the list fills in.
            InitializeView().ConfigureAwait(false);
        }

        private async Task<bool> InitializeView()
        {
            await LoadSavedList();
            return true;
        }

        /// <summary>
	    /// Loads the saved list.
	    /// </summary>
	    /// <returns>The saved list.</returns>
        private async Task<bool> LoadSavedList()
        {
            // When the view model reports busy, nothing is loaded and false is returned.
            if (!ViewModel.IsBusy)
            {
                await ViewModel.LoadSavedItems();

                // The method returns true as soon as the UI update is queued, not after it has
                // run.
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Both the list source and the message are reset first, so that exactly one of
                    // them is shown afterwards.
                    lstDrugs.ItemsSource = null;
                    lblMessage.Text = "";

                    if (ViewModel.SavedItems.Count > 0)
                    {
                        lstDrugs.ItemsSource = ViewModel.SavedItems;
                    }
                    else
                    {
                        lblMessage.Text = "There are no Saved Drugs available.";
                        // Once this runs, a later load that finds items does not put Delete All
                        // back.
                        ToolbarItems.Clear(); // remove delete all
                    }

                    lstDrugs.IsVisible = ViewModel.SavedItems.Count > 0;
                    lblMessageStackLayout.IsVisible = !string.IsNullOrEmpty(lblMessage.Text);
                    lblMessage.IsVisible = !string.IsNullOrEmpty(lblMessage.Text);
                });
                return true;
            }
            return false;
        }

        /// <summary>
	    /// Raises the item delete event.
	    /// </summary>
	    /// <param name="sender">Sender.</param>
	    /// <param name="args">Arguments.</param>
        private async void OnItemDelete(object sender, EventArgs args)
        {
            if (ViewModel.IsBusy)
            {
                return;
            }
            MenuItem mitem = (MenuItem)sender;
            // Only rows bound to a DrugSummarySearchInfo can be deleted, and any other item is
            // ignored without a message.
            if (!(mitem.CommandParameter is DrugSummarySearchInfo item))
            {
                return;
            }
            // The delete is awaited before tracking and reload, so the reload no longer sees the
            // removed drug.
            await ViewModel.RemoveSavedDrugItem(item.DrugSummaryId);
            await App.Tracking.TrackEventAsync(new DeleteSavedDrugSummaryEvent(item));

            await LoadSavedList();
        }//OnItemDelete

        /// <summary>
	    /// Raises the list item tapped event.
	    /// </summary>
	    /// <param name="sender">Sender.</param>
	    /// <param name="args">Arguments.</param>
        protected void OnListItemTapped(object sender, EventArgs args)
        {
            // Attaches a handler to lstDrugs that clears the selection after each tap, so the row
            // does not stay highlighted. A tap with a null item is left alone.
            lstDrugs.ItemTapped += delegate (object sender1, ItemTappedEventArgs e)
            {
                if (e.Item == null)
                    return;

                ((ListView)sender).SelectedItem = null; // de-select the row
            };
        }// OnListItemTapped

        /// <summary>
	    /// Gets the page view event.
	    /// </summary>
	    /// <returns>The page view event.</returns>
        public TrackingEvent GetPageViewEvent()
        {
            return new SavedDrugsViewEvent();
        }

        /// <summary>
	    /// Gets or sets the view model.
	    /// </summary>
	    /// <value>The view model.</value>
        public SavedDrugsViewModel ViewModel
        {
            // BindingContext is the only store for the view model, so the getter returns null if
            // something else has been bound.
            get => BindingContext as SavedDrugsViewModel;
            set => BindingContext = value;
        }
    }//SavedDrugsView
}//end namespace
