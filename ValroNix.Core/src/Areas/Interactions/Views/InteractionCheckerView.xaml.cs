/*
 * Keeps a list of selected drugs and checks them for interactions. Drugs are added through a modal
 * search page that shares this page's view model. The page reacts to the view model's
 * PropertyChanged events: a DrugProductIds change rebinds the list, resets the check button and,
 * when there are two or more drugs, loads the interaction check. The InteractionResult change that
 * follows sets the button's text, enabled state and severity colour. Removing drugs, clearing all
 * and closing the modal each call UpdateDrugProducts and then RefreshLayout, which brings the
 * list, the messages and the Clear All toolbar item back in line with the current selections.
 */
namespace ValroNix.Core.Areas.Interactions.Views
{
    using System;
    using System.Linq;
    using ValroNix.Core.Areas.Interactions.ViewModels;
    using ValroNix.Core.Config;
    using ValroNix.Core.Controls;
    using ValroNix.Core.Data.Models.Common.Interfaces;
    using ValroNix.Core.Tracking.Events;
    using ValroNix.Core.Tracking.Events.Interactions;
    using ValroNix.Core.Utilities;
    using ValroNix.Api.ServiceContract.Portable.Mobile.RequestResponse;
    using Tracking.Interfaces;
    using Xamarin.Forms;
    public partial class InteractionCheckerView: ToolbarPage, ITrackingPage
    {
        /// <summary>
        /// InitializeComponent runs before the view model is assigned because assigning
        /// BindingContext triggers OnBindingContextChanged, whose handler uses the named controls
        /// it creates.
        /// </summary>
        public InteractionCheckerView()
            {
                InitializeComponent();
                SubscribeToToolbarChanges = true;
                this.ViewModel = new InteractionCheckViewModel();

                lblMessage.Text = "Add at least two drugs to check for potential interactions.";
                lblHeader.Text = "MY SELECTIONS:";
                // No drugs are selected at start, so the check button begins disabled.
                this.btnCheck.Style = AppStyles.GetStyle("ButtonDisabledStyle");
            }

            /// <summary>
            /// Chaining to this() means the view model exists before the search opens, and the
            /// drug's GenericName becomes the search page's initial text. ShowSearchBar is async
            /// void, so this constructor returns before the network check and the modal push
            /// finish.
            /// </summary>
            public InteractionCheckerView(IDrugSummaryInfo drugSummaryItem) : this()
            {
                ShowSearchBar(drugSummaryItem.GenericName);

            }


            /// <summary>
            /// The getter uses "as", so it returns null if BindingContext holds some other type.
            /// The setter goes through BindingContext and so triggers OnBindingContextChanged.
            /// </summary>
            public InteractionCheckViewModel ViewModel
            {
                get { return this.BindingContext as InteractionCheckViewModel; }
                set { this.BindingContext = value; }
            }

            public TrackingEvent GetPageViewEvent()
            {
                return new InteractionsCheckerViewEvent();
            }

            /// <summary>
            /// Sets up the toolbar to include a Clear All button while the interaction list has items, and removes it when the list is empty
            /// </summary>
            private void SetToolbar()
            {
                // The Clear All item exists only while the list has items. Removing it notifies
                // ToolbarPage listeners through ToolbarItemsChanged.
                if (this.ToolbarItems.Count == 0 && ViewModel.HasOneOrMoreInteractionItem)
                {
                    // The Clear All action asks for confirmation first, and declining leaves the
                    // list untouched.
                    ToolbarItem item = new ToolbarItem("Clear All", null, async () =>
                    {
                        var confirm = await Acr.UserDialogs.UserDialogs.Instance.ConfirmAsync("Would you like to clear the entire interaction list?", null, "Clear All");

                        if (!confirm)
                        {
                            return;
                        }

                        // Items are removed one at a time from the end instead of being replaced,
                        // so the shared list instance bound elsewhere stays the same.
                        while (ViewModel.InteractionList.Any())
                        {
                            ViewModel.InteractionList.RemoveAt(ViewModel.InteractionList.Count - 1);
                        }

                        // UpdateDrugProducts runs once the list is empty so that
                        // DrugProductIds-driven state, such as the check button, is reset.
                        // RefreshLayout then switches the view back to the empty-list message.
                        ViewModel.UpdateDrugProducts();
                        this.RefreshLayout();

                    }, ToolbarItemOrder.Default, 0);

                    this.ToolbarItems.Add(item);
                }
                else if(this.ToolbarItems.Count > 0 && !ViewModel.HasOneOrMoreInteractionItem)
                {
                    // Clear removes every item on this page's toolbar, not only Clear All.
                    this.ToolbarItems.Clear();
                    MessagingCenter.Send<MessageSender, ToolbarPage>(MessageSender.GetInstance(), "ToolbarItemsChanged", this);
                }
            }

