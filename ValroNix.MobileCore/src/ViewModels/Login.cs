/*
 * Drives the login screen. On start it loads saved credentials and either signs in at once or sets
 * a flag asking the user to enter them. Username/password sign-in and Google or Facebook sign-in
 * (a token plus ThirdPartyAccountInfo) all go through the repository. Each sets IsAuthenticated
 * and NeedsUserLogin, and after a successful sign-in the push token is registered with the server.
 * Every command is null until RegisterObservables has run, and InitializeCommand relies on
 * GetVersionCommand and LoginCommand already being assigned. VersionField and IsValid are
 * recomputed reactively from the version, the credentials and the loading state.
 */
using Acr.UserDialogs;
using EightBot.BigBang.Extensions;
using EightBot.BigBang.Interfaces;
using EightBot.BigBang.ViewModel;
using FluentValidation;
using Humanizer;
using ValroNix.API.Client.Exceptions;
using ValroNix.MobileCore.Values;
using ReactiveUI;
using Splat;
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using ValroNix.MobileCore.Constants;
using ValroNix.Models;
using ValroNix.MobileCore.ViewModels.CreateNewAccount;
using ValroNix.MobileCore.Validators;

namespace ValroNix.MobileCore.ViewModels
{
	public class Login : ViewModelBase<Login>
	{
		#region Properties

		/// <summary>
		/// Platform given to the constructor, passed along with the push token in
		/// RegisterPushNotifications.
		/// </summary>
		private readonly DevicePlatformType _deviceLoginType;
		/// <summary>
		/// Backing helper for VersionField, assigned by ToProperty at the end of
		/// RegisterObservables; VersionField cannot be read before that.
		/// </summary>
		private ObservableAsPropertyHelper<string> _versionField;
		private bool _isAuthenticated;
		/// <summary>
		/// Set by the sign-in commands and cleared by ResetLogin. IsValid reads it, but IsValid is
		/// only recomputed when the username, the password or IsLoading changes.
		/// </summary>
		public bool IsAuthenticated
		{
			get { return _isAuthenticated; }
			private set { this.RaiseAndSetIfChanged(ref _isAuthenticated, value); }
		}

		private bool _needsUserLogin;
		/// <summary>
		/// Set when saved credentials are incomplete or a sign-in attempt ends unauthenticated;
		/// LoginCommand clears it on success.
		/// </summary>
		public bool NeedsUserLogin
		{
			get { return _needsUserLogin; }
			set { this.RaiseAndSetIfChanged(ref _needsUserLogin, value); }
		}

		private string _pushNotificationToken;
		/// <summary>
		/// Holds the latest registration id from the message bus; if it is still empty at sign-in,
		/// RegisterPushNotifications falls back to the repository's stored device token.
		/// </summary>
		public string PushNotificationToken
		{
			get { return _pushNotificationToken; }
			set { this.RaiseAndSetIfChanged(ref _pushNotificationToken, value); }
		}

		private string _version;
		/// <summary>
		/// Raw version text from the device info service; the formatting happens in VersionField.
		/// </summary>
		public string Version
		{
			get { return _version; }
			set { this.RaiseAndSetIfChanged(ref _version, value); }
		}

		/// <summary>
		/// For example, if Version is "1.2 (34)", this is Strings.Login_Version formatted with it,
		/// then " - " and Api.ApiType; with no version it is just Api.ApiType.
		/// </summary>
		public string VersionField
		{
			get
			{
				return this._versionField.Value;
			}
		}

		private LoginInformation _loginInformation;
		/// <summary>
		/// Replaced with an empty instance in Initialize, and again in InitializeCommand when saved
		/// information exists; its fields feed LoginCommand and IsValid.
		/// </summary>
		public LoginInformation LoginInformation
		{
			get { return _loginInformation; }
			set { this.RaiseAndSetIfChanged(ref _loginInformation, value); }
		}

        private CreateNewAccount.CreateNewAccount _thirdPartyAccountInfo;
		/// <summary>
		/// Third-party profile used to authenticate and, if that fails, to create an account before
		/// authenticating again.
		/// </summary>
		public CreateNewAccount.CreateNewAccount ThirdPartyAccountInfo
		{
		    get { return _thirdPartyAccountInfo; }
		    set { this.RaiseAndSetIfChanged(ref _thirdPartyAccountInfo, value); }
		}

