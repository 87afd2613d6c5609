namespace ValroNix.MobileCore.ViewModels.About
{
    using EightBot.BigBang.Interfaces;
    using EightBot.BigBang.ViewModel;
    using FluentValidation;
    using ValroNix.MobileCore.Values;
    using ReactiveUI;
    using Splat;
    using System;
    using System.Net.Http.Formatting;
    using System.Reactive;
    using System.Reactive.Linq;

    public class About : ViewModelBase<About>
    {
        /// <summary>
        /// Fixed at construction and read on every LoadCommand run to pick the licensing statement;
        /// false, the default, selects the general text.
        /// </summary>
        private bool _showAppleSpecific;
        private string _version;
        private string _copyright;
        private string _termsOfUseLink;
        private string _privacyPolicyLink;
        private string _thirdPartyLicensingStatement;

        public string Version
        {
            get { return _version; }
            set { this.RaiseAndSetIfChanged(ref _version, value); }
        }

        public string Copyright
        {
            get { return _copyright; }
            set { this.RaiseAndSetIfChanged(ref _copyright, value); }
        }

        public string TermsOfUseLink
        {
            get { return _termsOfUseLink; }
            set { this.RaiseAndSetIfChanged(ref _termsOfUseLink, value); }
        }

        public string PrivacyPolicyLink
        {
            get { return _privacyPolicyLink; }
            set { this.RaiseAndSetIfChanged(ref _privacyPolicyLink, value); }
        }

        public string ThirdPartyLicensingStatement
        {
            get { return _thirdPartyLicensingStatement; }
            set { this.RaiseAndSetIfChanged(ref _thirdPartyLicensingStatement, value); }
        }

        public override string Title { get { return Strings.About_Title; } }
        public override AbstractValidator<About> Validator { get { return null; } }

        /// <summary>
        /// Stays null until RegisterObservables assigns it.
        /// </summary>
        public ReactiveCommand<bool> LoadCommand { get; private set; }

        public About(bool showAppleSpecific = false)
        {
            this._showAppleSpecific = showAppleSpecific;
        }


        protected override void RegisterObservables()
        {
            this.LoadCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                var deviceInfo = Locator.CurrentMutable.GetService<IDeviceInfo>();
                // When no IDeviceInfo resolves, Version keeps its prior value instead of failing;
                // on a fresh instance that value is null.
                if (deviceInfo != null)
                    this.Version = deviceInfo.FormattedApplicationVersionAndBuildNumber;

                this.Copyright = Strings.About_Copyright;
                this.TermsOfUseLink = Strings.About_TermsOfUseLink;
                this.PrivacyPolicyLink = Strings.About_PrivacyPolicyLink;

                if (this._showAppleSpecific) this.ThirdPartyLicensingStatement = Strings.About_ThirdPartyLicensingStatement_iOS;
                else this.ThirdPartyLicensingStatement = Strings.About_ThirdPartyLicensingStatement;

                // Awaiting Observable.Return(true) completes with its single value, so the
                // command's result is true once the writes above finish.
                return await Observable.Return(true);
            });
        }
    }
}
