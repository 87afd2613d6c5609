/*
 * Builds the shared service clients and data-access objects once in the static constructor, then
 * the instance constructor opens either the login flow or the main view depending on whether
 * stored login info exists. Static members hold app-wide state: flags kept in
 * Application.Current.Properties, the comparison list whose changes are broadcast over
 * MessagingCenter, and the DbSyncInProgress guard. The synchronization methods check connectivity
 * and the cellular-data preference before calling RentarelNetDataAccess. They report outcomes
 * through UserDialogs and tracking events, and some send the user back to login when the server
 * answers Unauthorized. The lifecycle overrides record start, sleep and resume events, and OnStart
 * also configures App Center and initializes the local database.
 */
using System;
using System.Net;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Diagnostics;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Acr.UserDialogs;

using Xamarin.Essentials;

using ValroNix.Core.Config;
using ValroNix.Core.Config.Features;

using ValroNix.Core.Tracking;
using ValroNix.Core.Tracking.Events.Settings;
using ValroNix.Core.Tracking.Events.App;
using ValroNix.Core.Tracking.Events;

using ValroNix.Core.Utilities;

using ValroNix.Core.Data;
using ValroNix.Core.Data.Common;
using ValroNix.Core.Data.DataAccess.UserInfo;
using ValroNix.Core.Data.DataAccess.RentarelNet;
using ValroNix.Core.Data.Interfaces;

using ValroNix.Core.Data.Models.UserInfo;
using ValroNix.Core.Data.Models.RentarelNet.Db;
using ValroNix.Core.Data.Models.Common.Interfaces;

using ValroNix.Core.Areas.Main.Views;
using ValroNix.Core.Areas.Account.Views;
using ValroNix.Core.Areas.Settings.Views;

using ValroNix.Api.ServiceContract.Portable.Mobile.Info;
using ValroNix.Api.ServiceContract.Portable.Clients;
using ValroNix.Api.ServiceContract.Portable.Clients.ServiceMethods;

using ValroNix.Api.ServiceContract.Portable.Mobile.RequestResponse;

using AppCenter = Microsoft.AppCenter.AppCenter;
using Analytics = Microsoft.AppCenter.Analytics.Analytics;
using Crashes = Microsoft.AppCenter.Crashes.Crashes;
using Push = Microsoft.AppCenter.Push.Push;


namespace ValroNix.Core
{
	public partial class App : Application
	{
		/// <summary>
		/// RentarelClient signs in with the stored user's credentials and AdminClient with a fixed
		/// service account; both are assigned once in the static constructor.
		/// </summary>
		public static MobileServiceClient RentarelClient { get; private set; }
		public static MobileServiceClient AdminClient { get; private set; }
		
		/// <summary>
		/// Both instances are the same type; UserDataAccess works through the user's client and
		/// AdminUserDataAccess through the admin client.
		/// </summary>
		public static UserDataAccess UserDataAccess { get; private set; }
		public static UserDataAccess AdminUserDataAccess { get; private set; }
		public static RentarelNetDataAccess RentarelNetDataAccess { get; private set; }

		public static AppTracking Tracking { get; private set; }
		public static AppFeaturesHelper Features { get; private set; }

		public static bool IsBusy { get; set; }
		/// <summary>
		/// Guards SynchronizeDatabaseAsync against overlapping runs: a second call returns false
		/// while this is true, and the finally block there clears it even when the sync throws.
		/// </summary>
		public static bool DbSyncInProgress { get; set; }
		public static bool OnAndroid { get { return Device.RuntimePlatform == "Android";} }
		public static bool OnIOS { get { return Device.RuntimePlatform == "iOS"; } }

		static ILoginPreference _loginPreference;
		/// <summary>
		/// Resolved lazily through DependencyService on first access and cached; the static
		/// constructor reads it, so it is resolved before any page is built.
		/// </summary>
		public static ILoginPreference LoginPreference => _loginPreference ?? (_loginPreference = DependencyService.Get<ILoginPreference>());

		/// <summary>
		/// Stored in Application.Current.Properties under its own key; reads default to true when
		/// the key has never been set, and the setter adds the key or overwrites it.
		/// </summary>
		public static bool UpdateOverCellular
		{
			get
			{
				if (!Application.Current.Properties.ContainsKey("UpdateOverCellular"))
				{
					return true;
				}
				return (bool)Application.Current.Properties["UpdateOverCellular"];
			}
			set
			{
				if (!Application.Current.Properties.ContainsKey("UpdateOverCellular"))
				{
					Application.Current.Properties.Add("UpdateOverCellular", value);
				}
				else
				{
					Application.Current.Properties["UpdateOverCellular"] = value;
				}
			}
		}

