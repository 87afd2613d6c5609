/*
 * Code-behind for a home page that shows either the user's recent or saved items, switched by a
 * toggle control, and opens the matching detail page when an entry is tapped. On first appearance
 * with user info present, it tracks a page view, loads recent items and subscribes to
 * MessagingCenter notifications that reload whichever list is selected. _resultListType records
 * the selected list and decides both reloads and tap tracking, while _isStackLayoutBusy keeps
 * reloads from overlapping. Per-row compare buttons add or remove drug summaries from the app-wide
 * compare set and flip their label.
 */
using System;
using System.Threading.Tasks;
using ValroNix.Core.Areas.Compare.ViewModels;
using ValroNix.Core.Areas.Compare.Views;
using ValroNix.Core.Areas.Drugs.ViewModels;
using ValroNix.Core.Areas.Settings.Views;
using ValroNix.Core.Areas.Interactions.Views;
using ValroNix.Core.Data.Interfaces;
using ValroNix.Core.Data.Models.Common;
using ValroNix.Core.Data.Models.Common.Interfaces;
using ValroNix.Core.Data.Models.UserInfo.Interfaces;
using ValroNix.Core.Controls;
using Xamarin.Forms;
using ValroNix.Core.Tracking.Events;
using ValroNix.Core.Tracking.Events.Drugs;
using ValroNix.Core.Tracking.Interfaces;
using ValroNix.Core.Notifications.Interfaces;
using Xamarin.Essentials;

namespace ValroNix.Core.Areas.Drugs.Views
{
    /// <summary>
    /// Drug Summary Landing View.
    /// </summary>
    /// <seealso cref="ValroNix.Core.Controls.ToolbarPage" />
    /// <seealso cref="ValroNix.Core.Tracking.Interfaces.ITrackingPage" />
    public partial class DrugSummaryLandingView : ToolbarPage, ITrackingPage, IPermitInAppMessages
    {
        #region Fields

        /// <summary>
        /// Set once InitializeView has run, so later appearances skip tracking, reloading and
        /// re-subscribing, and MessagingCenter subscriptions are registered once per page instance.
        /// </summary>
        private bool _initialized;

        /// <summary>
        /// Re-entry guard shared by DoRecentItems and DoMySavedItems: while a load is running,
        /// further reload requests are dropped, not queued.
        /// </summary>
        private bool _isStackLayoutBusy;

        private readonly StackLayout _noRecentDrug;

        private readonly StackLayout _noSavedDrug;

