/*
 * Represents one named classification choice, such as the entries EditContact loads into its
 * picker list. Title and ToString both give Name in title case, and the class registers no
 * observables and has no validator.
 */
using EightBot.BigBang.Extensions;
using EightBot.BigBang.ViewModel;
using FluentValidation;
using ReactiveUI;
using Humanizer;

namespace ValroNix.MobileCore.ViewModels.Contacts
{
    public class UserClassification : ViewModelBase<UserClassification>
    {
        /// <summary>
        /// Starts empty so ToString has a string to transform before Name is set.
        /// </summary>
        private string _name = string.Empty;

        private int _userClassificationId;

        public int UserClassificationId
        {
            get { return _userClassificationId; }
            set { this.RaiseAndSetIfChanged(ref _userClassificationId, value); }
        }

        public string Name
        {
            get { return _name; }
            set { this.RaiseAndSetIfChanged(ref _name, value); }
        }

        public override string Title => ToString();

        public override AbstractValidator<UserClassification> Validator
        {
            get { return null; }
        }

        protected override void RegisterObservables()
        {
        }

        public override string ToString()
        {
            // A Name of "retail buyer" displays as "Retail Buyer".
            return Name.Transform(To.TitleCase);
        }
    }
}
