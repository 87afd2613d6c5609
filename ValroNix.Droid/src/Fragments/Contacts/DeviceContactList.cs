/*
 * Shows the device's address-book contacts in a selectable list and lets the user import the
 * chosen ones through a view model that this fragment also serves as the contact loader. Each time
 * the fragment becomes visible, the view model's load command runs. That load can call back into
 * GetDeviceContacts, which checks permissions, reads the address book off the UI thread and
 * returns contacts sorted by last name. BindControls uses the views that SetupUserInterface finds.
 * Its bindings drive the title, the progress bar, the enabled state of the import menu item and
 * the list selection. When an import result arrives, the parent pager moves to its first page,
 * guarded by IsNavigating, which OnResume clears.
 */
namespace ValroNix.Droid.Fragments.Contacts
{
	using System.Collections.Generic;
	using System.Linq;
	using System.Reactive;
	using System.Reactive.Linq;
	using System.Threading;
	using System.Threading.Tasks;
	using Android.App;
	using Android.Content;
	using Android.Database;
	using Android.OS;
	using Android.Provider;
	using Android.Support.V4.View;
	using Android.Views;
	using Android.Widget;
	using EightBot.BigBang.Droid.Enums;
	using EightBot.BigBang.Droid.Extensions;
	using EightBot.BigBang.Droid.Fragments;
	using EightBot.BigBang.Droid.Views;
	using EightBot.BigBang.Extensions;
	using ValroNix.Droid.AdapterViews.Contacts;
	using ValroNix.MobileCore.ViewModels.Contacts;
	using Plugin.Permissions;
	using Plugin.Permissions.Abstractions;
	using ReactiveUI;
	using Xamarin.Contacts;
	using ValroNix.MobileCore.Values;
using System;


	/// <summary>
	/// Contact fragment.
	/// </summary>
	public class DeviceContactList : SupportFragmentBase<DeviceContactSelectList>, IDeviceContactLoader
	{
		/// <summary>
		/// The contact list.
		/// </summary>
		private ListView contactList;

		/// <summary>
		/// The loading.
		/// </summary>
		private ProgressBar loading;

		/// <summary>
		/// The contact list adapter.
		/// </summary>
		private ReactiveListAdapter<SelectableContact> contactListAdapter;

		/// <summary>
		/// The parent view pager.
		/// </summary>
		private ViewPager parentViewPager;

		/// <summary>
		/// The import contact menu item.
		/// </summary>
		private IMenuItem importContact;

		/// <summary>
		/// Initializes a new instance of the <see cref="ValroNix.Droid.Fragments.Contacts.DeviceContactList"/> class.
		/// </summary>
		public DeviceContactList()
		{
			// Passing the fragment as the loader lets the view model fetch contacts through this
			// class's GetDeviceContacts methods.
			this.ViewModel = new DeviceContactSelectList(this);
		}

		/// <summary>
		/// Raises the resume event.
		/// </summary>
		public override void OnResume()
		{
			base.OnResume();
			this.Activity.ActionBar.SetDisplayHomeAsUpEnabled(true);
			this.HasOptionsMenu = true;
			// Clearing the flag re-arms the one-shot pager jump in BindControls, so after
			// returning here a later import can switch pages again.
			this.ViewModel.IsNavigating = false;
		}

		/// <summary>
		/// Raises the create view event.
		/// </summary>
		/// <returns>The create view.</returns>
		/// <param name="inflater">Inflater.</param>
		/// <param name="container">Container.</param>
		/// <param name="savedInstanceState">Saved instance state.</param>
		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = inflater.Inflate(Resource.Layout.FragmentDeviceContactSelect, null);
			// The base result is discarded; only the inflated layout is returned, and
			// SetupUserInterface later looks up views inside it.
			base.OnCreateView(inflater, container, savedInstanceState);
			this.Activity.ActionBar.SetDisplayHomeAsUpEnabled(true);
			this.HasOptionsMenu = true;
			return view;
		}

