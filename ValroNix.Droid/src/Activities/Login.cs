/*
 * Android sign-in activity. OnCreate builds the Login view model for the Android platform,
 * SetupUserInterface inflates the layout and looks up its seven controls, and BindControls wires
 * those controls to the view model before it starts initialization. All the bindings are disposed
 * together through ControlBindings.Value. The screen is left in three ways: the forgot-password
 * and create-account commands open their activities on top of it, while an authenticated state
 * starts MainActivity and finishes this one.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using EightBot.BigBang.Droid.Activities;
using EightBot.BigBang.Droid.Views;
using EightBot.BigBang.Extensions;
using EightBot.Droid.FloatLabeledEditText;
using ValroNix.MobileCore;
using ValroNix.MobileCore.Values;
using ValroNix.MobileCore.ViewModels;
using ValroNix.Models;
using ReactiveUI;

namespace ValroNix.Droid.Activities
{
    /// <summary>
    /// Sign-in screen over the Login view model. A stored login signs in by itself; the LOGOUT
    /// extra (true when the user logs out) clears the stored login first. The fields show the
    /// validator's messages once the user types, and a failed sign-in shows the app's message.
    /// After a sign-in with a temporary password the user is told so before the main screen.
    /// </summary>
    [Activity(Label = "Login", Icon = "@drawable/RENTAREL_SplashLogo", Theme = "@style/RENTAREL.Orange",
              ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class Login : FragmentActivityBase<MobileCore.ViewModels.Login>
    {
        FloatLabeledEditText username;
        FloatLabeledEditText password;
        Button login;
        Button forgotPassword;
        Button createNewAccount;
        ProgressBar loading;
        TextView version;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // BindControls uses ViewModel without a null check (Validator and the commands), so
            // this instance must be set before the controls are bound.
            ViewModel = new MobileCore.ViewModels.Login(DevicePlatformType.Andrioid);
        }

        protected override void SetupUserInterface(Bundle savedInstanceState)
        {
            SetContentView(Resource.Layout.Login);

            // FindViewById returns null for an id the Login layout lacks, and the bindings below
            // would then fail on that control.
            username = FindViewById<FloatLabeledEditText>(Resource.Id.Login_username);
            password = FindViewById<FloatLabeledEditText>(Resource.Id.Login_password);
            login = FindViewById<Button>(Resource.Id.Login_login);
            forgotPassword = FindViewById<Button>(Resource.Id.Login_forgotPassword);
            createNewAccount = FindViewById<Button>(Resource.Id.Login_createNewAccount);
            loading = FindViewById<ProgressBar>(Resource.Id.Login_loading);
            version = FindViewById<TextView>(Resource.Id.Login_version);
        }

        protected override void BindControls()
        {
            this.OneWayBind(ViewModel, vm => vm.Title, c => c.Title).DisposeWith(ControlBindings.Value);
            this.Bind(ViewModel, vm => vm.LoginInformation.UserName, c => c.username.Text).DisposeWith(ControlBindings.Value);
            this.Bind(ViewModel, vm => vm.LoginInformation.Password, c => c.password.Text).DisposeWith(ControlBindings.Value);
            // The login button is enabled only while the view model reports the form valid.
            this.OneWayBind(ViewModel, vm => vm.IsValid, c => c.login.Enabled).DisposeWith(ControlBindings.Value);
            this.OneWayBind(ViewModel, vm => vm.VersionField, c => c.version.Text).DisposeWith(ControlBindings.Value);

            this.WhenAnyValue(x => x.ViewModel.IsLoading)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(isLoading => loading.Visibility = isLoading ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone)
                .DisposeWith(ControlBindings.Value);

            // The first values of each login shown are the empty form, or the stored login once it has loaded: messages start with the user's first edit.
            this.WhenAnyValue(x => x.ViewModel.LoginInformation)
                .Select(login => login.WhenAnyValue(x => x.UserName, x => x.Password).Skip(1))
                .Switch()
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ =>
                {
                    // The whole view model is validated on each edit. Each field shows only the
                    // first error whose property path ends with its name, so
                    // "LoginInformation.UserName" goes to username. When a field has no error,
                    // null clears its message.
                    var errors = ViewModel.Validator.Validate(ViewModel).Errors;
                    username.Error = errors.FirstOrDefault(e => e.PropertyName.EndsWith("UserName"))?.ErrorMessage;
                    password.Error = errors.FirstOrDefault(e => e.PropertyName.EndsWith("Password"))?.ErrorMessage;
                })
                .DisposeWith(ControlBindings.Value);

            this.BindCommand(ViewModel, vm => vm.LoginCommand, c => c.login).DisposeWith(ControlBindings.Value);
            this.BindCommand(ViewModel, vm => vm.ForgotPasswordCommand, c => c.forgotPassword).DisposeWith(ControlBindings.Value);
            this.BindCommand(ViewModel, vm => vm.CreateNewAccountCommand, c => c.createNewAccount).DisposeWith(ControlBindings.Value);

            // Forgot-password and create-account open their screens without finishing this one, so
            // back returns to the sign-in form.
            this.WhenAnyObservable(x => x.ViewModel.ForgotPasswordCommand)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ => StartActivity(new Intent(this, typeof(ResetPassword))))
                .DisposeWith(ControlBindings.Value);

            this.WhenAnyObservable(x => x.ViewModel.CreateNewAccountCommand)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ => StartActivity(new Intent(this, typeof(CreateNewAccount.CreateNewAccount))))
                .DisposeWith(ControlBindings.Value);

            // Only a true value gets through. The handler waits for the temporary-password alert
            // and its OK command before it starts MainActivity. Finish then drops Login so that
            // back cannot return to it.
            this.WhenAnyValue(x => x.ViewModel.IsAuthenticated)
                .Where(authenticated => authenticated)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(async _ =>
                {
                    var account = await ValroNixRepository.Current.GetCurrentAccountAsync();
                    // The ?. skips the alert when there is no current account, and only the exact
                    // status "TemporaryPassword" shows it.
                    if (account?.Status == "TemporaryPassword")
                    {
                        var alert = new TemporaryPasswordAlert { Message = Strings.TemporaryPasswordAlert_Message };
                        await ModalAlertDialog.ShowModalAlertViewAsync(this, alert.Title, alert.Message, Strings.Common_Ok, null, null, default(Android.Graphics.Color));
                        await alert.OkCommand.ExecuteAsyncTask();
                    }

                    StartActivity(new Intent(this, typeof(MainActivity)));
                    Finish();
                })
                .DisposeWith(ControlBindings.Value);

            // On logout the stored login is reset before initialization. The continuation runs
            // whether the reset succeeds or fails, and it goes back to the UI thread before it
            // executes InitializeCommand.
            if (Intent.GetBooleanExtra("LOGOUT", false))
            {
                ViewModel.ResetLoginCommand.ExecuteAsyncTask().ContinueWith(_ => RunOnUiThread(() => ViewModel.InitializeCommand.Execute(null)));
            }
            else
            {
                // Initialization runs last, after every subscription above exists, so an immediate
                // sign-in still reaches the IsAuthenticated handler.
                ViewModel.InitializeCommand.Execute(null);
            }
        }
    }
}