        public override string Title => Strings.Login_Title;

			private readonly LoginValidator _validator = new LoginValidator();
		/// <summary>
		/// The same LoginValidator instance is reused by every IsValid evaluation.
		/// </summary>
		public override AbstractValidator<Login> Validator
		{
			get
			{
				// Return the property through the abstract validator class.
				return _validator;
			}
		}

		public ReactiveCommand<Unit> InitializeCommand { get; private set; }

		public ReactiveCommand<Unit> LoginCommand { get; private set; }

		public ReactiveCommand<Unit> LoginFacebookCommand { get; private set; }

	    public ReactiveCommand<Unit> LoginGoogleCommand { get; private set; }

	    public ReactiveCommand<Unit> SendFacebookLoginInfoCommand { get; private set; }

	    public ReactiveCommand<Unit> SendGoogleLoginInfoCommand { get; private set; }

	    public ReactiveCommand<Unit> ResetLoginCommand { get; private set; }

	    public ReactiveCommand<Unit> CreateNewAccountCommand { get; private set; }

        public ReactiveCommand<Unit> ForgotPasswordCommand { get; private set; }

		public ReactiveCommand<Unit> ResetLogin { get; private set; }

		public ReactiveCommand<Unit> GetVersionCommand { get; private set; }

		#endregion

		/// <summary>
		/// Only stores the platform; commands and observables are built later in
		/// RegisterObservables.
		/// </summary>
		public Login(DevicePlatformType devicePlatformType)
		{
			_deviceLoginType = devicePlatformType;
		}

		protected override void Initialize()
		{
			// Guarantees LoginInformation is non-null before InitializeCommand reads its UserName
			// and Password.
			LoginInformation = new LoginInformation();
		}

