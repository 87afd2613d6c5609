/*
 * View model for choosing an account type. It exposes a title, a validator, and two asynchronous
 * commands that are created in RegisterObservables rather than in a constructor.
 */
using EightBot.BigBang.Extensions;
using EightBot.BigBang.ViewModel;
using FluentValidation;
using ValroNix.MobileCore.Validators;
using ValroNix.MobileCore.Values;
using ReactiveUI;
using System;
using System.Reactive;
using System.Threading.Tasks;

namespace ValroNix.MobileCore.ViewModels
{
    public class SetAccountType : ViewModelBase<SetAccountType>
    {
        #region Visualization Properties

        public override string Title => Strings.SetAccountType_Title;

        /// <summary>
        /// A single validator instance is created with the object, and Validator returns that same
        /// instance on every access.
        /// </summary>
        private readonly SetAccountTypeValidator _validator = new SetAccountTypeValidator();

        public override AbstractValidator<SetAccountType> Validator => _validator;

        #endregion Visualization Properties

        #region Commands

        public ReactiveCommand<bool> StartTrialCommand { get; private set; }

        public ReactiveCommand<bool> EnterPaymentCommand { get; private set; }

        #endregion

        protected override void RegisterObservables()
        {
            // Each command completes immediately with true and does no other work, so a subscriber
            // receives true on every execution.
            StartTrialCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                return await Task.FromResult(true);
            });

            EnterPaymentCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                return await Task.FromResult(true);
            });
        }
    }
}
