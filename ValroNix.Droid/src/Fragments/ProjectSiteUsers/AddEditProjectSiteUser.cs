/*
 * Runs the Android screen for inviting a user to a project, or to one of its sites, and for
 * editing that invitation. The constructor builds the view model and OnCreate starts its load
 * before any view exists. SetupUserInterface finds and styles the widgets. BindControls then ties
 * them to the view model, putting every subscription in ControlBindings. The menu's save action,
 * the buttons and the Sites field run view-model commands. Each command's results come back as
 * alerts, a back-stack pop or a switch to another fragment.
 */
using System;

using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using ReactiveUI;

using Splat;
using System.Linq;
using System.Reactive.Linq;
using Microsoft.AppCenter.Analytics;
using EightBot.BigBang.Extensions;
using EightBot.BigBang.Droid.Extensions;
using ValroNix.MobileCore.Values;
using ValroNix.MobileCore.ViewModels.ProjectSiteUsers;
using static EightBot.BigBang.Droid.Views.ModalAlertDialog;

namespace ValroNix.Droid.Fragments.ProjectSiteUsers
{
    /// <summary>
    /// The generic argument fixes the type of ViewModel to the view model class with the same name,
    /// so every binding below reaches its ProjectSiteUserInvite, commands and flags directly.
    /// </summary>
    public class AddEditProjectSiteUser : EightBot.BigBang.Droid.Fragments.SupportFragmentBase<MobileCore.ViewModels.ProjectSiteUsers.AddEditProjectSiteUser>
    {
        /// <summary>
        /// Shown while ViewModel.IsLoading is true and hidden (Gone) otherwise.
        /// </summary>
        private  ProgressBar ProgressBar;

        /// <summary>
        /// Visible only while the view model reports a new project site user.
        /// </summary>
        private  LinearLayout ButtonGroup;

        /// <summary>
        /// Looked up by resource id ActionNoProject and wired to ImportExistingContactCommand.
        /// </summary>
        private  Button ImportContact;

        /// <summary>
        /// Looked up by resource id ActionWithProject and wired to SearchUsersCommand.
        /// </summary>
        private  Button SearchRentarelUsers;

        /// <summary>
        /// First name, last name, email and cell phone are two-way bound to the invite and are
        /// editable only for a new user.
        /// </summary>
        private  EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText FirstName;

        private  EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText LastName;

        private  EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText Email;

        private  EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText CellPhone;

        /// <summary>
        /// Writes the chosen role's Value into ProjectSiteUserInvite.ProjectSiteRole.
        /// </summary>
        private  Spinner DefaultRole;

        /// <summary>
        /// Display only: filled one-way from the project's name.
        /// </summary>
        private  EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText Project;

        /// <summary>
        /// Text comes one-way from SitesField, and touching it opens site selection instead of
        /// typing.
        /// </summary>
        private  EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText Sites;

        /// <summary>
        /// Declared as TextView but assigned a FloatLabeledEditText in SetupUserInterface; two-way
        /// bound to the invite notes.
        /// </summary>
        private  TextView InviteNotes;

        public AddEditProjectSiteUser(int projectId, int? siteId = null, int? accountId = null)
        {
            // The optional site and account ids pass through unchanged, so null means none was
            // given.
            ViewModel = new MobileCore.ViewModels.ProjectSiteUsers.AddEditProjectSiteUser(projectId, siteId, accountId);
        }

        /// <summary>
        /// Creates no view model, so ViewModel must be assigned before OnCreate runs, because
        /// OnCreate executes ViewModel.LoadCommand.
        /// </summary>
        public AddEditProjectSiteUser()
        {
        }

        //===================================================================================
        // Lifecycle
        //===================================================================================
        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            // Adds the menu holding actionTrySave, which OnOptionsItemSelected handles.
            Activity.MenuInflater.Inflate(Resource.Menu.trysaveMenu, menu);
            base.OnCreateOptionsMenu(menu, inflater);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            var returnBaseOptionsItemSelected = true;
            switch (item.ItemId)
            {
                case Resource.Id.actionTrySave:

                    // Make sure the user is loaded before allowing the user to try to save it
                    // this prevents the state from being overwritten the save action occurring
                    // before the load is completed.
                    if (!ViewModel.IsLoading)
                    {
                        ViewModel.TrySaveCommand.Execute(null);
                    }

                    // The tap counts as handled even when a load is still running and nothing is
                    // saved.
                    returnBaseOptionsItemSelected = false;
                    break;
                default:
                    break;
            }

            // Handled ids return true without calling the base class, and every other id goes to
            // the base implementation.
            return returnBaseOptionsItemSelected ? base.OnOptionsItemSelected(item) : true;

        }

        /// <summary>
        /// Called the first time the UI is loaded.
        /// </summary>
        /// <param name="savedInstanceState">Saved instance state.</param>
        public override void OnCreate(Bundle savedInstanceState)
        {
            // We're going to call this right away, no need to wait
            // until viewdidload. This allows us to to start data loading
            // before the interface will appear on the screen which will 
            // make the transition between the two smoother.
            base.OnCreate(savedInstanceState);

            // Loading starts here, before OnCreateView, so data can arrive while the layout is
            // still being built.
            ViewModel.LoadCommand.Execute(null);
        }