		protected override void RegisterObservables()
		{
			// Each token that arrives replaces the previous value, so registration uses the most
			// recent one.
			MessageBus.Current.Listen<string>("PUSH_NOTIFICATION_REGISTRATION_ID")
				.Subscribe(token =>
				{
					PushNotificationToken = token;
				});

			InitializeCommand = ReactiveCommand.CreateAsyncTask(async _ =>
			{
				// Started without awaiting it, so loading the credentials does not wait for the
				// version lookup.
				GetVersionCommand.Execute();
				var loginInfo = await ValroNixRepository.Current.RetrieveLoginInformation();
				// A null result keeps the empty instance from Initialize, so the checks below
				// still have an object to read.
				if (loginInfo != null)
				{
					LoginInformation = loginInfo;
				}

				// Both fields must be non-empty; a saved username with an empty password shows the
				// login form instead of signing in.
				if (!string.IsNullOrEmpty(LoginInformation.UserName) && !string.IsNullOrEmpty(LoginInformation.Password))
				{
					LoginCommand.Execute();
				}
				else
				{
					NeedsUserLogin = true;
				}
			});

			ResetLoginCommand = ReactiveCommand.CreateAsyncTask(async _ =>
			{
				// Clears the estimate list filter first, then logs out and resets the stored
				// password, in that order.
				Estimates.EstimateListFilter.Reset();
				await ValroNixRepository.Current.LogoutAsync();
				await ValroNixRepository.Current.ResetPassword();
			});

			LoginCommand = ReactiveCommand.CreateAsyncTask(async _ =>
			{
				try
				{
					// Set before the work starts so IsValid turns false and the form cannot be
					// submitted twice; the finally block clears it even when an error occurs.
					IsLoading = true;
					LoginInformation.UserName = LoginInformation.UserName.Trim();
					// The wait is bounded by Api.ApiDefaultTimeout. Any error that escapes ends
					// the command and reaches the handlers registered just below.
					IsAuthenticated =
						await
							ValroNixRepository.Current.AuthenticateUserAsync(LoginInformation.UserName,
									LoginInformation.Password)
								.ToObservable()
								.Retry(3)
								.Timeout(Api.ApiDefaultTimeout);

					NeedsUserLogin = !IsAuthenticated;

					if (IsAuthenticated)
					{
						await RegisterPushNotifications();
					}
				}
				finally
				{
					IsLoading = false;
				}
			});

			// Authentication failures become a user error with the incorrect-credentials message;
			// account access failures become one titled "Error".
			LoginCommand.CatchAndThrowUserError<Unit, AuthenticationException>("Failed to Authenticate", Strings.Exception_LoginInformationIncorrect);
			LoginCommand.CatchAndThrowUserError<Unit, AccountAccessException>("Error", "");
			// Completes at once with Unit and does no sign-in work itself.
			LoginGoogleCommand = ReactiveCommand.CreateAsyncTask(async _ =>
			{
                return await Task.FromResult(Unit.Default);
			});

            // The command parameter is cast to string as the Google id token. The command first
            // tries a direct sign-in; if that fails, it creates an account and, when creation
            // succeeds, signs in again.
            SendGoogleLoginInfoCommand = ReactiveCommand.CreateAsyncTask(async idToken =>
			{
				try
				{
					IsLoading = true;
                    // Cleared so a success from an earlier attempt cannot skip the
                    // account-creation path.
                    IsAuthenticated = false;

                    if (ThirdPartyAccountInfo != null)
                    {
                        IsAuthenticated = await ValroNixRepository.Current.AuthenticateGoogleUserAsync(
                                (string)idToken, ThirdPartyAccountInfo.EmailAddress, ThirdPartyAccountInfo.FirstName,
                                ThirdPartyAccountInfo.LastName, CancellationToken);
                    }

                    if (!IsAuthenticated)
                    {
                        var loginResult =
                            await
                            ValroNixRepository.Current.CreateNewAccountAsync(ThirdPartyAccountInfo, CancellationToken);

                        // The second sign-in is tried only when Item1 of the creation result is
                        // true.
                        if (loginResult.Item1)
                        {
                            // Unlike the first attempt, this one is bounded by the timeout, and
                            // Catch turns any error into false, so the failure branch below
                            // handles it.
                            IsAuthenticated =
                            await
                            ValroNixRepository.Current.AuthenticateGoogleUserAsync(
                                (string)idToken, ThirdPartyAccountInfo.EmailAddress, ThirdPartyAccountInfo.FirstName,
                                ThirdPartyAccountInfo.LastName, CancellationToken)
                                .ToObservable()
                                .Retry(3)
                                .Timeout(Api.ApiDefaultTimeout)
                                .Catch(Observable.Return(false));
                        }
                    }

                    // The user error is awaited before NeedsUserLogin is set, so the form
                    // reappears only after the error is handled.
                    if (!IsAuthenticated)
                    {
                        await UserError.Throw(string.Format("Failed to Authenticate", "Failed to login with Google. Please check your network connection."));
                        NeedsUserLogin = true;
                    }
                    else
                    {
                        await RegisterPushNotifications();
                    }
				}
				finally
				{
					IsLoading = false;
				}
			});

			LoginFacebookCommand = ReactiveCommand.CreateAsyncTask(async _ =>
			{
				return await Task.FromResult(Unit.Default);
			});

			// Same flow as the Google command but with a Facebook access token. Here any exception
			// is caught, logged and swallowed, so the command itself completes without error.
			SendFacebookLoginInfoCommand = ReactiveCommand.CreateAsyncTask(async accessToken =>
			{
				try
				{
					IsLoading = true;
					IsAuthenticated = false;

					if (ThirdPartyAccountInfo != null)
					{
						IsAuthenticated = await ValroNixRepository.Current.AuthenticateFacebookUserAsync(
								(string)accessToken, ThirdPartyAccountInfo.EmailAddress, ThirdPartyAccountInfo.FirstName,
								ThirdPartyAccountInfo.LastName, CancellationToken);
					}

					if (!IsAuthenticated)
					{
						var loginResult =
							await
							ValroNixRepository.Current.CreateNewAccountAsync(ThirdPartyAccountInfo, CancellationToken);

						if (loginResult.Item1)
						{
							IsAuthenticated =
							await
							ValroNixRepository.Current.AuthenticateFacebookUserAsync(
								(string)accessToken, ThirdPartyAccountInfo.EmailAddress, ThirdPartyAccountInfo.FirstName,
								ThirdPartyAccountInfo.LastName, CancellationToken)
								.ToObservable()
								.Retry(3)
								.Timeout(Api.ApiDefaultTimeout)
								.Catch(Observable.Return(false));
						}
					}

					if (!IsAuthenticated)
					{
						await UserError.Throw(string.Format("Failed to Authenticate", "Failed to login with Facebook. Please check your network connection."));
						NeedsUserLogin = true;
					}
					else
					{
						await RegisterPushNotifications();
					}
				}
				catch (Exception e)
				{
					// Sends the error to every registered IAnalytics service on a background task
					// that is not awaited, so logging does not delay clearing IsLoading.
					Task.Run(() =>
					{
						var analytics = Locator.Current.GetServices<IAnalytics>();
						foreach (var analytic in analytics)
						{
							analytic.LogError("Login Facebook Exception", $"Failed to Authenticate due to exception in ViewModel SendFacebookLoginInfoCommand", $"{e.Message}\n{e.StackTrace}");
						}
					}).FireAndForget();
				}
				finally
				{
					IsLoading = false;
				}
			});

			CreateNewAccountCommand = ReactiveCommand.CreateAsyncTask(async _ =>
			{
				return await Task.FromResult(Unit.Default);
			});

			ForgotPasswordCommand = ReactiveCommand.CreateAsyncTask(async _ =>
			{
				return await Task.FromResult(Unit.Default);
			});

			// Only clears the flag; unlike ResetLoginCommand it makes no repository call.
			ResetLogin = ReactiveCommand.CreateAsyncTask(async _ =>
			{
				IsAuthenticated = false;
				return await Task.FromResult(Unit.Default);
			});

			GetVersionCommand = ReactiveCommand.CreateAsyncTask(async _ =>
			{
				// If no IDeviceInfo service is registered, Version keeps its previous value.
				var info = Locator.CurrentMutable.GetService<IDeviceInfo>();
				if (info != null)
				{
					Version = info.FormattedApplicationVersionAndBuildNumber;
				}
				return await Task.FromResult(Unit.Default);
			});

			this.WhenAnyValue(vm => vm.Version,
				(version) =>
				{
					var versionString = !string.IsNullOrEmpty(version) ? string.Format(Strings.Login_Version, version) : string.Empty;
					return !string.IsNullOrEmpty(versionString) ? "{0} - {1}".FormatWith(versionString, Api.ApiType) : Api.ApiType;
				})
				.ToProperty(this, vm => vm.VersionField, out _versionField);

			// IsValid is true only when not loading, not authenticated and the validator passes.
			// It starts as false and also trims the username in place on each evaluation.
			this.WhenAnyValue(u => u.LoginInformation.UserName, p => p.LoginInformation.Password, l => l.IsLoading,
										(username, password, isLoading) =>
										{
											if (LoginInformation != null && LoginInformation.UserName != null)
											{
												LoginInformation.UserName = LoginInformation.UserName.Trim();
											}
											return !isLoading &&
											  !IsAuthenticated &&
											  Validator.Validate(this).IsValid;
										})
										.ToProperty(this, v => v.IsValid, out _isValid, false);
		}

        /// <summary>
        /// Uses the token from the message bus, or else the repository's stored device token; if
        /// both are empty, nothing is registered. No cancellation is ever requested on the token
        /// source, and nothing runs after the ConfigureAwait(false) continuation.
        /// </summary>
        private async Task RegisterPushNotifications()
        {
            if (string.IsNullOrEmpty(PushNotificationToken))
            {
                PushNotificationToken = ValroNixRepository.Current.PushNotificationDeviceToken;
            }

            if (!string.IsNullOrEmpty(PushNotificationToken))
            {
                var cancellationTokenSource = new CancellationTokenSource();
                var registerResult =
                    await
                        ValroNixRepository.Current.RegisterForPushNotifications(PushNotificationToken, _deviceLoginType,
                            cancellationTokenSource.Token).ConfigureAwait(false);
            }
        }
	}
}
