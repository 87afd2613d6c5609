/*
 * Shows the drug summaries of one drug class as a list, opens a summary page when a row is tapped,
 * and lets each row's button add or remove that summary from the app's compare items. The
 * constructor that takes a drug class sets up the view model, subscribes to "CompareItemsChanged",
 * and then starts the first load without awaiting it. LoadDrugSummaries fills the list, or shows a
 * message when none are found, and runs again on each qualifying message. Each compare button's
 * CurrentText records whether its item has been added.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ValroNix.Core.Areas.Drugs.ViewModels;
using ValroNix.Core.Controls;
using ValroNix.Core.Data.Models.Common;
using ValroNix.Core.Data.Models.Common.Interfaces;
using ValroNix.Core.Tracking.Events;
using ValroNix.Core.Tracking.Events.Drugs;
using ValroNix.Core.Tracking.Interfaces;

namespace ValroNix.Core.Areas.Drugs.Views
{
    public partial class DrugClassView : ContentPage, ITrackingPage
    {
        #region Constructors


        public DrugClassView()
        {
            InitializeComponent();
        }

        public DrugClassView(IDrugClass item)
            : this()
        {
            // Setting ViewModel stores it as the BindingContext, so DrugClassId must be set here
            // before LoadDrugSummaries reads it.
            ViewModel = new DrugClassViewModel() { DrugClassId = item.DrugClassId, DrugClassName = item.ClassName };
            this.DrugClass = item;

            // Subscribe to MessagingCenter to refresh compare button images when changes occur
            MessagingCenter.Subscribe<Object, string>(this, "CompareItemsChanged", async (sender, args) => {
                // The reload is skipped when the sender is any DrugClassView, including this one,
                // and when the page has no navigation stack yet.
                if (sender.GetType() != this.GetType() && this.Navigation.NavigationStack.Count > 0)
                {
                    await LoadDrugSummaries();
                }
            });

            this.InitializeView();
        }

        #endregion Constructors

        #region Properties

        public DrugClassViewModel ViewModel
        {
            get { return this.BindingContext as DrugClassViewModel; }
            set { this.BindingContext = value; }
        }


        private IDrugClass DrugClass { get; }

        #endregion Properties

        #region Methods


        public TrackingEvent GetPageViewEvent()
        {
            // A page built with the parameterless constructor has no drug class, so it reports no
            // page-view event.
            return DrugClass == null ? null : new DrugClassViewEvent(DrugClass);
        }

        /// <summary>
        /// Called to initialize the view (typically during view construction)
        /// </summary>
        private async void InitializeView()
        {
            await LoadDrugSummaries();
        }

        /// <summary>
        /// Loads the results for the drug summaries for the drug class
        /// </summary>
        private async Task<bool> LoadDrugSummaries()
        {
            // A load already in progress wins, and this call reports success without reloading.
            if (this.ViewModel.IsBusy)
            {
                return true;
            }

            lblMessage.Text = "";
            List<DrugSummarySearchInfo> results = null;
            // When DrugClassId is 0 or negative, results stays null and the message stays empty,
            // so both the list and the message are hidden.
            if (ViewModel.DrugClassId > 0)
            {
                results = await ViewModel.GetDrugSummaryByClass();
                if (results.Count == 0)
                {
                    lblMessage.Text = "No monographs found.";
                }
            }

            lstResults.ItemsSource = results;
            // The list is shown only when at least one summary came back. For example, zero
            // results hide the list and show "No monographs found."
            lstResults.IsVisible = results != null && results.Count > 0;
            lblMessage.IsVisible = lblMessage.Text.Length > 0;

            return true;
        }

        /// <summary>
        /// Event handler for when the a list item is tapped
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private async void OnListResultsItemTapped(object sender, EventArgs args)
        {
            // Taps are ignored while the view model is busy loading.
            if (this.ViewModel.IsBusy)
            {
                return;
            }

            if (lstResults.SelectedItem != null)
            {
                IDrugSummaryInfo item = (DrugSummarySearchInfo)lstResults.SelectedItem;
                var view = new DrugSummaryView(item, false, false, null);
                await Navigation.PushAsync(view);
            }
        }

        /// <summary>
        /// Event handler for when the list compare button is clicked.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnListCompareClicked(object sender, EventArgs args)
        {
            var button = (ListButton)sender;
            IDrugSummaryInfo drugSummaryInfo = null;
            // The parameter types are tried in this order, and a button bound to any other type
            // does nothing.
            if (button.CommandParameter is DrugSummarySearchInfo)
            {
                drugSummaryInfo = (DrugSummarySearchInfo)button.CommandParameter;
            }
            else if (button.CommandParameter is DrugSummaryInfo)
            {
                drugSummaryInfo = (DrugSummaryInfo)button.CommandParameter;
            }
            else if (button.CommandParameter is DrugSummarySearchResult)
            {
                drugSummaryInfo = (DrugSummarySearchResult)button.CommandParameter;
            }
            else
            {
                return;
            }

            // The label is the toggle: "compare" in any letter case means add, and any other text
            // means remove.
            if (String.Compare(button.CurrentText, "compare", StringComparison.OrdinalIgnoreCase) == 0)
            {
                var itemAdded = App.AddToCompareItems(drugSummaryInfo, true, this);
                // The button becomes "added" only when the add call reports success. Otherwise it
                // keeps reading "compare".
                if (itemAdded)
                {
                    button.Text = "added";
                    button.CurrentText = "added";
                }
            }
            else
            {
                // Removal is by DrugSummaryId, and the button always returns to "compare"
                // afterward.
                App.RemoveFromCompareItems(drugSummaryInfo.DrugSummaryId, this);
                button.Text = "compare";
                button.CurrentText = "compare";
            }
        }


        #endregion Methods
    }
}
