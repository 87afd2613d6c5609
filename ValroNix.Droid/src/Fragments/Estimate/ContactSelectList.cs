/*
 * Displays a selectable list of contacts for one estimate or several, where the user toggles
 * contacts, enters a custom email, imports a contact and sees a loading indicator. Each
 * constructor builds the view model and also stores its parameters in an arguments bundle. When
 * Android recreates the fragment through the parameterless constructor, OnCreate rebuilds the view
 * model from that bundle. SetupUserInterface looks up the controls that BindControls then wires to
 * the view model, so it must run first. Every binding is disposed through ControlBindings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.View;
using Android.Views;
using Android.Widget;

using EightBot.BigBang.Droid;
using EightBot.BigBang.Droid.Extensions;
using EightBot.BigBang.Droid.Fragments;
using EightBot.BigBang.Extensions;
using EightBot.BigBang;

using ValroNix.Droid.AdapterViews.Estimates;
using ValroNix.MobileCore.Enums;
using ValroNix.MobileCore.ViewModels.Estimates;

using ReactiveUI;

using ViewModels = ValroNix.MobileCore.ViewModels;

namespace ValroNix.Droid.Fragments.Estimate
{
	public class ContactSelectList : SupportFragmentBase<ViewModels.Estimates.ContactSelectList>
	{
		#region Control Declarations
		RelativeLayout selectableContacts_CustomContactContainer;
		
		ListView contactList;
		ReactiveListAdapter<SelectableContact> contactListAdapter;
		EditText selectableContacts_CustomContact;
		Button selectableContacts_CustomContactAdd;
		ProgressBar loading;
		#endregion
		
		/// <summary>
		/// _userVisibleHint backs the overridden property. _alwaysRefresh adds a reload whenever
		/// the fragment becomes visible. _displayMenu decides whether the options menu is inflated.
		/// </summary>
		private bool _userVisibleHint, _alwaysRefresh, _displayMenu;
		ViewPager parentViewPager;

		/// <summary>
		/// Builds the view model for a single estimate. Unlike the multi-estimate constructor,
		/// emailRequired is the fifth parameter here rather than the third, so positional callers
		/// must watch the order.
		/// </summary>
		public ContactSelectList(int estimateId, ContactType contactType, bool alwaysRefresh = false, bool displayMenu = true, bool emailRequired = false, bool showContactType = false)
		{
			this.ViewModel = new ViewModels.Estimates.ContactSelectList(estimateId, contactType, emailRequired, showContactType);
			// The single id is stored as a one-element array with multiple set to false, so
			// RestoreFromArguments later reads it back as ids[0].
			this.Arguments = CreateArguments(new[] { estimateId }, false, contactType, alwaysRefresh, displayMenu, emailRequired, showContactType);
			this._alwaysRefresh = alwaysRefresh;
			this._displayMenu = displayMenu;
		}

        public ContactSelectList(IEnumerable<int> estimateIds, ContactType contactType, bool emailRequired = false, bool alwaysRefresh = false, bool displayMenu = true)
        {
            // The multi-estimate path always passes false for showContactType, and the bundle
            // records the same value.
            this.ViewModel = new ViewModels.Estimates.ContactSelectList(estimateIds, contactType, emailRequired, false);
            this.Arguments = CreateArguments(estimateIds.ToArray(), true, contactType, alwaysRefresh, displayMenu, emailRequired, false);
            this._alwaysRefresh = alwaysRefresh;
            this._displayMenu = displayMenu;
        }

		/// <summary>
		/// A parameterless constructor lets Android recreate the fragment; it sets no view model or
		/// flags itself, OnCreate restores them from the arguments.
		/// </summary>
		public ContactSelectList()
			: base()
		{
		}

		/// <summary>
		/// The keys written here must match the ones RestoreFromArguments reads. The contact type
		/// is stored as its integer value and cast back on restore.
		/// </summary>
		private static Bundle CreateArguments(int[] estimateIds, bool multiple, ContactType contactType, bool alwaysRefresh, bool displayMenu, bool emailRequired, bool showContactType)
		{
			var args = new Bundle();
			args.PutIntArray("estimateIds", estimateIds);
			args.PutBoolean("multiple", multiple);
			args.PutInt("contactType", (int)contactType);
			args.PutBoolean("alwaysRefresh", alwaysRefresh);
			args.PutBoolean("displayMenu", displayMenu);
			args.PutBoolean("emailRequired", emailRequired);
			args.PutBoolean("showContactType", showContactType);
			return args;
		}

		private void RestoreFromArguments(Bundle args)
		{
			int[] ids = args.GetIntArray("estimateIds");
			var contactType = (ContactType)args.GetInt("contactType");
			bool emailRequired = args.GetBoolean("emailRequired");
			// The multiple flag chooses the view model constructor. For example, estimateIds [42]
			// with multiple false uses the single-estimate constructor with 42 and the stored
			// showContactType. With multiple true, the whole array is passed and showContactType
			// is forced to false.
			this.ViewModel = args.GetBoolean("multiple")
				? new ViewModels.Estimates.ContactSelectList(ids, contactType, emailRequired, false)
				: new ViewModels.Estimates.ContactSelectList(ids[0], contactType, emailRequired, args.GetBoolean("showContactType"));
			this._alwaysRefresh = args.GetBoolean("alwaysRefresh");
			this._displayMenu = args.GetBoolean("displayMenu");
		}

		public override void OnCreate(Bundle savedInstanceState)
		{
			// ViewModel is null only after recreation through the parameterless constructor, so a
			// fragment built with parameters ignores its bundle. The restore happens before
			// base.OnCreate so the view model is in place when the base class runs.
			if (this.ViewModel == null && this.Arguments != null)
				RestoreFromArguments(this.Arguments);
			base.OnCreate(savedInstanceState);
		}

		public override void OnResume()
		{
			base.OnResume();
            // Contacts reload on every resume, whatever _alwaysRefresh holds.
            this.ViewModel.LoadEstimateContactsCommand.Execute(null);
		}

		public override bool UserVisibleHint
		{
			get
			{
				return _userVisibleHint;
			}
			set
			{
				_userVisibleHint = value;
			    // Becoming visible triggers a reload only when the fragment is resumed and
			    // _alwaysRefresh is set. A fragment that is not yet resumed loads in OnResume
			    // instead.
			    if (value && this.IsResumed && _alwaysRefresh)
			        this.ViewModel.LoadEstimateContactsCommand.Execute(null);
			}
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			View view = inflater.Inflate(Resource.Layout.EstimateContactSelectList, null);
			base.OnCreateView(inflater, container, savedInstanceState);
			Activity.ActionBar.SetDisplayHomeAsUpEnabled(true);
			// Setting HasOptionsMenu is what makes OnCreateOptionsMenu and OnOptionsItemSelected
			// get called for this fragment.
			this.HasOptionsMenu = true;

			return view;
		}

        protected override void SetupUserInterface(View view)
        {
            this.contactList = view.FindViewById<ListView>(Resource.Id.selectableContacts_ContactList);
            this.contactList.FastScrollEnabled = true;

            this.selectableContacts_CustomContactContainer = view.FindViewById<RelativeLayout>(Resource.Id.selectableContacts_CustomContactContainer);

            this.selectableContacts_CustomContact = view.FindViewById<EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText>(Resource.Id.selectableContacts_CustomContact);

            this.selectableContacts_CustomContactAdd = view.FindViewById<Button>(Resource.Id.selectableContacts_CustomContactAdd);

            this.loading = view.FindViewById<ProgressBar>(Resource.Id.loading);

            // This requires a parent fragment whose view holds the pager. The import subscription
            // in BindControls uses the pager to jump back to the first page.
            this.parentViewPager = this.ParentFragment.View.FindViewById<ViewPager>(Resource.Id.ContactRegionsViewPager);
        }

		public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
		{
			// When _displayMenu is false, nothing is inflated, but the base method still runs.
			if (_displayMenu)
			{
				Activity.MenuInflater.Inflate(Resource.Menu.searcheditsave, menu);
			}
            base.OnCreateOptionsMenu(menu, inflater);
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			switch (item.ItemId)
			{
				// Import is the only menu item handled here; every other item falls through to the
				// base class.
				case Resource.Id.actionImport:
                    this.ViewModel.ImportContactCommand.Execute(null);
					return true;
				default:
					return base.OnOptionsItemSelected(item);
			}
		}

        protected override void BindControls()
        {
            // The adapter is kept in a field so the click handler can map a clicked position back
            // to its SelectableContact.
            this.contactList.Bind(this.contactListAdapter = new ReactiveListAdapter<SelectableContact>(
                this.ViewModel.DisplayContacts, (viewModel,parent) => new SelectableContactView(viewModel, this.Activity, parent))).DisposeWith(ControlBindings.Value);

            this.Bind(ViewModel, vm => vm.EmailToAdd, c => c.selectableContacts_CustomContact.Text).DisposeWith(ControlBindings.Value);
            this.BindCommand(ViewModel, vm => vm.AddContactCommand, c => c.selectableContacts_CustomContactAdd).DisposeWith(ControlBindings.Value);

            this.contactList.Events().ItemClick
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(itm =>
                {
                    // Each click flips IsSelected on the item at that position, so a second click
                    // on the same row deselects it.
                    SelectableContact item = this.contactListAdapter[itm.Position];
                    item.IsSelected = !item.IsSelected;
                }).DisposeWith(ControlBindings.Value);

            // Return to the first page when a contact is imported
            this.WhenAnyObservable(x => x.ViewModel.ImportContactCommand)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ => this.parentViewPager.CurrentItem = 0).DisposeWith(ControlBindings.Value);

            // Configure the custom contact toggle
            this.WhenAnyValue(x => x.ViewModel.SelectedContactType)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(contactType => 
                    this.selectableContacts_CustomContactContainer.Visibility = (contactType == ContactType.Custom) ? ViewStates.Visible : ViewStates.Gone).DisposeWith(ControlBindings.Value);
            // Configure the loading indicator
            this.WhenAnyValue(x => x.ViewModel.IsLoading)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(isLoading => 
                    this.loading.Visibility = isLoading ? ViewStates.Visible : ViewStates.Gone).DisposeWith(ControlBindings.Value);
        }
	}
}
