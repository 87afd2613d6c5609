/*
 * Runs the comparison landing page: it loads the view model, fills the grouped drug list and its
 * empty or one-drug messages, and shows toolbar items that fit the current items and saved groups.
 * InitializeView awaits ViewModel.Initialize and then, on the main thread, calls LoadCompareList
 * before SetToolbar. Three MessagingCenter messages and every modal dismissal run that same
 * sequence again. PageIsBusy stops user actions from running twice at once. ViewModel.IsBusy
 * guards the list rebuild and item deletion. If there is no user info, the constructor returns
 * early, so no view model, toolbar items or subscriptions are created.
 */
using Acr.UserDialogs;
using ValroNix.Core.Areas.Compare.ViewModels;
using ValroNix.Core.Areas.Drugs.Views;
using ValroNix.Core.Config;
using ValroNix.Core.Controls;
using ValroNix.Core.Data.Interfaces;
using ValroNix.Core.Data.Models.Common;
using ValroNix.Core.Tracking.Events;
using ValroNix.Core.Tracking.Events.Compare;
using ValroNix.Core.Tracking.Interfaces;
using ValroNix.Core.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ValroNix.Core.Areas.Compare.Views
{
    public partial class CompareLandingView : ToolbarPage, ITrackingPage
    {
        /// <summary>
        /// SetToolbar sets this item's text, and OnStandardToolbarItemActionClicked branches on
        /// that text.
        /// </summary>
        private readonly ToolbarItem _actionToolbar;
        private readonly ToolbarItem _editToolbar;

        public CompareLandingView()
        {
            this.InitializeComponent();

            // Without user info the constructor stops here, and the page keeps only its XAML
            // content.
            var login = DependencyService.Get<ILoginPreference>().GetUserInfo();
            if (login == null)
                return;

            SubscribeToToolbarChanges = true;

            ViewModel = new CompareLandingViewModel();
            _actionToolbar = new ToolbarItem("", null, OnStandardToolbarItemActionClicked, priority: -1);
            _editToolbar = new ToolbarItem("Edit", null, OnToolbarItemEditClicked, priority: 0) { Order = ToolbarItemOrder.Default };

            // This call is not awaited, so the constructor returns before loading finishes, and
            // the continuation may resume off the UI thread.
            InitializeView().ConfigureAwait(false);

            // Each message triggers a full reload rather than a partial update.
            MessagingCenter.Subscribe<object, string>(this, "CompareItemsChanged", async (sender, args) => { await InitializeView(); });
            MessagingCenter.Subscribe<MessageSender, string>(this, "CompareGroupsChanged", async (sender, args) => { await InitializeView(); });
            MessagingCenter.Subscribe<MessageSender>(this, "CompareItemsReordered", async (sender) => { await InitializeView(); });
        }

        #region Properties

        public CompareLandingViewModel ViewModel
        {
            get => BindingContext as CompareLandingViewModel;
            set => BindingContext = value;
        }

        /// <summary>
        /// Set inside each handler's try and cleared in its finally, so an exception cannot leave
        /// the page locked.
        /// </summary>
        private bool PageIsBusy { get; set; }

        #endregion

        #region Interface Methods

        public TrackingEvent GetPageViewEvent()
        {
            // The event is built from App.CompareItems, not from the view model's copy.
            return new CompareLandingViewEvent(App.CompareItems);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns true whether Initialize succeeds or throws. If it throws, the exception is
        /// swallowed and the list and toolbar are left as they were.
        /// </summary>
        private async Task<bool> InitializeView()
        {
            try
            {
                await ViewModel.Initialize();

                // Control or toolbar changes must happen on the main thread. The list is loaded
                // first because SetToolbar reads the same view model state.
                Device.BeginInvokeOnMainThread(() =>
                {
                    LoadCompareList();
                    SetToolbar();
                });

                return true;
            }
            catch (Exception)
            {
                return true;
            }
        }

        public async Task RefreshLayout()
        {
            await InitializeView();
        }

        private void SetToolbar()
        {
            //Action Toolbar
            string text = "";

            // Groups 0 with multiple items gives "Open/Save", groups 3 without multiple items
            // gives "Open List", and groups 3 with multiple items gives "Open/Save". Groups 0
            // without multiple items leaves the text empty, and the item is removed.
            if (ViewModel.CompareGroups.Count == 0 && ViewModel.MultipleItemsFound)
                text = "Open/Save";
            else if (ViewModel.CompareGroups.Count > 0 && !ViewModel.MultipleItemsFound)
                text = "Open List";
            else if (ViewModel.CompareGroups.Count > 0 && ViewModel.MultipleItemsFound)
                text = "Open/Save";


            if (!string.IsNullOrEmpty(text))
            {
                _actionToolbar.Text = text;

                // The Contains checks let SetToolbar run on every reload without adding an item
                // twice.
                if (!ToolbarItems.Contains(_actionToolbar))
                    ToolbarItems.Add(_actionToolbar);
            }
            else
            {
                if (ToolbarItems.Contains(_actionToolbar))
                    ToolbarItems.Remove(_actionToolbar);
            }

            //Edit Toolbar
            if (ViewModel.CompareItems.Count > 0)
            {
                if (!ToolbarItems.Contains(_editToolbar))
                    ToolbarItems.Add(_editToolbar);
            }
            else
            {
                if (ToolbarItems.Contains(_editToolbar))
                    ToolbarItems.Remove(_editToolbar);
            }

            // Announces the change so the hosting toolbar can redraw with the new items.
            MessagingCenter.Send<MessageSender, ToolbarPage>(MessageSender.GetInstance(), "ToolbarItemsChanged", this);
        }

        #endregion

        #region Event Handlers

        private async void OnToolbarItemEditClicked()
        {
            if (PageIsBusy) return;
            try
            {
                PageIsBusy = true;

                // Dismissed runs ModalPageDismissed, which reloads the page after the edit screen
                // closes.
                var editPage = new CompareItemsEditView(ViewModel) { Dismissed = ModalPageDismissed };
                var navPage = new CustomNavigationPage(editPage);

                await Navigation.PushModalAsync(navPage);
            }
            finally
            {
                // The flag clears once the modal push finishes, not when the modal closes.
                PageIsBusy = false;
            }
        }

        /// <summary>
        /// Counts returning from a modal as a new page view, then rebuilds the list and toolbar.
        /// </summary>
        private async void ModalPageDismissed(Page modalPage)
        {
            // Handles the modal page dismissal event
            await App.Tracking.TrackPageViewAsync(this);
            await RefreshLayout();
        }

        public override async void OnStandardToolbarItemActionClicked()
        {
            if (PageIsBusy) return;
            try
            {
                PageIsBusy = true;

                var text = _actionToolbar.Text;

                // "Open List" means there are saved groups but not enough items to save, so the
                // group list opens directly without an action sheet.
                if (text == "Open List")
                {
                    await ShowCompareGroupList();
                    return;
                }

                // "Start New Comparison" is always added, so the sheet always has at least one
                // option. With multiple items and two saved groups, it shows three options.
                var actions = new List<string>();

                //Save Comparison
                if (ViewModel.MultipleItemsFound)
                    actions.Add("Save This Comparison");

                //New Comparison
                actions.Add("Start New Comparison");


                //Open Comparison
                if (ViewModel.CompareGroups.Count > 0)
                    actions.Add("Open Comparison List");

                if (actions.Count > 0)
                {
                    // The result is the tapped label or "Cancel". Anything that matches no case is
                    // ignored.
                    var result = await DisplayActionSheet(null, "Cancel", null, actions.ToArray());
                    switch (result)
                    {
                        case "Save This Comparison":
                        {
                            await ShowSaveComparison();
                            break;
                        }

                        case "Start New Comparison":
                        {
                            // Clearing only happens after the user confirms in this second prompt.
                            var response = await DisplayAlert("", "Would you like to clear the entire comparison list?", "Start New List", "Cancel");
                            if (response)
                                App.ClearCompareItems(null);

                            break;
                        }

                        case "Open Comparison List":
                        {
                            // Opening a saved list replaces the current one, so the user must
                            // confirm first.
                            var response = await DisplayAlert("", "Loading a saved list will clear the current list", "Open List", "Cancel");
                            if (response)
                                await ShowCompareGroupList();

                            break;
                        }
                    }
                }
            }
            finally
            {
                PageIsBusy = false;
            }
        }

        private async Task ShowSaveComparison()
        {
            // This repeats the check made when building the action sheet, so the method does
            // nothing unless multiple items are found.
            if (ViewModel.MultipleItemsFound)
            {
                // With a limit of 10 and 10 groups already saved, the user gets an alert instead
                // of the save screen.
                if (ViewModel.CompareGroups.Count >= AppSettings.CompareGroupsLimit)
                {
                    await UserDialogs.Instance.AlertAsync(string.Format("You can only save up to {0} comparison lists at a time.", AppSettings.CompareGroupsLimit), "Error");
                }
                else
                {
                    var saveView = new CompareGroupSaveView(ViewModel) { Dismissed = ModalPageDismissed };
                    var navPage = new CustomNavigationPage(saveView);

                    await Navigation.PushModalAsync(navPage);
                }
            }
        }

        private async Task ShowCompareGroupList()
        {
            var grpView = new CompareGroupLoadView(ViewModel) { Dismissed = ModalPageDismissed };
            var navPage = new CustomNavigationPage(grpView);

            await Navigation.PushModalAsync(navPage);
        }

        private void LoadCompareList()
        {
            // Stops a nested rebuild while one is already running. A deletion in progress also
            // blocks a rebuild.
            if (ViewModel.IsBusy)
                return;
            try
            {
                ViewModel.IsBusy = true;

                //Format and update the list
                lstCompare.ItemsSource = null;
                ViewModel.SetResults();
                var height = Plugin.DeviceInfo.CrossDevice.Device.ScreenHeight;

                if (ViewModel.Results.Count > 0)
                {
                    lstCompare.ItemsSource = ViewModel.Results;
                    // Scrolls to the first item of the first group so a reload starts at the top.
                    var grouping = ViewModel.Results.ElementAt(0);
                    var item = grouping.ElementAt(0);
                    lstCompare.ScrollTo(item, grouping, ScrollToPosition.Start, true);
                }

                //Show Hide UI options depending on mode
                if (height == 480)
                {
                    lblMessageHeader.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
                    lblMessage.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
                    btnStartComparison.HeightRequest = 20;
                }

                // Both texts are reset here. The visibility checks at the end depend on which case
                // below sets them.
                lblMessageHeader.Text = "";
                lblMessage.Text = "";
                // Zero items shows the empty header and a message that mentions "Open List" only
                // when groups exist. One item shows the add-one-more prompt. Two or more hide both
                // prompts.
                switch (ViewModel.CompareItems.Count)
                {
                    case 0:
                        lblMessageHeader.Text = "YOUR COMPARISON LIST IS EMPTY";
                        lblMessage.Text = ViewModel.CompareGroups.Count == 0 ? "\n\nTo begin a new personalized drug comparison, tap \"+ Add Drug\" below\nand select at least two drugs." :
                            "To access previously saved or the most popular comparison lists, tap\n \"Open List\" above.\n\nOR\n\nTo begin a new personalized drug comparison, tap \"+ Add Drug\" below\nand select at least two drugs.";
                        lblMessageOneMoreDrug.IsVisible = false;
                        lblMessageOneMoreDrug.IsVisible = false;
                        // Help is shown only when popular comparisons exist and the list is empty.
                        stkCompareHelp.IsVisible = ViewModel.HavePopularComparisons;
                        break;
                    case 1:
                    {
                        lblMessageOneMoreDrug.IsVisible = true;
                        stkCompareHelp.IsVisible = false;
                        lblMessageOneMoreDrug.Text = "Add at least one more drug to begin a comparison.";
                        break;
                    }

                    default:
                        lblMessageOneMoreDrug.IsVisible = false;
                        stkCompareHelp.IsVisible = false;
                        stkCompareHelp.IsVisible = false;
                        break;
                }

                lstCompare.IsVisible = ViewModel.Results.Count > 0;

                // Comparing is enabled only when multiple items are found, and the button style
                // follows that state.
                btnStartComparison.IsEnabled = ViewModel.MultipleItemsFound;
                btnStartComparison.Style = AppStyles.GetStyle(btnStartComparison.IsEnabled ? "ButtonSecondaryColorBackgroundStyle" : "ButtonDisabledStyle");

                // A label is hidden when its text was left empty above. For example, with two or
                // more items, both the message and the header row are hidden.
                lblMessage.IsVisible = lblMessage.Text.Length > 0;
                stkMessageHeader.IsVisible = lblMessageHeader.Text.Length > 0;
            }
            finally
            {
                ViewModel.IsBusy = false;
            }

            return;
        }

        private async void OnStartComparisonClicked(object sender, EventArgs args)
        {
            if (PageIsBusy)
                return;
            try
            {
                PageIsBusy = true;

                //Track Compare Start
                await App.Tracking.TrackEventAsync(new CompareStartEvent(App.CompareItems));
                var detailView = new ComparisonView(0);
                await Navigation.PushAsync(detailView);
            }
            finally
            {
                PageIsBusy = false;
            }
        }

        private async void OnSearchClicked(object sender, EventArgs args)
        {
            if (PageIsBusy)
                return;
            try
            {
                PageIsBusy = true;

                await Navigation.PushAsync((new DrugSummaryLookupView()));
            }
            finally
            {
                PageIsBusy = false;
            }
        }

        private void OnListCompareItemTapped(object sender, EventArgs args)
        {
            // Clears the selection so the tapped row does not stay highlighted and can be tapped
            // again.
            if (lstCompare.SelectedItem != null)
                lstCompare.SelectedItem = null;
        }

        private async void OnListCompareItemDelete(object sender, EventArgs args)
        {
            if (ViewModel.IsBusy)
                return;
            var child = (MenuItem)sender;
            // Only a menu item whose CommandParameter is a DrugSummarySearchInfo triggers removal.
            // Anything else is ignored.
            if (!(child.CommandParameter is DrugSummarySearchInfo item))
                return;
            ViewModel.RemoveCompareItem(item.DrugSummaryId);
            // A full reload happens only when one or zero items remain. For example, going from 3
            // to 2 skips it, while going from 2 to 1 reloads to show the prompt and disable the
            // start button.
            if (ViewModel.CompareItems.Count <= 1)
                await RefreshLayout();
        }

        #endregion
    }
}
