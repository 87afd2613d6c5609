/*
 * Shows the account sign-up screen and connects its form fields, buttons and status views to the
 * shared create-account view model. OnCreate gives the activity a new view model,
 * SetupUserInterface finds each view, fills its labels and marks the required fields, and
 * BindControls then links those same views to view-model properties and commands, so the views
 * must be found before binding runs. Results flow back through command observables: a successful
 * creation runs the navigate-back command, which restarts the Login screen in a fresh task, while
 * a failure shows a modal alert with the returned message.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;


using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Text;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using EightBot.BigBang.Droid.Activities;
using EightBot.BigBang.Extensions;
using EightBot.BigBang.ViewModel;
using EightBot.Droid.FloatLabeledEditText;
using ValroNix.MobileCore.Services;
using ValroNix.MobileCore.Values;
using ValroNix.MobileCore.ViewModels.CreateNewAccount;
using ReactiveUI;
using Splat;

namespace ValroNix.Droid.Activities.CreateNewAccount
{
    /// <summary>
    /// Up navigation goes to the Login activity named here, and the screen stays in portrait
    /// orientation.
    /// </summary>
    [Activity(Theme = "@style/RENTAREL.Orange", Icon = "@drawable/RENTAREL_SplashLogo",
                ParentActivity = typeof(Login),
                ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class CreateNewAccount : FragmentActivityBase<MobileCore.ViewModels.CreateNewAccount.CreateNewAccount>
    {
        /// <summary>
        /// Holds the most recent HTML-parsed terms text; it is replaced each time the view model's
        /// terms value changes.
        /// </summary>
        private ISpanned _termsAndConditionsSpanned;
        private FloatLabeledEditText firstName;
        private FloatLabeledEditText lastName;
        private FloatLabeledEditText companyName;
        private FloatLabeledEditText emailAddress;
        private FloatLabeledEditText confirmEmailAddress;
        private FloatLabeledEditText streetAddress1;
        private FloatLabeledEditText streetAddress2;
        private FloatLabeledEditText city;
        private FloatLabeledEditText state;
        private FloatLabeledEditText zip;
        private FloatLabeledEditText cellPhone;
        private FloatLabeledEditText otherPhone;
        private FloatLabeledEditText password;
        private FloatLabeledEditText passwordConfirm;
        private TextView nameHeader;
        private TextView addressHeader;
        private TextView contactHeader;
        private TextView termsAndConditions;
        private TextView trialInfo;
        private CheckBox acceptTermsAndConditions;
        private Button create;
        private Button moreInfo;
        private ProgressBar loading;
        private LinearLayout moreInfoGroup;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // Every creation of the activity gets a new view model, and nothing here restores the
            // field values from the bundle.
            ViewModel = new MobileCore.ViewModels.CreateNewAccount.CreateNewAccount();
        }

        protected override void OnResume()
        {
            base.OnResume();

            // Shows the up arrow, and OnOptionsItemSelected turns a tap on it into up navigation.
            ActionBar.SetDisplayHomeAsUpEnabled(true);
            ActionBar.SetHomeButtonEnabled(true);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Android.Resource.Id.Home:
                {
                    // Goes to the ParentActivity declared in the Activity attribute, which is
                    // Login.
                    NavUtils.NavigateUpFromSameTask(this);
                    break;
                }
            }

            // The base handler still runs after the Home case, and its result is what is returned.
            return base.OnOptionsItemSelected(item);
        }

        protected override void SetupUserInterface(Bundle savedInstanceState)
        {
            SetContentView(Resource.Layout.activity_create_new_account);

            loading = FindViewById<ProgressBar>(Resource.Id.loading);

            Title = Strings.CreateNewAccount_Title;

            nameHeader = FindViewById<TextView>(Resource.Id.nameHeader);
            nameHeader.Text = Strings.CreateNewAccount_NameHeader;

            firstName = FindViewById<FloatLabeledEditText>(Resource.Id.firstName);
            // Required fields get a plain asterisk on Hint and a red one on HintFormatted, so
            // "First Name" becomes "First Name*" either way; only first name, last name, both
            // email fields and both password fields are marked.
            firstName.Hint = Strings.CreateNewAccount_FirstName + "*";
            firstName.HintFormatted = AddRequirementMark(Strings.CreateNewAccount_FirstName);

            lastName = FindViewById<FloatLabeledEditText>(Resource.Id.lastName);
            lastName.Hint = Strings.CreateNewAccount_LastName + "*";
            lastName.HintFormatted = AddRequirementMark(Strings.CreateNewAccount_LastName);

            companyName = FindViewById<FloatLabeledEditText>(Resource.Id.companyName);
            // Optional fields have no requirement mark.
            companyName.Hint = Strings.CreateNewAccount_CompanyName;

            streetAddress1 = FindViewById<FloatLabeledEditText>(Resource.Id.streetAddress1);
            streetAddress1.Hint = Strings.CreateNewAccount_StreetAddress1;

            addressHeader = FindViewById<TextView>(Resource.Id.addressHeader);
            addressHeader.Text = Strings.CreateNewAccount_AddressHeader;

            streetAddress2 = FindViewById<FloatLabeledEditText>(Resource.Id.streetAddress2);
            streetAddress2.Hint = Strings.CreateNewAccount_StreetAddress2;

            city = FindViewById<FloatLabeledEditText>(Resource.Id.city);
            city.Hint = Strings.CreateNewAccount_City;

            state = FindViewById<FloatLabeledEditText>(Resource.Id.state);
            state.Hint = Strings.CreateNewAccount_State;

            zip = FindViewById<FloatLabeledEditText>(Resource.Id.zip);
            zip.Hint = Strings.CreateNewAccount_Zip;

            contactHeader = FindViewById<TextView>(Resource.Id.contactHeader);
            contactHeader.Text = Strings.CreateNewAccount_ContactInformationHeader;

            emailAddress = FindViewById<FloatLabeledEditText>(Resource.Id.emailAddress);
            emailAddress.Hint = Strings.CreateNewAccount_EmailAddress + "*";
            emailAddress.HintFormatted = AddRequirementMark(Strings.CreateNewAccount_EmailAddress);

            confirmEmailAddress = FindViewById<FloatLabeledEditText>(Resource.Id.confirmEmailAddress);
            confirmEmailAddress.Hint = Strings.CreateNewAccount_ConfirmEmailAddress + "*";
            confirmEmailAddress.HintFormatted = AddRequirementMark(Strings.CreateNewAccount_ConfirmEmailAddress);

            cellPhone = FindViewById<FloatLabeledEditText>(Resource.Id.cellPhone);
            cellPhone.Hint = Strings.CreateNewAccount_CellPhone;

            otherPhone = FindViewById<FloatLabeledEditText>(Resource.Id.otherPhone);
            otherPhone.Hint = Strings.CreateNewAccount_OtherPhone;

            password = FindViewById<FloatLabeledEditText>(Resource.Id.password);
            password.Hint = Strings.CreateNewAccount_Password + "*";
            password.HintFormatted = AddRequirementMark(Strings.CreateNewAccount_Password);

            passwordConfirm = FindViewById<FloatLabeledEditText>(Resource.Id.passwordConfirm);
            // The confirm-password label reuses the NewPassword screen's string, not a
            // CreateNewAccount one.
            passwordConfirm.Hint = Strings.NewPassword_ConfirmPassword + "*";
            passwordConfirm.HintFormatted = AddRequirementMark(Strings.NewPassword_ConfirmPassword);

            acceptTermsAndConditions = FindViewById<CheckBox>(Resource.Id.acceptTermsAndConditions);

            termsAndConditions = FindViewById<TextView>(Resource.Id.termsAndConditions);
            // Lets taps on links inside the HTML terms text open them, which a plain TextView does
            // not do.
            termsAndConditions.MovementMethod = LinkMovementMethod.Instance;

            trialInfo = FindViewById<TextView>(Resource.Id.trialInfo);
            trialInfo.Text = Strings.CreateNewAccount_TrialInformation;

            create = FindViewById<Button>(Resource.Id.create);
            create.Text = Strings.CreateNewAccount_Create;

            moreInfo = FindViewById<Button>(Resource.Id.moreInfo);
            moreInfo.Text = Strings.CreateNewAccount_AdditionalInformation;
            // The extra fields start hidden behind this button, and the reveal subscription in
            // BindControls swaps the two.
            moreInfo.Visibility = ViewStates.Visible;

            moreInfoGroup = FindViewById<LinearLayout>(Resource.Id.moreInfoGroup);
            moreInfoGroup.Visibility = ViewStates.Gone;
        }

        protected override void BindControls()
        {
            // These two-way bindings keep each field and its view-model property in step, and
            // every subscription is added to ControlBindings.Value so they are all disposed
            // together.
            this.Bind(ViewModel, vm => vm.FirstName, c => c.firstName.Text).DisposeWith(ControlBindings.Value);
            this.Bind(ViewModel, vm => vm.LastName, c => c.lastName.Text).DisposeWith(ControlBindings.Value);
            this.Bind(ViewModel, vm => vm.CompanyName, c => c.companyName.Text).DisposeWith(ControlBindings.Value);
            this.Bind(ViewModel, vm => vm.EmailAddress, c => c.emailAddress.Text).DisposeWith(ControlBindings.Value);
            this.Bind(ViewModel, vm => vm.ConfirmEmailAddress, c => c.confirmEmailAddress.Text).DisposeWith(ControlBindings.Value);
            this.Bind(ViewModel, vm => vm.StreetAddress1, c => c.streetAddress1.Text).DisposeWith(ControlBindings.Value);
            this.Bind(ViewModel, vm => vm.StreetAddress2, c => c.streetAddress2.Text).DisposeWith(ControlBindings.Value);
            this.Bind(ViewModel, vm => vm.City, c => c.city.Text).DisposeWith(ControlBindings.Value);
            this.Bind(ViewModel, vm => vm.State, c => c.state.Text).DisposeWith(ControlBindings.Value);
            this.Bind(ViewModel, vm => vm.Zip, c => c.zip.Text).DisposeWith(ControlBindings.Value);
            this.Bind(ViewModel, vm => vm.CellPhone, c => c.cellPhone.Text).DisposeWith(ControlBindings.Value);
            this.Bind(ViewModel, vm => vm.OtherPhone, c => c.otherPhone.Text).DisposeWith(ControlBindings.Value);
            this.Bind(ViewModel, vm => vm.Password, c => c.password.Text).DisposeWith(ControlBindings.Value);
            this.Bind(ViewModel, vm => vm.PasswordConfirm, c => c.passwordConfirm.Text).DisposeWith(ControlBindings.Value);
            this.Bind(ViewModel, vm => vm.TermsAndConditionsAccepted, c => c.acceptTermsAndConditions.Checked).DisposeWith(ControlBindings.Value);
            // create.Enabled is also set by the IsLoading and IsValid subscriptions below, so the
            // button shows whichever of them emitted last.
            this.OneWayBind(ViewModel, vm => vm.IsValid, c => c.create.Enabled).DisposeWith(ControlBindings.Value);

            // WhenAnyValue also emits the current value at once, so the spinner starts in the
            // right state; each change hides the keyboard, and the spinner is shown and the create
            // button disabled while loading is true.
            this.WhenAnyValue(x => x.ViewModel.IsLoading)
                .Subscribe(isLoading =>
                {
                    Utilities.DismissKeyboard(this);
                    loading.Visibility = isLoading ? ViewStates.Visible : ViewStates.Gone;
                    create.Enabled = !isLoading;
                }).DisposeWith(ControlBindings.Value);

            // Tapping the create button executes CreateAccountCommand, whose result is handled by
            // the subscription further down.
            this.BindCommand(ViewModel, vm => vm.CreateAccountCommand, c => c.create).DisposeWith(ControlBindings.Value);
            this.BindCommand(ViewModel, vm => vm.RevealAdditionalInformation, c => c.moreInfo).DisposeWith(ControlBindings.Value);

            // Each time the reveal command emits, the button is hidden and the extra group shown;
            // ObserveOn moves this onto the main thread because views may only be changed there.
            this.WhenAnyObservable(x => x.ViewModel.RevealAdditionalInformation)
                .Select(a => a)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ =>
                {
                    moreInfo.Visibility = ViewStates.Gone;
                    moreInfoGroup.Visibility = ViewStates.Visible;
                }).DisposeWith(ControlBindings.Value);

            // Each create result is a tuple: Item1 is the success flag and Item2 is the message
            // shown when it fails.
            this.WhenAnyObservable(x => x.ViewModel.CreateAccountCommand)
                .Select(a => a)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(async result =>
                {
                    if (result.Item1)
                    {
                        // On success no message is shown, and the navigate-back subscription below
                        // does the screen change.
                        ViewModel.NavigateBackCommand.Execute(null);
                    }
                    else
                    {
                        // The failure dialog uses the returned message as its body, has a single
                        // OK button, no second button or callback, and orange styling.
                        await EightBot.BigBang.Droid.Views.ModalAlertDialog.ShowModalAlertViewAsync(this,
                            Strings.CreateNewAccount_RegistrationFailed,
                            result.Item2,
                            Strings.Common_Ok,
                            null,
                            null,
                            Colors.Orange.ToNative());
                    }
                }).DisposeWith(ControlBindings.Value);

                // Runs after NavigateBackCommand executes, whether triggered by a successful
                // creation or otherwise, and replaces this screen with Login.
                this.WhenAnyObservable(x => x.ViewModel.NavigateBackCommand)
                .Select(a => a)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(obs =>
                {
                    Intent intent = new Intent(this, typeof(Login));
                    // Sends LOGOUT as false to the Login activity.
                    intent.PutExtra("LOGOUT", false);
                    // ClearTask together with NewTask makes Login the root of a fresh task, so
                    // Back cannot return to this form; Finish then ends this activity.
                    intent.SetFlags(ActivityFlags.ClearTask | ActivityFlags.NewTask);
                    StartActivity(intent);
                    Finish();
                }).DisposeWith(ControlBindings.Value);

            // The terms arrive as HTML from the view model and are parsed again on every change,
            // so the links inside them become spans that LinkMovementMethod can open.
            this.WhenAnyValue(vc => vc.ViewModel.TermsAndConditions)
                .Select(a => a)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(text =>
                {
                    _termsAndConditionsSpanned = Html.FromHtml(text);
                    termsAndConditions.TextFormatted = _termsAndConditionsSpanned;
                }).DisposeWith(ControlBindings.Value);

            this.WhenAnyValue(x => x.ViewModel.IsValid)
                .Select(a => a)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(valid =>
                {
                    // Enables the create button whenever the form becomes valid and disables it
                    // when it is not.
                    create.Enabled = valid;
                }).DisposeWith(ControlBindings.Value);
        }

        /// <summary>
        /// Appends a red asterisk as HTML markup and parses the result, so "Password" becomes
        /// "Password*" with the star in red. The hint is not escaped first, so any markup
        /// characters in it are read as HTML.
        /// </summary>
        private static ISpanned AddRequirementMark(string hint)
        {
            return Html.FromHtml(string.Format("{0}<font color=\"#E31F21\">*</font>", hint));
        }
    }
}
