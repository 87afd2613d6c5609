/*
 * Holds one entry of the accounting home menu: a name, an enabled flag and a detail line for
 * display. When AcceptCommand runs, it emits the name and flag as a tuple for the owning list to
 * act on.
 */
using System;
using System.Reactive;
using System.Threading.Tasks;
using FluentValidation;
using ValroNix.MobileCore.Services;
using ValroNix.Models;
using ReactiveUI;
using ValroNix.MobileCore.Values;
using EightBot.BigBang.ViewModel;

namespace ValroNix.MobileCore.ViewModels.Accounting
{
    public class AccountingHomeItem : ViewModelBase<AccountingHomeItem>
    {
        #region Properties

        protected string _name;
        public string Name
        {
            get { return _name; }
            set
            {
                this.RaiseAndSetIfChanged(ref _name, value);
            }
        }
        private bool _enabled;
        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                this.RaiseAndSetIfChanged(ref _enabled, value);
            }
        }

        protected string _detail;
        public string Detail
        {
            get { return _detail; }
            set
            {
                this.RaiseAndSetIfChanged(ref _detail, value);
            }
        }

        public override string Title
        {
            get { return string.Empty; }
        }

        public ReactiveCommand<Tuple<string, bool>> AcceptCommand { get; private set; }
        public override AbstractValidator<AccountingHomeItem> Validator
        {
            get { return null; }
        }
        #endregion

        #region Constructors

        protected override void Initialize()
        {
            base.Initialize();
            // Detail starts empty rather than null. AccountingHome overwrites it only for the
            // Payables entry.
            Detail = string.Empty;
        }

        #endregion

        #region Methods
        protected override void RegisterObservables()
        {
            // Name and Enabled are read when the command runs, not when it is created, so later
            // changes to either show up in the emitted tuple.
            AcceptCommand = ReactiveCommand.CreateAsyncTask(async _ => await System.Threading.Tasks.Task.FromResult(new Tuple<String, Boolean>(Name, Enabled)));
        }
        #endregion
    }
}
