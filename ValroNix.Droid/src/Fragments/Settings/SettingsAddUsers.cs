/*
 * Shows a form for inviting a new user, with first and last name, an email address entered twice
 * and an ownership checkbox, all bound two-way to an AddNewUser view model. Pressing the invite
 * button runs the view model's SaveCommand, and each result it emits shows a toast and closes the
 * screen. BindControls uses the control fields that SetupUserInterface fills, so the controls must
 * be looked up before binding.
 */
namespace ValroNix.Droid.Fragments.Settings
{
    #region

    using System;

    using Android.OS;
    using Android.Text;
    using Android.Views;
    using Android.Widget;

    using EightBot.BigBang.Droid.Fragments;
    using EightBot.BigBang.Extensions;

    using ValroNix.MobileCore.Values;
    using ValroNix.MobileCore.ViewModels.Settings;

    using ReactiveUI;

    using Resource = ValroNix.Droid.Resource;

    #endregion

    public class SettingsAddUsers : SupportFragmentBase<AddNewUser>
    {
        #region Fields

        // Controls
        private EditText firstName, lastName, emailAddress, emailAddressConfirm;

        private CheckBox agreeToOwnership;

        private Button invite;

        #endregion Fields

        /// <summary>
        /// Appends a red asterisk after the hint text to mark a required field, so a hint of
        /// "Email" becomes "Email*" with only the asterisk in red. A null hint interpolates as
        /// empty and leaves just the asterisk.
        /// </summary>
        private static ISpanned AddRequirementMark(string hint)
        {
            return Html.FromHtml($"{hint}<font color=\"#E31F21\">*</font>");
        }

        public SettingsAddUsers()
        {
            // The view model is created in the constructor, so it already exists when the bindings
            // below are set up.
            ViewModel = new AddNewUser();
        }

        public override void OnResume()
        {
            base.OnResume();
            // Shows the up arrow in the action bar, and HasOptionsMenu lets this fragment receive
            // menu item selections.
            Activity.ActionBar.SetDisplayHomeAsUpEnabled(true);
            HasOptionsMenu = true;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // The system Home (up) item and the custom back item both leave the screen by popping
            // the back stack. Other items fall through, and the base handler is still called in
            // every case.
            switch (item.ItemId)
            {
                //Up
                case Android.Resource.Id.Home:
                case Resource.Id.actionBack:
                    FragmentManager.PopBackStack();
                    break;
            }
            return base.OnOptionsItemSelected(item);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The layout is inflated without a parent, so it is not attached to the container
            // here.
            var root = inflater.Inflate(Resource.Layout.SettingsAddUsers, null);

            base.OnCreateView(inflater, container, savedInstanceState);

            return root;
        }

        protected override void SetupUserInterface(View view)
        {
            firstName = view.FindViewById<EditText>(Resource.Id.firstName);
            firstName.HintFormatted =
                AddRequirementMark(firstName.Hint);

            lastName = view.FindViewById<EditText>(Resource.Id.lastName);
            lastName.HintFormatted =
                AddRequirementMark(lastName.Hint);

            emailAddress = view.FindViewById<EditText>(Resource.Id.emailAddress);
            emailAddress.HintFormatted =
                AddRequirementMark(emailAddress.Hint);

            emailAddressConfirm = view.FindViewById<EditText>(Resource.Id.emailAddressConfirm);
            emailAddressConfirm.HintFormatted =
                AddRequirementMark(emailAddressConfirm.Hint);

            agreeToOwnership = view.FindViewById<CheckBox>(Resource.Id.agreeToOwnership);
            // The checkbox's hint gets the same required-field mark as the text fields.
            agreeToOwnership.HintFormatted =
                AddRequirementMark(agreeToOwnership.Hint);

            invite = view.FindViewById<Button>(Resource.Id.btnInvite);
        }

        protected override void BindControls()
        {
            // Every binding is added to ControlBindings.Value, so they are all released together.
            this.OneWayBind(ViewModel, vm => vm.Title, c => c.Activity.ActionBar.Title).DisposeWith(ControlBindings.Value);
            this.Bind(ViewModel, vm => vm.FirstName, c => c.firstName.Text).DisposeWith(ControlBindings.Value);
            this.Bind(ViewModel, vm => vm.LastName, c => c.lastName.Text).DisposeWith(ControlBindings.Value);
            this.Bind(ViewModel, vm => vm.NewUserEmailAddress, c => c.emailAddress.Text).DisposeWith(ControlBindings.Value);
            this.Bind(ViewModel, vm => vm.NewUserEmailAddressConfirm, c => c.emailAddressConfirm.Text).DisposeWith(ControlBindings.Value);
            this.Bind(ViewModel, vm => vm.AgreeToOwnership, c => c.agreeToOwnership.Checked).DisposeWith(ControlBindings.Value);
            this.BindCommand(ViewModel, vm => vm.SaveCommand, c => c.invite).DisposeWith(ControlBindings.Value);
            // Runs for each value SaveCommand emits, meaning each completed save. It confirms the
            // invite with a long toast and then returns to the previous screen.
            this.WhenAnyObservable(x => x.ViewModel.SaveCommand).Subscribe(
                result =>
                {
                    Toast.MakeText(Activity, Strings.SettingsAddUser_SuccessfullyInvitedUser, ToastLength.Long).Show();
                    FragmentManager.PopBackStack();
                }).DisposeWith(ControlBindings.Value);
        }
    }
}