		/// <summary>
		/// Same storage pattern as UpdateOverCellular, but an unset key reads as false, so
		/// acceptance must be explicitly recorded.
		/// </summary>
		public static bool AcceptTermsOfUse
		{
			get
			{
				if (!Application.Current.Properties.ContainsKey("AcceptTermsOfUse"))
				{
					return false;
				}
				return (bool)Application.Current.Properties["AcceptTermsOfUse"];
			}
			set
			{
				if (!Application.Current.Properties.ContainsKey("AcceptTermsOfUse"))
				{
					Application.Current.Properties.Add("AcceptTermsOfUse", value);
				}
				else
				{
					Application.Current.Properties["AcceptTermsOfUse"] = value;
				}
			}
		}

		/// <summary>
		/// Defaults to false until set, stored the same way as AcceptTermsOfUse.
		/// </summary>
		public static bool AcceptPrivacyPolicy
		{
			get
			{
				if (!Application.Current.Properties.ContainsKey("AcceptPrivacyPolicy"))
				{
					return false;
				}
				return (bool)Application.Current.Properties["AcceptPrivacyPolicy"];
			}
			set
			{
				if (!Application.Current.Properties.ContainsKey("AcceptPrivacyPolicy"))
				{
					Application.Current.Properties.Add("AcceptPrivacyPolicy", value);
				}
				else
				{
					Application.Current.Properties["AcceptPrivacyPolicy"] = value;
				}
			}
		}

		public static int ScreenWidth { get; set; }
		public static int ScreenHeight { get; set; }

		static List<IDrugSummaryInfo> _compareItems;
		/// <summary>
		/// Created on first read if null. Only the private setter broadcasts "CompareItemsChanged"
		/// ("set"); changes made through the getter's list do not, so the add, remove, clear and
		/// load helpers send their own messages.
		/// </summary>
		public static List<IDrugSummaryInfo> CompareItems
		{
			get
			{
				return _compareItems ?? (_compareItems = new List<IDrugSummaryInfo>());
			}
			private set
			{
				_compareItems = value;
				MessagingCenter.Send<object, string>(MessageSender.GetInstance(), "CompareItemsChanged", "set");
			}
		}

		public static MainView MainView { get; set; }
        
		/// <summary>
		/// Order matters: the admin client comes first, then the stored user info feeds the user
		/// client (null name and password when nobody is logged in), then the data-access objects
		/// wrap those clients. Features must come last because it uses
		/// UserDataAccess.AppFeatureMethods.
		/// </summary>
		static App()
		{
			try
			{
				AdminClient = new MobileServiceClient(
					Environment.GetEnvironmentVariable("VALRONIX_MOBILE_API_URL") ?? "https://mobile.api.example/v2",
					"mobile.admin@api.example", "<admin-password>"
				);

				// Get current user's info
				var userInfo = LoginPreference.GetUserInfo();

				RentarelClient = new MobileServiceClient(
					Environment.GetEnvironmentVariable("VALRONIX_MOBILE_API_URL") ?? "https://mobile.api.example/v2",
					userInfo?.UserName, userInfo?.Password
				);

				RentarelNetDataAccess = new RentarelNetDataAccess()
				{
					AdminMethods = new AdminMethods(AdminClient),
					MobileMethods = new MobileMethods(RentarelClient)
				};
				UserDataAccess = new UserDataAccess(RentarelClient);
				AdminUserDataAccess = new UserDataAccess(AdminClient);

				Tracking = new AppTracking();
				Features = new AppFeaturesHelper(UserDataAccess.AppFeatureMethods);
			}
			catch (Exception)
			{

			}
		}

		/// <summary>
		/// Subscribes to ModalPushed so modal pages get page-view tracking, then picks the first
		/// page: no stored user means StartLogin, otherwise the main view.
		/// </summary>
		public App()
		{
			InitializeComponent();
			ModalPushed += App_ModalPushed;

			// Get current user's info
			var userInfo = LoginPreference.GetUserInfo();
			if (userInfo == null)
			{
				StartLogin();
				return;
			}

			StartMainView();
		}

		public static void SendCompareSectionChangedMessage(int drugSummaryId, string sectionKey)
		{
			// The payload is a string array of the id text and the section key, so subscribers
			// receive for example ["42", "dosage"] for id 42.
			MessagingCenter.Send(MessageSender.GetInstance(), "CompareSectionChanged", new[] { drugSummaryId.ToString(), sectionKey });
		}

