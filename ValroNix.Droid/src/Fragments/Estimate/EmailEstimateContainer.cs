/*
 * Hosts the screen for choosing who receives an estimate, quote or invoice email, with a tabbed
 * view pager of contact pickers and an email history page. OnResume adds the action bar tabs,
 * OnPause removes them, and page swipes select the matching tab. The Save menu item copies the
 * contacts picked across the pages into the view model and runs its send command. Subscriptions
 * set up in BindControls then react to the view model's commands: a lock prompt, an alert when
 * locking fails, and popping back to an earlier list fragment once sending is done.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using Android.App;
using Android.OS;
using Android.Support.V4.View;
using Android.Util;
using Android.Views;
using Android.Widget;
using EightBot.BigBang.Droid.Extensions;
using EightBot.BigBang.Extensions;
using ValroNix.Droid.Extensions;
using ValroNix.Droid.Fragments.Invoicing;
using ValroNix.Droid.Fragments.Quotes;
using ValroNix.MobileCore.Enums;
using ValroNix.MobileCore.ViewModels.Estimates;
using ValroNix.Models;
using ValroNix.Models.Enums;
using ReactiveUI;
using EightBot.BigBang.Droid.Enums;
using EightBot.BigBang.Droid.Fragments;
using EightBot.BigBang.Droid.Views;
using ValroNix.MobileCore.Values;
using Splat;

namespace ValroNix.Droid.Fragments.Estimate
{
	class EmailEstimateContainer : SupportFragmentBase<MobileCore.ViewModels.Estimates.EmailEstimateContainer>
	{
		ViewPager _contactContainer;
		ProgressBar _loading;
		Toast _toast;

		ContactContainerAdapter _contactAdapter;

		bool _hideBackButton;

	    /// <summary>
	    /// Falls back to 1 when no view model is set yet; the setter writes straight through to the
	    /// view model.
	    /// </summary>
	    public int PagePopCount
	    {
	        get { return ViewModel == null ? 1 : ViewModel.PagePopCount; }
            set { ViewModel.PagePopCount = value; }
        }

	    public EmailEstimateContainer(int estimateId, bool isEstimateLocked)
		{
			ViewModel = new MobileCore.ViewModels.Estimates.EmailEstimateContainer(estimateId, isEstimateLocked);
		}

		public EmailEstimateContainer(int estimateId, EstimateMileRoExportType exportType)
		{
			ViewModel = new MobileCore.ViewModels.Estimates.EmailEstimateContainer(estimateId, exportType);
		}

		/// <summary>
		/// Multi-estimate form; hideBackButton is stored for OnCreateOptionsMenu, where it replaces
		/// the view model title with "Cancel".
		/// </summary>
		public EmailEstimateContainer(IEnumerable<int> estimateIds, int containerId, EmailType type, bool hideBackButton = false)
		{
			_hideBackButton = hideBackButton;
			ViewModel = new MobileCore.ViewModels.Estimates.EmailEstimateContainer(estimateIds, containerId, type);
		}

		public EmailEstimateContainer(int containerId, int estimateId, EmailType type, bool hideBackButton = false)
		{
			_hideBackButton = hideBackButton;
			ViewModel = new MobileCore.ViewModels.Estimates.EmailEstimateContainer(containerId, estimateId, type);
		}

        /// <summary>
        /// Creates no view model here, unlike the other constructors.
        /// </summary>
        public EmailEstimateContainer()
        {

        }

		public override void OnResume()
		{
            base.OnResume();

            // Tabs are added in the same order as the adapter's GetItem positions: estimate
            // contacts, global contacts, custom contacts only when AddEmailEnabled, then history.
            // Both this method and the adapter read the same AddEmailEnabled flag, so the tab
            // count always equals the adapter's Count.
            Activity.ActionBar.SetDisplayHomeAsUpEnabled(true);

			Activity.ActionBar.NavigationMode = ActionBarNavigationMode.Tabs;
			Activity.ActionBar.AddTab(_contactContainer.GetViewPageTab(Activity.ActionBar, Strings.EmailEstimateContainer_EstimateContactsTitle));
			Activity.ActionBar.AddTab(_contactContainer.GetViewPageTab(Activity.ActionBar, Strings.EmailEstimateContainer_GlobalContactsTitle));
			if (ViewModel.AddEmailEnabled)
			{
				Activity.ActionBar.AddTab(_contactContainer.GetViewPageTab(Activity.ActionBar, Strings.EmailEstimateContainer_CustomContactsTitle));
			}
			Activity.ActionBar.AddTab(_contactContainer.GetViewPageTab(Activity.ActionBar, Strings.EmailEstimateContainer_EmailHistoryTitle));

            HasOptionsMenu = true;
        }

		public override void OnPause()
		{
			base.OnPause();

			// Tabs are added again on every resume, so they must be removed here or they would
			// pile up after a pause and resume.
			Activity.ActionBar.RemoveAllTabs();
			Activity.ActionBar.NavigationMode = ActionBarNavigationMode.Standard;
		}

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.email_estimate_contact_container, null);

            base.OnCreateView(inflater, container, savedInstanceState);
            return view;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            inflater.Inflate(Resource.Menu.only_save, menu);

            base.OnCreateOptionsMenu(menu, inflater);

            if (_hideBackButton)
            {
                Activity.ActionBar.Title = "Cancel";
            }
            else
            {
                Activity.ActionBar.Title = ViewModel.Title;
            }
        }

	    public override bool OnOptionsItemSelected(IMenuItem item)
	    {
	        switch (item.ItemId)
	        {
		        // The IsLoading check stops a second send from starting while one is still
		        // running.
		        case Resource.Id.MenuSave:
			        if (!ViewModel.IsLoading)
			        {
				        // Clearing first means pressing Save more than once replaces the
				        // recipients rather than adding duplicates.
				        ViewModel.SelectedContacts.Clear();
				        ViewModel.SelectedContacts.AddRange(_contactAdapter.SelectedContacts());

				        ViewModel.SendEmailCommand.Execute(null);

						// The toast is kept in a field so the navigate-back handler can cancel it
						// after sending finishes.
						_toast = Toast.MakeText(Activity, "Sending...", ToastLength.Long);
						_toast.Show();
					}
			        return true;
			}
		    return base.OnOptionsItemSelected(item);
	    }

        protected override void SetupUserInterface(View view)
		{
			_contactContainer = view.FindViewById<ViewPager>(Resource.Id.EstimateContainer);
			// With a limit of 4 and at most four pages, every page stays alive offscreen, so
			// selections on one tab survive switching to another.
			_contactContainer.OffscreenPageLimit = 4;
			_loading = view.FindViewById<ProgressBar>(Resource.Id.Loading);
		}

		protected override void BindControls()
		{
			this.OneWayBind(ViewModel, vm => vm.Title, c => c.Activity.ActionBar.Title)
				.DisposeWith(ControlBindings.Value);

			// An EstimateId of 0 marks the multi-estimate case, which builds the adapter from
			// EstimateIds, ContainerId and NoteType; otherwise the single-estimate adapter is
			// used. The adapter is kept in a field because Save reads the selections from it.
			_contactContainer.Bind(_contactAdapter = ViewModel.EstimateId == 0 ?
				new ContactContainerAdapter(ViewModel.EstimateIds, ViewModel.AddEmailEnabled, ChildFragmentManager, ViewModel.ContainerId, ViewModel.NoteType) :
				new ContactContainerAdapter(ViewModel.EstimateId, ViewModel.AddEmailEnabled, ChildFragmentManager))
				.DisposeWith(ControlBindings.Value);

			// After an email is sent, the view model can ask whether to lock the estimate. A
			// Secondary answer runs the toggle-lock command; any other answer navigates back
			// without locking.
			this.WhenAnyObservable(x => x.ViewModel.ShouldLockEstimateCommand)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(async _ =>
				{
					var selection = await ModalAlertDialog.ShowModalAlertViewAsync(Activity, "Lock Estimate?", "Should the estimate be locked now that an email has been sent?","Lock Estimate","Do Nothing", null, Colors.Orange.ToNative());

					if (selection == EightBot.BigBang.Droid.Enums.SelectedModalAlertViewButton.Secondary)
					{
						ViewModel.ToggleEstimateLockedCommand.Execute(null);
					}
					else
					{
						ViewModel.NavigateBackCommand.Execute(null);
					}

				})
				.DisposeWith(ControlBindings.Value);

			// The toggle command yields a success flag; only a false result shows the failure
			// alert.
			this.WhenAnyObservable(x => x.ViewModel.ToggleEstimateLockedCommand)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(async success =>
				{
					if (!success)
					{
						await ModalAlertDialog.ShowModalAlertViewAsync(Activity, Strings.Alert_SaveFailed, "Locking the estimate failed to save properly. Check your network connection and try again.", Strings.Common_Ok, null, null, Colors.Orange.ToNative());
					}
				})
			.DisposeWith(ControlBindings.Value);

			// Pops back to the nearest list that is present, chosen by email type. For example, an
			// Invoice email prefers InvoiceList, then EstimateList, then QuoteList; if none of
			// them is in FragmentManager, nothing is popped. Estimate and DCS emails always pop to
			// EstimatesMenu.
			this.WhenAnyObservable(x => x.ViewModel.NavigateBackCommand)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(_ =>
				{
					_toast?.Cancel();

					if (ViewModel.EmailType == EmailType.Quote)
					{
						if (FragmentManager.Fragments.Any(x => x is QuoteList))
						{
							Activity.PopToLastInstanceOf<QuoteList>();
						}
						else if (FragmentManager.Fragments.Any(x => x is InvoiceList))
						{
							Activity.PopToLastInstanceOf<InvoiceList>();
						}
					}
					else if (ViewModel.EmailType == EmailType.Invoice)
					{
						if (FragmentManager.Fragments.Any(x => x is InvoiceList))
						{
							Activity.PopToLastInstanceOf<InvoiceList>();
						}
						else if (FragmentManager.Fragments.Any(x => x is EstimateList))
						{
							Activity.PopToLastInstanceOf<EstimateList>();
						}
						else if (FragmentManager.Fragments.Any(x => x is QuoteList))
						{
							Activity.PopToLastInstanceOf<QuoteList>();
						}
					}
					else if (ViewModel.EmailType == EmailType.Estimate)
					{
						Activity.PopToLastInstanceOf<EstimatesMenu>();
					}
					else if (ViewModel.EmailType == EmailType.DCS)
					{
						Activity.PopToLastInstanceOf<EstimatesMenu>();
					}
				})
				.DisposeWith(ControlBindings.Value);

			// Bind to the ViewModel loading property.
			this.WhenAnyValue(x => x.ViewModel.IsLoading)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(isLoading =>
				{
					_loading.Visibility = isLoading ? ViewStates.Visible : ViewStates.Gone;
				})
				.DisposeWith(ControlBindings.Value);

			// Keeps the action bar tab in step when the user swipes; page positions and tab
			// indexes match because of the order used in OnResume.
			Observable.FromEventPattern<EventHandler<ViewPager.PageSelectedEventArgs>, ViewPager.PageSelectedEventArgs>(
				x => this._contactContainer.PageSelected += x,
				x => this._contactContainer.PageSelected -= x)
				.Subscribe(args =>
				{
					Activity.ActionBar.SelectTab(Activity.ActionBar.GetTabAt(args.EventArgs.Position));
				})
				.DisposeWith(ControlBindings.Value);
		}

		public override void OnDetach()
		{
			// Sets navigation back to Standard here as well as in OnPause, so the action bar is
			// not left in tab mode after the fragment leaves.
			_contactAdapter?.DetatchFragments();

			Activity.ActionBar.NavigationMode = ActionBarNavigationMode.Standard;

			base.OnDetach();
		}

		/// <summary>
		/// Builds all of its page fragments up front and hands back those same instances from
		/// GetItem, so their view models and selections stay reachable by SelectedContacts.
		/// </summary>
		class ContactContainerAdapter : Android.Support.V4.App.FragmentStatePagerAdapter
		{
			int _estimateId;
			IEnumerable<int> _estimateIds;

			ContactSelectList _estimateContactList;
			ContactSelectList _globalContactList;
			ContactSelectList _customContactList;

			EmailLogs _emailHistoryLog;

			bool _addEmailEnabled;

			public ContactContainerAdapter(int estimateId, bool addEmailEnabled, Android.Support.V4.App.FragmentManager manager) : base(manager)
			{
				_estimateId = estimateId;
				_addEmailEnabled = addEmailEnabled;

				_estimateContactList = new ContactSelectList(_estimateId, ContactType.Estimate, false, false, true, true);
				_globalContactList = new ContactSelectList(_estimateId, ContactType.Global, false, false, true, true);
				// The custom list exists only when adding emails is enabled; otherwise it stays
				// null and every use of it is guarded by the same flag.
				if (_addEmailEnabled)
				{
					_customContactList = new ContactSelectList(_estimateId, ContactType.Custom, false, false, true, false);
				}

				// With adding enabled, the history page uses the Email_Search note type; otherwise
				// it uses the plain EmailLog type.
				_emailHistoryLog = new EmailLogs(_estimateId, _addEmailEnabled ? NoteType.Email_Search : NoteType.EmailLog);
			}

			public ContactContainerAdapter(IEnumerable<int> estimateIds, bool addEmailEnabled, Android.Support.V4.App.FragmentManager manager, int containerId, NoteType noteType) : base(manager)
			{
				_estimateIds = estimateIds;
				_addEmailEnabled = addEmailEnabled;

				// The estimate contacts page is built from the full list of ids, so it can offer
				// contacts across all of the selected estimates.
				_estimateContactList = new ContactSelectList(_estimateIds, ContactType.Estimate, true, false, false);
				_globalContactList = new ContactSelectList(_estimateId, ContactType.Global, false, false, true, false);
				if (_addEmailEnabled)
				{
					_customContactList = new ContactSelectList(_estimateId, ContactType.Custom, false, false, true, false);
				}

				// The history is keyed by the container id rather than by an estimate id, and uses
				// the caller's note type only when adding emails is enabled.
				_emailHistoryLog = new EmailLogs(containerId, _addEmailEnabled ? noteType : NoteType.EmailLog);
			}

			/// <summary>
			/// Position 2 depends on the flag. With adding enabled it returns the custom list and
			/// position 3 returns the history. Without it, position 2 returns the history and Count
			/// stops at 3. Any other position returns the estimate list.
			/// </summary>
			public override Android.Support.V4.App.Fragment GetItem(int position)
			{
				switch (position)
				{
					case 0:
						return _estimateContactList;
					case 1:
						return _globalContactList;
					case 2:
						return _addEmailEnabled ? _customContactList : (Android.Support.V4.App.Fragment)_emailHistoryLog;
					case 3:
						return _emailHistoryLog;
					default:
						return _estimateContactList;
				}
			}

			public override int Count
			{
				get { return _addEmailEnabled ? 4 : 3; }
			}

			internal void DetatchFragments()
			{
			}

			internal IEnumerable<SelectableContact> SelectedContacts()
			{
				// Joins the selections from the estimate page and the global page, and the custom
				// page only when it exists. Contacts picked on more than one page appear once per
				// page.
				return _addEmailEnabled ? _estimateContactList.ViewModel.SelectedContacts.Concat(_globalContactList.ViewModel.SelectedContacts).Concat(_customContactList.ViewModel.SelectedContacts) : _estimateContactList.ViewModel.SelectedContacts.Concat(_globalContactList.ViewModel.SelectedContacts);
			}
		}
	}
}
