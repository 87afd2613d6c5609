/*
 * Modal page for reordering, deleting and clearing the comparison items held by a
 * CompareLandingViewModel and App.CompareItems. The constructor binds the view model, fills the
 * list and wires two list callbacks: a reorder writes the new order back into App.CompareItems and
 * sends CompareItemsReordered, and a delete removes the item through the view model.
 * InitializeView rebinds the list and switches between the list and an empty-state message,
 * guarded by the view model's IsBusy flag. The toolbar offers Clear All, which asks for
 * confirmation first, and Done; both close the page through DismissPage.
 */
using ValroNix.Core.Areas.Compare.ViewModels;
using ValroNix.Core.Controls;
using ValroNix.Core.Data.Models.Common;
using ValroNix.Core.Tracking.Events;
using ValroNix.Core.Tracking.Events.Compare;
using ValroNix.Core.Tracking.Interfaces;
using ValroNix.Core.Utilities;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValroNix.Core.Areas.Compare.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CompareItemsEditView : ToolbarPage, ITrackingModalPage
    {
        #region Constructor

        public CompareItemsEditView()
        {
            InitializeComponent();
        }

        public CompareItemsEditView(CompareLandingViewModel viewModel) : this()
        {
            ViewModel = viewModel;
            InitializeView();

            lstCompareItems.SaveListOrder = (arg) =>
            {
                // Any argument that is not an observable collection of IDrugSummaryInfo is
                // ignored.
                if (!(arg is ObservableCollection<ValroNix.Core.Data.Models.Common.Interfaces.IDrugSummaryInfo> list))
                {
                    return;
                }

                // Copies by index, so App.CompareItems must have at least as many entries as the
                // reordered list.
                for (var i = 0; i < list.Count; i++)
                {
                    ValroNix.Core.App.CompareItems[i] = list[i];
                }
                MessageSender.GetInstance().Send(nameof(MessageEnum.CompareItemsReordered));
            };
            lstCompareItems.DeleteRow = (row, item) =>
            {
                if (!(item is DrugSummarySearchInfo compareItem))
                {
                    return;
                }

                ViewModel.RemoveCompareItem(compareItem.DrugSummaryId);

                // The view is rebuilt only once the last item is gone, which hides the list and
                // shows the empty message.
                if (ValroNix.Core.App.CompareItems.Count == 0)
                {
                    InitializeView();
                }
            };
            SetToolbar();
        }

        #endregion

        #region Properties

        public CompareLandingViewModel ViewModel
        {
            get { return this.BindingContext as CompareLandingViewModel; }
            set { this.BindingContext = value; }
        }

        #endregion

        private void SetToolbar()
        {
            if (ToolbarItems.Count > 0)
            {
                return;
            }

            // Its order value of -1 sorts it ahead of Done, which uses 0.
            ToolbarItems.Add(new ToolbarItem("Clear All", null, async () =>
            {
                // With no items there is nothing to confirm, and the page stays open.
                if (ViewModel.CompareItems.Count > 0)
                {
                    var result = await UserDialogs.Instance.ConfirmAsync("Would you like to clear the entire comparison list?", null, "Clear All");
                    if (result)
                    {
                        // The list is detached before the items are cleared, so it does not react
                        // to the clearing.
                        lstCompareItems.ItemsSource = null;
                        ViewModel.ClearCompareItems();
                        await DismissPage();
                    }
                }

            }, ToolbarItemOrder.Default, -1));

            ToolbarItems.Add(new ToolbarItem("Done", null, async () =>
            {
                await DismissPage();

            }, ToolbarItemOrder.Default, 0));
        }

        private void InitializeView()
        {
            // Skips the refresh while the view model is busy; the finally block resets the flag
            // even if a step throws.
            if (ViewModel.IsBusy)
                return;

            try
            {
                ViewModel.IsBusy = true;

                lblMessage.Text = "";
                // Setting null first makes the next assignment a real change even when
                // CompareItems is the same instance, so the list rebinds.
                lstCompareItems.ItemsSource = null;
                lstCompareItems.ItemsSource = ViewModel.CompareItems;

                if (ViewModel.CompareItems.Count == 0)
                {
                    // Produces "There are no Compare Items available."
                    lblMessage.Text = String.Format("There are no {0} available.", "Compare Items");
                }

                lstCompareItems.IsVisible = ViewModel.CompareItems.Count > 0;
                lblMessage.IsVisible = lblMessage.Text.Length > 0;
            }
            finally
            {
                ViewModel.IsBusy = false;
            }
        }

        private void OnListItemTapped(object sender, EventArgs args)
        {
            // Taps on a row have no effect.
            return;
        }

        private void OnListCompareItemDelete(object sender, EventArgs args)
        {
            if (ViewModel.IsBusy)
                return;

            // The sender is the row's context-menu item, and its CommandParameter carries the
            // bound item. A sender of another type throws here.
            MenuItem menuItem = (MenuItem)sender;

            if (menuItem.CommandParameter is DrugSummarySearchInfo compareItem)
            {
                ViewModel.RemoveCompareItem(compareItem.DrugSummaryId);

                // Rebuilds the list and the empty-state message after the removal.
                InitializeView();
            }
        }

        #region Tracking

        public TrackingEvent GetPageViewEvent()
        {
            return new CompareItemsEditViewEvent();
        }

        #endregion

        #region Page Controls

        public Action<Page> Dismissed { get; set; }

        public async Task DismissPage()
        {
            Dismissed?.Invoke(this);

            // Any exception from PopModalAsync is caught and discarded, so the Dismissed callback
            // above has already run regardless.
            try
            {
                await Navigation.PopModalAsync(true);
            }
            catch (Exception)
            {
            }
        }

        #endregion
    }
}
