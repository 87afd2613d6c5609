/*
 * Wraps an EstimateItemRepairOperation with a checklist selection flag. SelectCommand flips
 * IsSelected and emits this same wrapper, so a list subscribed to it learns which item changed and
 * can read its new state.
 */
namespace ValroNix.MobileCore.ViewModels.Estimates
{
    using System.Threading.Tasks;
    using EightBot.BigBang.Extensions;
    using EightBot.BigBang.ViewModel;
    using FluentValidation;
    using ReactiveUI;

    public class SelectableEstimateItemRepairOperation : ViewModelBase<SelectableEstimateItemRepairOperation>
    {
        private bool _isSelected;
        /// <summary>
        /// Defines whether this operation is selected in a checklist.
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected;
            set => this.RaiseAndSetIfChanged(ref _isSelected, value);
        }

        private EstimateItemRepairOperation _estimateItemRo;
        public EstimateItemRepairOperation EstimateItemRo
        {
            get => _estimateItemRo;
            set => this.RaiseAndSetIfChanged(ref _estimateItemRo, value);
        }

        public override string Title => string.Empty;
        public override AbstractValidator<SelectableEstimateItemRepairOperation> Validator => null;

        public ReactiveCommand<SelectableEstimateItemRepairOperation> SelectCommand { get; private set; }

        public SelectableEstimateItemRepairOperation()
        {
        }

        protected override void Initialize()
        {
            // Starts with an empty operation that shows prices; callers can replace it through
            // EstimateItemRo.
            EstimateItemRo = new EstimateItemRepairOperation(true);
        }

        protected override void RegisterObservables()
        {
            SelectCommand = ReactiveCommand.CreateAsyncTask(_ =>
            {
                // Toggles rather than sets, so executing twice restores the original state; the
                // returned task is already complete.
                this.IsSelected = !this.IsSelected;
                return Task.FromResult(this);
            });
        }
    }
}
