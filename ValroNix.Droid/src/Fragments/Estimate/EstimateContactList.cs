/*
 * Shows one estimate's contacts as a list fragment, backed by a view model built from an estimate
 * id. After the layout is inflated, SetupUserInterface looks up the widgets and BindControls wires
 * them to the view model, adding each subscription to ControlBindings. The add menu item executes
 * the add command, and BindControls reacts to that execution by opening an edit fragment for a new
 * contact. Tapping a row opens the edit fragment for that contact, and long-pressing a row shows a
 * prompt before deleting it. Contacts reload each time the fragment becomes visible to the user.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using EightBot.BigBang.Droid.Extensions;
using EightBot.BigBang.Droid.Fragments;
using ValroNix.MobileCore.ViewModels.Estimates;
using ReactiveUI;
using ValroNix.Droid.AdapterViews.Estimates;
using ValroNix.MobileCore.Values;
using EightBot.BigBang.Droid.Enums;
using EightBot.BigBang.Droid.Views;
using Splat;
using S = ValroNix.MobileCore.Values.Strings;
using Android.Widget;
using EightBot.BigBang.Extensions;

namespace ValroNix.Droid.Fragments.Estimate
{
	public class EstimateContactList : SupportFragmentBase<MobileCore.ViewModels.Estimates.EstimateContactList> 
	{
		ListView contactList;
		ReactiveListAdapter<EstimateContact> contactListAdapter;
		ProgressBar loading;
		TextView noItemMessage;

	    #region Constructors / Destructors

		/// <summary>
		/// Builds the view model for the given estimate id, while the parameterless constructor
		/// leaves ViewModel unset.
		/// </summary>
		public EstimateContactList(int estimateId)
		{
			ViewModel = new MobileCore.ViewModels.Estimates.EstimateContactList(estimateId);
		}

		public EstimateContactList() { /* Empty Constructor For Android Activity State Loss */ }

	    #endregion

		#region Lifecycle Events


		public override void OnResume()
		{
			base.OnResume();

			Activity.ActionBar.SetDisplayHomeAsUpEnabled(true);

			// Turning on the options menu makes the host call OnCreateOptionsMenu, which inflates
			// the add-item menu.
			HasOptionsMenu = true;
		}

		#endregion

		public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
		{
			Activity.MenuInflater.Inflate(Resource.Menu.AddItemMenu, menu);

			base.OnCreateOptionsMenu(menu, inflater);
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			switch (item.ItemId)
			{
				case Resource.Id.menu_add:
					{
						// This handler only executes the command, and the subscription in
						// BindControls to AddEstimateContactCommand performs the navigation.
						ViewModel.AddEstimateContactCommand.Execute(null);
						return true;
					}
			}

			return base.OnOptionsItemSelected(item);
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => 
			inflater.Inflate(Resource.Layout.EstimateContactList, container, false);

		public override bool UserVisibleHint
		{
			get { return base.UserVisibleHint; }
			set
			{
				base.UserVisibleHint = value;

				// Reloads on every change to visible, so the list is fetched again each time the
				// fragment is shown, not just once.
				if (value == true)
				{
					ViewModel.LoadEstimateContactsCommand.Execute(null);
				}
			}
		}

		protected override void SetupUserInterface(View view)
		{
			contactList = view.FindViewById<ListView>(Resource.Id.contact_list);
			loading = view.FindViewById<ProgressBar>(Resource.Id.loading); 
			noItemMessage = view.FindViewById<TextView>(Resource.Id.no_items_message);

			// Adds a blank line after every period in the message, so "A. B." becomes "A.\n\n
			// B.\n\n".
			noItemMessage.Text = S.EstimateContactList_NoContactsFound.Replace(".", ".\n\n");
		}

		protected override void BindControls()
		{
			this.OneWayBind(ViewModel, vm => vm.Title, (EstimateContactList c) => c.Activity.ActionBar.Title)
				.DisposeWith(ControlBindings);

			contactList.Bind(contactListAdapter = new ReactiveListAdapter<EstimateContact>(
				reactiveList: ViewModel.AllContacts,
				viewFactory: (viewModel, parent) => new ContactView(viewModel, Activity, parent))).DisposeWith(ControlBindings);

			// The second argument passed to EditEstimateContact is true only when the estimate has
			// no contacts yet.
			this.WhenAnyObservable(x => x.ViewModel.AddEstimateContactCommand)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(_ => SwitchToFragment(new EditEstimateContact(ViewModel.EstimateId, !ViewModel.AllContacts.Any())))
				.DisposeWith(ControlBindings);

			// Runs after every change to the collection and hides the empty message as soon as at
			// least one contact exists.
			this.WhenAnyObservable(x => x.ViewModel.AllContacts.Changed)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(estimateId => noItemMessage.Visibility = ViewModel.AllContacts.Any() ? ViewStates.Gone : ViewStates.Visible)
				.DisposeWith(ControlBindings);

			contactList.Events()
				.ItemClick
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(e =>
				{
					// The clicked row's position is used as an index directly into AllContacts,
					// the same list that feeds the adapter.
					var contact = ViewModel.AllContacts.ElementAt(e.Position);

					SwitchToFragment(
						new EditEstimateContact(contact, false)
					);
				})
				.DisposeWith(ControlBindings);

			// Setup item long click
			this.contactList.Events()
				.ItemLongClick
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(async args =>
				{
					var estimateContact = this.contactListAdapter[args.Position];

					if (estimateContact != null)
					{
						SelectedModalAlertViewButton result = await ModalAlertDialog.ShowModalAlertViewAsync(
							context: this.Activity,
							title: S.ContactList_RemovePromptTitle,
							promptText: S.ContactList_RemovePromptMessage,
							neutralButtonText: S.Common_Ok,
							positiveButtonText: null,
							negativeButtonText: S.Common_Cancel,
							titleColor: Colors.Orange.ToNative()
						);

						// Deletion runs only for a Positive result, and any other result leaves
						// the contact unchanged.
						if (result == SelectedModalAlertViewButton.Positive)
						{
							estimateContact.DeleteEstimateContactCommand.Execute(null);
						}
					}
				}).DisposeWith(ControlBindings);

			// Shows the progress bar while IsLoading is true and removes it from the layout when
			// it is false.
			this.WhenAnyValue(x => x.ViewModel.IsLoading)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(isLoading => loading.Visibility = isLoading ? ViewStates.Visible : ViewStates.Gone)
				.DisposeWith(ControlBindings);
		}	
	}
	
}
