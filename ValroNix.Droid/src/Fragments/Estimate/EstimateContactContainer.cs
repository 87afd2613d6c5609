/*
 * Hosts a two-page ViewPager for an estimate and mirrors its pages as action bar tabs. The first
 * page lists the estimate's own contacts and the second is a global contact picker. OnResume
 * switches the action bar to tab navigation and adds one tab per page, and OnPause removes the
 * tabs and restores standard navigation, so the tabs exist only while the fragment is resumed.
 * BindControls keeps the action bar title and the selected tab in step with the view model and the
 * pager. When the picker's import command fires, it jumps back to the estimate contacts tab and
 * reloads that list.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using ValroNix.Droid.AdapterViews.Estimates;
using EightBot.BigBang.Droid.Fragments;
using ReactiveUI;
using ValroNix.MobileCore.Enums;
using System.Reactive.Linq;
using EightBot.BigBang.Droid.Extensions;
using EightBot.BigBang.Extensions;
using Android.Support.V4.View;
using Android.App;
using Android.Support.V4.App;
using Tab = Android.App.ActionBar.Tab;
using ValroNix.MobileCore.Values;

namespace ValroNix.Droid.Fragments.Estimate
{
    class EstimateContactContainer : SupportFragmentBase<MobileCore.ViewModels.Estimates.EstimateContactContainer>
    {
        private ViewPager contactContainer;
        private ContactContainerAdapter contactAdapter;
        private Tab _estimateContactsTab;
        private Tab _importGlobalContactsTab;
        /// <summary>
        /// Arguments key holding the estimate id, so OnCreateView can rebuild the view model when
        /// only the parameterless constructor ran.
        /// </summary>
        private const string EstimateIdKey = "EstimateContactContainer.EstimateId";

        /// <summary>
        /// Builds the view model for the given estimate; the parameterless constructor leaves
        /// ViewModel unset until it is rebuilt from the arguments in OnCreateView.
        /// </summary>
        public EstimateContactContainer(int estimateId)
        {
            ViewModel = new MobileCore.ViewModels.Estimates.EstimateContactContainer(estimateId);
            Arguments = new Android.OS.Bundle();
            Arguments.PutInt(EstimateIdKey, estimateId);
        }

        public EstimateContactContainer() : base() { }

        public override void OnResume()
        {
            base.OnResume();

            //set the back button to show
            Activity.ActionBar.SetDisplayHomeAsUpEnabled(true);

            //nav style as tab
            Activity.ActionBar.NavigationMode = ActionBarNavigationMode.Tabs;

            // Tabs are added in page order because the PageSelected handler maps a page position
            // straight to GetTabAt. Tab 0 must be estimate contacts and tab 1 the import page,
            // matching the adapter's positions.
            _estimateContactsTab = contactContainer.GetViewPageTab(Activity.ActionBar, Strings.EstimateContactContainer_EstimateContactsTitle);
            Activity.ActionBar.AddTab(_estimateContactsTab);
            _importGlobalContactsTab = contactContainer.GetViewPageTab(Activity.ActionBar, Strings.EstimateContactContainer_ImportGlobalContacts);
            Activity.ActionBar.AddTab(_importGlobalContactsTab);

            HasOptionsMenu = true;
        }

        public override void OnPause()
        {
            base.OnPause();

            //remove all tabs before exiting
            Activity.ActionBar.RemoveAllTabs();
            //switch the nav bar back to standard
            Activity.ActionBar.NavigationMode = ActionBarNavigationMode.Standard;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            // The view model is rebuilt only when none exists, so one created by the int
            // constructor is kept; this runs before base.OnCreateView.
            if (ViewModel == null && Arguments != null && Arguments.ContainsKey(EstimateIdKey))
                ViewModel = new MobileCore.ViewModels.Estimates.EstimateContactContainer(Arguments.GetInt(EstimateIdKey));
            // The layout is inflated with a null parent, so it is not attached to or measured
            // against the container here.
            var rootView = inflater.Inflate(Resource.Layout.Fragment_ContactContainer, null);
            base.OnCreateView(inflater, container, savedInstanceState);
            return rootView;
        }

        protected override void SetupUserInterface(View view)
        {
            contactContainer = view.FindViewById<ViewPager>(Resource.Id.ContactContainer);
        }

        protected override void BindControls()
        {
            this.WhenAnyValue(x => x.ViewModel.Title).BindTo(this, x => x.Activity.ActionBar.Title).DisposeWith(ControlBindings.Value);

            // The adapter is kept in a field because the import subscription below reaches both
            // page fragments through it.
            contactContainer.Bind(contactAdapter = new ContactContainerAdapter(ViewModel.EstimateId, ChildFragmentManager)).DisposeWith(ControlBindings.Value);

            // Swiping the pager selects the matching tab; for example, landing on page 1 selects
            // the second tab added in OnResume.
            Observable.FromEventPattern<EventHandler<ViewPager.PageSelectedEventArgs>, ViewPager.PageSelectedEventArgs>(
                x => contactContainer.PageSelected += x,
                x => contactContainer.PageSelected -= x)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(args => Activity.ActionBar.SelectTab(Activity.ActionBar.GetTabAt(args.EventArgs.Position)))
                .DisposeWith(ControlBindings.Value);

            // Watches the path contactAdapter, ContactSelectList, ViewModel, ImportContactCommand.
            // On each execution it selects the estimate contacts tab, skipped if OnResume has not
            // created it yet. It then reloads that list so imported contacts appear.
            this
		            .WhenAnyObservable(x => x.contactAdapter.ContactSelectList.ViewModel.ImportContactCommand)
		            .ObserveOn(RxApp.MainThreadScheduler)
		            .Subscribe(_ => 
		            {
		                if(_estimateContactsTab != null)
		                {
		                    Activity.ActionBar.SelectTab(_estimateContactsTab);
		                }
		                contactAdapter.EstimateContactList.ViewModel.LoadEstimateContactsCommand.Execute(null);
		            })
		            .DisposeWith(ControlBindings.Value);

        }
        /// <summary>
        /// Pager adapter over two page fragments created up front in the constructor. GetItem hands
        /// back those same instances, which lets the container call their view models directly.
        /// </summary>
        class ContactContainerAdapter : FragmentStatePagerAdapter
        {
            private const int TabCount = 2;

            private int _estimateId;
            public EstimateContactList EstimateContactList;
            public ContactSelectList ContactSelectList;

            public ContactContainerAdapter(int estimateId, Android.Support.V4.App.FragmentManager manager) : base(manager)
            {
                _estimateId = estimateId;

                EstimateContactList = new EstimateContactList(_estimateId);
                ContactSelectList = new ContactSelectList(_estimateId, ContactType.Global, false, true, false, false);
            }

            public override Android.Support.V4.App.Fragment GetItem(int position)
            {
                // Position 0 is the estimate's own contacts; any other position, including 1,
                // returns the global picker.
                switch (position)
                {
                    case (0):
                        return EstimateContactList;
                    default:
                        return ContactSelectList;
                }
            }

            public override int Count { get { return TabCount; } }
        }
    }
}
