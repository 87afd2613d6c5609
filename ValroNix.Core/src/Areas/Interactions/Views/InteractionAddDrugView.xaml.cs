/*
 * Modal page where the user searches for a drug and adds the tapped result to the
 * interaction-check view model it shares with its caller. Text changes go to OnSearchTextChanged.
 * When the field's type timer is on, that handler debounces through a device timer; otherwise it
 * searches at once. Both paths end in DoSearch, which normalizes the text, skips a repeat of the
 * last query, calls the view model's search and binds the results with one shared highlight
 * helper. Tapping a result appends it to InteractionList, refreshes products, tracks the tap and
 * closes the page through DismissPage, which first invokes the Dismissed callback.
 */
namespace ValroNix.Core.Areas.Interactions.Views
{
    using Config;
    using Controls;
    using Interactions.ViewModels;
    using ValroNix.Core.Data.Models.Common;
    using ValroNix.Core.Tracking.Events;
    using ValroNix.Core.Tracking.Events.Interactions;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Tracking.Interfaces;
    using Utilities;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    public partial class InteractionAddDrugView : ContentPage, ITrackingModalPage
    {  
            /// <summary>
            /// Lets OnAppearing apply focus and the initial text only on the first appearance, so
            /// later appearances keep whatever the user has typed.
            /// </summary>
            private bool _initialized = false;

            /// <summary>
            /// The getter returns null when BindingContext holds another type, so every member that
            /// dereferences ViewModel relies on the constructor's model staying bound.
            /// </summary>
            public InteractionCheckViewModel ViewModel
            {
                get { return BindingContext as InteractionCheckViewModel; }
                set { BindingContext = value; }
            }


            private string InitialSearchText { get; }

            /// <summary>
            /// The view model comes from the caller, so drugs added here show up in the caller's
            /// list. initialSearchText is only stored here and is written to the field in
            /// OnAppearing.
            /// </summary>
            public InteractionAddDrugView(InteractionCheckViewModel viewModel, string initialSearchText = null)
            {
                this.InitializeComponent();
                this.ViewModel = viewModel;
                SetToolbar();
                InitialSearchText = initialSearchText;
            }

            protected override void OnAppearing()
            {
                base.OnAppearing();

                if (this._initialized)
                {
                    return;
                }
                // put focus to search field after everything appears
                this.srchInteractionDrug.Focus();
                // A null initial text leaves the field untouched, while an empty string still
                // overwrites it.
                if (InitialSearchText != null)
                {
                    this.srchInteractionDrug.Text = this.InitialSearchText;
                }

                this._initialized = true;
            }

            /// <summary>
            /// Sets up the toolbar to include a Cancel button to disimiss the search modal page
            /// </summary>
            private void SetToolbar()
            {
                // The count check stops a second Cancel item from being added if SetToolbar runs
                // again.
                if (this.ToolbarItems.Count == 0)
                {
                    // Cancel goes through DismissPage, so the Dismissed callback fires on cancel
                    // just as it does after a pick.
                    ToolbarItem item = new ToolbarItem("Cancel", null, async () =>
                    {
                        await DismissPage();
                    }, ToolbarItemOrder.Default, 0);

                    this.ToolbarItems.Add(item);
                }
            }

            /// <summary>
            /// Only the timer path needs non-blank text. Blank text, or a field without the type
            /// timer, searches at once, so clearing the field empties the results without waiting.
            /// </summary>
            private async void OnSearchTextChanged(object sender, EventArgs args)
            {
                if (this.srchInteractionDrug.TypeTimerEnabled && !string.IsNullOrWhiteSpace(this.srchInteractionDrug.Text))
                {
                    _keyPressed = true;
                    if (!_timerRunning)
                    {
                        _timerRunning = true;

                        // Debounce: the timer fires every 600 ms and keeps running while a key was
                        // pressed in the last interval, so the search runs only after a quiet tick
                        // with no further typing. Only one timer is started at a time because
                        // _timerRunning gates it.
                        Device.StartTimer(TimeSpan.FromMilliseconds(AppSettings.InteractionAddDrugTypeTimeSpan), () =>
                        {
                            // Example with interval T: a key at 0 starts the timer and another key
                            // at 0.5T sets the flag again. The tick at T clears the flag and keeps
                            // running, and the tick at 2T finds no key, stops and searches.
                            if (_keyPressed)
                            {
                                _keyPressed = false;
                                return true;
                            }

                            // Cleared before searching so the next keystroke can start a fresh
                            // timer.
                            _timerRunning = false;

                            // DoSearch reads and writes controls, so it is queued on the main
                            // thread. It reads the field's text at that moment, not the text from
                            // when the key was pressed.
                            Device.BeginInvokeOnMainThread(async () => {
                                await DoSearch(this.srchInteractionDrug.Text);
                            });
                            return false;
                        });
                    }

                    // Old results and message are hidden while the debounce waits, so stale hits
                    // never sit beside newer typing.
                    this.lstResults.IsVisible = false;
                    this.lblMessage.IsVisible = false;
                    this.ViewModel.IsBusy = true;
                    this.ViewModel.ActivityText = "Searching...";

                    return;
                }

                await DoSearch(this.srchInteractionDrug.Text);
            }

            private bool _keyPressed = false;
            private bool _timerRunning = false;
            private string _lastSearch = string.Empty;

            /// <summary>
            /// Returns false only when the normalized text equals the previous search. Otherwise it
            /// returns true, including when the text is too short and the list is simply cleared.
            /// With minimumChars at its default of 1, only blank text skips the service call.
            /// </summary>
            private async Task<bool> DoSearch(string searchText, int minimumChars = 1)
            {
                try
                {
                    if (this.srchInteractionDrug.TypeTimerEnabled)
                    {
                        ViewModel.IsBusy = true;
                        ViewModel.ActivityText = "Searching...";
                    }

                    // Null counts as empty, and the repeat check, the length check and the service
                    // call all use the normalized form.
                    searchText = (searchText ?? "").ToSearchString();

                    // lessens the call of SearchInteractionDrug for any other reason aside from search text change
                    if (string.Compare(searchText, _lastSearch, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // A repeat re-shows the controls from their current state, undoing the
                        // hiding done while typing. Example: after "asp" was searched, typing
                        // "aspi" and backspacing before the timer fires leaves "asp", so the
                        // earlier results come back with no new call.
                        this.lstResults.IsVisible = this.lstResults.ItemsSource != null;
                        this.lblMessage.IsVisible = !string.IsNullOrEmpty(this.lblMessage.Text);
                        return false;
                    }
                    // Recorded before the blank check, so clearing the field and then retyping the
                    // same text runs a new search.
                    _lastSearch = searchText;

                    // Results are cleared before awaiting the service, so if the call throws, no
                    // old hits remain, and the finally block still resets the busy state.
                    this.lstResults.ItemsSource = null;
                    this.lblMessage.Text = "";

                    if (string.IsNullOrWhiteSpace(searchText) || searchText.Length < minimumChars)
                    {
                        return true;
                    }

                    var searchResult = await ViewModel.SearchInteractionDrug(searchText);
                    var results = searchResult.Results;

                    if (results.Count == 0)
                    {
                        this.lblMessage.Text = "No results found.";
                        await App.Tracking.TrackEventAsync(new InteractionsAddSearchItemNotFoundEvent(searchText));
                        this.lstResults.ItemsSource = null;
                    }
                    else if (results != null && results.Count > 0)
                    {
                        this.lblMessage.Text = "";

                        // One helper built from the normalized text is shared by every result
                        // item.
                        SearchHelper searchHelper = null;
                        searchHelper = new SearchHelper()
                        {
                            HighlightTag = "HL",
                            SearchText = searchText,
                        };

                        foreach (var m in results)
                        {
                            m.SearchHelper = searchHelper;
                        }

                        // Setting null first makes the list rebind even when the same collection
                        // instance comes back.
                        this.lstResults.ItemsSource = null;
                        this.lstResults.ItemsSource = results;
                    }

                    // Visibility follows the final state: the list shows only with hits and the
                    // label only with a message.
                    this.lstResults.IsVisible = results != null && results.Count > 0;
                    this.lblMessage.IsVisible = this.lblMessage.Text.Length > 0;

                    return true;
                }
                finally
                {
                    // Mirrors the busy state set at the top, which is set only when the type timer
                    // is enabled.
                    if (this.srchInteractionDrug.TypeTimerEnabled)
                    {
                        ViewModel.IsBusy = false;
                        ViewModel.ActivityText = "";
                    }
                }
            }

            private async void OnListResultsItemTapped(object sender, EventArgs args)
            {
                // Taps during a search are ignored, so an item from a list that is about to be
                // replaced cannot be added.
                if (ViewModel.IsBusy)
                {
                    return;
                }

                if (this.lstResults.SelectedItem == null)
                {
                    return;
                }

                var model = (InteractionDrugSearchInfo)this.lstResults.SelectedItem;
                // UpdateDrugProducts runs after the add so the view model works from the list that
                // includes the new drug.
                ViewModel.InteractionList.Add(model);
                ViewModel.UpdateDrugProducts();

                // The tap is tracked only when ItemsSource is a List, reporting the query and how
                // many results were shown.
                if (this.lstResults.ItemsSource is List<InteractionDrugSearchInfo> searchResults)
                {
                    await App.Tracking.TrackEventAsync(new InteractionsAddSearchItemTappedEvent(model,
                                                                                            _lastSearch,
                                                                                            searchResults.Count));    
                }

                await DismissPage();
            }


        public TrackingEvent GetPageViewEvent()
        {
            return new InteractionsAddDrugViewEvent();
        }

        /// <summary>
        /// Invoked with this page before the modal pop is attempted.
        /// </summary>
        public Action<Page> Dismissed { get; set; }

        /// <summary>
        /// Any exception from popping is swallowed, so DismissPage does not throw from navigation
        /// even if the page is already gone.
        /// </summary>
        public async Task DismissPage()
        {
            this.Dismissed?.Invoke(this);

            try
            {
                await this.Navigation.PopModalAsync(true);
            }
            catch (Exception)
            {
                //Don't worry if can't pop disappearing dialog.
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Forces a full garbage collection every time the page leaves the screen.
            System.GC.Collect();
        }


    }
}
