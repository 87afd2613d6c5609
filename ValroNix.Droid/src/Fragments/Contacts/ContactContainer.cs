/*
 * Shows two child fragments, a ContactList and a DeviceContactList, in a swipeable pager mirrored
 * by action bar tabs. OnResume builds both tabs and reselects the index that OnPause saved before
 * tearing the tabs down. BindControls binds the title, attaches the adapter and keeps tab
 * selection in step with page swipes. When the device list's import command fires, the user is
 * moved to the first tab and that list's contacts are reloaded.
 */
using System;
using System.Reactive.Linq;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.View;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using EightBot.BigBang.Extensions;
using ValroNix.MobileCore.ViewModels.Contacts;
using EightBot.BigBang.Droid.Extensions;
using EightBot.BigBang.Droid.Fragments;
using ValroNix.MobileCore.Values;
using ReactiveUI;

namespace ValroNix.Droid.Fragments.Contacts
{
    class ContactContainer : SupportFragmentBase<MobileCore.ViewModels.Contacts.ContactContainer>
    {      
        ViewPager contactContainer;
        ContactContainerAdapter contactAdapter;
        ActionBar.Tab _globalContactsTab;
        ActionBar.Tab _importContactsTab;
        /// <summary>
        /// Saved in OnPause and reapplied in OnResume; it starts at 0, so the first display selects
        /// the first tab.
        /// </summary>
        int _selectedTab;

        public ContactContainer()
        {
            ViewModel = new ValroNix.MobileCore.ViewModels.Contacts.ContactContainer();
        }

        public override void OnResume()
        {
            base.OnResume();
            
            Activity.ActionBar.SetDisplayHomeAsUpEnabled(true);
            Activity.ActionBar.NavigationMode = Android.App.ActionBarNavigationMode.Tabs;
            // Tabs are rebuilt on every resume because OnPause removes them all, so these fields
            // always refer to the current tab instances.
            _globalContactsTab = contactContainer.GetViewPageTab(Activity.ActionBar, ValroNix.MobileCore.Values.Strings.ContactContainer_Contacts);
            Activity.ActionBar.AddTab(_globalContactsTab);
            _importContactsTab = contactContainer.GetViewPageTab(Activity.ActionBar, ValroNix.MobileCore.Values.Strings.ContactContainer_ImportDeviceContacts);
            Activity.ActionBar.AddTab(_importContactsTab);
            
            // This must follow both AddTab calls, since a saved index of 1 needs the second tab to
            // exist.
            Activity.ActionBar.SetSelectedNavigationItem(_selectedTab);
			HasOptionsMenu = true;
        }

        public override void OnPause()
        {
            base.OnPause();

            // The index is read before RemoveAllTabs, which would otherwise discard the selection.
            _selectedTab = Activity.ActionBar.SelectedNavigationIndex;
            Activity.ActionBar.RemoveAllTabs();
            Activity.ActionBar.NavigationMode = Android.App.ActionBarNavigationMode.Standard;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {            
            var view = inflater.Inflate(Resource.Layout.fragment_container, null);
            base.OnCreateView(inflater, container, savedInstanceState);

            return view;

        }      

        protected override void SetupUserInterface(View view)
        {
            contactContainer = view.FindViewById<ViewPager>(Resource.Id.pager);
        }

        protected override void BindControls()
        {            
            this.OneWayBind(ViewModel, vm => vm.Title, c => c.Activity.ActionBar.Title).DisposeWith(ControlBindings.Value);
            // The adapter is kept in a field so that the import subscription below reaches the
            // same fragment instances the pager shows.
            contactContainer.Bind(contactAdapter = new ContactContainerAdapter(ChildFragmentManager)).DisposeWith(ControlBindings.Value);
            // Swiping to page N selects tab N; this works because tabs are added in the adapter's
            // order, with position 0 for contacts and 1 for import.
            Observable.FromEventPattern<EventHandler<ViewPager.PageSelectedEventArgs>, ViewPager.PageSelectedEventArgs>(
                    x => contactContainer.PageSelected += x,
                    x => contactContainer.PageSelected -= x)
                .Subscribe(args => Activity.ActionBar.SelectTab(Activity.ActionBar.GetTabAt(args.EventArgs.Position)))
                .DisposeWith(ControlBindings.Value);

            // The result is observed on the main thread because the handler changes the action bar
            // and triggers a list reload.
            this.WhenAnyObservable(x => x.contactAdapter.DeviceContactSelectList.ViewModel.ImportDeviceContactCommand)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ =>
                {
                    // The tab can still be null if the command fires before the first OnResume has
                    // created it.
                    if (_globalContactsTab != null)
                    {
                        Activity.ActionBar.SelectTab(_globalContactsTab);                        
                    }
                    // Reloading the first list makes newly imported contacts appear there.
                    contactAdapter.EstimateContactList.ViewModel.LoadContactsCommand.Execute(null);
                })
                .DisposeWith(ControlBindings.Value);
        }

        public override void OnDetach()
        {
            // Resetting the mode here keeps the host activity from staying in tab navigation after
            // this fragment is gone.
            Activity.ActionBar.NavigationMode = Android.App.ActionBarNavigationMode.Standard;
            base.OnDetach();
        }

        /// <summary>
        /// Both fragments are created once in the constructor, and GetItem hands back those same
        /// instances instead of new ones.
        /// </summary>
        class ContactContainerAdapter : FragmentStatePagerAdapter
        {
            const int TabCount = 2;

            int _estimateId;
            public ContactList EstimateContactList;
            public DeviceContactList DeviceContactSelectList;

            public ContactContainerAdapter(Android.Support.V4.App.FragmentManager manager) : base(manager)
            {
                EstimateContactList = new ContactList();
                DeviceContactSelectList = new DeviceContactList();
            }

            public override Android.Support.V4.App.Fragment GetItem(int position)
            {
                switch (position)
                {
                    case 0:
                        return EstimateContactList;                   
                    case 1:
                        return DeviceContactSelectList;
                   // Count is 2, so only positions 0 and 1 are expected, and any other position
                   // yields null.
                   default:
                        return null;
                }
            }

            public override int Count
            {
                get
                {
                    return TabCount;
                }
            }
        }
    }
}
