/*
 * A titled group of photo entries used for grouped photo lists. Its Title follows GroupTitle
 * through an observable property helper that RegisterObservables sets up.
 */
using EightBot.BigBang.ViewModel;
using FluentValidation;
using ReactiveUI;
using System.Collections.Generic;

namespace ValroNix.MobileCore.ViewModels.Photos
{
    public class GroupedEstimatePhoto : ViewModelBase<GroupedEstimatePhoto>
    {
        private ReactiveList<PhotoInformation> _photoInformation;
        private string _groupTitle;

        public GroupedEstimatePhoto(string groupTitle, IEnumerable<PhotoInformation> photoInformation)
        {
            GroupTitle = groupTitle;
            // This needs the list that Initialize creates. It works only if the base type runs
            // Initialize before this constructor body; otherwise PhotoInformation is still null
            // here.
            PhotoInformation.AddRange(photoInformation);
        }

        public ReactiveList<PhotoInformation> PhotoInformation
        {
            get { return _photoInformation; }
            set { this.RaiseAndSetIfChanged(ref _photoInformation, value); }
        }

        public string GroupTitle
        {
            get { return _groupTitle; }
            set { this.RaiseAndSetIfChanged(ref _groupTitle, value); }
        }

        protected ObservableAsPropertyHelper<string> _title;

        public override string Title { get { return _title.Value; } }

        protected override void Initialize()
        {
            PhotoInformation = new ReactiveList<PhotoInformation>();
        }

        protected override void RegisterObservables()
        {
            // Title mirrors GroupTitle. _title is assigned only here, so reading Title before
            // RegisterObservables runs would find a null helper.
            this.WhenAnyValue(vm => vm.GroupTitle)
                .ToProperty(this, vm => vm.Title, out _title);

        }


        public override AbstractValidator<GroupedEstimatePhoto> Validator => null;
    }
}
