/*
 * Wraps a Contact together with an IsSelected flag and a ContactId so the contact can appear in
 * selectable lists. DeviceContactSelectList filters on IsSelected and on Contact's name, company
 * and email fields, and it observes IsSelected changes to keep its selected list current.
 * Initialize gives every instance an empty Contact, so those filters have an object to read until
 * a real contact is assigned.
 */
namespace ValroNix.MobileCore.ViewModels.Contacts
{
    #region Using Statements
    using EightBot.BigBang.ViewModel;
    using FluentValidation;
    using ReactiveUI;
    using ValroNix.MobileCore.Values;
    using System.Reactive.Linq;
    #endregion

    public class SelectableContact : ViewModelBase<SelectableContact>
    {
        int _contactId;
        bool _isSelected;
        Contact _contact;

        #region Overrides

        public override AbstractValidator<SelectableContact> Validator { get { return null; } }

        #endregion

        #region Properties

        public int ContactId
        {
            get { return _contactId; }
            set { this.RaiseAndSetIfChanged(ref _contactId, value); }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            // RaiseAndSetIfChanged notifies only when the value actually changes, so setting it to
            // its current value does not trigger a re-filter.
            set { this.RaiseAndSetIfChanged(ref _isSelected, value); }
        }

        public Contact Contact
        {
            get { return _contact; }
            set { this.RaiseAndSetIfChanged(ref _contact, value); }
        }

        #endregion

        public SelectableContact()
        {

        }

        public override string Title
        {
            get
            {
                return string.Empty;
            }
        }

        protected override void Initialize()
        {
            // Starts with an empty Contact rather than null, so reads such as Contact.IsValid have
            // an object to work on.
            Contact = new Contact();
        }

        protected override void RegisterObservables()
        {
        }

    }
}