		public static void SendCompareSectionCollapsedMessage(int drugSummaryId, string sectionKey)
		{
			MessagingCenter.Send(MessageSender.GetInstance(), "CompareSectionCollapsed", new[] { drugSummaryId.ToString(), sectionKey });
		}

		public async void App_ModalPushed(object sender, ModalPushedEventArgs e)
		{
			// Modals wrapped in a NavigationPage are unwrapped so the tracked page is the visible
			// content page, not the wrapper.
			var navPage = e.Modal as NavigationPage;
			var page = navPage != null ? navPage.CurrentPage : e.Modal;

			await Tracking.TrackPageViewAsync(page);
		}

		public static async Task RefreshCredentials()
		{
			// Refreshes when there is no token or it expires within 30 minutes: a token expiring
			// at 12:20 UTC checked at 12:00 gives 12:30 ≥ 12:20, so it is renewed.
			var needsUpdate = string.IsNullOrEmpty(RentarelClient.TokenInfo?.AccessToken) || RentarelClient.TokenInfo.Expires <= DateTime.UtcNow.AddMinutes(30);
			if (!needsUpdate) { return; }

			var userInfo = LoginPreference.GetUserInfo();
			// Offline or with no stored user nothing happens; otherwise both the user client and
			// the admin client are re-authenticated.
			if (userInfo != null && NetworkHelper.IsConnected)
			{
				await UserDataAccess.AuthenticateAsync(userInfo.UserName, userInfo.Password);
                await AdminClient.Authenticate("mobile.admin@api.example", "<admin-password>");
			}
		}

		/// <summary>
		/// Re-authenticates right away, with no expiry check, using the stored user name and the
		/// supplied password; the admin client is left alone.
		/// </summary>
		public static async Task RefreshCredentials(string newPassword)
		{
			// Get current user's info
			var userInfo = LoginPreference.GetUserInfo();
			if (userInfo != null && NetworkHelper.IsConnected)
			{
				await UserDataAccess.AuthenticateAsync(userInfo.UserName, newPassword);
			}
		}

		public static async Task RefreshAdminCredentials()
		{
			// Same 30-minute expiry window as RefreshCredentials, applied to the admin client
			// only.
			var needsUpdate = string.IsNullOrEmpty(AdminClient.TokenInfo?.AccessToken) || AdminClient.TokenInfo.Expires <= DateTime.UtcNow.AddMinutes(30);
			if (!needsUpdate) { return; }

			if (NetworkHelper.IsConnected)
			{
				await AdminClient.Authenticate("mobile.admin@api.example", "<admin-password>");
			}
		}

		/// <summary>
		/// Clears stored login info, empties the comparison list (which broadcasts "clear") and
		/// resets the user connection.
		/// </summary>
		public static void ResetUserInfo()
		{
			LoginPreference.ClearUserInfo();
			ClearCompareItems();
			UserDataAccess.ResetConnection();
		}

		public static void StartLogin()
		{
			// Clearing MainView makes OnResume skip the feed-count message while the login flow is
			// showing.
			MainView = null;
			ResetUserInfo();
			var navigationPage = new TrackingNavigationPage(Tracking, new LaunchView());
			navigationPage.SetDynamicResource(VisualElement.StyleProperty, "NavigationBarStyle");
			Current.MainPage = navigationPage;
		}

		/// <summary>
		/// Unlike StartLogin, this nulls UserDataAccess.Connection directly instead of calling
		/// ResetConnection, and clears login info and the compare list itself.
		/// </summary>
		public static void Logout()
		{
			LoginPreference.ClearUserInfo();
			MainView = null;
			ClearCompareItems();
			UserDataAccess.Connection = null;

			var navigationPage = new TrackingNavigationPage(Tracking, new LaunchView());
			navigationPage.SetDynamicResource(VisualElement.StyleProperty, "NavigationBarStyle");
			Current.MainPage = navigationPage;
		}

		public static void StartMainView()
		{
			MainView = new MainView();
			Current.MainPage = MainView;
		}

