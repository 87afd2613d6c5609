/*
 * A named related-damage entry whose nullable RawValue can be true, false or unset. Its Title
 * shows the Name.
 */
using EightBot.BigBang.ViewModel;
using FluentValidation;
using ReactiveUI;

namespace ValroNix.MobileCore.ViewModels.Photos
{
    public class RelatedDamageType : ViewModelBase<RelatedDamageType>
    {
        private bool? _rawValue;
        private string _name;

        public bool? RawValue
        {
            get { return _rawValue; }
            set { this.RaiseAndSetIfChanged(ref _rawValue, value); }
        }
        
        public string Name
        {
            get { return _name; }
            set { this.RaiseAndSetIfChanged(ref _name, value); }
        }

        /// <summary>
        /// No derived values are wired here; RawValue and Name raise change notifications only
        /// through their setters.
        /// </summary>
        protected override void RegisterObservables()
        {
        }

        /// <summary>
        /// Title returns Name unchanged, so it is null until Name is set.
        /// </summary>
        public override string Title
        {
            get
            {
                return Name;
            }
        }

        public override AbstractValidator<RelatedDamageType> Validator => null;
    }
}
