/*
 * Wraps an EstimateItem with a selection flag for list pickers. Initialize supplies an empty item,
 * which callers may replace. SelectCommand flips IsSelected and emits the wrapper itself, so
 * subscribers learn which row was toggled.
 */
using System.Threading.Tasks;
using EightBot.BigBang.ViewModel;
using FluentValidation;
using ReactiveUI;
using ValroNix.MobileCore.ViewModels.RepairOperation;

namespace ValroNix.MobileCore.ViewModels.Vehicles
{
    public class SelectableEstimateItem: ViewModelBase<SelectableEstimateItem>
    {
        public SelectableEstimateItem() { }

        private bool _isSelected;

        public bool IsSelected
        {
            get { return _isSelected; }
            set { this.RaiseAndSetIfChanged(ref _isSelected, value); }
        }

        private EstimateItem _estimateItem;

        public EstimateItem EstimateItem
        {
            get { return _estimateItem; }
            set { this.RaiseAndSetIfChanged(ref _estimateItem, value); }
        }

        public ReactiveCommand<SelectableEstimateItem> SelectCommand { get; private set; }

        public override string Title
        {
            get { return string.Empty; }
        }

        public override global::FluentValidation.AbstractValidator<SelectableEstimateItem> Validator
        {
            get
            {
                return null;
            }
        }

        protected override void Initialize()
        {
            // Gives EstimateItem a fresh instance, so a newly created row has an item before any
            // is assigned.
            this.EstimateItem = new EstimateItem();
        }
        protected override void RegisterObservables()
        {
            // Each run toggles the flag: false becomes true, and a second run makes it false
            // again.
            this.SelectCommand = ReactiveCommand.CreateAsyncTask(_ =>
            {
                this.IsSelected = !this.IsSelected;
                // The command's result is this wrapper, so one subscription can serve many rows.
                return Task.FromResult(this);
            });
        }
    }
}
