/*
 * Holds one photo category as a bindable view model: an id, a display name, a required flag and an
 * amount. Each of these raises a ReactiveUI change notification when set to a different value. The
 * title shown for the category is its name converted to title case by Humanizer.
 */
using System.Runtime.Serialization;
using AutoMapper;
using EightBot.BigBang.ViewModel;
using FluentValidation;
using ReactiveUI;
using Humanizer;
using ValroNix.MobileCore.Extensions;

namespace ValroNix.MobileCore.ViewModels.Photos
{
    public class PhotoCategory : ViewModelBase<PhotoCategory>
    {
        /// <summary>
        /// Starts as empty rather than null, so ToString can title-case it before any name has been
        /// assigned.
        /// </summary>
        private string _name = string.Empty;
        private int _photoCategoryId;
        private bool _required;
        private int _amount;

        [DataMember]
        public int PhotoCategoryId
        {
            get { return _photoCategoryId; }
            set { this.RaiseAndSetIfChanged(ref _photoCategoryId, value); }
        }

        [DataMember]
        public string Name
        {
            get { return _name; }
            set { this.RaiseAndSetIfChanged(ref _name, value); }
        }

        [DataMember]
        public bool Required
        {
            get { return _required; }
            set { this.RaiseAndSetIfChanged(ref _required, value); }
        }

        [DataMember]
        public int Amount
        {
            get { return _amount; }
            set { this.RaiseAndSetIfChanged(ref _amount, value); }
        }

        protected override void RegisterObservables()
        {
            
        }

        public override string Title { get { return ToString(); } }

        public override AbstractValidator<PhotoCategory> Validator
        {
            get { return null; }
        }

        /// <summary>
        /// Example: a Name of "front bumper" becomes "Front Bumper".
        /// </summary>
        public override string ToString()
        {
            return this.Name.Transform(To.TitleCase);
        }
    }
}
