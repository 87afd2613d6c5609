/*
 * Holds one sublet line as bindable properties, each raising a change notification through
 * RaiseAndSetIfChanged; it derives no values and has no validator.
 */
using EightBot.BigBang.ViewModel;
using FluentValidation;
using ReactiveUI;

namespace ValroNix.MobileCore.ViewModels.RepairOperation
{
    /// <summary>
    /// The sublet line of a panel: work sent out, with its price and labour hours. Id -1 marks a
    /// line not stored yet.
    /// </summary>
    public class SUBLItem : ViewModelBase<SUBLItem>
    {
        private int _id;
        private int _repairOperationSUBLId;
        private int _vehiclePanelId;
        private string _description;
        private double _price;
        private double _laborHours;
        private int _quantity;
        private int _supplement;
        private double? _totalPrice;

        public int Id { get => _id; set => this.RaiseAndSetIfChanged(ref _id, value); }

        public int RepairOperationSUBLId { get => _repairOperationSUBLId; set => this.RaiseAndSetIfChanged(ref _repairOperationSUBLId, value); }

        public int VehiclePanelId { get => _vehiclePanelId; set => this.RaiseAndSetIfChanged(ref _vehiclePanelId, value); }

        public string Description { get => _description; set => this.RaiseAndSetIfChanged(ref _description, value); }

        public double Price { get => _price; set => this.RaiseAndSetIfChanged(ref _price, value); }

        public double LaborHours { get => _laborHours; set => this.RaiseAndSetIfChanged(ref _laborHours, value); }

        /// <summary>
        /// Quantity is a plain int with no lower bound enforced here, since Validator is null.
        /// </summary>
        public int Quantity { get => _quantity; set => this.RaiseAndSetIfChanged(ref _quantity, value); }

        public int Supplement { get => _supplement; set => this.RaiseAndSetIfChanged(ref _supplement, value); }

        /// <summary>
        /// Set separately from Price, LaborHours and Quantity; nothing in this class recomputes it
        /// when they change.
        /// </summary>
        public double? TotalPrice { get => _totalPrice; set => this.RaiseAndSetIfChanged(ref _totalPrice, value); }

        /// <summary>
        /// Title shows the Description, so a line without one has a null title.
        /// </summary>
        public override string Title => Description;

        public override AbstractValidator<SUBLItem> Validator => null;
    }
}