		public static async Task SynchronizeLegalTextAsync(bool forceUpdate = false, bool showCompletionMessage = false, bool showLoadingMessage = false)
		{
			// Returns silently when offline, or on cellular when UpdateOverCellular is false.
			if (!NetworkHelper.IsConnected) return;

			if (NetworkHelper.IsWifi || UpdateOverCellular)
			{
				var errorMessage = "";
				try
				{
					if (showLoadingMessage) UserDialogs.Instance.ShowLoading("Updating Database");

					// Synchronize legal tables
					await RentarelNetDataAccess.SynchronizeLegalTableAsync(forceUpdate);
				}
				catch (WebServiceException ex)
				{
					// Only WebServiceException is caught: 401 gives the re-login text, 500 a
					// generic text, and any other status its enum name, for example "NotFound".
					// Other exceptions propagate after the finally block hides the loader.
					switch (ex.HttpStatusCode)
					{
						case HttpStatusCode.Unauthorized:
							errorMessage = "Your credentials are out of date.  Please log in again.";
							break;

						case HttpStatusCode.InternalServerError:
							errorMessage = "Unknown Synchronization Error";
							break;

						default:
							errorMessage = ex.HttpStatusCode.ToString();
							break;
					}
				}
				finally
				{
					if (showLoadingMessage) UserDialogs.Instance.HideLoading();
				}

				// The alert is shown after the finally block, so the loading overlay is already
				// gone. Unlike SynchronizeDatabaseAsync, a 401 here does not redirect to login.
				if (!string.IsNullOrWhiteSpace(errorMessage))
				{
					await UserDialogs.Instance.AlertAsync(errorMessage);
				}
				else if (showCompletionMessage)
				{
					await UserDialogs.Instance.AlertAsync("Success! Data is now up to date.");
				}
			}
		}

		public static bool IsV2Upgrade(DbDatabaseVersion currentVersion)
		{
			// An AppVersion that does not parse counts as no upgrade.
			if (!Version.TryParse(currentVersion.AppVersion, out var upgradeFromVersion))
			{
				return false;
			}

			var upgradeToVersion = new Version("1.0.7.0");
			return upgradeToVersion > upgradeFromVersion;
		}

		public static async Task<bool> SynchronizeDatabaseAsync(bool automatic)
		{
			if (DbSyncInProgress)
			{
				return false;
			}

			// Credentials already known to be invalid skip the sync entirely: alert, go to login,
			// return false.
			if (RentarelClient.HasInvalidCredentials())
			{
				await UserDialogs.Instance.AlertAsync("Your credentials are out of date.  Please log in again.", "Data Updates", null);
				StartLogin();
				return false;
			}
			
			DbDatabaseVersion startDbVersion = null;
			// Stays -1 when the network check fails before timing starts, and is reported that way
			// in the completion event.
			var elapsedMilliseconds = -1L;
			var success = false;
			var errorMessage = "";
			var exceptionText = "";

			try
			{
				DbSyncInProgress = true;
				startDbVersion = await RentarelNetDataAccess.GetDatabaseVersionAsync();

				var forceUpdate = false;
				var isUpgradingToV2 = IsV2Upgrade(startDbVersion);

				await Tracking.TrackEventAsync(new CheckForUpdatesEvent(automatic, startDbVersion.VersionId));

				var message = "";
				// A VersionId below 1 means no data has been synced yet. A v2 upgrade shows the
				// same setup text but also forces a full update.
				if (startDbVersion.VersionId < 1)
				{
					message = "First-time app setup. This may take a few minutes.";
				}
				else if (isUpgradingToV2)
				{
					forceUpdate = true;
					message = "First-time app setup. This may take a few minutes.";
				}
				else
				{
					message = "Checking for updates...";
				}

				var cts = new CancellationTokenSource();
				var cancelToken = cts.Token;

				// Presentation
				using (var dlg = UserDialogs.Instance.Loading(message, null, null, true, MaskType.Black))
				{
					try
					{
						if (NetworkHelper.IsConnected && (NetworkHelper.IsWifi || UpdateOverCellular))
						{
							var stopWatch = Stopwatch.StartNew();
							try
							{
								success = await Task.Run(async () => {
									// Saved items are remapped to new drug summary ids before the
									// forced sync runs, inside the same background task.
									if (isUpgradingToV2) await MigrateSavedItems();

									var res = await RentarelNetDataAccess.SynchronizeDatabaseAsync(forceUpdate, cancelToken, dlg);
									return res;
								}, cancelToken);
							}
							finally
							{
								stopWatch.Stop();
								elapsedMilliseconds = stopWatch.ElapsedMilliseconds;
							}
						}
						else
						{
							errorMessage = "This function is not available when the device is offline or has a very slow network connection. Please try again when you have a reliable internet connection.";
						}
					}
					catch (AggregateException aex)
					{
						// Handle swallows cancellation exceptions; any other inner exception makes
						// it throw a new AggregateException, which the outer catch reports by its
						// Message.
						aex.Handle(e => e is OperationCanceledException);
					}
				}				
			}
			catch (Exception ex)
			{
				success = false;
				var wsex = ex as WebServiceException;
				if (wsex != null)
				{
					// Unauthorized maps to the exact re-login text that is compared at the end of
					// this method to decide whether to restart login.
					errorMessage = wsex.HttpStatusCode == HttpStatusCode.Unauthorized ?
						"Your credentials are out of date.  Please log in again." : wsex.HttpStatusCode.ToString();
				}
				else
				{
					errorMessage = ex.Message;
				}

				exceptionText = ex.GetType().Name + ":" + errorMessage;
			}
			finally
			{
				// Runs on every path, so the guard is released and any loading overlay is hidden
				// before the completion event is tracked.
				DbSyncInProgress = false;
				UserDialogs.Instance.HideLoading();
			}

			var startVersionId = startDbVersion?.VersionId ?? 0;
			var endDbVersion = await RentarelNetDataAccess.GetDatabaseVersionAsync();
			// If no exception was recorded, the error message (for example the offline text) is
			// reported instead; the event's success flag is true only when both are empty.
			exceptionText = String.IsNullOrEmpty(exceptionText) ? errorMessage : exceptionText;
			await Tracking.TrackEventAsync(new CheckForUpdatesCompletedEvent(
				automatic, startVersionId, endDbVersion.VersionId, elapsedMilliseconds, string.IsNullOrWhiteSpace(exceptionText), exceptionText));

			if (!String.IsNullOrWhiteSpace(errorMessage))
			{
				await UserDialogs.Instance.AlertAsync(errorMessage);
				// Only the Unauthorized text leads back to login; other errors only show the
				// alert.
				if (errorMessage.Equals("Your credentials are out of date.  Please log in again."))
				{
					StartLogin();
				}
			}

			return success;
		}

