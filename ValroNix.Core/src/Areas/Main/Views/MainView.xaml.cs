/*
 * Builds a five-tab shell, each tab a tracking navigation stack around its landing page, and ties
 * login checks and data synchronization to page events. OnAppearing checks the stored login, then
 * runs the sync check with the app marked busy. Tab changes reset the Compare and Home stacks,
 * record a page view and rerun the same check. A field and the local database date limit how often
 * syncing runs.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ValroNix.Core.Areas.Compare.Views;
using ValroNix.Core.Areas.Drugs.Views;
using ValroNix.Core.Areas.Interactions.Views;
using ValroNix.Core.Areas.Messages.Views;
using ValroNix.Core.Areas.Tools.Views;
using ValroNix.Core.Data.Models.RentarelNet.Db;
using ValroNix.Core.Data.Models.UserInfo;
using ValroNix.Core.Tracking;
using ValroNix.Core.Utilities;
using ValroNix.Core.Controls.Interfaces;
using ValroNix.Core.Areas.Tutorial.Views;

namespace ValroNix.Core.Areas.Main.Views
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MainView : TabbedPage, IMultiPage
	{
		public MainView()
		{
			InitializeComponent();

			IsLoaded = false;

      HomeStack = new TrackingNavigationPage(App.Tracking, new DrugSummaryLandingView {
        Title = "Drug Summary Lookup"
      }) {
        Title = "Home",
        IconImageSource = "IconTabHomeOn.png"
      };

      CompareStack = new TrackingNavigationPage(App.Tracking, new CompareLandingView {
        Title = "Comparison List"
      }) {
        Title = "Compare",
        IconImageSource = "IconTabCompareOn.png"
      };

      InteractionsStack = new TrackingNavigationPage(App.Tracking, new InteractionCheckerView {
        Title = "Interaction Checker"
      }) {
        Title = "Interactions",
        IconImageSource = "IconTabInteractionsOn.png"
      };

      ToolsStack = new TrackingNavigationPage(App.Tracking, new PillIdMainView {
        Title = "Pill Identifier"
      }) {
        Title="Pill ID",
        IconImageSource = "IconTabNavigationpillOn.png"
      };

      MessagesStack = new TrackingNavigationPage(App.Tracking, new MessagesView {
        Title = "Notifications"
      }) {
        Title = "Notifications",
        IconImageSource = "IconTabNotificationsOn.png"
      };

      Children.Add(HomeStack);
      Children.Add(CompareStack);
      Children.Add(InteractionsStack);
      Children.Add(ToolsStack);
      Children.Add(MessagesStack);

      IsLoaded = true;
		}

    public TrackingNavigationPage HomeStack { get; }
    public TrackingNavigationPage CompareStack { get; }
    public TrackingNavigationPage MessagesStack { get; }
    public TrackingNavigationPage InteractionsStack { get; }
    public TrackingNavigationPage ToolsStack { get; }

    private bool IsLoaded { get; }

    /// <summary>
    /// Pops the current tab to its root without animation; does nothing unless that tab is a
    /// tracking navigation stack holding more than its root page.
    /// </summary>
    public async void PageReselected(string title)
    {
      var currentPage = CurrentPage;

      if(!(currentPage is TrackingNavigationPage page) ||
         page.Navigation.NavigationStack.Count <= 1) return;

      await page.PopToRootAsync(false);
    }

    protected override async void OnAppearing()
    {
      base.OnAppearing();

      // A token with more than two days left skips authentication and counts as valid.
      var authenticated = true;

      var userInfo = App.LoginPreference.GetUserInfo();

      if(userInfo == null)
      {
        App.StartLogin();
        return;
      }

      // An expired token gives a negative span, so it also takes the re-authentication branch.
      var timeToExpiry = userInfo.TokenExpiry - DateTime.UtcNow;

      if (timeToExpiry.TotalDays <= 2)
      {
        var isAuthenticated = await App.UserDataAccess.AuthenticateAsync(
          userInfo.UserName, userInfo.Password);
        authenticated = isAuthenticated;
      }

      // Logout needs both a failed re-authentication and invalid credentials reported by the
      // client; a failure for any other reason keeps the stored login.
      if (!authenticated && App.RentarelClient.HasInvalidCredentials())
      {
        App.Logout();
        return;
      }

      // Restoring the old flag instead of false keeps a busy state set elsewhere, even if the sync
      // throws.
      var currentIsBusy = App.IsBusy;

      try
      {
        App.IsBusy = true;

        await CheckAutomaticSynchronizationAsync();
      }
      finally
      {
        App.IsBusy = currentIsBusy;
      }
    }

    protected override async void OnCurrentPageChanged()
    {
      base.OnCurrentPageChanged();

      // Skips current-page changes raised while the constructor is still adding tabs.
      if (!IsLoaded) return;

      var navPage = CurrentPage as NavigationPage;
      var trackPageView = true;

      // Compare Tab
      if (navPage == CompareStack)
      {
        // Switching to Compare drops pushed pages so it opens on its list, and no page view is
        // recorded for that switch.
        if (CompareStack.Navigation.NavigationStack.Count > 1)
        {
          await CompareStack.PopToRootAsync(false);
          trackPageView = false;
        }

        if (CompareStack.CurrentPage is CompareLandingView currentPage)
        {
          await currentPage.RefreshLayout();
        }
      }

      if (navPage == HomeStack && HomeStack.Navigation.NavigationStack.Count > 1)
      {
        await HomeStack.PopToRootAsync(false);
        trackPageView = false;
      }

      if (trackPageView)
      {
        await App.Tracking.TrackPageViewAsync(navPage.CurrentPage);
      }

      await CheckAutomaticSynchronizationAsync();
    }

    /// <summary>
    /// Starts at DateTime's minimum value, so before the first attempt the ten-minute window never
    /// blocks.
    /// </summary>
    private DateTime _lastDbUpdateAttemptTime;

    /// <summary>
    /// Syncs only for a V2 upgrade, or when the local database was last updated on an earlier local
    /// day and no attempt was made in the last ten minutes. Example: updated yesterday and
    /// attempted five minutes ago, so it returns.
    /// </summary>
    private async Task CheckAutomaticSynchronizationAsync()
    {
      var currentVersion = await App.RentarelNetDataAccess.GetDatabaseVersionAsync();
      var thisDay = DateTime.Now.Date;

      var isDatabaseOld = thisDay != currentVersion.LocalLastUpdatedUtc.ToLocalTime().Date;
      var databaseUpdateWasAttemptedRecently = DatabaseUpdateWasAttemptedRecently();
      var isV2Upgrade = App.IsV2Upgrade(currentVersion);

      // Automatic database sync runs once per day
      if (!isV2Upgrade && (!isDatabaseOld || databaseUpdateWasAttemptedRecently))
      {
        return;
      }

      // Only the legal text call takes this flag; the database sync is always called with true.
      var databaseIsNew = currentVersion.VersionId < 1 || isV2Upgrade; // Local database is brand new, force full sync

      // Set before the calls, so a failed or throwing sync still starts the ten-minute window
      // against retries.
      _lastDbUpdateAttemptTime = DateTime.Now;

      try
      {
        await App.SynchronizeLegalTextAsync(databaseIsNew, false, false);
        await App.SynchronizeDatabaseAsync(true);
      }
      catch (WebServiceException e)
      {
        // Only WebServiceException is caught; Unauthorized shows a re-login message, any other
        // status shows its name, and the later steps still run.
        var message = e.HttpStatusCode == HttpStatusCode.Unauthorized ?
          "Your credentials are out of date.  Please log in again." : e.HttpStatusCode.ToString();

        await DisplayAlert("Error connecting to service", message, "OK");
      }

      MessagingCenter.Send(MessageSender.GetInstance(),
        "AutomaticSynchronization");

      // The tips modal appears only on first-time use and only until its shown flag is stored.
      var firstTimeUse = await App.ShowFirstTimeSetup();

      if(firstTimeUse)
      {
        var hasFeatureBeenShown = await App.Features.HasFeatureBeenShown(
          AppFeatureNames.GettingStartedTipsView);

        if(!hasFeatureBeenShown)
        {
          await Navigation.PushModalAsync(new GettingStartedTipsView());
          await App.Features.SetFeatureHasBeenShown(
            AppFeatureNames.GettingStartedTipsView, true);
        }
      }

      await App.LoadSampleCompareGroupsIfNeeded();

      MessagingCenter.Send(MessageSender.GetInstance(),
        "FeedCountCheck");

      try
      {
        await App.SynchronizeSectionsAsync();
      }
      catch (WebServiceException e)
      {
        var message = e.HttpStatusCode == HttpStatusCode.Unauthorized ?
          "Your credentials are out of date.  Please log in again." : e.HttpStatusCode.ToString();

        await DisplayAlert("Error connecting to service", message, "OK");
      }
    }

    private bool DatabaseUpdateWasAttemptedRecently()
    {
      // Example: an attempt at 9:00 blocks reruns until exactly 9:10.
      var timeSinceLastSync = DateTime.Now.Subtract(_lastDbUpdateAttemptTime);
      return timeSinceLastSync.TotalMinutes < 10;
    }
	}
}
