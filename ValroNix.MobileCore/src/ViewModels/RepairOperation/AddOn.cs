using EightBot.BigBang.ViewModel;
using FluentValidation;
using ReactiveUI;

namespace ValroNix.MobileCore.ViewModels.RepairOperation
{
    /// <summary>
    /// A rate-matrix add-on chosen for a panel's Add operation. AddOnId is the stored record's id,
    /// RateMatrixAddOnId the add-on it refers to.
    /// </summary>
    public class AddOn : ViewModelBase<AddOn>
    {
        private int _addOnId;
        private int _rateMatrixAddOnId;
        private int _repairOperationAddId;

        public int AddOnId { get => _addOnId; set => this.RaiseAndSetIfChanged(ref _addOnId, value); }

        public int RateMatrixAddOnId { get => _rateMatrixAddOnId; set => this.RaiseAndSetIfChanged(ref _rateMatrixAddOnId, value); }

        public int RepairOperationAddId { get => _repairOperationAddId; set => this.RaiseAndSetIfChanged(ref _repairOperationAddId, value); }

        public override string Title => string.Empty;

        public override AbstractValidator<AddOn> Validator => null;
    }
}
