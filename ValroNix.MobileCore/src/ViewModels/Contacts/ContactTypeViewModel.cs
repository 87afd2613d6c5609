/*
 * Describes one contact type by numeric Id and raw Name, and adds a display form of the name.
 * NameToDisplay runs Humanizer over Name in title case, so "work_phone" reads as "Work Phone". It
 * is recomputed on each read and raises no change notification of its own.
 */
namespace ValroNix.MobileCore.ViewModels.Contacts
{
    using EightBot.BigBang.ViewModel;
    using FluentValidation;
    using Humanizer;
    using ReactiveUI;

    public class ContactTypeViewModel : ViewModelBase<ContactTypeViewModel>
    {
        int _id;
        string _name;

        #region Properties

        public int Id
        {
            get { return _id; }
            set { this.RaiseAndSetIfChanged(ref _id, value); }
        }

        public string Name
        {
            get { return _name; }
            set { this.RaiseAndSetIfChanged(ref _name, value); }
        }

        public string NameToDisplay
        {
            get { return Name.Humanize(LetterCasing.Title); }
        }

        public override string Title
        {
            // An empty title, because this view model describes an item rather than a screen.
            get { return string.Empty; }
        }

        #endregion

        public override AbstractValidator<ContactTypeViewModel> Validator { get { return null; } }

        protected override void RegisterObservables()
        {
        }
    }
}