        /// <summary>
        /// Which list is showing; set from the toggle's selected index and read by RefreshLists and
        /// the tap handler to choose what to reload and which tracking event to send.
        /// </summary>
        private ResultListTypes _resultListType;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DrugSummaryLandingView"/> class.
        /// </summary>
        public DrugSummaryLandingView()
        {
            InitializeComponent();

            // The view model is stored as the BindingContext, so XAML bindings and the ViewModel
            // property refer to the same object.
            ViewModel = new DrugSummaryLandingViewModel();

            SetToolbar();

            _noRecentDrug = stkNoRecentItems;
            _noSavedDrug = stkNoSavedItems;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the view model.
        /// </summary>
        /// <value>The view model.</value>
        public DrugSummaryLandingViewModel ViewModel
        {
            // Returns null if BindingContext is later set to anything other than a
            // DrugSummaryLandingViewModel.
            get => BindingContext as DrugSummaryLandingViewModel;
            set => BindingContext = value;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Permits in application messages.
        /// </summary>
        /// <returns></returns>
        public bool PermitInAppMessages()
        {
            // In-app messages are allowed only while the app is not busy.
            return !App.IsBusy;
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Gets the page view event.
        /// </summary>
        /// <returns></returns>
        public TrackingEvent GetPageViewEvent()
        {
            return new HomeViewEvent();
        }

        /// <summary>
        /// Sets the toolbar.
        /// </summary>
        private void SetToolbar()
        {
            // Adds the settings button only to an empty toolbar, so a second one is never added.
            if (ToolbarItems.Count == 0)
            {
                ToolbarItems.Add(new ToolbarItem("settings", "iconMenu.png",
                        OnStandardToolbarItemSettingsClicked, ToolbarItemOrder.Default));
            }
        }

        #endregion

        #region Overridden Methods

        /// <summary>
        /// When overridden, allows application developers to customize behavior immediately prior to the <see cref="T:Xamarin.Forms.Page" /> becoming visible.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();


            // Without stored user info the page does nothing further, and because _initialized
            // stays false the full setup still runs on a later appearance once user info exists.
            var userInfo = DependencyService.Get<ILoginPreference>().GetUserInfo();
            if (userInfo == null)
                return;
            // Every appearance after the first initialized one stops here, so the page view is
            // tracked and the subscriptions made only once.
            if (_initialized)
                return;

            await App.Tracking.TrackPageViewAsync(this);

            InitializeView();

            MessagingCenter.Subscribe<object, string>(this, "CompareItemsChanged", async (sender, args) =>
            {
                // Messages whose sender has this page's own type are ignored, so compare changes
                // sent by any DrugSummaryLandingView do not reload the list.
                if (sender.GetType() != this.GetType())
                {
                    await RefreshLists();
                }
            });

            MessagingCenter.Subscribe<ValroNix.Core.Utilities.MessageSender, string>(this, "RecentItemsChanged", async (sender, args) =>
            {
                // The payload is split on '|' and a second part is parsed as a boolean that, when
                // true, defers the reload: "x|true" skips refreshing, while "x" or "x|false"
                // refreshes; a second part that is not a boolean string makes Convert.ToBoolean
                // throw.
                var argParts = args.Split('|');
                var deferHomeScreenRefresh = argParts.Length > 1 && Convert.ToBoolean(argParts[1]);

                if (!deferHomeScreenRefresh)
                {
                    await RefreshLists();
                }
            });

            MessagingCenter.Subscribe<ValroNix.Core.Utilities.MessageSender, string>(this,
                "SavedItemsChanged", async (sender, args) => { await RefreshLists(); });

            MessagingCenter.Subscribe<ValroNix.Core.Utilities.MessageSender>(this, "AutomaticSynchronization",
                async (sender) => { await RefreshLists(); });
        }

        /// <summary>
        /// Refreshes the lists.
        /// </summary>
        /// <returns></returns>
        private async Task RefreshLists()
        {
            // Reloads only the list currently selected; the other list is reloaded when the toggle
            // switches to it.
            switch (_resultListType)
            {
                case ResultListTypes.Recent:
                    {
                        await DoRecentItems();
                        break;
                    }
                case ResultListTypes.Saved:
                    {
                        await DoMySavedItems();
                        break;
                    }
            }
        }

        /// <summary>
        /// Initializes the view.
        /// </summary>
        private void InitializeView()
        {
            // The load is started without being awaited, so InitializeView returns before recent
            // items have arrived.
            ViewModel.LoadRecentItemsAsync();

            // Selects the Recent segment by its integer index, the same mapping
            // OnToggleButtonsItemSelected uses to turn indices back into ResultListTypes.
            toggleButtons.SelectedItem = (int)ResultListTypes.Recent;

            _initialized = true;
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Called when [list results item tapped].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="ItemTappedEventArgs"/> instance containing the event data.</param>
        private async void OnListResultsItemTapped(object sender, ItemTappedEventArgs args)
        {
            // Taps made while the view model is loading are ignored.
            if (ViewModel.IsBusy)
                return;

            if (args.Item == null)
                return;

            // List items must implement IRecentOrSavedItem; any other item type throws here.
            var item = (IRecentOrSavedItem)args.Item;

            // The tracked event type depends on which list the tap came from.
            switch (_resultListType)
            {
                case ResultListTypes.Recent:
                    {
                        await App.Tracking.TrackEventAsync(new HomeRecentItemTappedEvent(item));
                        break;
                    }
                case ResultListTypes.Saved:
                    {
                        await App.Tracking.TrackEventAsync(new HomeSavedItemTappedEvent(item));
                        break;
                    }
            }

            // Each flag is checked on its own and builds its own search-result object from ItemId,
            // Heading and SubHeading before pushing the matching page.
            if (item.IsDrugSummary)
            {
                var summaryInfo = new DrugSummaryInfo
                {
                    DrugSummaryId = item.ItemId,
                    GenericName = item.Heading,
                    MonographName = item.Heading,
                    BrandNames = item.SubHeading
                };

                // The third argument is true only when the entry was opened from the Recent list.
                var page = new DrugSummaryView(summaryInfo, false, _resultListType == ResultListTypes.Recent, null);

                await Navigation.PushAsync(page);
            }

            if (item.IsDrugClass)
            {
                IDrugClass drugClass = new DrugClassSearchResult()
                {
                    DrugClassId = item.ItemId,
                    DrugClass = item.Heading
                };

                var page = new DrugClassView(drugClass);

                await Navigation.PushAsync(page);
            }

            if (item.IsDrugLabel)
            {
                IDrugLabel drugLabel = new DrugLabelSearchResult()
                {
                    DrugLabelId = item.ItemId,
                    GenericName = item.Heading,
                    BrandName = item.SubHeading
                };

                var page = new FullLabelListView(null, drugLabel);

                await Navigation.PushAsync(page);
            }
        }

        /// <summary>
        /// Called when [search clicked].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="EventArgs"/> instance containing the event data.</param>
        private async void OnSearchClicked(object sender, EventArgs args)
        {
            await Navigation.PushAsync(new DrugSummaryLookupView(),false);
        }

        /// <summary>
        /// Called when [toggle buttons item selected].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="EventArgs"/> instance containing the event data.</param>
        private async void OnToggleButtonsItemSelected(object sender, EventArgs args)
        {
            // A negative index means nothing is selected, so no list is loaded and _resultListType
            // keeps its previous value.
            if (toggleButtons.SelectedItem < 0)
                return;

            // The selected index is cast straight to ResultListTypes, so toggle segment order must
            // match the enum's values; an index matching neither case is stored but loads nothing.
            _resultListType = (ResultListTypes)toggleButtons.SelectedItem;

            switch (_resultListType)
            {
                case ResultListTypes.Recent:
                    {
                        await DoRecentItems();
                        break;
                    }
                case ResultListTypes.Saved:
                    {
                        await DoMySavedItems();
                        break;
                    }
            }
        }

        /// <summary>
        /// Called when [list compare clicked].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnListCompareClicked(object sender, EventArgs args)
        {
            // Sender must be a ListButton whose CommandParameter is the row's IRecentOrSavedItem,
            // otherwise the casts throw.
            var button = (ListButton)sender;

            var parameter = (IRecentOrSavedItem)button.CommandParameter;

            IDrugSummaryInfo drugSummary = new DrugSummaryInfo
            {
                DrugSummaryId = parameter.ItemId,
                GenericName = parameter.Heading,
                MonographName = parameter.Heading,
                BrandNames = parameter.SubHeading
            };

            // The button text holds the toggle state: "compare" in any letter case means add, any
            // other text means remove.
            if (button.CurrentText.Equals("compare", StringComparison.OrdinalIgnoreCase))
            {
                var itemAdded = App.AddToCompareItems(drugSummary, true, this);

                // When the add is refused the label stays "compare".
                if (!itemAdded)
                    return;

                button.CurrentText = "added";
            }
            else
            {
                // Removal goes by DrugSummaryId only, after which the label resets to "compare".
                App.RemoveFromCompareItems(drugSummary.DrugSummaryId, this);

                button.CurrentText = "compare";
            }
        }

        /// <summary>
        /// Does the recent items.
        /// </summary>
        /// <returns></returns>
        private async Task DoRecentItems()
        {
            // Skips when either this page's guard or the view model's IsBusy is set;
            // DoMySavedItems checks only the page guard.
            if (_isStackLayoutBusy || ViewModel.IsBusy)
                return;

            _isStackLayoutBusy = true;

            await ViewModel.LoadRecentItemsAsync();

            _isStackLayoutBusy = false;
        }

        /// <summary>
        /// Does my saved items.
        /// </summary>
        /// <returns></returns>
        private async Task DoMySavedItems()
        {
            if (_isStackLayoutBusy)
                return;

            _isStackLayoutBusy = true;

            await ViewModel.LoadSavedItemsAsync();
             _isStackLayoutBusy = false;
        }

        /// <summary>
        /// Called when [standard toolbar item settings clicked].
        /// </summary>
        public override async void OnStandardToolbarItemSettingsClicked()
        {
            await Navigation.PushAsync(new SettingsView());
        }

        #endregion
    }
}