		/// <summary>
		/// Gets or sets a value indicating whether the fragment has focus.
		/// </summary>
		/// <value><c>true</c> if user visible hint; otherwise, <c>false</c>.</value>
		public override bool UserVisibleHint
		{
			get
			{
				return base.UserVisibleHint;
			}

			set
			{
				base.UserVisibleHint = value;
				// Loading is tied to becoming visible rather than to creation, so each reveal
				// re-executes the load command, for example each swipe back to this page.
				if (value)
				{
					this.ViewModel.LoadDeviceContactsCommand.Execute(null);
				}
			}
		}

		/// <summary>
		/// Raises the create options menu event.
		/// </summary>
		/// <param name="menu">Menu.</param>
		/// <param name="inflater">Inflater.</param>
		public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
		{
			this.Activity.MenuInflater.Inflate(Resource.Menu.menu_contact_select, menu);
			// Kept so that BindControls can enable or disable the item; it stays null until the
			// menu has been created.
			this.importContact = menu.FindItem(Resource.Id.importContact);
			base.OnCreateOptionsMenu(menu, inflater);
		}

		/// <summary>
		/// Raises the options item selected event.
		/// </summary>
		/// <returns><c>true</c>, Item has been handled<c>false</c> Item has not been handled.</returns>
		/// <param name="item">Menu Item.</param>
		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			switch (item.ItemId)
			{
				case Resource.Id.importContact:
					// Returning true marks the item as consumed, so the base class does not
					// process it again.
					this.ViewModel.ImportDeviceContactCommand.Execute(null);
					return true;
				default:
					return base.OnOptionsItemSelected(item);
			}
		}

		/// <summary>
		/// Setups the user interface.
		/// </summary>
		/// <param name="view">View.</param>
		protected override void SetupUserInterface(View view)
		{
			this.contactList = view.FindViewById<ListView>(Resource.Id.listView);
			this.contactList.FastScrollEnabled = true;
			this.loading = view.FindViewById<ProgressBar>(Resource.Id.loading);
			// This requires a parent fragment whose view holds the pager, because the lookup goes
			// through ParentFragment.View.
			this.parentViewPager = ParentFragment.View.FindViewById<ViewPager>(Resource.Id.pager);
		}

		/// <summary>
		/// Binds the controls.
		/// </summary>
		protected override void BindControls()
		{
			this.SetOpenDrawerToggle(true);

			this.OneWayBind(this.ViewModel, vm => vm.Title, x => x.Activity.ActionBar.Title)
				.DisposeWith(this.ControlBindings.Value);

			// The item is disabled while the import runs so that it cannot be tapped again
			// mid-import. Values arriving before the menu exists are dropped by the filter, not
			// replayed.
			this.WhenAnyObservable(x => x.ViewModel.ImportDeviceContactCommand.IsExecuting)
				.Where(x => this.importContact != null)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(isExecuting =>
			{
				this.importContact.SetEnabled(!isExecuting);
			}).DisposeWith(this.ControlBindings.Value);

			this.contactList.Bind(this.contactListAdapter = new ReactiveListAdapter<SelectableContact>(this.ViewModel.DisplayContacts, (viewModel, parent) => new DeviceSelectableContactView(viewModel, this.Activity, parent))).DisposeWith(this.ControlBindings.Value);

			this.contactList.Events().ItemClick
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(itm =>
				{
					// The click position indexes the adapter, which mirrors DisplayContacts, so
					// each tap flips that row's selection.
					var c = this.contactListAdapter[itm.Position];
					c.IsSelected = !c.IsSelected;
				}).DisposeWith(this.ControlBindings.Value);

			this.WhenAnyValue(x => x.ViewModel.IsLoading)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(isLoading =>
				{
					this.loading.Visibility = isLoading ? ViewStates.Visible : ViewStates.Gone;
				}).DisposeWith(this.ControlBindings.Value);

			// Fires on each import result. The IsNavigating flag lets only the first result after
			// a resume move the pager to page 0.
			this.WhenAnyObservable(x => x.ViewModel.ImportDeviceContactCommand)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(_ =>
				{
					if (!this.ViewModel.IsNavigating)
					{
						this.ViewModel.IsNavigating = true;
						this.parentViewPager.CurrentItem = 0;
					}
				}).DisposeWith(this.ControlBindings.Value);
		}

		/// <summary>
		/// Check the permission.
		/// </summary>
		/// <returns>The task.</returns>
		private async Task<bool> CheckPermission()
		{
			try
			{
				// Permission is requested only when it is not already granted. When the platform
				// asks for a rationale, the dialog is awaited before the request, and the status
				// is then re-read from the request results.
				var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Contacts);
				if (status != PermissionStatus.Granted)
				{
					if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Contacts))
					{
						await ModalAlertDialog.ShowModalAlertViewAsync(Activity, "Error", "Contacts permission is required", Strings.Common_Ok, null, null);
					}

					var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Contacts);
					status = results[Permission.Contacts];
				}

				return status == PermissionStatus.Granted;
			}
			catch (System.Exception)
			{
			}

			// Reached only when the check or the request throws, so any exception counts as
			// denied.
			return false;
		}

		/// <summary>
		/// Gets the device contacts.
		/// </summary>
		/// <returns>The enumerable device contacts.</returns>
		/// <param name="token">Token.</param>
		public async Task<IEnumerable<SelectableContact>> GetDeviceContacts(CancellationToken token)
		{
			var book = new AddressBook(this.Activity);
			bool permission = await this.CheckPermission();
			// The non-short-circuiting & means the AddressBook request is still awaited when the
			// first check failed. Both must succeed.
			var authorized = permission & await book.RequestPermission();

			if (authorized)
			{
				// Enumeration and mapping run on the thread pool, and ToList forces them to finish
				// there. Contacts lacking a first or last name are dropped, and the rest are
				// ordered by last name.
				var contactList = await Task.Run(() =>
				{
					return book
						.AsEnumerable()
						.Where(c => !string.IsNullOrEmpty(c.FirstName) && !string.IsNullOrEmpty(c.LastName))
						.Select(c =>
						{
							// Only the first address, phone, email and organization are used, and
							// missing ones become empty strings. For example, a contact with two
							// phones gets the first one's number.
							Xamarin.Contacts.Address address = c.Addresses.FirstOrDefault();
							return new SelectableContact
							{
								Contact = new MobileCore.ViewModels.Contacts.Contact
								{
									CellPhone = c.Phones.Any() ? c.Phones.FirstOrDefault().Number : string.Empty,
									FirstName = c.FirstName,
									LastName = c.LastName,
									EmailAddress = c.Emails.Any() ? c.Emails.FirstOrDefault().Address : string.Empty,
									CompanyName = c.Organizations.Any() ? c.Organizations.FirstOrDefault().Name : string.Empty,
									BillingAddress1 = address != null ? address.StreetAddress : string.Empty,
									BillingAddressCity = address != null ? address.City : string.Empty,
									BillingAddressState = address != null ? address.Region : string.Empty,
									BillingAddressZip = address != null ? address.PostalCode : string.Empty
								}
							};
						})
						.OrderBy(sc => sc.Contact.LastName)
						.ToList();
				});

				return contactList;
			}

			// Denied permission yields an empty sequence, never null.
			return Enumerable.Empty<SelectableContact>();
		}

		/// <summary>
		/// Gets the device contacts.
		/// </summary>
		/// <returns>The enumerable device contacts.</returns>
		/// <param name="token">Token.</param>
		public async Task<IEnumerable<SelectableContact>> GetDeviceContactsNative(CancellationToken token)
		{
			var theList = new List<SelectableContact>();

			// The outer query projects only the id column, because it only lists contact ids to
			// drive the per-contact queries.
			var pp = new string[] { Android.Provider.BaseColumns.Id };

			var contactsUri = ContactsContract.Contacts.ContentUri;

			// The placeholders are bound in order, contact id then MIME type, so each data query
			// returns one kind of row for one contact.
			string selection = "contact_id = ? AND mimetype = ?";

			var loader = new CursorLoader(this.Activity, contactsUri, pp, null, null, null);
			// Calling LoadInBackground directly runs the query synchronously on the calling
			// thread.
			var getContactsCursor = (ICursor)loader.LoadInBackground();

			if (getContactsCursor == null)
				return theList;

			while (getContactsCursor.MoveToNext())
			{
				var contactisIdVal = getContactsCursor.GetString(getContactsCursor.GetColumnIndex(ContactsContract.Contacts.InterfaceConsts.Id));


				if (!string.IsNullOrEmpty(contactisIdVal))
				{
					var nameLoader = new CursorLoader(this.Activity, ContactsContract.Data.ContentUri, null, selection,
						new string[] { contactisIdVal, ContactsContract.CommonDataKinds.StructuredName.ContentItemType }, null);
					var nameCursor = (ICursor)nameLoader.LoadInBackground();
					// If a cursor is empty, MoveToFirst leaves no current row, so the later
					// GetString throws and the field keeps its empty default.
					nameCursor.MoveToFirst();

					var phoneNumberLoader = new CursorLoader(this.Activity, ContactsContract.CommonDataKinds.Phone.ContentUri, null, selection,
						new string[] { contactisIdVal, ContactsContract.CommonDataKinds.Phone.ContentItemType }, null);
					var phoneNumberCursor = (ICursor)phoneNumberLoader.LoadInBackground();
					phoneNumberCursor.MoveToFirst();

					var emailLoader = new CursorLoader(this.Activity, ContactsContract.CommonDataKinds.Email.ContentUri, null, selection,
						new string[] { contactisIdVal, ContactsContract.CommonDataKinds.Email.ContentItemType }, null);
					var emailCursor = (ICursor)emailLoader.LoadInBackground();
					emailCursor.MoveToFirst();

					// Unlike the other three queries, this one passes no selection, so its cursor
					// covers postal rows across all contacts.
					var addressLoader = new CursorLoader(this.Activity, ContactsContract.CommonDataKinds.StructuredPostal.ContentUri, null, null, null, null);
					var addressCursor = (ICursor)addressLoader.LoadInBackground();
					addressCursor.MoveToFirst();

					string sName = string.Empty;
					string sLastName = string.Empty;
					string sEmail = string.Empty;
					string sPhoneNumber = string.Empty;

					// Each field is read in its own try block, so one missing column or row does
					// not stop the others from being read.
					try
					{
						sPhoneNumber = phoneNumberCursor.GetString(phoneNumberCursor.GetColumnIndex("data1"));
					}
					catch
					{

					}

					try
					{
						// From the structured-name row, column data2 is read into sName and data3
						// into sLastName.
						sName = nameCursor.GetString(nameCursor.GetColumnIndex("data2"));
					}
					catch
					{

					}

					try
					{
						sLastName = nameCursor.GetString(nameCursor.GetColumnIndex("data3"));
					}
					catch
					{

					}

					try
					{
						sEmail = emailCursor.GetString(emailCursor.GetColumnIndex("data1"));
					}
					catch
					{

					}

					var contact = new SelectableContact();

					// The objects are assigned inside suppression scopes so that their setup
					// raises no change notifications.
					using (contact.SuppressChangeNotifications())
					{
						contact.Contact = new MobileCore.ViewModels.Contacts.Contact();

						using (contact.Contact.SuppressChangeNotifications())
						{

						}

						theList.Add(contact);
					}

					// The four per-contact cursors are closed on each iteration, once the contact
					// has been built.
					nameCursor?.Close();
					phoneNumberCursor?.Close();
					addressCursor?.Close();
					emailCursor?.Close();
				}
			}

			return theList;
		}
	}
}
