/*
 * An Android support fragment that lists contacts in titled sections and lets the user keep
 * exactly one of them selected, working against the shared view model of the same name.
 * SetupUserInterface looks up the views and BindControls wires the adapter and reactive
 * subscriptions, so the lookups must happen first or BindControls would dereference null fields.
 * OnResume enables the options menu and starts a contact load. The Done and Add menu items only
 * execute view model commands, and subscriptions to those commands show alerts, navigate to
 * contact editing or pop the back stack. Every subscription is added to ControlBindings.Value.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;

using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Support.V4.App;

using ReactiveUI;

using EightBot.BigBang;
using EightBot.BigBang.Extensions;
using EightBot.BigBang.Droid.Views;
using EightBot.BigBang.Droid.Extensions;
using EightBot.BigBang.Droid.Adapters;
using EightBot.BigBang.Droid.Enums;
using EightBot.BigBang.Droid.Fragments;

using EightBot.Droid.FloatLabeledEditText;
using EightBot.BigBang.ViewModel;

using ValroNix.Droid.Fragments.Quotes;
using ValroNix.Droid.AdapterViews;
using ValroNix.Droid.AdapterViews.Contacts;

using ValroNix.MobileCore.ViewModels.Contacts;
using ValroNix.MobileCore.Values;

namespace ValroNix.Droid.Fragments.Contacts
{
    public class SingleSelectQuoteContactList : SupportFragmentBase<ValroNix.MobileCore.ViewModels.Contacts.SingleSelectQuoteContactList>
    {
        #region IBD

        IMenuItem DoneButton;
        IMenuItem SearchButton;
        IMenuItem NewButton;

        ProgressBar ProgressBar;
        FrameLayout SearchGroup;
        FloatLabeledEditText SearchBox;
        ImageView SearchClear;


        ListView ContactList;
        GroupedReactiveListAdapter<GroupedViewModelBase<SelectableContact>, GroupedViewModelBase<SelectableContact>, SelectableContact> ContactListAdapter;

        #endregion

        /// <summary>
        /// The quote editing fragment, forwarded to EditContact when a new contact is added; it
        /// stays null when the parameterless constructor is used.
        /// </summary>
        readonly ValroNix.Droid.Fragments.Quotes.AddEditQuote backFragment;

        public SingleSelectQuoteContactList(int? contactId, AddEditQuote backFragment)
        {
            this.backFragment = backFragment;
            this.ViewModel = new ValroNix.MobileCore.ViewModels.Contacts.SingleSelectQuoteContactList(contactId);
        }

        /// <summary>
        /// Creates no view model here and leaves backFragment null.
        /// </summary>
        public SingleSelectQuoteContactList() {}

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Inflated without a root, so no parent layout parameters are applied; this inflated
            // view is what the method returns.
            var view = inflater.Inflate(Resource.Layout.ContactList, null);
            base.OnCreateView(inflater, container, savedInstanceState);
            return view;
        }

        public override void OnResume()
        {
            base.OnResume();

            Activity.ActionBar.SetDisplayHomeAsUpEnabled(true);
            this.HasOptionsMenu = true;

            // Runs on every resume, so coming back from EditContact reloads the list.
            this.ViewModel.LoadContactsCommand.Execute(null);
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            Activity.MenuInflater.Inflate(Resource.Menu.Menu_Contact_List, menu);

            DoneButton   = menu.FindItem(Resource.Id.menu_done);
            SearchButton = menu.FindItem(Resource.Id.menu_item_search);
            NewButton    = menu.FindItem(Resource.Id.menu_item_add);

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
                case Resource.Id.menu_done:      ViewModel.CompleteCommand.Execute(null); return true;
                // The search item is consumed with no action so it never reaches the base handler.
                case Resource.Id.menu_item_search:                                        return true;
                case Resource.Id.menu_item_add:  ViewModel.AddCommand.Execute(null);     return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        protected override void SetupUserInterface(View view)
        {
            this.ProgressBar = view.FindViewById<ProgressBar>(Resource.Id.progressBar);

            this.SearchGroup = view.FindViewById<FrameLayout>(Resource.Id.searchBoxGroup);
            this.SearchBox = view.FindViewById<FloatLabeledEditText>(Resource.Id.searchBox);
            this.SearchClear = view.FindViewById<ImageView>(Resource.Id.searchClearButton);

            this.ContactList = view.FindViewById<ListView>(Resource.Id.contactList);
        }

        protected override void BindControls()
        {
            // Each group acts as its own header view model, rows come from its Items, and the
            // header text is its GroupTitle; item and header callbacks are null because selection
            // is handled by the ItemClick subscription below.
            this.ContactList.Bind(ContactListAdapter = new GroupedReactiveListAdapter<GroupedViewModelBase<SelectableContact>, GroupedViewModelBase<SelectableContact>, SelectableContact>(
                                                     ViewModel.GroupedContacts,
                                                    (x => x),
                                                    (x => x.Items),

                                                    (viewModel, parent) => new SectionHeaderView<SelectableContact>(viewModel, Activity, parent),
                                                    (viewModel, parent) => new DeviceSelectableContactView(viewModel, Activity, parent),

                                                    itemSelected:   null,
                                                    headerSelected: null,
                                                    
                                                    headerField:    x => x.GroupTitle));

            this.ContactList
                .Events()
                .ItemClick
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(args =>
                {
                    var selectedItem = ContactListAdapter[args.Position];

                    // A null lookup is ignored, and tapping the contact that is already selected
                    // changes nothing, so a tap never clears the only selection.
                    if (selectedItem == null || selectedItem.IsSelected)
                        return;
                    
                    // Enforces single selection by clearing IsSelected on every contact in
                    // AllContacts before marking the tapped one; the copy to a list allows
                    // ForEach.
                    this.ViewModel.AllContacts.ToList().ForEach(x => x.IsSelected = false);
                    selectedItem.IsSelected = true;
                })
                .DisposeWith(this.ControlBindings.Value);

            // Observables

            this.WhenAnyObservable(x => x.ViewModel.LoadContactsCommand)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(async success =>
                {
                    // The load command yields a boolean, and the alert appears only when it is
                    // false.
                    if (success)
                        return;

                    await ModalAlertDialog.ShowModalAlertViewAsync(Activity, Strings.Alert_SaveFailed,Strings.AlertMessage_NetworkErrorCheckConnection,  Strings.Common_Ok);
                })
                .DisposeWith(this.ControlBindings.Value);

            this.WhenAnyObservable(x => x.ViewModel.AddCommand)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ => {
                    // Stores the current selection, a flag to return to the quote, and the quote
                    // fragment under these keys for EditContact to read.
                    this.SavePassingObject("selectedContact", this.ViewModel.SelectedContact);
                    this.SavePassingObject("navigateBackToQuote", true);
                    this.SavePassingObject("backFragment", this.backFragment);

                    this.SwitchToFragment(new EditContact());
                })
                .DisposeWith(this.ControlBindings.Value);

            this.WhenAnyObservable(x => x.ViewModel.NavigateBackCommand)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ =>
                {
                    // Returns to the previous fragment on the back stack, normally the one that
                    // opened this list.
                    FragmentManager.PopBackStack();
                })
                .DisposeWith(this.ControlBindings.Value);

            this.WhenAnyValue(x => x.ViewModel.IsLoading)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(isLoading =>
                {
                    // Gone rather than Invisible, so the bar takes no layout space while loading
                    // is false.
                    this.ProgressBar.Visibility = isLoading ? ViewStates.Visible : ViewStates.Gone;
                })
                .DisposeWith(this.ControlBindings.Value);
        }
    }
}
