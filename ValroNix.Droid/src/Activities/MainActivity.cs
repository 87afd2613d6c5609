using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Widget;
using EightBot.BigBang.Droid.Activities;
using EightBot.BigBang.Extensions;
using ValroNix.Droid.Fragments;
using ValroNix.Droid.Fragments.Accounting;
using ValroNix.Droid.Fragments.Contacts;
using ValroNix.Droid.Fragments.Estimate;
using ValroNix.Droid.Fragments.Projects;
using ValroNix.Droid.Fragments.Quotes;
using ValroNix.Droid.Fragments.Settings;
using ValroNix.Droid.Fragments.Techs;
using ValroNix.MobileCore.ViewModels;
using ReactiveUI;
using Fragment = Android.Support.V4.App.Fragment;
using FragmentManager = Android.Support.V4.App.FragmentManager;

namespace ValroNix.Droid.Activities
{
    /// <summary>
    /// The main screen: the navigation drawer lists the entries of the PrimaryNavigationMenu the
    /// account's subscription allows, and each entry's root screen goes into form_container. The
    /// action bar's home button opens the drawer on a root screen and goes back elsewhere.
    /// </summary>
    [Activity(Label = "ValroNix", Icon = "@drawable/RENTAREL_SplashLogo", Theme = "@style/RENTAREL.Orange",
              ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class MainActivity : FragmentActivityBase<PrimaryNavigationMenu>
    {
        DrawerLayout drawerLayout;
        ListView drawerList;

        /// <summary>False keeps the drawer shut (screens that show tabs turn it off).</summary>
        public bool NavigationDrawerEnabled { get; set; } = true;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            ViewModel = new PrimaryNavigationMenu();
        }

        protected override void SetupUserInterface(Bundle savedInstanceState)
        {
            SetContentView(Resource.Layout.NavigationDrawer_DrawerLayout);

            ActionBar.SetDisplayHomeAsUpEnabled(true);
            ActionBar.SetHomeButtonEnabled(true);

            drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawer_layout);
            drawerList = FindViewById<ListView>(Resource.Id.left_drawer);
        }

        protected override void BindControls()
        {
            // The menu's entries come once the subscription's features are known.
            this.WhenAnyObservable(x => x.ViewModel.Items.Changed)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ => drawerList.Adapter = new DrawerAdapter(this, DrawerItem.CreateDrawerItems(this, ViewModel.Items)))
                .DisposeWith(ControlBindings.Value);

            // A picked entry goes through its own command; the menu then says where to go.
            Observable.FromEventPattern<AdapterView.ItemClickEventArgs>(x => drawerList.ItemClick += x, x => drawerList.ItemClick -= x)
                .Select(args => ViewModel.Items[args.EventArgs.Position])
                .Subscribe(item =>
                {
                    drawerLayout.CloseDrawer(drawerList);
                    item.SelectCommand.Execute(item);
                })
                .DisposeWith(ControlBindings.Value);

            Root(x => x.ViewModel.NavigateToContactsCommand, x => x.Contacts);
            Root(x => x.ViewModel.NavigateToEstimatesCommand, x => x.Estimates);
            Root(x => x.ViewModel.NavigateToProjectsCommand, x => x.Projects);
            Root(x => x.ViewModel.NavigateToAccountingCommand, x => x.Accounting);
            Root(x => x.ViewModel.NavigateToQuotesCommand, x => x.Quotes);
            Root(x => x.ViewModel.NavigateToTechAssignmentsCommand, x => x.TechAssignments);
            Root(x => x.ViewModel.NavigateToFeedbackCommand, x => x.Feedback);
            Root(x => x.ViewModel.NavigateToSettingsCommand, x => x.Settings);
            Root(x => x.ViewModel.NavigateToAboutCommand, x => x.About);

            this.WhenAnyObservable(x => x.ViewModel.LogoutCommand)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ => StartLogout())
                .DisposeWith(ControlBindings.Value);

            // The first screen is the estimate list, or the first entry the subscription has.
            this.WhenAnyObservable(x => x.ViewModel.LoadCommand)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Where(_ => SupportFragmentManager.FindFragmentById(Resource.Id.form_container) == null)
                .Subscribe(async _ => await SwitchRoot(ViewModel.Estimates ?? ViewModel.Items.FirstOrDefault()))
                .DisposeWith(ControlBindings.Value);

            ViewModel.LoadCommand.ExecuteIfCan();
        }

        void Root(System.Linq.Expressions.Expression<Func<MainActivity, IObservable<System.Reactive.Unit>>> command, Func<PrimaryNavigationMenu, PrimaryNavigationMenuItem> item) =>
            this.WhenAnyObservable(command)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(async _ => await SwitchRoot(item(ViewModel)))
                .DisposeWith(ControlBindings.Value);

        /// <summary>
        /// Shows the entry's root screen in place of everything on the back stack; it is the stack's first
        /// entry, named after its type, so a screen can pop back to it.
        /// </summary>
        public Task SwitchRoot(PrimaryNavigationMenuItem item)
        {
            var root = RootScreen(item);
            if (root != null)
            {
                drawerLayout.CloseDrawer(drawerList);
                SupportFragmentManager.PopBackStackImmediate(null, FragmentManager.PopBackStackInclusive);
                SupportFragmentManager.BeginTransaction().Replace(Resource.Id.form_container, root).AddToBackStack(root.GetType().Name).Commit();
            }
            return Task.CompletedTask;
        }

        Fragment RootScreen(PrimaryNavigationMenuItem item) =>
            item == null ? null :
            item == ViewModel.Contacts ? new ContactContainer() :
            item == ViewModel.Estimates ? new EstimateList() :
            item == ViewModel.Projects ? new ProjectContainer() :
            item == ViewModel.Accounting ? new AccountingHome() :
            item == ViewModel.Quotes ? new QuoteList() :
            item == ViewModel.TechAssignments ? new TechSelect() :
            item == ViewModel.Feedback ? new Fragments.Feedback() :
            item == ViewModel.Settings ? new SettingsMenu() :
            item == ViewModel.About ? (Fragment)new Fragments.About.About() : null;

        /// <summary>Pops that many screens off the back stack.</summary>
        public void PopFragments(int count)
        {
            for (var i = 0; i < count; i++)
            {
                SupportFragmentManager.PopBackStack();
            }
        }

        /// <summary>Back to Login, which signs the user out (the stored password goes).</summary>
        public void StartLogout()
        {
            var intent = new Intent(this, typeof(Login));
            intent.PutExtra("LOGOUT", true);
            intent.SetFlags(ActivityFlags.ClearTask | ActivityFlags.NewTask);
            StartActivity(intent);
            Finish();
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
            {
                // On a root screen the home button is the drawer's; on others it goes back.
                if (SupportFragmentManager.BackStackEntryCount > 1)
                {
                    OnBackPressed();
                }
                else if (drawerLayout.IsDrawerOpen(drawerList))
                {
                    drawerLayout.CloseDrawer(drawerList);
                }
                else if (NavigationDrawerEnabled)
                {
                    drawerLayout.OpenDrawer(drawerList);
                }
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        public override void OnBackPressed()
        {
            if (drawerLayout.IsDrawerOpen(drawerList))
            {
                drawerLayout.CloseDrawer(drawerList);
                return;
            }

            // Back from the root screen (the stack's only entry) leaves the app.
            if (SupportFragmentManager.BackStackEntryCount == 1)
            {
                Finish();
                return;
            }

            base.OnBackPressed();
        }
    }
}