		/// <summary>
		/// Uses the same network gating as the other syncs but returns false instead of alerting,
		/// and takes neither the sync guard nor a loading dialog.
		/// </summary>
		public static async Task<bool> SynchronizeSectionsAsync()
		{
			if (!NetworkHelper.IsConnected)
			{
				return false;
			}

			if (!(NetworkHelper.IsWifi || UpdateOverCellular))
			{
				return false;
			}

			// Presentation
			var cts = new CancellationTokenSource();
			var cancelToken = cts.Token;

            var success = await RentarelNetDataAccess.SynchronizeSectionsNeedingDataAsync(cancelToken);
            return success;
		}

		public static bool AddToCompareItems(IDrugSummaryInfo item, bool showAlert = true, object sender = null)
		{
			var added = false;

			// Remove any existing matching DrugSummaryItems from our list
			CompareItems.RemoveAll(x => x.DrugSummaryId == item.DrugSummaryId);

			// limit to 8 items in list
			if (CompareItems.Count == AppSettings.CompareItemsLimit)
			{
				if (showAlert)
				{
					Task.Run(() => UserDialogs.Instance.AlertAsync("You can compare a maximum of 8 drugs at one time."));
				}
			}
			else
			{
				CompareItems.Add(item);
				MessagingCenter.Send(sender ?? MessageSender.GetInstance(), "CompareItemsChanged", "added");
				added = true;
			}

			return added;
		}

		public static async Task RemoveFromCompareItems(int drugSummaryId, object sender = null)
		{
			// Remove any existing matching DrugSummaryItems from our list
			CompareItems.RemoveAll(x => x.DrugSummaryId == drugSummaryId);

            var success = false;
            // If a subscriber throws InvalidOperationException the send is retried up to 25 times,
            // waiting 10, 20, … 250 ms (3250 ms at most). A failure on the last attempt ends the
            // loop without rethrowing.
            for (var attempt = 1; attempt <= 25 && !success; attempt++)
            {
                success = true;
                try
                {
                    MessagingCenter.Send(sender ?? MessageSender.GetInstance(), "CompareItemsChanged", "removed");
                }
                catch (InvalidOperationException)
                {
                    success = false;
                }

                if (!success)
                    await Task.Run(async () => await Task.Delay(10 * attempt));
            }
		}

		public static void ClearCompareItems(object sender = null)
		{
			CompareItems.Clear();
			MessagingCenter.Send(sender ?? MessageSender.GetInstance(), "CompareItemsChanged", "clear");
		}

