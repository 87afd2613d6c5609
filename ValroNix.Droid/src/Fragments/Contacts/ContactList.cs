/*
 * Shows a grouped, fast-scrolling contact list with a search box, a loading indicator and an add
 * action, all driven by a ContactList view model created in the constructor. Contacts load the
 * first time the fragment becomes visible to the user, unless the view model is already
 * initialized. BindControls reads the views that SetupUserInterface looks up, so it must run after
 * it. Every binding and subscription is added to ControlBindings.Value so they are all disposed
 * together. Tapping a row or the add action stores a contact under "currentContact" and switches
 * to EditContact, while a long press asks for confirmation before running that contact's delete
 * command.
 */
using System;
using Android.Widget;
using Android.Views;
using ValroNix.MobileCore.ViewModels.Contacts;
using EightBot.BigBang.Droid.Fragments;
using ReactiveUI;
using System.Reactive.Linq;
using Akavache;
using ValroNix.MobileCore.Values;
using EightBot.BigBang.Droid.Views;
using Splat;
using EightBot.Droid.FloatLabeledEditText;
using System.Linq.Expressions;
using ValroNix.Droid.AdapterViews.Contacts;
using EightBot.BigBang.Droid.Adapters;
using EightBot.BigBang.Droid.Extensions;
using EightBot.BigBang.Extensions;
using EightBot.BigBang.Droid.Enums;

namespace ValroNix.Droid.Fragments.Contacts
{
	public class ContactList : SupportFragmentBase<ValroNix.MobileCore.ViewModels.Contacts.ContactList>
	{
		private ListView contactList;
		private EditText searchBox;
		private ImageView searchBoxClear;
		private ProgressBar loading;

		/// <summary>
		/// Kept as a field because the click and long-click handlers look up the contact by list
		/// position through this adapter.
		/// </summary>
		private GroupedReactiveListAdapter<GroupedContact, GroupedContact, Contact> contactListAdapter;

		public ContactList()
			: base()
		{
			// Created here so the view model exists before the UserVisibleHint setter or the
			// bindings read it.
			ViewModel = new ValroNix.MobileCore.ViewModels.Contacts.ContactList();
		}

		public override void OnResume()
		{
			base.OnResume();

			Activity.ActionBar.SetDisplayHomeAsUpEnabled(true);
			// Without this, OnCreateOptionsMenu is not called and the add action never appears.
			HasOptionsMenu = true;
		}

		public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
		{
			var rootView = inflater.Inflate(Resource.Layout.ContactList, null);

			base.OnCreateView(inflater, container, savedInstanceState);
			return rootView;
		}

		public override void OnCreateOptionsMenu(Android.Views.IMenu menu, Android.Views.MenuInflater inflater)
		{
			Activity.MenuInflater.Inflate(Resource.Menu.contactlist, menu);
			base.OnCreateOptionsMenu(menu, inflater);
		}

		public override bool OnOptionsItemSelected(Android.Views.IMenuItem item)
		{
			switch (item.ItemId)
			{
				case Resource.Id.action_addContact:
					// Uses the same key as a row tap, but with a new empty Contact instead of an
					// existing one.
					SavePassingObject("currentContact", new Contact());
					SwitchToFragment(new EditContact(), null);
					return true;

				default:
					return base.OnOptionsItemSelected(item);
			}
		}

		public override bool UserVisibleHint
		{
			get
			{
				return base.UserVisibleHint;
			}
			set
			{
				base.UserVisibleHint = value;
				// Runs the load only when the fragment becomes visible and the view model is not
				// yet initialized, so later visibility changes do not reload.
				if (value && ViewModel.IsInitialized == false)
				{
					ViewModel.LoadContactsCommand.Execute(null);
				}
			}
		}

		protected override void SetupUserInterface(Android.Views.View view)
		{
			contactList = view.FindViewById<ListView>(Resource.Id.ContactList_List);
			contactList.FastScrollEnabled = true;

			searchBox = view.FindViewById<FloatLabeledEditText>(Resource.Id.ContactList_SearchBoxContainer);
			searchBoxClear = view.FindViewById<ImageView>(Resource.Id.ContactList_SearchBoxClear);

			loading = view.FindViewById<ProgressBar>(Resource.Id.ContactList_Loading);
		}

		protected override void BindControls()
		{
			SetOpenDrawerToggle(true);

			this.OneWayBind(ViewModel, vm => vm.Title, c => c.Activity.ActionBar.Title)
				.DisposeWith(ControlBindings.Value);

			//Hookup list
			contactList
			.Bind(contactListAdapter = new GroupedReactiveListAdapter<GroupedContact, GroupedContact, Contact>(
				this.ViewModel.GroupedContacts, 
				x => x, 
				x => x.Contacts, 
				(viewModel, parent) => (LayoutViewHost)new ContactHeaderView(viewModel, Activity, parent), 
				(viewModel, parent) => new ContactView(viewModel, Activity, parent),
				null,
				null,
				x => x.Title))
			.DisposeWith(ControlBindings.Value);

			// Two-way binding: typing updates SearchBarFilter, and setting the text from code, as
			// the clear button does, also updates the filter.
			this.Bind(ViewModel, vm => vm.SearchBarFilter, c => c.searchBox.Text)
				.DisposeWith(ControlBindings.Value);
				
			//refresh handling
			this
			.WhenAnyValue(x => x.ViewModel.IsLoading)
			.ObserveOn(RxApp.MainThreadScheduler)
			.Subscribe((isLoading) =>
			{
				// The search box is disabled while loading so the filter cannot change mid-load.
				loading.Visibility = isLoading ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone;
				searchBox.Enabled = !isLoading;
			})
			.DisposeWith(ControlBindings.Value);

			contactList
			.Events()
			.ItemClick
			.ObserveOn(RxApp.MainThreadScheduler)
			.Subscribe((AdapterView.ItemClickEventArgs args) =>
			{
				// If the adapter yields no contact for this position, the tap is ignored.
				var _contact = contactListAdapter[args.Position];
			if (_contact is null)
			{ return; }

			SavePassingObject("currentContact", _contact);
			SwitchToFragment(new EditContact(), null);
		})
			.DisposeWith(ControlBindings.Value);

		searchBoxClear
			.Events()
			.Click
			.ObserveOn(RxApp.MainThreadScheduler)
			.Subscribe((args) =>
			{
				if (searchBox != null)
				{
					// Setting the text to empty also resets SearchBarFilter through the two-way
					// binding.
					searchBox.Text = string.Empty;
				}
			})
			.DisposeWith(ControlBindings.Value);

		contactList
			.Events()
			.ItemLongClick
			.ObserveOn(RxApp.MainThreadScheduler)
			.Subscribe(async (AdapterView.ItemLongClickEventArgs args) =>
			{
				// If the adapter yields no contact for this position, no prompt is shown.
				var _contact = contactListAdapter[args.Position];
			if (_contact is null)
			{ return; }

			var result = await ModalAlertDialog.ShowModalAlertViewAsync(Activity, Strings.ContactList_RemovePromptTitle, Strings.ContactList_RemovePromptMessage, Strings.Common_Ok, null, Strings.Common_Cancel, Colors.Orange.ToNative());
			// Only a Button2 result deletes the contact; any other result leaves it unchanged.
			if (result == SelectedModalAlertViewButton.Button2)
			{
				_contact.DeleteContactCommand.Execute(null);
			}
			})
			.DisposeWith(ControlBindings.Value);
		}
	}
}
