/*
 * A pill identifier search page that gathers two imprint texts and a color, shape and scoring
 * choice into a PillIdViewModel and re-runs its search after each change. Typing in either imprint
 * cell goes through a timer that waits for a pause before searching. The color, shape and scoring
 * choices are made in modal picker pages. A PropertyChanged handler mirrors each chosen attribute
 * into its cell and turns the result count into the text and enabled state of the results button.
 * RefreshResults keeps searches from overlapping and runs one more search if a change arrives
 * mid-search. PageIsBusy lets only one tap start a network check and navigation at a time.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using ValroNix.Core.Areas.Common.ViewModels;
using ValroNix.Core.Config;
using ValroNix.Core.Data.Interfaces;
using ValroNix.Core.Tracking.Events;
using ValroNix.Core.Tracking.Events.Tools;
using ValroNix.Core.Tracking.Interfaces;
using ValroNix.Core.Utilities;
using Xamarin.Forms;
using ValroNix.Core.Areas.Tools.ViewModels;
using ValroNix.Api.ServiceContract.Portable.Mobile.Info;

namespace ValroNix.Core.Areas.Tools.Views
{
    public partial class PillIdMainView : ContentPage, ITrackingPage
    {
        /// <summary>
        /// Becomes true only after the lookup load starts with the network up, so an offline first
        /// appearance retries on the next OnAppearing.
        /// </summary>
        private bool _initialized = false;
        /// <summary>
        /// Set on each key in the first imprint cell; the pending timer clears it on each tick and
        /// searches once a tick finds it clear.
        /// </summary>
        private bool _keyPressed;
        /// <summary>
        /// True while a timer for the first imprint cell exists, so a burst of keystrokes shares
        /// one timer instead of starting one per key.
        /// </summary>
        private bool _timerRunning;
        /// <summary>
        /// The second imprint cell has its own flag pair, so the two cells' timers never clear each
        /// other's state.
        /// </summary>
        private bool _keyPressed2;
        private bool _timerRunning2;
        /// <summary>
        /// Set when a search is asked for while one is running; RefreshResults loops until it stays
        /// clear.
        /// </summary>
        private bool _refreshPending;
 

        public PillIdMainView()
        {
            InitializeComponent();
            SetToolbar();

            // Handlers and the view model are only set up when user info exists; otherwise the
            // page has no view model.
            var userInfo = DependencyService.Get<ILoginPreference>().GetUserInfo();
            if (userInfo != null)
            {
                // Assigning ViewModel sets BindingContext, which runs OnBindingContextChanged and
                // subscribes the result handler to this view model.
                ViewModel = new PillIdViewModel();

                //Event to trigger timer for Imprint 1 Cell
                imprint1Cell.TextChanged += async (s, e) =>
                {
                    // Disabled on every edit until a new result re-enables it, so the button never
                    // pushes products from an older query.
                    pillIdentifierBtn.IsEnabled = false;

                    var isNetworkAvailable = await NetworkHelper.IsNetworkAvailable("Pill Identifier");
                    if (!isNetworkAvailable)
                        return;
                    // With the timer off, or with blank text, the search runs at once, so clearing
                    // a cell takes effect without a delay.
                    if (!imprint1Cell.TypeTimerEnabled || string.IsNullOrWhiteSpace(imprint1Cell.Text))
                    {
                        var imprint = imprint1Cell.Text.Trim();
                        imprint = imprint.ToSearchString();
                        ViewModel.Imprint1 = imprint;

                        await RefreshResults();
                    }
                    else
                    {
                        _keyPressed = true;
                        if (_timerRunning)
                            return;

                        _timerRunning = true;

                        // The timer ticks every ImprintTextTimeSpan ms, and a tick that finds a
                        // key pressed since the last tick waits one more period. With 500 ms and a
                        // last key 300 ms after the start, the 500 ms tick clears the flag and the
                        // 1000 ms tick searches, 700 ms after that key. The search always starts
                        // between one and two periods after the last key.
                        Device.StartTimer(TimeSpan.FromMilliseconds(AppSettings.ImprintTextTimeSpan), () =>
                        {
                            if (_keyPressed)
                            {
                                _keyPressed = false;
                                return true;
                            }

                            // Cleared before returning false, so the next keystroke starts a new
                            // timer.
                            _timerRunning = false;
                            // The cell text is read when this queued call runs, so it picks up the
                            // latest text.
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                var imprint = imprint1Cell.Text.Trim();
                                imprint = imprint.ToSearchString();
                                ViewModel.Imprint1 = imprint;

                                await RefreshResults();
                            });
                            // Returning false stops the timer; returning true above keeps it
                            // ticking.
                            return false;
                        });
                    }
                };

                //Event to trigger timer for Imprint 2 Cell
                imprint2Cell.TextChanged += async (s, e) =>
                {
                    // Same flow as the first cell, but it writes Imprint2 and uses _keyPressed2
                    // and _timerRunning2.
                    pillIdentifierBtn.IsEnabled = false;

                    var isNetworkAvailable = await NetworkHelper.IsNetworkAvailable("Pill Identifier");
                    if (!isNetworkAvailable)
                        return;
                    if (!imprint2Cell.TypeTimerEnabled || string.IsNullOrWhiteSpace(imprint2Cell.Text))
                    {
                        var imprint = imprint2Cell.Text.Trim();
                        imprint = imprint.ToSearchString();
                        ViewModel.Imprint2 = imprint;

                        await RefreshResults();
                    }
                    else
                    {
                        _keyPressed2 = true;
                        if (_timerRunning2)
                            return;

                        _timerRunning2 = true;

                        Device.StartTimer(TimeSpan.FromMilliseconds(AppSettings.ImprintTextTimeSpan), () =>
                        {
                            if (_keyPressed2)
                            {
                                _keyPressed2 = false;
                                return true;
                            }

                            _timerRunning2 = false;
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                var imprint = imprint2Cell.Text.Trim();
                                imprint = imprint.ToSearchString();
                                ViewModel.Imprint2 = imprint;

                                await RefreshResults();
                            });
                            return false;
                        });
                    }
                };

                //Event to navigate to pill detail view when the button is tapped
                pillIdentifierBtn.Clicked += async (s, e) =>
                {
                    // Any tap made while another handler holds PageIsBusy is dropped rather than
                    // queued.
                    if (PageIsBusy)
                        return;

                    try
                    {
                        PageIsBusy = true;

                        var isNetworkAvailable = await NetworkHelper.IsNetworkAvailable("Pill Identifier");
                        if (isNetworkAvailable)
                        {
                            // Passes the products of the current result; the button is only
                            // enabled once that result has at least one product.
                            await Navigation.PushAsync(new PillDetailView(ViewModel.Imprint1, ViewModel.Imprint2,
                                ViewModel.DrugColorSelected, ViewModel.DrugShapeSelected, ViewModel.DrugScoringSelected,
                                ViewModel.PillIdentifierResult.Products));
                        }
                    }
                    finally
                    {
                        PageIsBusy = false;
                    }
                };
            }
        }

        /// <summary>
        /// Each picker page is built on its first tap and reused after that, so later taps show the
        /// same page instance.
        /// </summary>
        public NavigationPage ColorPage { get; private set; }
        public NavigationPage ShapePage { get; private set; }
        public NavigationPage ScorePage { get; private set; }

        /// <summary>
        /// Shared by the results button and the three picker taps, so at most one of them runs its
        /// network check and navigation at a time.
        /// </summary>
        private bool PageIsBusy { get; set; }

        #region CommandModel

        /// <summary>
        /// Reads and writes BindingContext; it is null whenever BindingContext holds something
        /// other than a PillIdViewModel.
        /// </summary>
        public PillIdViewModel ViewModel
        {
            get => BindingContext as PillIdViewModel;
            set => BindingContext = value;
        }

        public TrackingEvent GetPageViewEvent()
        {
            return new PillIdViewEvent();
        }

        #endregion

        #region OVERRIDES

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // The lookup load runs once per page instance, not on every return from a picker or
            // the detail page.
            if (_initialized)
                return;

            var isNetworkAvailable = await NetworkHelper.IsNetworkAvailable("Pill Identifier");
            if (!isNetworkAvailable)
                return;

            // LoadTable is async void, so _initialized is set before the lookup finishes.
            LoadTable();

            _initialized = true;
        }

        #endregion OVERRIDES

        #region EVENTS

        /// <summary>
        /// Event to navigate to Drug Shape List view when the righr indicator is tapped.
        /// </summary>
        /// <param name="sender">The object</param>
        /// <param name="args">Argument values.</param>
        private async void OnShapeTapped(object sender, EventArgs args)
        {
            if (PageIsBusy)
                return;

            try
            {
                // Set before the awaited network check, so a second tap arriving during that await
                // returns early.
                PageIsBusy = true;

                var isNetworkAvailable = await NetworkHelper.IsNetworkAvailable("Pill Identifier");
                if (!isNetworkAvailable)
                    return;

                // The picker gets this page's ViewModel, so a choice made there raises
                // PropertyChanged here and starts a new search.
                if (ShapePage == null)
                {
                    ShapePage = new NavigationPage(new DrugShapeListView(ViewModel));
                    ShapePage.SetDynamicResource(StyleProperty, "NavigationBarStyle");
                }

                await Navigation.PushModalAsync(ShapePage);
            }
            finally
            {
                // Runs on the offline early return too, so the page never stays busy.
                PageIsBusy = false;
            }
        }

        /// <summary>
        /// Event to navigate to Drug Color List view when the righr indicator is tapped.
        /// </summary>
        /// <param name="sender">The object</param>
        /// <param name="args">Argument values.</param>
        private async void OnColorTapped(object sender, EventArgs args)
        {
            if (PageIsBusy)
                return;

            try
            {
                PageIsBusy = true;

                var isNetworkAvailable = await NetworkHelper.IsNetworkAvailable("Pill Identifier");
                if (!isNetworkAvailable)
                    return;

                if (ColorPage == null)
                {
                    ColorPage = new NavigationPage(new DrugColorListView(ViewModel));
                    ColorPage.SetDynamicResource(StyleProperty, "NavigationBarStyle");
                }

                await Navigation.PushModalAsync(ColorPage);
            }
            finally
            {
                PageIsBusy = false;
            }
        }

        /// <summary>
        /// Event to navigate to Drug Score List view when the righr indicator is tapped.
        /// </summary>
        /// <param name="sender">The object</param>
        /// <param name="args">Argument values.</param>
        private async void OnScoreTapped(object sender, EventArgs args)
        {
            if (PageIsBusy)
                return;

            try
            {
                PageIsBusy = true;

                var isNetworkAvailable = await NetworkHelper.IsNetworkAvailable("Pill Identifier");
                if (!isNetworkAvailable)
                    return;

                if (ScorePage == null)
                {
                    ScorePage = new NavigationPage(new DrugScoringListView(ViewModel));
                    ScorePage.SetDynamicResource(StyleProperty, "NavigationBarStyle");
                }

                await Navigation.PushModalAsync(ScorePage);
            }
            finally
            {
                PageIsBusy = false;
            }
        }


        #endregion

        #region METHODS

        private void SetToolbar()
        {
            // The count check keeps the Clear All item from being added more than once.
            if (ToolbarItems.Count == 0)
            {
                ToolbarItems.Add(new ToolbarItem("Clear All", null, async () =>
                {
                    var result = await UserDialogs.Instance.ConfirmAsync("Clear the current search?",
                         null, "Clear All", null);
                    // If the dialog is declined, nothing changes.
                    if (!result)
                        return;

                    ViewModel.ResetSelections();
                    // Setting the cells to empty fires their TextChanged handlers. Blank text
                    // takes the immediate branch, so the imprints are cleared in the view model
                    // and a search runs, if the network is up.
                    imprint1Cell.Text = "";
                    imprint2Cell.Text = "";
                    pillIdentifierBtn.Text = "Select attribute(s) to see result";
                }, ToolbarItemOrder.Default));
            }
        }

        /// <summary>
        /// Method to load data from lookup tables.
        /// </summary>
        private async void LoadTable()
        {
            if (ViewModel == null)
                return;

            // The picker pages are filled from this lookup data.
            await ViewModel.LoadPillAttributesLookup();
        }

        /// <summary>
        /// Event to update cell text when the binding context changes for Drug Color, Shape and Score view model.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // One handler reacts to all four property names. Each attribute change copies the
            // chosen name into its cell and searches again, and a new result updates the button.
            ViewModel.PropertyChanged += async (sender, e) =>
            {
                // Names are compared without regard to case.
                if (string.Compare(e.PropertyName, "DrugColorSelected", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    colorCell.Text = ViewModel.DrugColorSelected.ColorName;
                    await RefreshResults();
                }

                if (string.Compare(e.PropertyName, "DrugShapeSelected", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    shapeCell.Text = ViewModel.DrugShapeSelected.ShapeName;
                    await RefreshResults();
                }
                if (string.Compare(e.PropertyName, "DrugScoringSelected", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    scoreCell.Text = ViewModel.DrugScoringSelected.ScoringName;
                    await RefreshResults();
                }
                if (string.Compare(e.PropertyName, "PillIdentifierResult", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // Products is read without a null check, so the view model must always supply
                    // a list with a result.
                    var result = ViewModel.PillIdentifierResult.Products;

                    if (result.Count > 0)
                    {
                        pillIdentifierBtn.IsEnabled = true;
                        // Above 100 products the text drops one from the count. For example, 101
                        // products show "More Than 100 Results Found >", while exactly 100 show
                        // "100 Results Found >".
                        if (result.Count > 100)
                            pillIdentifierBtn.Text = $"More Than {result.Count - 1} Results Found >";
                        else
                            pillIdentifierBtn.Text = $"{result.Count} Results Found >";
                    }
                    else
                    {
                        // An empty result leaves the button disabled, so PillDetailView is never
                        // opened with no products.
                        pillIdentifierBtn.IsEnabled = false;
                        pillIdentifierBtn.Text = "No Result Found";
                    }
                }
            };

        }

        /// <summary>
        /// Method to refresh the result of the query.
        /// </summary>
        public async Task RefreshResults()
        {
            // Skips overlapping searches; a change made while one is running is searched again
            // once that search completes.
            if (ViewModel.IsBusy)
            {
                _refreshPending = true;
                return;
            }

            do
            {
                // Cleared before each search, so any request made while this search is awaited
                // sets it again. If three changes arrive during one search, they lead to a single
                // repeat that uses the latest values.
                _refreshPending = false;
                await ViewModel.SearchProductIdentifier();
            } while (_refreshPending);

            // With no attribute chosen, this overrides whatever text the result handler set with
            // the prompt, and disables the button.
            if (ViewModel.AttributeAdded)
                pillIdentifierBtn.IsVisible = true;
            else
            {
                pillIdentifierBtn.Text = "Select attribute(s) to see result";
                pillIdentifierBtn.IsEnabled = false;
            }
        }

        #endregion
    }
}