		public static async Task<bool> LoadCompareItems(int groupId, object sender = null)
		{
			// Assigning through the setter already sends "set", so subscribers receive two
			// messages per load: "set", then "load".
			CompareItems = await UserDataAccess.CompareMethods.GetSearchItemsForGroupAsync(groupId);
			MessagingCenter.Send(sender ?? MessageSender.GetInstance(), "CompareItemsChanged", "load");
			return true;
		}

		public static async Task<bool> MigrateSavedItems()
		{
			var mapResponse = await RentarelNetDataAccess.GetLegacyDrugSummaryMappingsAsync();
			// A null response or any error code other than NoError gives false and leaves all
			// stored items unchanged.
			if (mapResponse?.Error?.Code != (int) ErrorCode.NoError)
			{
				return false;
			}

			// No mappings means nothing changed ids; this still counts as success.
			if (mapResponse.Mappings == null || !mapResponse.Mappings.Any())
			{
				return true;
			}

			// create a list of any changed drug summaries
			var mappings = mapResponse.Mappings.Select(m => new Tuple<int, int>(m.OldDrugSummaryId, m.NewDrugSummaryId)).ToList();

			// Update ID's for any items that changed ID's
			await UserDataAccess.RemapRecentDrugsAsync(mappings);
			await UserDataAccess.RemapSavedDrugsAsync(mappings);
			await UserDataAccess.RemapComparisonGroups(mappings);

			return true;
		}

		public static async Task<bool> ClearSavedItems()
		{
			await UserDataAccess.DeleteAllSavedDrugAsync();
			await Tracking.TrackEventAsync(new DeleteAllSavedDrugSummariesEvent());
			MessagingCenter.Send(MessageSender.GetInstance(), "SavedItemsChanged", "clear");
			return true;
		}

		public static async Task<bool> ShowFirstTimeSetup()
		{
			var currentDb = await RentarelNetDataAccess.GetDatabaseVersionAsync();
			// A VersionId of 1 or more means data was already synced; otherwise the setup page
			// replaces the main page and false is returned.
			if (currentDb.VersionId >= 1)
			{
				return true;
			}

			Current.MainPage = new FirstTimeAppSetupView();
			return false;
		}

		public static async Task LoadSampleCompareGroupsIfNeeded()
		{
			var userInfo = LoginPreference.GetUserInfo();
			if (userInfo != null)
			{
				// if this feature was shown before then we already setup drugs for this particular user
				var featureShown = await Features.HasFeatureBeenShown(AppFeatureNames.LoadSampleCompareGroups);
				// The feature flag is set only after a successful load, so a failed load is tried
				// again on the next call.
				if (!featureShown)
				{
                    var loadSuccessful = await UserDataAccess.CompareMethods.LoadSampleCompareGroups(RentarelNetDataAccess.MobileMethods);
                    if (loadSuccessful)
                    {
                        await Features.SetFeatureHasBeenShown(AppFeatureNames.LoadSampleCompareGroups, true);
                    }
				}
			}
		}

		protected override async void OnResume()
		{
			// The feed-count check is sent only when the main view exists, meaning a user is
			// logged in.
			if (MainView != null)
			{
				// refresh subscription info when user resumes app
				MessagingCenter.Send(MessageSender.GetInstance(), "FeedCountCheck");
			}
			await Tracking.TrackEventAsync(new AppResumeEvent());
		}

		protected override async void OnSleep()
		{
			await Tracking.TrackEventAsync(new AppSleepEvent());
		}

		protected override async void OnStart()
		{
			// Configure App Center tracking
			ConfigureAppCenter();

			// Handle application started event
			await Tracking.TrackEventAsync(new AppStartEvent());

			//This section queries the database and is slow.
			await RentarelNetDataAccess.InitializeDatabaseAsync().ConfigureAwait(false);
		}

		void ConfigureAppCenter()
		{
			var appCenterClasses = new List<Type>();

			// Analytics and Crashes are enabled together by one setting, Push by another. With
			// none enabled, AppCenter.Start is never called.
			if (AppSettings.AnalyticsEnabled)
			{
				appCenterClasses.Add(typeof(Analytics));
				appCenterClasses.Add(typeof(Crashes));
			}

			if (AppSettings.PushNotificationsEnabled)
			{
				appCenterClasses.Add(typeof(Push));
			}

			if (!appCenterClasses.Any()) return;

			AppCenter.Start("android=<app-center-android-secret>;ios=<app-center-ios-secret>", appCenterClasses.ToArray());
		}
	}
}
