/*
 * A contact-search screen's view model tied to an estimate by its id, holding a primary contact,
 * two contact lists and a validator. Both commands complete at once with Unit.Default and do
 * nothing else.
 */
using System;

using FluentValidation;

using ReactiveUI;
using ValroNix.API.Client;
using Splat;
using Akavache;
using ValroNix.Models;
using System.Threading.Tasks;
using Acr.UserDialogs;
using ValroNix.MobileCore.Validators.Contacts;
using ValroNix.MobileCore.Validators.Estimates;
using ValroNix.MobileCore.Helpers;
using ValroNix.MobileCore.Values;
using EightBot.BigBang.ViewModel;

namespace ValroNix.MobileCore.ViewModels.Contacts
{
    public class ContactSearch : ViewModelBase<ContactSearch>
    {
        int _estimateId;
        /// <summary>
        /// RaiseAndSetIfChanged writes the field and raises a change notification only when the new
        /// id differs from the stored one.
        /// </summary>
        public int EstimateId { get { return _estimateId; } set { this.RaiseAndSetIfChanged(ref _estimateId, value); } }
        /// <summary>
        /// Each view model gets its own validator instance, which the Validator override below
        /// returns.
        /// </summary>
        readonly ContactSearchValidator _contactSearchValidator = new ContactSearchValidator();
        public override FluentValidation.AbstractValidator<ContactSearch> Validator => _contactSearchValidator;

        ValroNix.Models.ContactModel _primaryContact;
        public ValroNix.Models.ContactModel PrimaryContact { get { return _primaryContact; } set { this.RaiseAndSetIfChanged(ref _primaryContact, value); } }

        public ReactiveList<ValroNix.Models.ContactModel> AllContacts { get; private set; }
        public ReactiveList<ValroNix.Models.ContactModel> SelectedContacts { get; private set; }


        public override string Title => ValroNix.MobileCore.Values.Strings.ContactSearch_Title;

        public ReactiveCommand<System.Reactive.Unit> AddNewContactCommand { get; private set; }
        public ReactiveCommand<System.Reactive.Unit> NavigateBackCommand { get; private set; }

        protected override void RegisterObservables()
        {
            // The task is already completed, so the command finishes as soon as it is executed.
            AddNewContactCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            { 
                return await Task.FromResult(System.Reactive.Unit.Default);
            });

            NavigateBackCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            { 
                return await Task.FromResult(System.Reactive.Unit.Default);
            });
        }
    }
}
