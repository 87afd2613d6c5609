/*
 * Shows a drug summary's sections in a drag-to-sort list and persists the new order whenever the
 * list reports a reorder. The list is bound to the view model's Sections and given SaveListOrder
 * as its callback, which numbers the sections, saves them through the user data store, tracks the
 * resulting order and broadcasts a reorder message.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ValroNix.Core.Areas.Drugs.ViewModels;
using ValroNix.Core.Data.Models.Common.Interfaces;
using ValroNix.Core.Data.Models.RentarelNet.Db;
using ValroNix.Core.Tracking.Events;
using ValroNix.Core.Tracking.Events.Drugs;
using ValroNix.Core.Tracking.Interfaces;
using ValroNix.Core.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValroNix.Core.Areas.Drugs.Views
{
    [XamlCompilation(XamlCompilationOptions.Skip)]
    public partial class DrugSummarySectionView : ITrackingPage
    {
        public DrugSummarySectionView(IDrugSummaryInfo drugSummaryItem)
        {
            InitializeComponent();

            ViewModel = new DrugSummarySectionViewModel(drugSummaryItem);

            Title = "Drag to Sort Sections";

            InitializeView();
        }

        public DrugSummarySectionViewModel ViewModel
        {
            get => BindingContext as DrugSummarySectionViewModel;
            set => BindingContext = value;
        }

        public TrackingEvent GetPageViewEvent()
        {
            // No page-view event is produced when the page has no drug summary item.
            if (ViewModel.DrugSummaryItem != null)
            {
                return new DrugSummarySectionsViewEvent(ViewModel.DrugSummaryItem);
            }

            return null;
        }

        private void InitializeView()
        {
            lblMessage.Text = "";

            lstSections.ItemsSource = ViewModel.Sections;
            lstSections.SaveListOrder = SaveListOrder;

            // An empty section list hides the list and shows this message instead.
            if (ViewModel.Sections.Count == 0) lblMessage.Text = string.Format("There are no {0} available.", "Sections");

            lstSections.IsVisible = ViewModel.Sections.Count > 0;
            lblMessage.IsVisible = lblMessage.Text.Length > 0;
        }

        private static async void SaveListOrder(IList sections)
        {
            // A list of any other type leaves newSections empty, so an empty order is saved and
            // tracked.
            var newItems = sections as List<DbLookupDrugSummarySection>;

            var newSections = new List<DbLookupDrugSummarySection>();
            if (newItems != null)
            {
                newSections.AddRange(newItems);
            }

            // SortOrder is 1-based in list order: sections dragged to [B, A, C] get B=1, A=2, C=3.
            for (var i = 0; i < newSections.Count; i ++)
            {
                newSections[i].SortOrder = i + 1;
            }

            await App.UserDataAccess.SaveSectionOrderListAsync(newSections);

            // SortOrder was just numbered in sequence, so this ordering gives the tracked codes in
            // the saved order.
            var sectionCodes = newSections.OrderBy(lkupSection => lkupSection.SortOrder).Select(lkupSection => lkupSection.Code).ToArray();

            await App.Tracking.TrackEventAsync(new ReorderDrugSummarySectionsEvent(sectionCodes));

            MessagingCenter.Send(MessageSender.GetInstance(), "DrugSummarySectionsReordered");
        }
    }
}
