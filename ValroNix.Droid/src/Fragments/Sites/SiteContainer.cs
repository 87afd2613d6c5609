/*
 * Hosts a site's pages in a ViewPager and mirrors them as action bar tabs: an info page for
 * everyone, plus a contacts page and a retail or wholesale profile page for site managers or
 * owners. Tabs are built on each resume and removed on pause, and the selected index is saved in
 * between so the same page reopens. The constructor can preselect the profile page. The nested
 * adapter creates all pages up front on the child fragment manager and limits its page count to
 * match the tabs. Pressing back returns to the latest site list.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using Android.OS;
using Android.Views;
using EightBot.BigBang.Droid.Extensions;
using EightBot.BigBang.Droid.Fragments;
using ValroNix.MobileCore.ViewModels.Sites;
using ValroNix.MobileCore.Values;
using ValroNix.Models;
using ReactiveUI;
using Acr.UserDialogs;
using Android.App;
using Android.Graphics;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Widget;
using EightBot.AnimExt.Droid;
using ValroNix.Droid.Extensions;
using EightBot.BigBang.Extensions;
using FragmentManager = Android.Support.V4.App.FragmentManager;

namespace ValroNix.Droid.Fragments.Sites
{
	class SiteContainer : SupportFragmentBase<SiteContainerViewModel>
	{
		readonly bool _switchToProfile;
        private readonly bool _isRetail;
		ViewPager _viewPager;
		SiteContainerAdapter _siteAdapter;

		/// <summary>
		/// Page to show on the next resume. It is set from the switchToProfile flag at construction
		/// and from the action bar's selected index on each pause.
		/// </summary>
		int _selectedTab = 0;
		ActionBar.Tab _siteInfoTab;
		ActionBar.Tab _siteContactsTab;
		ActionBar.Tab _siteProfileTab;
	    private readonly bool _isSiteManagerOrOwner;

		/// <summary>
		/// Leaves the view model and all flags at their defaults.
		/// </summary>
		public SiteContainer() {}
        public SiteContainer(int projectId, int siteId, string siteName, bool isRetail, bool isSiteManagerOrOwner, bool switchToProfile = false)
	    {
			ViewModel = new SiteContainerViewModel (projectId, siteId, siteName, isRetail);

		    _isSiteManagerOrOwner = isSiteManagerOrOwner;
            _isRetail = isRetail; 
	        _switchToProfile = switchToProfile;
	        // Index 2 is the profile page in the adapter's position order.
	        if (_switchToProfile) {
	            _selectedTab = 2;

	        }
		}

		public override void OnResume ()
		{
			base.OnResume ();

		    Activity.ActionBar.SetDisplayHomeAsUpEnabled(true);
            Activity.ActionBar.NavigationMode = _isSiteManagerOrOwner ? ActionBarNavigationMode.Tabs : ActionBarNavigationMode.Standard;

            // Tabs are added in the same order as the adapter positions (info, contacts, profile),
            // so a tab index and a page index refer to the same page.
            _siteInfoTab = _viewPager.GetViewPageTab(Activity.ActionBar, Strings.SiteContainer_InfoTab);
            Activity.ActionBar.AddTab(_siteInfoTab);

		    if (_isSiteManagerOrOwner) {
		        _siteContactsTab = _viewPager.GetViewPageTab (Activity.ActionBar, Strings.SiteContainer_ContactsTab);
		        Activity.ActionBar.AddTab (_siteContactsTab);

                _siteProfileTab = _viewPager.GetViewPageTab(Activity.ActionBar, Strings.SiteContainer_Profile);
                Activity.ActionBar.AddTab(_siteProfileTab);
		    }

			// The pager holds only the info page for users who get only the info tab, so a larger
			// index falls back to that page.
			_viewPager.CurrentItem = _selectedTab;

			HasOptionsMenu = true;
			Activity.ActionBar.Title = ViewModel.Title;

		    // Load runs on every resume, after the tabs and title are set.
		    ViewModel.LoadCommand.Execute(null);
		 }

        public override System.Threading.Tasks.Task<EightBot.BigBang.Droid.Enums.NavigationAction> ProcessBackButtonPressed(EightBot.BigBang.Droid.Enums.NavigationDirection navigationDirection)
        {
            // Ignores the navigation direction, pops back to the last SiteList instance and
            // reports that instance as reused.
            this.Activity.PopToLastInstanceOf<SiteList>();
            return System.Threading.Tasks.Task.FromResult(EightBot.BigBang.Droid.Enums.NavigationAction.PreviousInstanceReused);
        }

		public override void OnPause()
		{
			base.OnPause();

			// Read before the tabs are removed, because removing them discards the selection. For
			// example, a manager who leaves the contacts tab selected resumes on page 1.
			_selectedTab = Activity.ActionBar.SelectedNavigationIndex;

			Activity.ActionBar.RemoveAllTabs();
			Activity.ActionBar.NavigationMode = ActionBarNavigationMode.Standard;
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.Fragment_Site_Container, null);
		    
            base.OnCreateView(inflater, container, savedInstanceState);

            return view;
        }

        protected override void SetupUserInterface(View view)
        {
			_viewPager = view.FindViewById<ViewPager> (Resource.Id.viewpager_site_container);
        }

        protected override void BindControls()
        {
			// Pages are child fragments of this one. ShowAllPages makes the adapter report three
			// pages for managers or owners and one otherwise, matching the tabs added on resume.
			_viewPager
                .Bind(_siteAdapter = new SiteContainerAdapter(this.ChildFragmentManager, ViewModel.ProjectId, ViewModel.SiteId, _isRetail,  this.ViewModel) { ShowAllPages = _isSiteManagerOrOwner })
                .DisposeWith(ControlBindings);

			// Keeps the action bar tab in step with swipes; positions without a tab are skipped.
			Observable
				.FromEventPattern<EventHandler<ViewPager.PageSelectedEventArgs>, ViewPager.PageSelectedEventArgs>(
					x => _viewPager.PageSelected += x,
					x => _viewPager.PageSelected -= x)
				.Subscribe(args => {
					if (args.EventArgs.Position < Activity.ActionBar.TabCount)
						Activity.ActionBar.SelectTab(Activity.ActionBar.GetTabAt(args.EventArgs.Position));
				})
				.DisposeWith(ControlBindings);

            // Shows or hides the shared loading dialog whenever the view model's loading flag
            // changes.
            this.WhenAnyValue(x => x.ViewModel.IsLoading)
                .Subscribe(isLoading =>
            {
                if (isLoading) UserDialogs.Instance.ShowLoading();
                else UserDialogs.Instance.HideLoading();
            })
            .DisposeWith(ControlBindings);
        }
		 
		public override void OnDetach ()
		{
			// Puts the action bar back into standard mode before detaching, so tab navigation does
			// not carry over to the next screen.
			Activity.ActionBar.NavigationMode = ActionBarNavigationMode.Standard;
			base.OnDetach ();
		}

		/// <summary>
		/// Serves three fragment instances by position and returns the same instance each time a
		/// position is requested.
		/// </summary>
		class SiteContainerAdapter : FragmentStatePagerAdapter
		{
			/// <summary>
			/// Page count for managers or owners; other users get only the info page.
			/// </summary>
			const int _tabCount = 3;

			public bool ShowAllPages { get; set; }

			public SiteHome ViewSiteFragment { get; set; }
			public SiteContactListFragment ContactListFragment { get; set; }
			public Android.Support.V4.App.Fragment SiteProfileFragment { get; set; }

		    public SiteContainerAdapter (FragmentManager manager, int projectId, int siteId, bool isRetail, SiteContainerViewModel containerViewModel) : base (manager)
			{
				ViewSiteFragment = new SiteHome (projectId, siteId);
				ContactListFragment = new SiteContactListFragment (projectId, siteId);
			    // The profile page shares the container's view model and is the retail or
			    // wholesale fragment according to isRetail.
			    if (isRetail) {
			        SiteProfileFragment = new SiteRetailFragment(containerViewModel);
			    } else {
			        SiteProfileFragment = new SiteWholesaleFragment(containerViewModel);
			    }
			}

			public override Android.Support.V4.App.Fragment GetItem (int position)
			{
				switch (position) {
				case 0:
					return ViewSiteFragment;
				case 1:
					return ContactListFragment;
				case 2:
					return SiteProfileFragment;
				// Positions outside 0 to 2 return null.
				default:
					return null;
				}
			}

			public override int Count {
				get {
					return ShowAllPages ? _tabCount : 1;
				}
			}
		}
	}
}
