/*
 * Shows a grouped, searchable list of contacts for one project site and lets the user toggle which
 * ones are selected, driven by a SiteContactsSelectionList view model. The menu, the back button
 * and list taps call that view model's commands. Subscriptions in BindControls react to the
 * command results and properties by showing alerts, moving to contact editing, popping the back
 * stack, or showing and hiding the progress bar and search bar. BindControls uses the views looked
 * up in SetupUserInterface, so those lookups must run first. All bindings are added to
 * ControlBindings, so they are disposed together.
 */
using Android.App;
using Android.OS;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Views;
using ValroNix.MobileCore.ViewModels.Contacts;
using ValroNix.Droid.AdapterViews.Contacts;
using ValroNix.Droid.AdapterViews;
using Android.Widget;
using EightBot.Droid.FloatLabeledEditText;
using ReactiveUI;
using System.Reactive.Linq;
using EightBot.BigBang.Droid.Adapters;
using ValroNix.MobileCore.Values;
using EightBot.BigBang.Droid.Views;
using System.Reactive;
using EightBot.BigBang.Extensions;
using EightBot.BigBang.Droid.Extensions;
using EightBot.BigBang.Droid.Enums;
using EightBot.BigBang.Droid.Fragments;
using Android.Support.V4.App;
using EightBot.BigBang.ViewModel;

namespace ValroNix.Droid.Fragments.Contacts
{
    public class SiteContactsSelectionListFragment : SupportFragmentBase<SiteContactsSelectionList>
    {
        IMenuItem DoneButton;
        IMenuItem SearchButton;
        IMenuItem NewButton;

        ListView ContactList;
        ProgressBar ProgressBar;
        FrameLayout SearchGroup;
        FloatLabeledEditText SearchBox;
        ImageView SearchClear;
        /// <summary>
        /// Built in BindControls, and read by the item-click handler to turn a list position into a
        /// contact.
        /// </summary>
        GroupedReactiveListAdapter<GroupedViewModelBase<SelectableContact>, GroupedViewModelBase<SelectableContact>, SelectableContact> ContactListAdapter;

        /// <summary>
        /// Builds the view model from the project id, the site id and the ids of contacts that
        /// start out selected.
        /// </summary>
        public SiteContactsSelectionListFragment(int projectId, int siteId, IEnumerable<int>selectedContacts) : base() 
        {
            ViewModel = new SiteContactsSelectionList(projectId, siteId, selectedContacts);
        }