        /// <summary>
        /// Called as the fragment initializes.
        /// </summary>
        /// <param name="inflater">Inflater.</param>
        /// <param name="container">Container.</param>
        /// <param name="savedInstanceState">Saved instance state.</param>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Inflated with no parent, so the view is only created here and the framework attaches
            // the returned view.
            var view = inflater.Inflate(Resource.Layout.AddEditProjectSiteUser, null);

            // The base call's return value is discarded, and this fragment's own inflated view is
            // returned.
            base.OnCreateView(inflater, container, savedInstanceState);

            return view;
        }

        public override void OnResume()
        {
            base.OnResume();

            Activity.ActionBar.SetDisplayHomeAsUpEnabled(true);

            // Setting this on resume makes the fragment's save menu take part in the options menu.
            HasOptionsMenu = true;
        }

        //===================================================================================
        // User Interface
        //===================================================================================

        // Note that this is called after load. This is called from base class onCreateView
        // after data load is completed to make sure that the binding has the full state of the
        // object it is bound to.
        protected override void SetupUserInterface(View view)
        {
            ProgressBar = view.FindViewById<ProgressBar>(Resource.Id.loadingViewPanel);
            ButtonGroup = view.FindViewById<LinearLayout>(Resource.Id.ButtonGroup);
            ImportContact = view.FindViewById<Button>(Resource.Id.ActionNoProject);
            SearchRentarelUsers = view.FindViewById<Button>(Resource.Id.ActionWithProject);

            FirstName = view.FindViewById<EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText>(Resource.Id.FirstName);
            FirstName.Hint = "First Name";
            // Each field marked required gets a hint and the required-field styling, while
            // CellPhone and Project get neither here.
            ValroNix.Droid.Themes.EditTextThemes.StylizeRequiredField(FirstName);

            LastName = view.FindViewById<EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText>(Resource.Id.LastName);
            LastName.Hint = "Last Name";
            ValroNix.Droid.Themes.EditTextThemes.StylizeRequiredField(LastName);

            Email = view.FindViewById<EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText>(Resource.Id.Email);
            Email.Hint = "Email Address";
            ValroNix.Droid.Themes.EditTextThemes.StylizeRequiredField(Email);

            CellPhone = view.FindViewById<EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText>(Resource.Id.CellPhone);
            DefaultRole = view.FindViewById<Spinner>(Resource.Id.DefaultRole);
            Project = view.FindViewById<EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText>(Resource.Id.Project);
            
            Sites = view.FindViewById<EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText>(Resource.Id.Sites);
            Sites.Hint = "Sites";
            ValroNix.Droid.Themes.EditTextThemes.StylizeRequiredField(Sites);

            InviteNotes = view.FindViewById<EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText>(Resource.Id.InviteNotes);
            // The notes field gets a touch listener built with its own view id.
            InviteNotes.SetOnTouchListener(new ValroNix.Droid.Views.InnerScrollableOnTouchListener(InviteNotes.Id));

        }

        protected override void BindControls()
        {
            // The setter copies the chosen item's Value into the invite, the predicate preselects
            // the item whose Value equals the current role, and each label is its Title plus an
            // asterisk, e.g. a title "Manager" shows as "Manager*".
            DefaultRole.Bind(ViewModel.AvailableRoles, x => { ViewModel.ProjectSiteUserInvite.ProjectSiteRole = x.Value; }, x => x.Value == ViewModel.ProjectSiteUserInvite.ProjectSiteRole, x => x.Title + "*").DisposeWith(ControlBindings);

            this.OneWayBind(ViewModel, vm => vm.Title, vc => vc.Activity.ActionBar.Title).DisposeWith(ControlBindings);

            // Two-way bindings, so edits flow into the invite that save sends and view-model
            // changes show in the fields.
            this.Bind(ViewModel, vm => vm.ProjectSiteUserInvite.FirstName, vc => vc.FirstName.Text).DisposeWith(ControlBindings);
            this.Bind(ViewModel, vm => vm.ProjectSiteUserInvite.LastName, vc => vc.LastName.Text).DisposeWith(ControlBindings);
            this.Bind(ViewModel, vm => vm.ProjectSiteUserInvite.Email, vc => vc.Email.Text).DisposeWith(ControlBindings);
            this.Bind(ViewModel, vm => vm.ProjectSiteUserInvite.CellPhone, vc => vc.CellPhone.Text).DisposeWith(ControlBindings);
            this.Bind(ViewModel, vm => vm.ProjectSiteUserInvite.InviteNotes, vc => vc.InviteNotes.Text).DisposeWith(ControlBindings);
            this.OneWayBind(ViewModel, vm => vm.Project.Name, vc => vc.Project.Text).DisposeWith(ControlBindings);
            this.OneWayBind(ViewModel, vm => vm.SitesField, vc => vc.Sites.Text)
                .DisposeWith(ControlBindings);

            // Together with the next binding, the Sites field accepts touches only when
            // IsFromProject is true.
            this.OneWayBind(ViewModel, vm => vm.IsFromProject, vc => vc.Sites.Enabled)
                .DisposeWith(ControlBindings);

            this.OneWayBind(ViewModel, vm => vm.IsFromProject, vc => vc.Sites.Clickable)
                .DisposeWith(ControlBindings);

            this.BindCommand(ViewModel, vm => vm.ImportExistingContactCommand, vc => vc.ImportContact)
                .DisposeWith(ControlBindings);

            this.BindCommand(ViewModel, vm => vm.SearchUsersCommand, vc => vc.SearchRentarelUsers)
                .DisposeWith(ControlBindings);

            // Handle Field Behaviors
            // A touch raises a down and an up; the picker opens once, on the up.
            this.Sites.Events().Touch.Where(args => args.Event.Action == MotionEventActions.Up).ObserveOn(RxApp.MainThreadScheduler).Subscribe(_ =>
            {
                // Clears focus from whichever view holds it before site selection starts; the null
                // check covers the case where no view has focus.
                View.FindFocus()?.ClearFocus();
                ViewModel.SelectSitesCommand.Execute(null);
            }).DisposeWith(ControlBindings);

            // On first load, toggle the first and last name fields and sections
            this.WhenAnyValue(vm => vm.ViewModel.IsNewProjectSiteUser)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(isNew =>
            {
                ButtonGroup.Visibility = isNew ? ViewStates.Visible : ViewStates.Gone;
                // Chained assignment sets all twelve properties (clickable, focusable and enabled
                // for four fields) to isNew, so an existing user's identity fields are read-only.
                Email.Clickable = Email.Focusable = Email.Enabled =
                    FirstName.Clickable = FirstName.Focusable = FirstName.Enabled =
                    LastName.Clickable = LastName.Focusable = LastName.Enabled =
                        CellPhone.Clickable = CellPhone.Focusable = CellPhone.Enabled = isNew;
            }).DisposeWith(ControlBindings);

            this.WhenAnyObservable(vc => vc.ViewModel.NavigateBackCommand)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ =>
                {
                    // Each time NavigateBackCommand emits, the current back-stack entry is popped,
                    // leaving this screen.
                    FragmentManager.PopBackStack();
                })
                .DisposeWith(ControlBindings);

            // Handle invite result
            this.WhenAnyObservable(x => x.ViewModel.TrySaveCommand)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(async result =>
                {
                    // Item1 is the success flag and Item2 the message, which the alert shows as
                    // given.
                    if (!result.Item1)
                    {
                       await ShowModalAlertViewAsync(Activity, "Invite Failed", result.Item2, Strings.Common_Ok, null, null, Colors.Orange.ToNative());
                    }
                })
                .DisposeWith(ControlBindings);

            // Handle save result
            this.WhenAnyObservable(x => x.ViewModel.SaveCommand)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(async args =>
                {
                    var success = args.Item1;
                    // A blank message becomes the network-error text, e.g. (false, "") shows the
                    // check-your-connection message.
                    var errorMessage = (string.IsNullOrWhiteSpace(args.Item2)) ? Strings.AlertMessage_NetworkErrorCheckConnection : args.Item2;

                    if (success == false)
                    {
                        // The alert's result is awaited but not used further.
                        var result = await ShowModalAlertViewAsync(Activity, Strings.Alert_SaveFailed, errorMessage, Strings.Common_Ok);
                    }
                })
                .DisposeWith(ControlBindings);

            this.WhenAnyValue(vm => vm.ViewModel.IsLoading)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(isLoading =>
            {
                ProgressBar.Visibility = isLoading ? ViewStates.Visible : ViewStates.Gone;
            }).DisposeWith(ControlBindings);

            this.WhenAnyObservable(x => x.ViewModel.PresentSelectContactsCommand)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ => 
                {
                    // The contact list gets this same view model, so a chosen contact lands in the
                    // invite shown here.
                    SwitchToFragment(new SelectContactList(ViewModel));
                })
                .DisposeWith(ControlBindings);

            this.WhenAnyObservable(x => x.ViewModel.PresentSelectSitesCommand)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ =>
                {

                    // The site list gets this view model and the currently selected role.
                    SwitchToFragment(new SelectSitesList(ViewModel, ViewModel.SelectedRole));
                })
                .DisposeWith(ControlBindings);

            this.WhenAnyObservable(x => x.ViewModel.NavigateToSearchUsersCommand)
            .ObserveOn(RxApp.MainThreadScheduler)
            .Subscribe(_ =>
            {
                // The search screen gets only the view model's current user.
                SwitchToFragment(new Projects.SearchRentarelUsers(ViewModel.CurrentUser));
            })
            .DisposeWith(ControlBindings);
        }

        static Android.Text.ISpanned AddRequirementMark(string hint)
        {
#pragma warning disable 618
            return Android.Text.Html.FromHtml(String.Format("{0}<font color=\"{1}\">*</font>", hint, "#E31F21"));
#pragma warning restore 618
        }
    }
}
