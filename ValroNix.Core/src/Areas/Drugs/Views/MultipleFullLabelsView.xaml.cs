/*
 * Lists several labels for one drug and opens a FullLabelListView for the label picked. The drug
 * summary is handed to each opened page and to the page view event. The event is null when no
 * summary is set.
 */
using ValroNix.Core.Data.Models.Common.Interfaces;
using ValroNix.Core.Data.Models.RentarelNet.Db;
using ValroNix.Core.Tracking.Events;
using ValroNix.Core.Tracking.Events.Drugs;
using ValroNix.Core.Tracking.Interfaces;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValroNix.Core.Areas.Drugs.Views
{
    public partial class MultipleFullLabelsView : ContentPage, ITrackingPage
    {
        /// <summary>
        /// Set by the constructor; used by every opened label list and by GetPageViewEvent.
        /// </summary>
        public IDrugSummaryInfo DrugSummaryItem { get; set; }
        public MultipleFullLabelsView() => InitializeComponent();
        public MultipleFullLabelsView(IDrugSummaryInfo drugSummary, List<DbDrugLabel> drugLabels) : this()
        {
            DrugSummaryItem = drugSummary;
            // The list shows the given labels in the order passed.
            MultiLabelListView.ItemsSource = drugLabels;
        }

        private bool PageIsBusy { get; set; }

        public TrackingEvent GetPageViewEvent()
        {
            return DrugSummaryItem != null 
                ? new MultipleFullLabelsViewEvent(DrugSummaryItem) 
                : null;
        }

        public async void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection below raises this event again with a null item. PageIsBusy
            // drops selections while a push is still awaiting, so one tap opens one page.
            if (e.SelectedItem == null || PageIsBusy)
            {
                return;
            }
            
            try
            {
                PageIsBusy = true;
                // The cast relies on every item coming from the drugLabels list; any other item
                // type would throw here.
                var item = (DbDrugLabel)e.SelectedItem;
                // Clearing the selection lets the same label be tapped again after returning to
                // this page.
                MultiLabelListView.SelectedItem = null;
                await Navigation.PushAsync(new FullLabelListView(DrugSummaryItem, item));
            }
            finally
            {
                PageIsBusy = false;
            }
        }
    }
}
