using System;
using System.Reactive.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using EightBot.BigBang.Droid.Activities;
using EightBot.BigBang.Extensions;
using ValroNix.Models;
using ReactiveUI;
using NavigateTo = ValroNix.MobileCore.ViewModels.SplashScreen.NavigateTo;

namespace ValroNix.Droid.Activities
{
    /// <summary>
    /// The estimates app's launcher: it warms the app up (the repository, a sign-in with the stored
    /// login) and goes on to the main screen when that signs in, else to Login.
    /// </summary>
    [Activity(Label = "ValroNix Estimates", MainLauncher = true, Icon = "@drawable/RENTAREL_SplashLogo", Theme = "@style/RENTAREL.Orange",
              ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class SplashScreen : FragmentActivityBase<MobileCore.ViewModels.SplashScreen>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            ViewModel = new MobileCore.ViewModels.SplashScreen(DevicePlatformType.Andrioid);
        }

        protected override void SetupUserInterface(Bundle savedInstanceState)
        {
            SetContentView(Resource.Layout.SplashScreen);
        }

        protected override void BindControls()
        {
            // A warm-up that fails (the push registration after a sign-in) leads to Login too.
            this.WhenAnyObservable(x => x.ViewModel.WarmUpCommand)
                .Merge(this.WhenAnyObservable(x => x.ViewModel.WarmUpCommand.ThrownExceptions).Select(_ => NavigateTo.Login))
                .Take(1)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(next =>
                {
                    StartActivity(new Intent(this, next == NavigateTo.Home ? typeof(MainActivity) : typeof(Login)));
                    Finish();
                })
                .DisposeWith(ControlBindings.Value);

            ViewModel.WarmUpCommand.Execute(null);
        }
    }
}