        /// <summary>
        /// Used when the fragment is created with no arguments, as Android does when it recreates a
        /// fragment; it sets no view model.
        /// </summary>
        public SiteContactsSelectionListFragment()
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.Fragment_SiteContactsSelection, null);
            base.OnCreateView(inflater, container, savedInstanceState);
            return view;
        }

        public override void OnResume()
        {
            base.OnResume();

            // These are set on each resume, so the up arrow and the options menu return whenever
            // the fragment comes back into view.
            Activity.ActionBar.SetDisplayHomeAsUpEnabled(true);
            HasOptionsMenu = true;

            // Contacts are reloaded on every resume, not only on first creation, so the list picks
            // up contacts added on the edit screen after popping back.
            ViewModel.LoadContactsCommand.Execute(null);
        }

        /// <summary>
        /// While a load is running the selection is not committed; either way Default is returned,
        /// so the usual back navigation goes ahead.
        /// </summary>
        public override Task<NavigationAction> ProcessBackButtonPressed(NavigationDirection navigationDirection)
        {
            if (!ViewModel.IsLoading)
            {
                ViewModel.CompleteCommand.Execute(null);
            }
            return Task.FromResult(NavigationAction.Default);
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            // The menu item fields are filled only here, so they stay null until the options menu
            // has been created.
            Activity.MenuInflater.Inflate(Resource.Menu.SiteContactsSelectionListTopMenu, menu);

            DoneButton = menu.FindItem(Resource.Id.SiteContactsSelectionListTopMenu_Done);
            SearchButton = menu.FindItem(Resource.Id.SiteContactsSelectionListTopMenu_Search);
            NewButton = menu.FindItem(Resource.Id.SiteContactsSelectionListTopMenu_New);
            base.OnCreateOptionsMenu(menu, inflater);
        }

        public override void OnPrepareOptionsMenu(IMenu menu)
        {
            base.OnPrepareOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.SiteContactsSelectionListTopMenu_Done:
                    {
                        ViewModel.CompleteCommand.Execute(null);
                        return true;
                    }

                case Resource.Id.SiteContactsSelectionListTopMenu_Search:
                    {
                        ViewModel.ToggleFilterCommand.Execute(null);
                        return true;
                    }

                case Resource.Id.SiteContactsSelectionListTopMenu_New:
                    {
                        ViewModel.AddCommand.Execute(null);
                        return true;
                    }
            }
            // Items not handled above, such as the home/up arrow, go to the base class.
            return base.OnOptionsItemSelected(item);
        }

        protected override void SetupUserInterface(View view)
        {
            ProgressBar = view.FindViewById<ProgressBar>(Resource.Id.Fragment_SiteContactsSelection_Progress);
            SearchGroup = view.FindViewById<FrameLayout>(Resource.Id.Fragment_SiteContactsSelection_Search);
            SearchBox = view.FindViewById<FloatLabeledEditText>(Resource.Id.Fragment_SiteContactsSelection_SearchBox);
            SearchClear = view.FindViewById<ImageView>(Resource.Id.Fragment_SiteContactsSelection_SearchBoxCancel);
            ContactList = view.FindViewById<ListView>(Resource.Id.Fragment_SiteContactsSelection_ContactList);
        }

        protected override void BindControls()
        {
            // The view model's title flows one way into the action bar title.
            this.OneWayBind(ViewModel, vm => vm.Title, c => c.Activity.ActionBar.Title).DisposeWith(ControlBindings);

            // Each group view model is its own group entry (x => x), and its Items are the child
            // rows. Headers get SectionHeaderView and rows get DeviceSelectableContactView, and
            // GroupTitle labels each section.
            ContactList.Bind(
                 ContactListAdapter = new GroupedReactiveListAdapter<GroupedViewModelBase<SelectableContact>, GroupedViewModelBase<SelectableContact>, SelectableContact>(
                     ViewModel.GroupedContacts,
                     x => x,
                     x => x.Items,
                     (viewModel, parent) => new SectionHeaderView<SelectableContact>(viewModel, Activity, parent),
                     (viewModel, parent) => new DeviceSelectableContactView(viewModel, Activity, parent),
                     null,
                     null,
                     x => x.GroupTitle
                 ));

            ContactList.Events().ItemClick
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(args =>
                {
                    var selectableContact = ContactListAdapter[args.Position];
                    // Skips positions for which the adapter returns no contact, so a tap there
                    // changes nothing.
                    if (selectableContact == null)
                        return;

                    // Selection is flipped in place on the contact view model, with no command
                    // call, so the state is kept on the items in GroupedContacts.
                    selectableContact.IsSelected = !selectableContact.IsSelected;
                })
                .DisposeWith(ControlBindings);

            // WhenAnyObservable yields each result of LoadContactsCommand; a false result means
            // the load failed, and the user is shown a network error alert.
            this
                .WhenAnyObservable(vc => vc.ViewModel.LoadContactsCommand)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(async success =>
                {
                    if (!success)
                    {
                        await ModalAlertDialog.ShowModalAlertViewAsync(Activity, Strings.Alert_SaveFailed, Strings.AlertMessage_NetworkErrorCheckConnection, Strings.Common_Ok);
                    }
                })
                .DisposeWith(ControlBindings);

            this
                .WhenAnyObservable(vc => vc.ViewModel.AddCommand)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ =>
                {
                    // Hands a new empty contact, a flag to come back to the site, and the project
                    // and site ids to EditContact under string keys, before switching to it.
                    SavePassingObject("currentContact", new Contact());
                    SavePassingObject("navigateBackToSite", true);
                    SavePassingObject("projectId", ViewModel.ProjectId);
                    SavePassingObject("siteId", ViewModel.SiteId);
                    SwitchToFragment(new EditContact());
                })
                .DisposeWith(ControlBindings);

            this
                .WhenAnyObservable(vc => vc.ViewModel.NavigateBackCommand)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ =>
                {
                    // Pops this fragment off the back stack when the view model asks to go back.
                    FragmentManager.PopBackStack();
                })
                .DisposeWith(ControlBindings);
            #region Loading Bindings

            this
                .WhenAnyValue(vc => vc.ViewModel.IsLoading)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(isLoading =>
               {
                   // Gone rather than Invisible, so the progress bar takes no layout space while
                   // idle.
                   ProgressBar.Visibility = isLoading ? ViewStates.Visible : ViewStates.Gone;
               })
               .DisposeWith(ControlBindings);

            #endregion

            #region Search Bindings

            // The view model's DisplaySearchBar, toggled from the Search menu item, sets whether
            // the search group is shown.
            this
                .WhenAnyValue(x => x.ViewModel.DisplaySearchBar)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(displaySearchBar =>
                {
                    SearchGroup.Visibility = displaySearchBar ? ViewStates.Visible : ViewStates.Gone;
                })
                .DisposeWith(ControlBindings);

            // Two-way binding, so typing updates SearchBarFilter and clearing the filter in the
            // view model empties the box.
            this
                .Bind(ViewModel, vm => vm.SearchBarFilter, c => c.SearchBox.Text)
                .DisposeWith(ControlBindings);

            // Reacts only to the keyboard's Search action, and only dismisses the keyboard;
            // filtering already follows the text binding.
            Observable.FromEventPattern<EventHandler<TextView.EditorActionEventArgs>, TextView.EditorActionEventArgs>(
                         x => SearchBox.EditorAction += x,
                         x => SearchBox.EditorAction -= x)
                     .ObserveOn(RxApp.MainThreadScheduler)
                     .Where(a => a.EventArgs.ActionId == Android.Views.InputMethods.ImeAction.Search)
                     .Subscribe(_ =>
                     {
                         Utilities.DismissKeyboard(Activity);
                     })
                     .DisposeWith(ControlBindings);

            // Touch can fire more than once per tap (down, up and so on). ExecuteIfCan runs
            // ClearSearchCommand only when it can execute.
            Observable.FromEventPattern<View.TouchEventArgs>(
                       x => SearchClear.Touch += x,
                       x => SearchClear.Touch -= x)
                   .ObserveOn(RxApp.MainThreadScheduler)
                   .Subscribe(_ =>
                   {
                       ViewModel.ClearSearchCommand.ExecuteIfCan();
                   })
                   .DisposeWith(ControlBindings);
            #endregion
        }

    }
}
