/*
 * Holds one remove-and-install part line for binding: its ids, an optional catalogue Part,
 * descriptive text, labour hours, quantity, supplement, the Selected flag and the server totals,
 * each raising change notifications. RegisterObservables derives two display strings from
 * LaborHours and TotalPrice, and they can be read only after it has run.
 */
using System.Reactive.Linq;
using EightBot.BigBang.ViewModel;
using FluentValidation;
using ReactiveUI;

namespace ValroNix.MobileCore.ViewModels.RepairOperation
{
    /// <summary>
    /// One remove-and-install part of a panel's RI operation. Selected puts it on the estimate; the
    /// totals are the ones the server computed.
    /// </summary>
    public class RIItem : ViewModelBase<RIItem>
    {
        private int _id;
        private int? _partId;
        private Part _part;
        private string _name;
        private string _description;
        private double _laborHours;
        private int _quantity;
        private int _supplement;
        private bool _selected;
        private double? _totalPriceLabor;
        private double? _totalPrice;
        private ObservableAsPropertyHelper<string> _laborHoursFormatted;
        private ObservableAsPropertyHelper<string> _totalPriceFormatted;

        public int Id { get => _id; set => this.RaiseAndSetIfChanged(ref _id, value); }

        /// <summary>
        /// The catalogue part this item was made from; null for a custom part.
        /// </summary>
        public int? PartId { get => _partId; set => this.RaiseAndSetIfChanged(ref _partId, value); }

        /// <summary>
        /// PartId and Part are separate properties, and nothing here keeps them in step.
        /// </summary>
        public Part Part { get => _part; set => this.RaiseAndSetIfChanged(ref _part, value); }

        public string Name { get => _name; set => this.RaiseAndSetIfChanged(ref _name, value); }

        public string Description { get => _description; set => this.RaiseAndSetIfChanged(ref _description, value); }

        public double LaborHours { get => _laborHours; set => this.RaiseAndSetIfChanged(ref _laborHours, value); }

        /// <summary>
        /// Quantity has no formatted form here, unlike LaborHours and TotalPrice.
        /// </summary>
        public int Quantity { get => _quantity; set => this.RaiseAndSetIfChanged(ref _quantity, value); }

        public int Supplement { get => _supplement; set => this.RaiseAndSetIfChanged(ref _supplement, value); }

        public bool Selected { get => _selected; set => this.RaiseAndSetIfChanged(ref _selected, value); }

        public double? TotalPriceLabor { get => _totalPriceLabor; set => this.RaiseAndSetIfChanged(ref _totalPriceLabor, value); }

        public double? TotalPrice { get => _totalPrice; set => this.RaiseAndSetIfChanged(ref _totalPrice, value); }

        public string LaborHoursFormatted => _laborHoursFormatted.Value;

        public string TotalPriceFormatted => _totalPriceFormatted.Value;

        /// <summary>
        /// Title is the item's Name and is null until Name is set.
        /// </summary>
        public override string Title => Name;

        public override AbstractValidator<RIItem> Validator => null;

        protected override void RegisterObservables()
        {
            // Hours go through N2 in the current culture: 1.5 shows as 1.50, and 0 or a negative
            // value shows blank.
            this.WhenAnyValue(vm => vm.LaborHours).Select(hours => hours > 0 ? string.Format(@"{0:N2}", hours) : string.Empty)
                .ToProperty(this, vm => vm.LaborHoursFormatted, out _laborHoursFormatted);
            // Unlike hours, a total of 0 is still shown, formatted as currency in the current
            // culture; only a null total is blank.
            this.WhenAnyValue(vm => vm.TotalPrice).Select(total => total.HasValue ? string.Format(@"{0:C2}", total.Value) : string.Empty)
                .ToProperty(this, vm => vm.TotalPriceFormatted, out _totalPriceFormatted);
        }
    }
}
