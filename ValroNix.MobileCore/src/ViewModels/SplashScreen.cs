/*
 * Startup screen model that decides where the app goes first. WarmUpCommand starts the shared
 * repository, then tries to authenticate the user. It yields Login when authentication fails, and
 * Home when it succeeds. On success it also registers any stored push token, along with the
 * platform type given to the constructor.
 */
using EightBot.BigBang.ViewModel;
using FluentValidation;
using ValroNix.MobileCore.Constants;
using ValroNix.Models;
using ReactiveUI;
using System;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using ValroNix.API.Client;

namespace ValroNix.MobileCore.ViewModels
{
    public class SplashScreen : ViewModelBase<SplashScreen>
    {
        /// <summary>
        /// Platform type that is sent with the push token when registering for notifications.
        /// </summary>
        private readonly DevicePlatformType _deviceLoginType;

        #region Visualizable Properties

        public override string Title => string.Empty;

        public override AbstractValidator<SplashScreen> Validator => null;

        #endregion Visualizable Properties

        #region Commands

        public enum NavigateTo
        {
            Login, Home
        }

        public ReactiveCommand<NavigateTo> WarmUpCommand;

        #endregion Commands

        public SplashScreen(DevicePlatformType devicePlatformType)
        {
            _deviceLoginType = devicePlatformType;
        }

        protected override void RegisterObservables()
        {
            WarmUpCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                await ValroNixRepository.Current.Startup();

                // The timeout applies after the retries, and Catch turns any remaining error or
                // timeout into false. A failed authentication therefore sends the user to Login
                // instead of faulting the command.
                var authenticated = await ValroNixRepository.Current.AuthenticateUserAsync()
                    .ToObservable()
                    .Retry(3)
                    .Timeout(Constants.Api.ApiDefaultTimeout)
                    .Catch(Observable.Return(false))
                    ;

                if (!authenticated)
                {
                    return NavigateTo.Login;
                }

                // Registration happens only after a successful authentication, and it is awaited
                // before Home is returned.
                await RegisterPushNotifications();
                return NavigateTo.Home;
            });
        }

        private async Task RegisterPushNotifications()
        {
            var token = ValroNixRepository.Current.PushNotificationDeviceToken;

            // When no token is stored, registration is skipped entirely.
            if (!string.IsNullOrEmpty(token))
            {
                var cts = new CancellationTokenSource();
                await ValroNixRepository.Current.RegisterForPushNotifications(token, this._deviceLoginType, cts.Token).ConfigureAwait(false);
            }
        }
    }
}
