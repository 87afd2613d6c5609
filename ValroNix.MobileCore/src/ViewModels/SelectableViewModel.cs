/*
 * Wraps another view model with a selection flag. IsSelected accepts writes only while
 * SelectionEnabled is true, so on a disabled item the constructor's isSelected, ToggleSelection
 * and SelectCommand leave the flag unchanged. SelectCommand toggles the flag and then returns the
 * wrapped view model, and Title borrows the wrapped model's title or is empty when there is none.
 */
namespace ValroNix.MobileCore.ViewModels
{
    using EightBot.BigBang.ViewModel;
    using FluentValidation;
    using ReactiveUI;
    using System.Reactive;
    using System.Threading.Tasks;

    public class SelectableViewModel<TViewModel> : ViewModelBase<SelectableViewModel<TViewModel>>
        where TViewModel : ViewModelBase<TViewModel>
    {
        private bool _isSelected;
        /// <summary>
        /// Defaults to true, so a newly built wrapper applies the constructor's isSelected.
        /// </summary>
        private bool _selectionEnabled= true;
        private TViewModel _viewModel;

        public bool IsSelected
        {
            get { return this._isSelected; }
            set
            {
                // While disabled, writes are dropped without raising anything and the current
                // value stays; an item selected before being disabled stays selected.
                if (this.SelectionEnabled)
                {
                    this.RaiseAndSetIfChanged(ref _isSelected, value);
                }
            }
        }

        /// <summary>
        /// Setting this flag to false ... shows that the item is not selectable even if the item is set as selected!
        /// </summary>
        public bool SelectionEnabled
        {
            get { return this._selectionEnabled; }
            set { this.RaiseAndSetIfChanged(ref _selectionEnabled, value); }
        }

        public TViewModel ViewModel
        {
            get { return this._viewModel; }
            set { this.RaiseAndSetIfChanged(ref _viewModel, value); }
        }

        public override string Title { get { return this.ViewModel == null ? string.Empty : this.ViewModel.Title; } }
        public override AbstractValidator<SelectableViewModel<TViewModel>> Validator { get { return null; } }

        public ReactiveCommand<TViewModel> SelectCommand { get; private set; }

        public SelectableViewModel()
        {
        }

        public SelectableViewModel(TViewModel viewModel, bool isSelected = false)
        {
            this.ViewModel = viewModel;
            this.IsSelected = isSelected;
        }

        protected override void RegisterObservables()
        {
            this.SelectCommand = ReactiveCommand.CreateAsyncTask(x =>
            {
                // Toggles first, so subscribers that receive the view model can already read the
                // new IsSelected.
                this.ToggleSelection();
                return Task.FromResult(this.ViewModel);
            });
        }

        public void ToggleSelection()
        {
            this.IsSelected = !this.IsSelected;
        }
    }
}
