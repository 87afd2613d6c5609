/*
 * View models for the settings screens. SettingsMenu builds a list of Setting entries from the
 * current account and login, and routes each entry's AcceptCommand through SettingSelected to one
 * of its own commands. Profile derives IsValid and Title from its fields. ManagePaymentInfo loads
 * and saves the account's payment details, building ExpirationDate from separate month and year
 * strings. SettingsEnvironmentViewModel flips the stored environment choice after the user
 * confirms, then fires LogoutCommand. Most navigation commands here only complete with a value, so
 * any effect comes from whatever subscribes to them.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;

using AutoMapper;
using AutoMapper.QueryableExtensions;

using EightBot.BigBang.ViewModel;

using FluentValidation;

using Humanizer;

using ValroNix.MobileCore.Constants;
using ValroNix.MobileCore.Extensions;
using ValroNix.MobileCore.Helpers;
using ValroNix.MobileCore.Validators.Settings;
using ValroNix.MobileCore.Values;

using ValroNix.Models;

using ReactiveUI;

using Strings = ValroNix.MobileCore.Values.Strings;

namespace ValroNix.MobileCore.ViewModels.Settings
{
	/// <summary>
	/// Menu of settings entries whose contents depend on the account role and the login.
	/// </summary>
	public class SettingsMenu : ViewModelBase<SettingsMenu>
	{
		/// <summary>
		/// Refreshed from the current account on every run of GetSettingsListCommand; the
		/// list-building code reads it right after assignment to decide whether the profile entry
		/// is shown.
		/// </summary>
		private AccountRoleType _accountRole;
		public AccountRoleType AccountRole { get { return _accountRole; } set { this.RaiseAndSetIfChanged (ref _accountRole, value); } }

		public override AbstractValidator<SettingsMenu> Validator {
			get { return null; }
		}

		/// <summary>
		/// Created in Initialize and rebuilt by GetSettingsListCommand, so Initialize must have run
		/// before that command executes.
		/// </summary>
		public ReactiveList<Setting> SettingsList {get;private set;}
		public ReactiveCommand<bool> GetSettingsListCommand { get; private set; }
		public ReactiveCommand<bool> NavigateBackCommand { get; private set; }
		public ReactiveCommand<bool> PasswordManagementCommand { get; private set; }
		public ReactiveCommand<bool> RatesCommand { get; private set; }
		public ReactiveCommand<bool> ConfigureEnvironmentCommand { get; private set; }
		public ReactiveCommand<bool> AddUsersCommand { get; private set; }
		public ReactiveCommand<bool> BillingCommand { get; private set; }
		public ReactiveCommand<bool> MyProfileCommand { get; private set; }

		public override string Title {
			get { return Strings.Settings_Title; }
		}

		public SettingsMenu ()
		{
			
		}

		protected override void Initialize()
		{
			SettingsList = new ReactiveList<Setting>();
		}

		protected override void RegisterObservables()
		{
            // Both repository awaits happen inside the suppression block, so the clear and the
            // adds reach observers as one batch instead of one change per item.
            GetSettingsListCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                using(SettingsList.SuppressChangeNotifications())
                {
				    var account = await ValroNixRepository.Current.GetCurrentAccountAsync();
				    AccountRole = account.AccountRole;
					// Clearing first keeps repeated runs from piling up duplicate entries; each
					// run creates fresh Setting objects and subscriptions.
					SettingsList.Clear();

					// Kept in its own variable so the same instance can be removed by reference
					// further down.
					var profileSetting = new Setting { Name = Strings.Settings_MyProfile};
					var settings = new List<Setting>(new[]
					{
						profileSetting,
						new Setting { Name = Strings.Settings_PasswordManagement },
						new Setting { Name = Strings.Settings_Rates },
					});

					var currentLogin = await ValroNixRepository.Current.RetrieveLoginInformation();
					// The environment entry appears when the stored flag is on or the user name
					// starts with "demo" in any case, e.g. "DemoUser" or "DEMO1"; a null login
					// makes the comparison null == true, which is false.
					if(ValroNix.MobileCore.Helpers.Settings.EnvironmentSettingsEnabled || currentLogin?.UserName.StartsWith("demo", StringComparison.OrdinalIgnoreCase) == true)
						settings.Add(new Setting { Name = Strings.Settings_Environment});

					// For these two roles the list ends up as Password Management and Rates, plus
					// Environment when the rule above added it.
					if(AccountRole == AccountRoleType.InspectorSuper || AccountRole == AccountRoleType.CSR)
						settings.Remove(profileSetting);


					SettingsList.AddRange(settings);
					// Each AcceptCommand yields its entry's Name, so choosing an entry in the view
					// calls SettingSelected with that name.
					foreach (var setting in SettingsList)
						setting.AcceptCommand.Subscribe(s =>
								SettingSelected(s));
				}
                // The command always completes with true once the list is built.
                return await Task.FromResult(true);
            });

            // These commands do no work and complete with true; views react by subscribing to
            // them.
            NavigateBackCommand = ReactiveCommand.CreateAsyncTask(async _ => await Task.FromResult(true));
            PasswordManagementCommand = ReactiveCommand.CreateAsyncTask(async _ => await Task.FromResult(true));
            RatesCommand = ReactiveCommand.CreateAsyncTask(async _ => await Task.FromResult(true));
			ConfigureEnvironmentCommand = ReactiveCommand.CreateAsyncTask(async _ => await Task.FromResult(true));
            AddUsersCommand = ReactiveCommand.CreateAsyncTask(async _ => await Task.FromResult(true));
            BillingCommand = ReactiveCommand.CreateAsyncTask(async _ => await Task.FromResult(true));
            MyProfileCommand = ReactiveCommand.CreateAsyncTask(async _ => await Task.FromResult(true));
		}

		/// <summary>
		/// Compares the name against each localized setting string in turn with case-sensitive
		/// ordinal equality, executes the first matching command and stops; a name that matches
		/// none does nothing.
		/// </summary>
		public void SettingSelected(string settingName)
		{
            if (settingName.Equals(Strings.Settings_PasswordManagement))
            {
                PasswordManagementCommand.Execute(null);
                return;
            }
            if (settingName.Equals(Strings.Settings_MyProfile))
            {
                MyProfileCommand.Execute(null);
                return;
            }
            if (settingName.Equals(Strings.Settings_Rates))
            {
                RatesCommand.Execute(null);
                return;
            }
            if (settingName.Equals(Strings.Settings_Billing))
            {
                BillingCommand.Execute(null);
                return;
            }
            if (settingName.Equals(Strings.Settings_AddUsers))
            {
                AddUsersCommand.Execute(null);
                return;
            }
            if (settingName.Equals(Strings.Settings_Environment))
			{
				ConfigureEnvironmentCommand.Execute(null);
                return;
            }
        }
	}


	/// <summary>
	/// One menu entry; its only behavior is reporting its own name when accepted.
	/// </summary>
	public class Setting : ViewModelBase<Setting>
	{
		protected string _name;
		public string Name {get{return _name;} set {this.RaiseAndSetIfChanged(ref _name, value);}}
		public override string Title
		{
			get { return string.Empty; }
		}

        public ReactiveCommand<string> AcceptCommand { get; private set; }

		public override AbstractValidator<Setting> Validator {
			get { return null; }
		}

		protected override void RegisterObservables()
		{
			// Name is read when the command runs, not when it is created, so a later rename is
			// what gets emitted.
			AcceptCommand = ReactiveCommand.CreateAsyncTask(async _ => await Task.FromResult(Name));
		}
	}

	/// <summary>
	/// Editable user profile with validation and a display title built from the name.
	/// </summary>
	public class Profile : ViewModelBase<Profile>
	{
		int _accountId;
		string _firstName;
		string _lastName;
		string _companyName;
		string _streetAddress1;
		string _streetAddress2;
		string _city;
		string _state;
		string _zip;
		string _countryCode;
		string _currentStreetAddress1;
		string _currentStreetAddress2;
		string _currentCity;
		string _currentState;
		string _currentZip;
		string _currentCountryCode;
		string _cellPhone;
		string _otherPhone;
		string _fedId;
		string _userId;
		bool _isTrial;
		bool _isOwner;
		string _brainTreeCustomerId;
		string _brainTreeCreditCardToken;
		bool _available;
		/// <summary>
		/// Each Profile owns its own validator instance, which the Validator property exposes.
		/// </summary>
		readonly ProfileValidator _profileValidator = new ProfileValidator();
		protected ObservableAsPropertyHelper<string> _title;

		public override AbstractValidator<Profile> Validator { get { return _profileValidator; } }

		public int AccountId { get { return _accountId; } set { this.RaiseAndSetIfChanged(ref _accountId, value); } }
		public string UserId { get { return _userId; } set { this.RaiseAndSetIfChanged(ref _userId, value); } }
		public bool IsTrial { get { return _isTrial; } set { this.RaiseAndSetIfChanged(ref _isTrial, value); } }

		public string FirstName { get { return _firstName; } set { this.RaiseAndSetIfChanged(ref _firstName, value); } }
		public string LastName { get { return _lastName; } set { this.RaiseAndSetIfChanged(ref _lastName, value); } }
		public string CompanyName { get { return _companyName; } set { this.RaiseAndSetIfChanged(ref _companyName, value); } }

		public string StreetAddress1 { get { return _streetAddress1; } set { this.RaiseAndSetIfChanged(ref _streetAddress1, value); } }
		public string StreetAddress2 { get { return _streetAddress2; } set { this.RaiseAndSetIfChanged(ref _streetAddress2, value); } }
		public string City { get { return _city; } set { this.RaiseAndSetIfChanged(ref _city, value); } }
		public string State { get { return _state; } set { this.RaiseAndSetIfChanged(ref _state, value); } }
		public string Zip { get { return _zip; } set { this.RaiseAndSetIfChanged(ref _zip, value); } }
		public string CountryCode { get { return _countryCode; } set { this.RaiseAndSetIfChanged(ref _countryCode, value); } }

		public string CurrentStreetAddress1 { get { return _currentStreetAddress1; } set { this.RaiseAndSetIfChanged(ref _currentStreetAddress1, value); } }
		public string CurrentStreetAddress2 { get { return _currentStreetAddress2; } set { this.RaiseAndSetIfChanged(ref _currentStreetAddress2, value); } }
		public string CurrentCity { get { return _currentCity; } set { this.RaiseAndSetIfChanged(ref _currentCity, value); } }
		public string CurrentState { get { return _currentState; } set { this.RaiseAndSetIfChanged(ref _currentState, value); } }
		public string CurrentZip { get { return _currentZip; } set { this.RaiseAndSetIfChanged(ref _currentZip, value); } }
		public string CurrentCountryCode { get { return _currentCountryCode; } set { this.RaiseAndSetIfChanged(ref _currentCountryCode, value); } }

		public string CellPhone { get { return _cellPhone; } set { this.RaiseAndSetIfChanged(ref _cellPhone, value); } }
		public string OtherPhone { get { return _otherPhone; } set { this.RaiseAndSetIfChanged(ref _otherPhone, value); } }
		public string FedId { get { return _fedId; } set { this.RaiseAndSetIfChanged(ref _fedId, value); } }


		public bool IsOwner { get { return _isOwner; } set { this.RaiseAndSetIfChanged(ref _isOwner, value); } }
		public string BrainTreeCustomerId { get { return _brainTreeCustomerId; } set { this.RaiseAndSetIfChanged(ref _brainTreeCustomerId, value); } }
		public string BrainTreeCreditCardToken { get { return _brainTreeCreditCardToken; } set { this.RaiseAndSetIfChanged(ref _brainTreeCreditCardToken, value); } }
		public bool Available { get { return _available; } set { this.RaiseAndSetIfChanged(ref _available, value); } }


		protected override void RegisterObservables()
		{
			// IsValid starts false and is recomputed only when one of these four fields changes,
			// yet each time the validator checks the whole object, so rules on other fields count
			// but only take effect after one of the four changes.
			this.WhenAnyValue(fn => fn.FirstName,
					ln => ln.LastName,
					cp => cp.CellPhone,
					op => op.OtherPhone,
					(fn, ln, cp, op) => Validator.Validate(this).IsValid)
				.ToProperty(this, v => v.IsValid, out _isValid, false);
			
			// Title joins the two names with a space and title-cases them, e.g. "jane" and "DOE"
			// give "Jane Doe"; a null part formats as empty, leaving a stray space.
			this.WhenAnyValue(fn => fn.FirstName,
					ln => ln.LastName,
					(fn, ln) => string.Format("{0} {1}", fn, ln).Transform(To.TitleCase))
				.ToProperty(this, v => v.Title, out _title);
		}

		/// <summary>
		/// _title is only assigned in RegisterObservables, so reading Title before that runs
		/// throws.
		/// </summary>
		public override string Title
		{
			get { return _title.Value; }
		}
	}

	/// <summary>
	/// Editor for the account's card details, loaded from and saved back to the repository.
	/// </summary>
	public class ManagePaymentInfo : ViewModelBase<ManagePaymentInfo>
	{
		/// <summary>
		/// Created in Initialize; the expiration setters write straight into it, so Initialize must
		/// run before either is set.
		/// </summary>
		private Account _account;
		private string _expirationMonth;
		private string _expirationYear;

		public override string Title { get { return Strings.Settings_Billing; } }

		private readonly ManagePaymentInfoValidator _validator = new ManagePaymentInfoValidator();
		public override AbstractValidator<ManagePaymentInfo> Validator { get { return _validator; } }
		public Account Account { get { return _account; } set { this.RaiseAndSetIfChanged(ref _account, value); } }
		/// <summary>
		/// Setting the month or the year rebuilds ExpirationDate from both strings.
		/// </summary>
		public string ExpirationMonth 
		{ 
			get { return _expirationMonth;} 
			set 
			{
				this.RaiseAndSetIfChanged(ref _expirationMonth, value);
				SetAccountExpirationDateTime();
			} 
		}
		public string ExpirationYear 
		{ 
			get { return _expirationYear;}
			set
			{
				this.RaiseAndSetIfChanged(ref _expirationYear, value);
				SetAccountExpirationDateTime();
			}
		}
		/// <summary>
		/// Filled by LoadCommand with a fixed set of three card types.
		/// </summary>
		public ReactiveList<AccountPaymentInfo.CreditCardType> CardTypesForDisplay { get; private set; }

		public ReactiveCommand<Unit> LoadCommand { get; private set; }
		public ReactiveCommand<Unit> NavigateBackCommand { get; private set; }
		public ReactiveCommand<Unit> SaveCommand { get; private set; }

		protected override void Initialize()
		{
			Account = new Account();
			CardTypesForDisplay = new ReactiveList<AccountPaymentInfo.CreditCardType>();
		}

		protected override void RegisterObservables()
		{
			// A null account from the repository leaves the current Account untouched; the card
			// type list is still rebuilt either way.
			LoadCommand = ReactiveCommand.CreateAsyncTask(async obj =>
			{
				try
				{
					IsLoading = true;
					var cancellationTokenSource = new CancellationTokenSource();
					var cardTypes = new List<AccountPaymentInfo.CreditCardType> 
					{
						new AccountPaymentInfo.CreditCardType { CardType = Strings.CreditCardType_AmericanExpress},
						new AccountPaymentInfo.CreditCardType { CardType = Strings.CreditCardType_Discover},
						new AccountPaymentInfo.CreditCardType { CardType = Strings.CreditCardType_Visa},
					};
					
					// Get the Account Information
					var account = await ValroNixRepository.Current.GetUserAccountAsync(cancellationTokenSource.Token);
					if (account != null)
					{
						Account.Remap(account);
					}

					// Update the ViewModel
					using (CardTypesForDisplay.SuppressChangeNotifications())
					{
						CardTypesForDisplay.Clear();
						CardTypesForDisplay.AddRange(cardTypes);
					}
				}
				finally
				{
					// Runs even when the fetch throws, so the busy state is never left stuck on.
					IsLoading = false;
				}
			});
			// NavigateBackCommand is assigned after this lambda is created but is read only when
			// the save completes, by which point it exists.
			SaveCommand = ReactiveCommand.CreateAsyncTask(async obj =>
			{
				try
				{
					IsLoading = true;
					var cancellationTokenSource = new CancellationTokenSource();
					var result = await ValroNixRepository.Current.SaveAccountPaymentInfoAsync(Account, cancellationTokenSource.Token);
					if (result)
					{
						NavigateBackCommand.Execute(null);
					}
					else
					{
						// A false result turns into a user error carrying the failure message
						// instead of navigating back.
						UserError.Throw(Strings.Exception_UpdatingPaymentInfoFailed);
					}
				}
				finally
				{
					IsLoading = false;
				}
			});
			NavigateBackCommand = ReactiveCommand.CreateAsyncTask(async obj => await Task.FromResult(Unit.Default));

			// Invalid whenever a load or save is in progress; otherwise the full validator runs
			// each time a watched card field or the loading flag changes.
			this.WhenAnyValue(mr => mr.Account.CardNumber,
								   mr => mr.Account.CardType,
								   mr => mr.Account.ExpirationDate,
								   mr => mr.Account.SecurityCode,
								   l => l.IsLoading,
								   (dlr, dm, dtr, tl, isLoading) => !isLoading && Validator.Validate(this).IsValid)
					.ToProperty(this, v => v.IsValid, out _isValid, false);
		}

		/// <summary>
		/// The day is always set to 1. Any parse or range failure falls back to DateTime.MinValue,
		/// e.g. month "13", a non-numeric year, or a year still null because only the month has
		/// been entered so far.
		/// </summary>
		private void SetAccountExpirationDateTime()
		{
			try
			{
				_account.ExpirationDate = new DateTime(int.Parse(_expirationYear), int.Parse(_expirationMonth), 1);
			}
			catch (Exception)
			{
				_account.ExpirationDate = DateTime.MinValue;
			}
		}
	}

	/// <summary>
	/// Shows which API environment is in use and lets the user switch to the other one.
	/// </summary>
	public class SettingsEnvironmentViewModel : ViewModelBase<SettingsEnvironmentViewModel>
	{
		private string _currentApiUrl;
		private string _currentApiName;
		private string _buttonTitle;

		public override string Title
		{
			get { return Strings.Settings_Environment; }
		}

		public override AbstractValidator<SettingsEnvironmentViewModel> Validator
		{
			get { return null; }
		}

		public string CurrentApiUrl
		{
			get { return _currentApiUrl; }
			set { this.RaiseAndSetIfChanged(ref _currentApiUrl, value); }
		}

		public string CurrentApiName
		{
			get { return _currentApiName; }
			set { this.RaiseAndSetIfChanged(ref _currentApiName, value); }
		}

		public string ButtonTitle
		{
			get { return _buttonTitle; }
			set { this.RaiseAndSetIfChanged(ref _buttonTitle, value); }
		}

		/// <summary>
		/// Captured once at construction; the button names whichever environment is not active, so
		/// with UseSecondaryEnvironment true it offers the primary one.
		/// </summary>
		public SettingsEnvironmentViewModel()
		{
			CurrentApiUrl = Api.ApiBase;
			CurrentApiName = Api.ApiType;
			ButtonTitle = $"Switch to {(Helpers.Settings.UseSecondaryEnvironment ? Api.PrimaryApiType : Api.SecondaryApiType)}";
		}

		public ReactiveCommand<bool> NavigateBackCommand { get; private set; }
		public ReactiveCommand<Unit> SwitchEnvironmentCommand { get; private set; }
		public ReactiveCommand<bool> LogoutCommand { get; private set; }

		protected override void RegisterObservables()
		{
			// Cancelling the dialog changes nothing. Confirming turns EnvironmentSettingsEnabled
			// on, which keeps the Environment entry in SettingsMenu for any user, then toggles the
			// environment and executes LogoutCommand. That command is assigned below but is read
			// only at run time.
			SwitchEnvironmentCommand = ReactiveCommand.CreateAsyncTask(async _ =>
			{
				var confirm = await Acr.UserDialogs.UserDialogs.Instance.ConfirmAsync(
					"Are you sure? You'll be logged out and redirected to the login page.");

				if(!confirm)
					return;

				Helpers.Settings.EnvironmentSettingsEnabled = true;
				Helpers.Settings.UseSecondaryEnvironment = !Helpers.Settings.UseSecondaryEnvironment;
				LogoutCommand.Execute(null);
			});
			// Both complete with true; logout and navigation happen in whatever observes them.
			NavigateBackCommand = ReactiveCommand.CreateAsyncTask(async _ => await Task.FromResult(true));
			LogoutCommand = ReactiveCommand.CreateAsyncTask(async _ => await Task.FromResult(true));
		}
	}
}
