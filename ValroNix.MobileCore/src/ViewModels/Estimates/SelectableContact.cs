/*
 * Wraps one Contact with flags that the contact selection list sets and reads: whether it is
 * picked, whether an email is required, and whether its contact type is shown.
 * ContactTypeFormatted follows Contact.ContactTypeId through a subscription made in
 * RegisterObservables. EmailIsValid is computed again on every read.
 */
using EightBot.BigBang.ViewModel;
using FluentValidation;
using ValroNix.Models.Enums;
using ValroNix.MobileCore.ViewModels.Contacts;
using ReactiveUI;
using System;
using System.Reactive.Linq;
using Humanizer;
using EightBot.BigBang.Extensions;

namespace ValroNix.MobileCore.ViewModels.Estimates
{
    public class SelectableContact : ViewModelBase<SelectableContact>
    {
        private int _estimateContactId;
        private int _contactId;
        private int _estimateId;
        private bool _isSelected;
        private bool _emailRequired;
        private bool _showContactType;
        private Contact _contact;
        /// <summary>
        /// Backs ContactTypeFormatted. It stays null until RegisterObservables runs, and the getter
        /// then returns an empty string.
        /// </summary>
        private ObservableAsPropertyHelper<string> _contactTypeFormatted;


        public override AbstractValidator<SelectableContact> Validator => null;

		public int EstimateContactId
        {
            get => _estimateContactId;
            set => this.RaiseAndSetIfChanged(ref _estimateContactId, value);
        }

        public int ContactId
        {
            get => _contactId;
            set => this.RaiseAndSetIfChanged(ref _contactId, value);
        }

        public int EstimateId
        {
            get => _estimateId;
            set => this.RaiseAndSetIfChanged(ref _estimateId, value);
        }

        public bool IsSelected
        {
            get => _isSelected;
            set => this.RaiseAndSetIfChanged(ref _isSelected, value);
        }

        public bool EmailRequired
        {
            get => _emailRequired;
            set => this.RaiseAndSetIfChanged(ref _emailRequired, value);
        }

        public bool ShowContactType
        {
            get => _showContactType;
            set => this.RaiseAndSetIfChanged(ref _showContactType, value);
        }

        /// <summary>
        /// Determines if <see cref="Contact.EmailAddress"/> is set and is a valid email address
        /// </summary>
        public bool EmailIsValid
        {
            get
            {
                // A new validator is built on every read, so the result always reflects the
                // current Contact.EmailAddress.
                var validator = new InlineValidator<SelectableContact>();
                validator.RuleFor(selectableContact => Contact.EmailAddress).EmailAddress();

                // The whitespace test comes first because the EmailAddress rule lets a null value
                // pass.
                return !String.IsNullOrWhiteSpace(Contact.EmailAddress) && validator.Validate(this).IsValid;
            }
        }

        public Contact Contact
        {
            get => _contact;
            set => this.RaiseAndSetIfChanged(ref _contact, value);
        }

        public SelectableContact(int estimateId)
        {
            EstimateId = estimateId;
        }

        public SelectableContact()
        {

        }
        public override string Title => String.Empty;

        /// <summary>
        /// A human friendly enumerated string for the given <see cref="ContactTypeId"/>
        /// </summary>
        public string ContactTypeFormatted => _contactTypeFormatted?.Value ?? "";

        protected override void Initialize()
        {
            // Gives the wrapper an empty Contact, so EmailIsValid and the ContactTypeId
            // subscription have an object to read before a real Contact is assigned.
            Contact = new Contact();
        }

        protected override void RegisterObservables()
        {
            // A ContactTypeId that is null or not defined in ContactTypes gives "Unknown". A
            // defined value gives its enum member name, humanized in title case, so a PascalCase
            // name is split into capitalised words. The subscription is disposed with
            // ViewModelBindings.
            this.WhenAny(a => a.Contact.ContactTypeId, (contactTypeId) =>
                contactTypeId.Value != null &&
                 Enum.IsDefined(typeof(ContactTypes), contactTypeId.Value)
                ? ((ContactTypes)contactTypeId.Value.Value).ToString().Humanize(LetterCasing.Title)
                : "Unknown")
            .ToProperty(this, vm => vm.ContactTypeFormatted, out _contactTypeFormatted, string.Empty).DisposeWith(ViewModelBindings.Value);
        }
    }
}
