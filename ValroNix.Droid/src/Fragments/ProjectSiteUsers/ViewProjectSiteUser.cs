/*
 * An Android fragment that shows a project site user's details as read-only text, plus an edit
 * menu item. The constructor that takes ids builds the view model. Each OnResume runs its
 * LoadCommand. BindControls then pushes view-model values into the fields and watches the view
 * model's observables. A change to CanEdit invalidates the menu, so OnPrepareOptionsMenu
 * re-evaluates the edit item. Navigation observables either switch to the add/edit fragment or pop
 * the back stack.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using EightBot.BigBang.Droid.Extensions;
using EightBot.BigBang.Droid.Fragments;
using EightBot.BigBang.Extensions;
using ValroNix.MobileCore.Enums;
using ValroNix.MobileCore.ViewModels.ProjectSiteUsers;
using ReactiveUI;
using FloatLabeledEditText = EightBot.Droid.FloatLabeledEditText;

namespace ValroNix.Droid.Fragments.ProjectSiteUsers
{
	public class ViewProjectSiteUser : SupportFragmentBase<MobileCore.ViewModels.ProjectSiteUsers.ViewProjectSiteUser>
	{
		private ProgressBar _progressBar;
		private FloatLabeledEditText.FloatLabeledEditText _name;
		private FloatLabeledEditText.FloatLabeledEditText _email;
		private FloatLabeledEditText.FloatLabeledEditText _cellPhone;
		private FloatLabeledEditText.FloatLabeledEditText _defaultRole;
		private FloatLabeledEditText.FloatLabeledEditText _project;
		private FloatLabeledEditText.FloatLabeledEditText _site;
		private TextView _siteInfoTextView;

		/// <summary>
		/// Builds the view model from the ids; siteId defaults to null when the user is not tied to
		/// a single site.
		/// </summary>
		public ViewProjectSiteUser(int projectId, int accountId, int? siteId = null)
		{
			ViewModel = new MobileCore.ViewModels.ProjectSiteUsers.ViewProjectSiteUser(projectId, accountId, siteId);
		}
		/// <summary>
		/// Leaves ViewModel unassigned, so it must be set before OnResume and the menu callbacks,
		/// which all dereference it.
		/// </summary>
		public ViewProjectSiteUser()
		{
		}

		public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
		{
			// Inflates through the activity's MenuInflater, not the inflater parameter.
			Activity.MenuInflater.Inflate(Resource.Menu.ViewProjectSiteMembersMenu, menu);
			base.OnCreateOptionsMenu(menu, inflater);
		}
		public override void OnPrepareOptionsMenu(IMenu menu)
		{
			var editMenuItem = menu.FindItem(Resource.Id.EditMenuItem);
			// The null-conditional skips the call when the inflated menu lacks the edit item;
			// otherwise the item's enabled state follows CanEdit.
			editMenuItem?.SetEnabledWithAlpha(ViewModel.CanEdit);

			base.OnPrepareOptionsMenu(menu);
		}
		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			switch (item.ItemId)
			{
				case Resource.Id.EditMenuItem:
					// Only runs the command. The fragment switch happens later, in BindControls,
					// when NavigateToAddEditProjectSiteUserCommand emits.
					ViewModel.EditProjectSiteUserCommand.Execute(null);
					return true;
				default:
					return base.OnOptionsItemSelected(item);
			}
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			// Inflating with a null root means the container does not supply layout parameters for
			// the layout's root view.
			var view = inflater.Inflate(Resource.Layout.ViewProjectSiteUser, null);
			base.OnCreateView(inflater, container, savedInstanceState);
			return view;
		}

		public override void OnResume()
		{
			base.OnResume();
			Activity.ActionBar.SetDisplayHomeAsUpEnabled(true);
			// Because HasOptionsMenu is set here, the menu callbacks only start after the first
			// resume.
			HasOptionsMenu = true;
			// This runs on every resume, so returning from the edit fragment reloads the data.
			ViewModel.LoadCommand.Execute(null);
		}

		protected override void SetupUserInterface(View view)
		{
			_progressBar = view.FindViewById<ProgressBar>(Resource.Id.ProgressBar);
			_name = view.FindViewById<FloatLabeledEditText.FloatLabeledEditText>(Resource.Id.NameEdit);
			_email = view.FindViewById<FloatLabeledEditText.FloatLabeledEditText>(Resource.Id.EmailEdit);
			_cellPhone = view.FindViewById<FloatLabeledEditText.FloatLabeledEditText>(Resource.Id.CellPhoneEdit);
			_defaultRole = view.FindViewById<FloatLabeledEditText.FloatLabeledEditText>(Resource.Id.DefaultRoleEdit);
			_project = view.FindViewById<FloatLabeledEditText.FloatLabeledEditText>(Resource.Id.ProjectEdit);
			_site = view.FindViewById<FloatLabeledEditText.FloatLabeledEditText>(Resource.Id.SiteButton);
			_siteInfoTextView = view.FindViewById<TextView>(Resource.Id.SiteInfoTextView);
		}

		protected override void BindControls()
		{
			// Each CanEdit change invalidates the menu, which makes Android call
			// OnPrepareOptionsMenu again and refresh the edit item.
			this.WhenAnyValue(vc => vc.ViewModel.CanEdit)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(canEdit =>
				{
					Activity.InvalidateOptionsMenu();
				})
				.DisposeWith(ControlBindings.Value);

			// The bindings are one-way, so text typed into these fields never reaches the view
			// model.
			this.OneWayBind(ViewModel, vm => vm.ProjectSiteUserInvite.Name, vc => vc._name.Text)
				.DisposeWith(ControlBindings.Value);

			this.OneWayBind(ViewModel, vm => vm.ProjectSiteUserInvite.Email, vc => vc._email.Text)
				.DisposeWith(ControlBindings.Value);

			this.OneWayBind(ViewModel, vm => vm.ProjectSiteUserInvite.CellPhone, vc => vc._cellPhone.Text)
				.DisposeWith(ControlBindings.Value);

			this.OneWayBind(ViewModel, vm => vm.ProjectSiteUserInvite.ProjectSiteRoleField, vc => vc._defaultRole.Text)
				.DisposeWith(ControlBindings.Value);

			this.OneWayBind(ViewModel, vm => vm.Project.Name, vc => vc._project.Text)
				.DisposeWith(ControlBindings.Value);

			this.OneWayBind(ViewModel, vm => vm.SitesField, vc => vc._site.Text)
				.DisposeWith(ControlBindings.Value);

			this.OneWayBind(ViewModel, vm => vm.SiteInformation, vc => vc._siteInfoTextView.Text)
				.DisposeWith(ControlBindings.Value);

			this.WhenAnyObservable(vc => vc.ViewModel.NavigateToAddEditProjectSiteUserCommand)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(_ =>
				{
					SwitchToFragment(new AddEditProjectSiteUser(ViewModel.ProjectId, ViewModel.SiteId, ViewModel.AccountId));
				})
				.DisposeWith(ControlBindings.Value);

			// Popping the back stack returns to whichever fragment was shown before this one.
			this.WhenAnyObservable(vm => vm.ViewModel.NavigateBackCommand)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(_ =>
				{
					FragmentManager.PopBackStack();
				})
				.DisposeWith(ControlBindings.Value);

			this.WhenAnyValue(vm => vm.ViewModel.IsLoading)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(isLoading =>
				{
					// Gone, unlike Invisible, also frees the progress bar's layout space while
					// nothing is loading.
					_progressBar.Visibility = isLoading ? ViewStates.Visible : ViewStates.Gone;
				})
				.DisposeWith(ControlBindings.Value);
		}
	}
}
