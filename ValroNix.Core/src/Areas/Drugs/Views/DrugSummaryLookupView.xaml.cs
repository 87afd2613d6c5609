/*
 * Drives a search page over drug summaries, drug classes and drug labels. Typed text is normalized
 * and passed to the view model's search, and the results fill a list. A tapped item is tracked,
 * stored as a recent item and opened in the page for its result type. While the search bar's type
 * timer is enabled, keystrokes are debounced through one pending timer and a busy indicator shows
 * until the search ends; otherwise each text change searches at once. DoSearch is the only path
 * that fills the list, and it skips the query when the normalized text equals the previous one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ValroNix.Core.Areas.Drugs.ViewModels;
using ValroNix.Core.Areas.Drugs.Views;
using ValroNix.Core.Config;
using ValroNix.Core.Controls;
using ValroNix.Core.Data.Models.Common;
using ValroNix.Core.Data.Models.Common.Interfaces;
using ValroNix.Core.Data.Models.UserInfo;
using ValroNix.Core.Tracking.Events;
using ValroNix.Core.Tracking.Events.Drugs;
using ValroNix.Core.Tracking.Interfaces;
using ValroNix.Core.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValroNix.Core.Areas.Drugs.Views
{
    [XamlCompilation(XamlCompilationOptions.Skip)]
    public partial class DrugSummaryLookupView: ITrackingPage
    {
        /// <summary>
        /// Set once first-time setup reports success, after which DoSearch stops asking for it.
        /// </summary>
        private bool _databaseCreated;
        /// <summary>
        /// Lets only the first appearance focus the search bar, so returning from a pushed page
        /// does not refocus it.
        /// </summary>
        private bool _initialized;
        private bool _keyPressed;
        /// <summary>
        /// True while a debounce timer is pending, so keystrokes during the wait do not start a
        /// second timer.
        /// </summary>
        private bool _timerRunning;
        /// <summary>
        /// Normalized text of the last query DoSearch ran. RefreshList empties it to force a rerun
        /// of the same text.
        /// </summary>
        private string _lastSearch = string.Empty;

        public DrugSummaryLookupView()
        {
            InitializeComponent();

            ViewModel = new DrugSummaryLookupViewModel();

            InitializeView();

            // Stays subscribed for the page's lifetime. Messages from any page of this same type
            // are ignored, and the refresh runs only while the navigation stack is non-empty.
            MessagingCenter.Subscribe<object, string>(this, "CompareItemsChanged", async (sender, args) =>
            {
                if (sender.GetType() != GetType() && Navigation.NavigationStack.Count > 0)
                {
                    await RefreshList();
                }
            });
        }

        public DrugSummaryLookupViewModel ViewModel
        {
            get => BindingContext as DrugSummaryLookupViewModel;
            set => BindingContext = value;
        }

        public TrackingEvent GetPageViewEvent()
        {
            return new DrugSummaryLookupViewEvent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (!_initialized)
            {
                srchDrugSummary.Focus();

                _initialized = true;
            }

            // Subscribed on every appearance and removed in OnDisappearing, so only a visible page
            // takes focus off its search bar when the list is scrolled.
            MessagingCenter.Subscribe<MessageSender, string>(this, "ScrollDrugSummarySearchList", (sender, args) =>
            {
                srchDrugSummary.Unfocus();
            });
        }


        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            MessagingCenter.Unsubscribe<MessageSender, string>(this, "ScrollDrugSummarySearchList");
        }

        private async Task<bool> RefreshList()
        {
            // Clearing the remembered query defeats DoSearch's repeat check, so the unchanged text
            // is searched again.
            _lastSearch = string.Empty;

            await DoSearch(srchDrugSummary.Text, 1);

            return true;
        }

        private void InitializeView()
        {
            srchDrugSummary.Text = string.Empty;

            lstResults.IsVisible = false;
            lblMessage.IsVisible = false;
        }

        private async void OnListResultsItemTapped(object sender, EventArgs args)
        {
            if (ViewModel.IsBusy) return;
            if (lstResults.SelectedItem == null) return;

            var item = (ILookupViewSearchResult)lstResults.SelectedItem;
            // DoSearch only assigns a List<ILookupViewSearchResult> or null, and a selected item
            // means the list is set, so this cast yields the result count sent with the tracking
            // event.
            var searchResultCount = ((List<ILookupViewSearchResult>)lstResults.ItemsSource).Count;

            await App.Tracking.TrackEventAsync(new DrugSummarySearchItemTappedEvent(item, item.SearchHelper.SearchText, searchResultCount));

            await AddToRecentItems(item);

            // The type checks are independent, so each result type opens its own page and a result
            // matching none of them opens nothing.
            if (item is DrugSummarySearchResult drugSummaryItem)
            {
                var drugSummaryView = new DrugSummaryView(drugSummaryItem, false, false, null);

                await Navigation.PushAsync(drugSummaryView);
            }

            if (item is DrugClassSearchResult drugClassItem)
            {
                var drugClassView = new DrugClassView(drugClassItem);

                await Navigation.PushAsync(drugClassView);
            }

            if (item is DrugLabelSearchResult drugLabel)
            {
                var drugLabelListView = new FullLabelListView(null, drugLabel);

                await Navigation.PushAsync(drugLabelListView);
            }
        }

        /// <summary>
        /// Maps the tapped result to a RecentItem keyed by its own id and type; drug classes get no
        /// subheading.
        /// </summary>
        private async Task AddToRecentItems(ILookupViewSearchResult item)
        {
            RecentItem recentItem = null;

            if (item is DrugSummarySearchResult drugSummarySearchResult)
            {
                recentItem = new RecentItem
                {
                    ItemId = drugSummarySearchResult.DrugSummaryId,
                    ItemType = RecentOrSavedItemType.DrugSummary,
                    Heading = drugSummarySearchResult.GenericName,
                    SubHeading = drugSummarySearchResult.BrandNames
                };
            }

            if (item is DrugClassSearchResult drugClassSearchResult)
            {
                recentItem = new RecentItem
                {
                    ItemId = drugClassSearchResult.DrugClassId,
                    ItemType = RecentOrSavedItemType.DrugClass,
                    Heading = drugClassSearchResult.ClassName
                };
            }

            if (item is DrugLabelSearchResult drugLabelSearchResult)
            {
                recentItem = new RecentItem
                {
                    ItemId = drugLabelSearchResult.DrugLabelId,
                    ItemType = RecentOrSavedItemType.DrugLabel,
                    Heading = drugLabelSearchResult.GenericName,
                    SubHeading = drugLabelSearchResult.BrandName
                };
            }

            await App.UserDataAccess.AddRecentItemAsync(recentItem);
        }

        private async void OnSearchTextChanged(object sender, EventArgs args)
        {
            // Without the type timer, or when the text is blank, the search runs at once, so
            // clearing the bar hides the list without waiting.
            if (!srchDrugSummary.TypeTimerEnabled || string.IsNullOrWhiteSpace(srchDrugSummary.Text))
            {
                await DoSearch(srchDrugSummary.Text, 1);
            }
            else
            {
                // Debounce: only a keystroke while no timer runs starts one. Every keystroke sets
                // _keyPressed, and each 450 ms tick that finds it set clears it and keeps
                // waiting. The search runs on the first tick with no new keystroke, between 450
                // and 900 ms after the last one.
                _keyPressed = true;
                if (!_timerRunning)
                {
                    _timerRunning = true;

                    Device.StartTimer(TimeSpan.FromMilliseconds(AppSettings.DrugSummaryLookupTimeSpan), () =>
                    {
                        if (_keyPressed)
                        {
                            _keyPressed = false;

                            return true;
                        }

                        _timerRunning = false;

                        // The search reads the bar's text when the timer fires, not at the
                        // keystroke that started the timer, and runs on the main thread because it
                        // updates controls.
                        Device.BeginInvokeOnMainThread(async () => { await DoSearch(srchDrugSummary.Text, 1); });

                        return false;
                    });
                }

                // While waiting, old results and messages are hidden and the busy text shown;
                // DoSearch's finally block clears the busy state.
                lstResults.IsVisible = false;
                lblMessage.IsVisible = false;

                ViewModel.IsBusy = true;
                ViewModel.ActivityText = "Searching...";
            }
        }

        private void OnListCompareClicked(object sender, EventArgs args)
        {
            var compareButton = (ListButton)sender;
            // CommandParameter has to be a DrugSummarySearchResult, or this cast throws.
            var item = (IDrugSummaryInfo)(DrugSummarySearchResult)compareButton.CommandParameter;

            // The button's CurrentText holds its state, compared without regard to case: "compare"
            // means not added, any other text means added.
            if (string.Compare(compareButton.CurrentText, "compare", StringComparison.OrdinalIgnoreCase) == 0)
            {
                var added = App.AddToCompareItems(item, true, this);

                // If the app refuses the add, the button keeps its "compare" label.
                if (!added) return;

                compareButton.Text = "added";
                compareButton.CurrentText = "added";
            }
            else
            {
                App.RemoveFromCompareItems(item.DrugSummaryId, this);

                compareButton.Text = "compare";
                compareButton.CurrentText = "compare";
            }
        }

        private async Task DoSearch(string searchText, int minimumChars)
        {
            // Setup is retried on each search until it reports success; while it returns false,
            // the list is left unchanged.
            if (!_databaseCreated) _databaseCreated = await App.ShowFirstTimeSetup();
            if (!_databaseCreated) return;

            try
            {
                if (srchDrugSummary.TypeTimerEnabled)
                {
                    ViewModel.IsBusy = true;
                    ViewModel.ActivityText = "Searching...";
                }
                            
                searchText = (searchText ?? "").ToSearchString();

                // Example: if "Aspirin" was searched and the new text normalizes to "aspirin", the
                // case-insensitive match only makes the existing list and message visible again,
                // undoing what OnSearchTextChanged hid.
                if (string.Compare(searchText, _lastSearch, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    lstResults.IsVisible = lstResults.ItemsSource is List<ILookupViewSearchResult> shown && shown.Count > 0;
                    lblMessage.IsVisible = !string.IsNullOrEmpty(lblMessage.Text);
                    return;
                }

                _lastSearch = searchText;

                lblMessage.Text = "";
                List<ILookupViewSearchResult> results = null;

                // Old results are dropped before the awaited search, so stale rows are gone while
                // it runs.
                lstResults.ItemsSource = null;

                // Blank text, or text shorter than minimumChars, leaves results null: the list is
                // hidden and no message is shown. Every caller here passes 1.
                if (!string.IsNullOrWhiteSpace(searchText) && searchText.Length >= minimumChars)
                {
                    var searchResults = await ViewModel.SearchDrugSummary(searchText);

                    results = searchResults.Results;

                    if (results.Count == 0)
                    {
                        lblMessage.Text = "No results found.";

                        await App.Tracking.TrackEventAsync(new SearchResultsNotFoundEvent(searchText));
                    }
                }
               
                if (results != null && results.Count > 0)
                {
                    // One SearchHelper is shared by all results; it carries the normalized text
                    // and the HL tag, and the tap handler reads its SearchText for tracking.
                    var searchHelper = new SearchHelper
                    {
                        HighlightTag = "HL",
                        SearchText = searchText
                    };

                    foreach (var item in results)
                    {
                        item.SearchHelper = searchHelper;
                    }
                }    
                
                lstResults.ItemsSource = results;
                lstResults.IsVisible = results != null && results.Count > 0;
                lblMessage.IsVisible = lblMessage.Text.Length > 0;
            }
            finally
            {
                // Runs even when the search throws, so a search that reached the try block does
                // not leave the busy indicator on.
                if (srchDrugSummary.TypeTimerEnabled)
                {
                    ViewModel.IsBusy = false;
                    ViewModel.ActivityText = "";
                }
            }
        }
    }
}
