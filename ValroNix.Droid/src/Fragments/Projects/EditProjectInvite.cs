/*
 * Shows one project invite in an Android fragment where the user can only edit the response
 * message and the accept/reject choice, then save from a menu item. OnCreateView inflates the
 * layout, and SetupUserInterface looks up the widgets that BindControls later binds to the view
 * model. The radio group and the invite's status are synced both ways. Save results raise alert
 * dialogs on failure, and NavigateBackCommand pops the fragment off the back stack.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using Android.OS;
using Android.Views;
using Android.Widget;
using EightBot.BigBang.Droid.Enums;
using EightBot.BigBang.Droid.Fragments;
using EightBot.BigBang.Droid.Views;
using EightBot.BigBang.Extensions;
using ValroNix.MobileCore.Values;
using ValroNix.MobileCore.ViewModels.Projects;
using ReactiveUI;

namespace ValroNix.Droid.Fragments.Projects
{
    public class EditProjectInvite : SupportFragmentBase<MobileCore.ViewModels.Projects.EditProjectInvite>
    {
        /// <summary>
        /// Wraps the given invite in a new view model, so the bindings read from this invite.
        /// </summary>
        public EditProjectInvite(MobileCore.ViewModels.Projects.ProjectInvite projectInvite)
        {
            ViewModel = new MobileCore.ViewModels.Projects.EditProjectInvite(projectInvite);
        }

        /// <summary>
        /// Sets no view model itself, so ViewModel holds whatever the base class or other callers
        /// give it.
        /// </summary>
        public EditProjectInvite()
        {
        }

        #region Lifecycle

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            // Adds the save menu, whose SaveButton item is handled in OnOptionsItemSelected.
            Activity.MenuInflater.Inflate(ValroNix.Droid.Resource.Menu.SaveMenu, menu);
            base.OnCreateOptionsMenu(menu, inflater);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // The save item runs SaveCommand and returns true to mark the click as handled. Every
            // other item goes to the base class.
            switch (item.ItemId)
            {
                case ValroNix.Droid.Resource.Id.SaveButton:
                    ViewModel.SaveCommand.Execute(null);
                    return true;
                default:
                    return base.OnOptionsItemSelected(item);
            }
        }

        #endregion
        #region Lifecycle

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The inflated view is returned, and the base call's result is ignored.
            var view = inflater.Inflate(ValroNix.Droid.Resource.Layout.EditProjectInvite, null);
            base.OnCreateView(inflater, container, savedInstanceState);

            return view;
        }
        public override void OnResume()
        {
            base.OnResume();
            Activity.ActionBar.SetDisplayHomeAsUpEnabled(true);
            // HasOptionsMenu is set on each resume so the save item appears. LoadCommand also runs
            // on every resume, so returning to this fragment reloads the invite.
            HasOptionsMenu = true;
            ViewModel.LoadCommand.Execute(null);
        }

        #endregion

        #region UI

        private ProgressBar ProgressBar;
        private EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText Project;
        private EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText Sites;
        private EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText Inviter;
        private EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText DateSent;
        private RadioGroup InviteStatus;
        private EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText InviteMessage;
        private EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText ResponseMessage;

        protected override void SetupUserInterface(View view)
        {
            ProgressBar = view.FindViewById<ProgressBar>(ValroNix.Droid.Resource.Id.ProgressBar);
            Project = view.FindViewById<EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText>(ValroNix.Droid.Resource.Id.Project);
            Sites = view.FindViewById<EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText>(ValroNix.Droid.Resource.Id.Sites);
            Inviter = view.FindViewById<EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText>(ValroNix.Droid.Resource.Id.Inviter);
            DateSent = view.FindViewById<EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText>(ValroNix.Droid.Resource.Id.DateSent);
            InviteStatus = view.FindViewById<RadioGroup>(ValroNix.Droid.Resource.Id.InviteStatus);
            InviteMessage = view.FindViewById<EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText>(ValroNix.Droid.Resource.Id.InviteMessage);
            ResponseMessage = view.FindViewById<EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText>(ValroNix.Droid.Resource.Id.ResponseMessage);
        }
        protected override void BindControls()
        {
			// Bind Stuff
			this.OneWayBind(ViewModel, vm => vm.ProjectInvite.DisplayProject, vc => vc.Project.Text)
				.DisposeWith(ControlBindings);
			this.OneWayBind(ViewModel, vm => vm.ProjectInvite.DisplaySites, vc => vc.Sites.Text)
				.DisposeWith(ControlBindings);
			this.OneWayBind(ViewModel, vm => vm.ProjectInvite.InviterName, vc => vc.Inviter.Text)
				.DisposeWith(ControlBindings);
			this.OneWayBind(ViewModel, vm => vm.ProjectInvite.DisplayDateSent, vc => vc.DateSent.Text)
				.DisposeWith(ControlBindings);
			this.OneWayBind(ViewModel, vm => vm.ProjectInvite.InviteMessage, vc => vc.InviteMessage.Text)
				.DisposeWith(ControlBindings);
			// ResponseMessage is the only two-way text binding, so the user's edits flow back into
			// the invite before saving.
			this.Bind(ViewModel, vm => vm.ProjectInvite.ResponseMessage, vc => vc.ResponseMessage.Text)
				.DisposeWith(ControlBindings);

			// Turns the status into a radio selection. Created clears the check, Accepted and
			// Rejected check their buttons, and any other value leaves the group unchanged.
			this.WhenAnyValue(vc => vc.ViewModel.ProjectInvite.InviteStatus)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(status =>
				{
					switch (status)
					{
						case Models.InviteStatusType.Created:
							InviteStatus.ClearCheck();
							break;
						case Models.InviteStatusType.Accepted:
							InviteStatus.Check(Resource.Id.btnAccept);
							break;
						case Models.InviteStatusType.Rejected:
							InviteStatus.Check(Resource.Id.btnReject);
							break;
					}
				})
				.DisposeWith(ControlBindings);
			// Carries the user's radio choice back into the invite. ClearCheck reports a checked
			// id of -1, which matches no case, so clearing for Created leaves the status as it is.
			Observable.FromEventPattern<EventHandler<RadioGroup.CheckedChangeEventArgs>, RadioGroup.CheckedChangeEventArgs>(x => InviteStatus.CheckedChange += x, x => InviteStatus.CheckedChange -= x)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(args =>
				{
					switch (args.EventArgs.CheckedId)
					{
						case Resource.Id.btnAccept:
							ViewModel.ProjectInvite.InviteStatus = Models.InviteStatusType.Accepted;
							break;
						case Resource.Id.btnReject:
							ViewModel.ProjectInvite.InviteStatus = Models.InviteStatusType.Rejected;
							break;
					}
				})
				.DisposeWith(ControlBindings);

			// SaveCommand yields a bool. A failure while the status is still Created asks the user
			// to accept or reject first. Any other failure shows the network error message, and
			// success shows nothing here.
			this.WhenAnyObservable(vc => vc.ViewModel.SaveCommand)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(async success =>
				{
					if(!success && ViewModel.ProjectInvite.InviteStatus == Models.InviteStatusType.Created)
					{
						await ModalAlertDialog.ShowModalAlertViewAsync(
							Activity,
							Strings.Alert_SaveFailed,
							$"Please Accept or Reject the invite.",
							Strings.Common_Ok);
					}
					else if (!success)
					{
						await ModalAlertDialog.ShowModalAlertViewAsync(
							Activity,
							Strings.Alert_SaveFailed,
							Strings.AlertMessage_NetworkErrorCheckConnection,
							Strings.Common_Ok);
					}
				})
				.DisposeWith(ControlBindings);
			// Every value from NavigateBackCommand pops this fragment, whatever the value is.
			this.WhenAnyObservable(vc => vc.ViewModel.NavigateBackCommand)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(_ =>
				{
					FragmentManager.PopBackStack();
				})
				.DisposeWith(ControlBindings);
			// Gone, rather than Invisible, hides the progress bar and frees its layout space while
			// nothing is loading.
			this.WhenAnyValue(vc => vc.ViewModel.IsLoading)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(isLoading =>
				{
					ProgressBar.Visibility = isLoading ? ViewStates.Visible : ViewStates.Gone;
				})
				.DisposeWith(ControlBindings);
		}
        #endregion
    }
}
