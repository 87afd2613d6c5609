/*
 * View model for a container screen that shows one page at a time; it holds the selected page
 * index, gets a fixed localized title and sets up no validator or observables.
 */
using System.Reactive;
using EightBot.BigBang.ViewModel;
using FluentValidation;
using ValroNix.MobileCore.Services;
using ValroNix.MobileCore.Values;
using ReactiveUI;

namespace ValroNix.MobileCore.ViewModels.Projects
{
    public class ProjectContainer : ViewModelBase<ProjectContainer>
    {
        int _selectedPageIndex;

        /// <summary>
        /// Changes raise a property-changed notification only when the new index differs from the
        /// current one.
        /// </summary>
        public int SelectedPageIndex
        {
            get { return _selectedPageIndex; }
            set { this.RaiseAndSetIfChanged(ref _selectedPageIndex, value); }
        }

        public override string Title
        {
            get { return Strings.ProjectContainer_Title; }
        }

        public override AbstractValidator<ProjectContainer> Validator
        {
            get { return null; }
        }

        public ProjectContainer()
        {
        }

        protected override void RegisterObservables()
        {
        }
    }
}
