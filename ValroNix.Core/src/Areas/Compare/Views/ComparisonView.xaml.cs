/*
 * Shows one DrugSummaryView child for each drug in App.CompareItems and keeps those children in
 * step with each other. While the page is visible it listens on MessagingCenter. When one drug
 * page expands or collapses a section, the same section is applied to every other child. When an
 * item is removed and fewer than two remain, the page pops. The Edit toolbar item either saves the
 * comparison or removes the current drug. Removal rebuilds the page by swapping it for a new
 * ComparisonView on the navigation stack. Each time the current child changes, it is added to
 * recent items and its page view is tracked.
 */
using ValroNix.Core.Areas.Compare.ViewModels;
using ValroNix.Core.Areas.Drugs.ViewModels;
using ValroNix.Core.Areas.Drugs.Views;
using ValroNix.Core.Areas.Settings.Views;
using ValroNix.Core.Areas.Tutorial.Views;
using ValroNix.Core.Config;
using ValroNix.Core.Controls;
using ValroNix.Core.Data.Models.Common.Interfaces;
using ValroNix.Core.Data.Models.UserInfo;
using ValroNix.Core.Data.Models.UserInfo.Interfaces;
using ValroNix.Core.Utilities;
using System;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValroNix.Core.Areas.Compare.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ComparisonView : CompareViewPage
	{
        /// <summary>
        /// A value above zero means a saved group is open. Removals are then also deleted from the
        /// stored group, and an emptied list leads to SavedComparisonsView instead of a plain pop.
        /// The value is passed on when the page rebuilds itself.
        /// </summary>
        private int _groupId;
        /// <summary>
        /// The same instance is handed to every DrugSummaryView child, and the section messages
        /// write into its CurrentSection.
        /// </summary>
        public ComparisonViewModel ViewModel { get; set; }

		public ComparisonView(int groupId)
		{
		    _groupId = groupId;

			InitializeComponent();
		    // Created before InitializeView runs, because each child receives this view model when
		    // it is constructed.
		    ViewModel = new ComparisonViewModel();

		    InitializeView(true);
		}

        internal void InitializeView(bool setRecentItems = false)
        {
            // With no compare items the method returns before the toolbar is set, so the page gets
            // neither an Edit item nor any children.
            if (!App.CompareItems.Any())
            {
                return;
            }

            SetToolbar();

            foreach (var item in App.CompareItems)
            {
                //only add the item if it doesn't exist in the view
                if (Children.All(c => ((DrugSummaryViewModel)c.BindingContext).DrugSummaryId != item.DrugSummaryId))
                {
                    Children.Add(new DrugSummaryView(item, true, false, ViewModel));
                }
            }

            // Only the constructor asks for this. Later changes of the current child are recorded
            // by OnCurrentPageChanged.
            if (setRecentItems)
            {
                SetRecentItems();
            }
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            //set init comparison tips tutorial
            bool firstTimeHere = await App.Features.HasFeatureBeenShown(AppFeatureNames.ComparisonTipsView);
            if (!firstTimeHere)
            {
                await Navigation.PushModalAsync(new ComparisonTipsView());
                await App.Features.SetFeatureHasBeenShown(AppFeatureNames.ComparisonTipsView, true);
            }

            // Removing the handlers before subscribing keeps repeated OnAppearing calls, such as
            // returning from a modal, from registering each handler twice.
            MessagingCenter.Unsubscribe<object, string>(this, "CompareItemsChanged");
            MessagingCenter.Unsubscribe<MessageSender, string[]>(this, "CompareSectionChanged");
            MessagingCenter.Unsubscribe<MessageSender, string[]>(this, "CompareSectionCollapsed");

            MessagingCenter.Subscribe<object, string>(this, "CompareItemsChanged", (s, c) =>  
            {
                // Any value other than "removed" is ignored.
                if (c == "removed")
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        try
                        {
                            // The comparison stays open while two or more items remain. For
                            // example, 3 items minus one leaves 2, so the page stays. 2 items
                            // minus one leaves 1, so the page pops if a page lies beneath it.
                            if (App.CompareItems.Count >= 2)
                            {
                                return;
                            }
                            if (Navigation.NavigationStack.Count > 1)
                            {
                                await Navigation.PopAsync();
                            }
                        }
                        catch (ArgumentException ex)
                        {
                            // Only an ArgumentException carrying this exact message is swallowed.
                            // Every other exception is rethrown.
                            if (!ex.Message.Contains("'jobject' must not be IntPtr.Zero."))
                            {
                                throw;
                            }
                        }
                    });
                }
            });

            MessagingCenter.Subscribe<MessageSender, string[]>(this, "CompareSectionChanged", (s, a) =>
            {
                //split message in 2 parts
                if (a.Length >= 2)
                {
                    // The message is expected as [drugSummaryId, sectionName]. Arrays shorter than
                    // two are ignored, and int.Parse throws if the first part is not numeric.
                    var drugSummaryId = int.Parse(a[0]);
                    var section = a[1];

                    // Records the last section touched and that it is open, on the view model
                    // shared by all children.
                    ViewModel.CurrentSection.SectionName = section;
                    ViewModel.CurrentSection.IsExpanded = true;

                    //update all the other drug pages to current section
                    foreach (var page in Children)
                    {
                        var drugSummaryPage = page as DrugSummaryView;
                        // The page that sent the message already shows the section, so only the
                        // others are updated. For a child that is not a DrugSummaryView, the cast
                        // gives null, the comparison is true, and the null-conditional call then
                        // does nothing.
                        if (drugSummaryPage?.ViewModel.DrugSummaryId != drugSummaryId)
                        {
                            drugSummaryPage?.UpdateSelectedSection(section);
                        }
                    }
                }
            });

            MessagingCenter.Subscribe<MessageSender, string[]>(this, "CompareSectionCollapsed", (s, a) =>
            {
                //split message in 2 parts
                if (a.Length >= 2)
                {
                    var drugSummaryId = int.Parse(a[0]);
                    var section = a[1];

                    // This handler mirrors the section-changed handler, but marks the section
                    // closed and collapses it on the other pages.
                    ViewModel.CurrentSection.SectionName = section;
                    ViewModel.CurrentSection.IsExpanded = false;

                    //update all the other drug pages to current section
                    foreach (var page in Children)
                    {
                        var drugSummaryPage = page as DrugSummaryView;
                        if (drugSummaryPage?.ViewModel.DrugSummaryId != drugSummaryId)
                        {
                            drugSummaryPage?.UpdateCollapsedSection(section);
                        }
                    }
                }
            });

        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Dropping the handlers here stops a hidden page from reacting, for example by popping
            // the stack because of a removal made elsewhere.
            MessagingCenter.Unsubscribe<object, string>(this, "CompareItemsChanged");
            MessagingCenter.Unsubscribe<MessageSender, string[]>(this, "CompareSectionChanged");
            MessagingCenter.Unsubscribe<MessageSender, string[]>(this, "CompareSectionCollapsed");
        }

        protected override async void OnCurrentPageChanged()
        {
            base.OnCurrentPageChanged();

            // Children that are not drug pages are neither recorded nor tracked.
            if (CurrentPage is DrugSummaryView drugSummaryView)
            {
                AddToRecentViewedItem(drugSummaryView.ViewModel);
                await App.Tracking.TrackPageViewAsync(drugSummaryView);
            }
        }

        private void SetToolbar()
        {
            // Clearing first means repeated InitializeView calls still leave exactly one Edit
            // item.
            ToolbarItems.Clear();
            ToolbarItems.Add(new ToolbarItem("Edit", null, OnToolbarItemEditClicked));
        }

        private async void OnToolbarItemEditClicked()
        {
            // The chosen button text is returned and matched as a string, so the case labels must
            // match these literals. Cancel or dismissal falls through and does nothing.
            var action = await DisplayActionSheet(null, "Cancel", null, new[] { "Save Comparison", "Remove from Comparison" });

            switch (action)
            {
                case "Save Comparison":
                    await ShowSaveComparison();
                    break;
    
                case "Remove from Comparison":
                    var confirmDelete = await UserDialogs.Instance.ConfirmAsync("Remove drug from current comparison?");
                    if (!confirmDelete)
                    {
                        break;
                    }

                    // The drug id comes from the visible child, so nothing is removed unless that
                    // child is a drug page.
                    if (!(CurrentPage is DrugSummaryView currentPage))
                    {
                        break;
                    }

                    // The item is removed from App.CompareItems first, so the counts checked below
                    // already reflect the removal.
                    await App.RemoveFromCompareItems(currentPage.ViewModel.DrugSummaryId);

                    if (_groupId > 0)
                    {
                        // For a saved group, the drug is also removed from the stored group before
                        // the page decides where to go.
                        await App.UserDataAccess.CompareMethods.RemoveItemFromGroupAsync(_groupId, currentPage.ViewModel.DrugSummaryId);

                        if (App.CompareItems.Count == 0)
                        {
                            await GoBackToSavedComparisonView();
                        }
                        else
                        {
                            await ReloadComparisonView();
                        }
                    }
                    else
                    {
                        if (App.CompareItems.Count == 0)
                        {
                            await GoBackToComparisonListView();
                        }
                        else
                        {
                            await ReloadComparisonView();
                        }
                    }
                    break;
            }
        }

        private async Task GoBackToComparisonListView()
        {
            await Navigation.PopAsync();
        }

        private async Task GoBackToSavedComparisonView()
        {
            // The last entry in the stack is the top page, normally this view. Removing it before
            // the push means Back does not return to the emptied comparison.
            var currentPage = Navigation.NavigationStack.LastOrDefault();
            if (currentPage != null)
            {
                Navigation.RemovePage(currentPage);
            }
            await Navigation.PushAsync(new SavedComparisonsView());
        }

        private async Task ReloadComparisonView()
        {
            // A rebuild needs at least one item, because the new page's InitializeView adds no
            // children for an empty list.
            if (App.CompareItems.Count <= 0)
            {
                return;
            }
            var currentPage = Navigation.NavigationStack.LastOrDefault();
            if (currentPage != null)
            {
                Navigation.RemovePage(currentPage);
            }
            // The new page reads App.CompareItems again and keeps the same group id, so the
            // removed drug's child is gone.
            await Navigation.PushAsync(new ComparisonView(_groupId));         
        }

        private async Task ShowSaveComparison()
        {
            var compareLandingViewModel = new CompareLandingViewModel();
            await compareLandingViewModel.Initialize();

            // Nothing is saved unless the landing view model reports that multiple items were
            // found.
            if (!compareLandingViewModel.MultipleItemsFound)
            {
                return;
            }

            // The limit is inclusive. For example, with a limit of 10 and 10 saved groups, the
            // alert is shown and no save view opens.
            if (compareLandingViewModel.CompareGroups.Count >= AppSettings.CompareGroupsLimit)
            {
                var msg = $"You can only save up to {AppSettings.CompareGroupsLimit} comparison lists at a time.";
                await UserDialogs.Instance.AlertAsync(msg, "Error");
                return;
            }

            // The save view calls ModalPageDismissed when it closes, so tracking of the current
            // drug page resumes.
            await Navigation.PushModalAsync(new CustomNavigationPage(new CompareGroupSaveView(compareLandingViewModel)
            {
                Dismissed = ModalPageDismissed
            }));
        }

        private async void ModalPageDismissed(Page modalPage)
        {
            //after modal is dismissed, need to restart tracking
            if (CurrentPage is DrugSummaryView drugSummaryView)
            {
                await App.Tracking.TrackPageViewAsync(drugSummaryView);
            }
        }

        private void SetRecentItems()
        {
            // Records the child that is current right after the constructor adds the children.
            var currentDrugSumView = CurrentPage as DrugSummaryView;
            if (currentDrugSumView?.ViewModel != null)
            {
                AddToRecentViewedItem(currentDrugSumView.ViewModel);
            }
        }

        private async void AddToRecentViewedItem(DrugSummaryViewModel viewModel)
        {
            // The entry is built from the drug's id, generic name and brand names. Because the
            // method is async void, callers do not wait for the save to finish.
            IRecentItem currentItem = new RecentItem
            {
                ItemId = viewModel.DrugSummaryId,
                ItemType = RecentOrSavedItemType.DrugSummary,
                Heading = viewModel.GenericName,
                SubHeading = viewModel.BrandNames,
            };
            await App.UserDataAccess.AddRecentItemAsync(currentItem);
        }

    }
}