            protected override void OnBindingContextChanged()
            {
                base.OnBindingContextChanged();

                // A handler is attached on each binding-context change and never detached. Setting
                // the view model more than once would stack handlers.
                ViewModel.PropertyChanged += async (sender, e) =>
                {
                    // Property names are compared case-insensitively, so "drugproductids" would
                    // also match.
                    if (string.Compare(e.PropertyName, "DrugProductIds", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        this.GSDDProductsListView.ItemsSource = null;
                        this.GSDDProductsListView.ItemsSource = ViewModel.InteractionList;

                        // Two or more drugs trigger the server check. Its result arrives as an
                        // InteractionResult change, handled below.
                        if (ViewModel.InteractionList.Count >= 2)
                        {
                            await ViewModel.LoadInteractionCheckList();
                            // With the null-conditionals, a null result or null Error gives null,
                            // which does not equal 0, so the button stays disabled. It is enabled
                            // only for error code 0 with at least one drug-drug result.
                            this.btnCheck.IsEnabled = ViewModel.InteractionResult?.Error?.Code == 0 && ViewModel.InteractionResult.DrugDrugResults?.Count > 0;
                        }
                        else if (ViewModel.InteractionList.Count == 1)
                        {
                            this.lbSelectOneMore.Text = "Add at least one more drug to check for potential interactions.";
                            this.btnCheck.Text = "Check Interactions";
                            this.btnCheck.IsEnabled = false;
                            this.btnCheck.Style = AppStyles.GetStyle("ButtonDisabledStyle");
                        }
                        else
                        {
                            this.btnCheck.Text = "Check Interactions";
                            this.btnCheck.IsEnabled = false;
                            this.btnCheck.Style = AppStyles.GetStyle("ButtonDisabledStyle");
                        }
                        SetToolbar();
                    }

                    // Everything below handles only InteractionResult changes; any other property
                    // name returns here.
                    if (string.Compare(e.PropertyName, "InteractionResult", StringComparison.OrdinalIgnoreCase) != 0)
                    {
                        return;
                    }

                    // A result that arrives after the list has dropped below two drugs is ignored.
                    if (ViewModel.InteractionList.Count < 2)
                    {
                        return;
                    }

                    if (ViewModel.InteractionResult.Error.Code != 0)
                    {
                        this.btnCheck.IsEnabled = false;
                        this.btnCheck.Style = AppStyles.GetStyle("ButtonDisabledStyle");

                        await Acr.UserDialogs.UserDialogs.Instance.AlertAsync("An unexpected error occurred trying to lookup drug interactions.", "Unexpected Error");
                        return;
                    }
                    // The text is chosen by count: 1 gives "1 Interaction Found", while 0 or 3
                    // give "0 Interactions Found" or "3 Interactions Found".
                    if (ViewModel.InteractionResult.DrugDrugResults.Count != 1)
                    {
                        this.btnCheck.Text = ViewModel.InteractionResult.DrugDrugResults.Count.ToString() + " Interactions Found";
                    }
                    else
                    {
                        this.btnCheck.Text = ViewModel.InteractionResult.DrugDrugResults.Count.ToString() + " Interaction Found";
                    }

                    // With zero results the button keeps its "0 Interactions Found" text but is
                    // disabled, since there is no detail to show.
                    if (ViewModel.InteractionResult.DrugDrugResults.Count == 0)
                    {
                        this.btnCheck.IsEnabled = false;
                        this.btnCheck.Style = AppStyles.GetStyle("ButtonDisabledStyle");
                        return;
                    }
                    else
                    {
                        this.btnCheck.IsEnabled = true;
                        // SeverityId is a string, so Min compares ordinally. "1" is the most
                        // severe, and the button colour follows the worst interaction found. Any
                        // other value falls back to the none style.
                        switch (ViewModel.InteractionResult.DrugDrugResults.Min(x => x.SeverityId))
                        {
                            // For example, severities "3" and "2" give a minimum of "2", so the
                            // major style is used.
                            case "1":
                                this.btnCheck.Style = AppStyles.GetStyle("InteractionSevereColorBackgroundStyle");
                                break;
                            case "2":
                                this.btnCheck.Style = AppStyles.GetStyle("InteractionMajorColorBackgroundStyle");
                                break;
                            case "3":
                                this.btnCheck.Style = AppStyles.GetStyle("InteractionModerateColorBackgroundStyle");
                                break;
                            case "4":
                                this.btnCheck.Style = AppStyles.GetStyle("InteractionMinorColorBackgroundStyle");
                                break;
                            default:
                                this.btnCheck.Style = AppStyles.GetStyle("InteractionNoneColorBackgroundStyle");
                                break;
                        }
                    }

                    return;
                };
            }

            /// <summary>
            /// The search opens without initial text, so the modal is pushed with animation.
            /// </summary>
            public void OnSearchClicked(object sender, EventArgs args)
            {
                ShowSearchBar();
            }

            /// <summary>
            /// The search page gets this same view model, so drugs it adds land in this page's
            /// InteractionList. Its Dismissed callback is set to ModalPageDismissed so that closing
            /// it refreshes this page. When no network is available the method returns without
            /// opening anything.
            /// </summary>
            private async void ShowSearchBar(string initialSearchText = null)
            {
                var hasNetwork = await NetworkHelper.IsNetworkAvailable("Interaction Checker");
                if (!hasNetwork)
                {
                    return;
                }

                var searchPage = new InteractionAddDrugView(ViewModel, initialSearchText)
                {
                    Dismissed = ModalPageDismissed,
                };
                // Animation is skipped when opening with initial text, such as from a drug
                // summary.
                await this.Navigation.PushModalAsync(new CustomNavigationPage(searchPage), (initialSearchText == null));
            }

            /// <summary>
            /// ToList gives the detail view its own copy of the selections, so later edits here do
            /// not change the list it shows. The result object is passed as it is.
            /// </summary>
            public async void OnCheckClicked(object sender, EventArgs args)
            {
                // display the detailed interaction view
                await this.Navigation.PushAsync(
                    new InteractionCheckerDetailView(ViewModel.InteractionResult, 
                                                     ViewModel.InteractionList.ToList()), 
                    animated: true);
            }

            /// <summary>
            /// Handles the delete menu item on a list row. It does nothing while the view model is
            /// busy or when the item's CommandParameter is not an InteractionDrugSearchInfo.
            /// </summary>
            private void OnListInteractionItemDelete(object sender, EventArgs args)
            {
                if (ViewModel.IsBusy)
                {
                    return;
                }

                var itemToDelete = (MenuItem) sender;
                if (!(itemToDelete.CommandParameter is Data.Models.Common.InteractionDrugSearchInfo model))
                {
                    return;
                }

                // Remove drops the first matching item. UpdateDrugProducts then raises the reload
                // path, and RefreshLayout updates visibility.
                ViewModel.InteractionList.Remove(model);
                ViewModel.UpdateDrugProducts();
                this.RefreshLayout();
            }

            /// <summary>
            /// This handler is async void, so any exception from tracking is not observed by the
            /// modal page that invokes it.
            /// </summary>
            private async void ModalPageDismissed(Page modalPage)
            {
                // Closing the modal counts as a new page view of this checker.
                await App.Tracking.TrackPageViewAsync(this);
                RefreshLayout();
            }

            /// <summary>
            /// Brings the view in line with the current selections after any change to the list.
            /// </summary>
            public void RefreshLayout()
            {
                // Calls UpdateDrugProducts again, which can raise DrugProductIds and reload the
                // interaction result.
                ViewModel.UpdateDrugProducts();

                // Setting ItemsSource to null first makes the list rebind even though the same
                // collection instance is assigned again.
                this.GSDDProductsListView.ItemsSource = null;
                this.GSDDProductsListView.ItemsSource = ViewModel.InteractionList;

                // Visibility follows the view model's flags. With no items, only the message
                // header shows. With one item, the list and the "add one more" label show. With
                // two or more, only the list shows, as HasOneOrMoreInteractionItem and
                // OnlyOneInteractionItem report.
                this.stkMessageHeader.IsVisible = !this.ViewModel.HasOneOrMoreInteractionItem;
                this.GSDDProductsListView.IsVisible = this.ViewModel.HasOneOrMoreInteractionItem;
                this.lbSelectOneMore.IsVisible = this.ViewModel.OnlyOneInteractionItem;
            }
    }
}
