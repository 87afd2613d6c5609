/*
 * Holds a user name and password as change-raising properties for binding, with no commands,
 * derived values, title text or validator.
 */
namespace ValroNix.MobileCore.ViewModels
{
    using EightBot.BigBang.ViewModel;
    using FluentValidation;
    using ValroNix.MobileCore.Values;
    using ReactiveUI;
    using System.Reactive;

    public class LoginInformation : ViewModelBase<LoginInformation>
    {
        /// <summary>
        /// Both credentials start null and accept any string, including empty; nothing here checks
        /// them.
        /// </summary>
        private string _userName;
        private string _password;
                
        public string UserName
        {
            get { return this._userName; }
            set { this.RaiseAndSetIfChanged(ref _userName, value); }
        }

        public string Password
        {
            get { return this._password; }
            set { this.RaiseAndSetIfChanged(ref _password, value); }
        }

        /// <summary>
        /// Left empty because no commands or computed properties depend on the credentials.
        /// </summary>
        protected override void RegisterObservables()
        {
        }

        public override string Title { get { return string.Empty; } }

        public override AbstractValidator<LoginInformation> Validator { get { return null; } }
    }

}
