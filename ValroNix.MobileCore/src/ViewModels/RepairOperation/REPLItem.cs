using System.Reactive.Linq;
using System.Threading.Tasks;
using EightBot.BigBang.ViewModel;
using FluentValidation;
using ReactiveUI;

namespace ValroNix.MobileCore.ViewModels.RepairOperation
{
    /// <summary>
    /// One replacement part of a panel's REPL operation: a stored part, a part from the panel's
    /// catalogue or one offered by the external parts service. Selected puts it on the estimate.
    /// The totals are the ones the server computed.
    /// </summary>
    public class REPLItem : ViewModelBase<REPLItem>
    {
        private int _id;
        private int? _partId;
        private string _name;
        private string _description;
        private double _price;
        private int _quantity;
        private double _laborHours;
        private double _paintLaborHours;
        private double _repairLabor;
        private string _keyPartNumber;
        private string _partType;
        private int _supplement;
        private bool _selected;
        private double? _totalPriceLabor;
        private double? _totalPricePaintLabor;
        private double? _totalPrice;
        private ObservableAsPropertyHelper<string> _quantityFormatted;
        private ObservableAsPropertyHelper<string> _priceFormatted;
        private ObservableAsPropertyHelper<string> _laborHoursFormatted;
        private ObservableAsPropertyHelper<string> _totalPriceFormatted;

        public int Id { get => _id; set => this.RaiseAndSetIfChanged(ref _id, value); }

        /// <summary>
        /// The catalogue part this item was made from; null for a custom or external part.
        /// </summary>
        public int? PartId { get => _partId; set => this.RaiseAndSetIfChanged(ref _partId, value); }

        public string Name { get => _name; set => this.RaiseAndSetIfChanged(ref _name, value); }

        public string Description { get => _description; set => this.RaiseAndSetIfChanged(ref _description, value); }

        public double Price { get => _price; set => this.RaiseAndSetIfChanged(ref _price, value); }

        public int Quantity { get => _quantity; set => this.RaiseAndSetIfChanged(ref _quantity, value); }

        public double LaborHours { get => _laborHours; set => this.RaiseAndSetIfChanged(ref _laborHours, value); }

        public double PaintLaborHours { get => _paintLaborHours; set => this.RaiseAndSetIfChanged(ref _paintLaborHours, value); }

        /// <summary>
        /// Repair labour the external parts service gives for the panel itself.
        /// </summary>
        public double RepairLabor { get => _repairLabor; set => this.RaiseAndSetIfChanged(ref _repairLabor, value); }

        /// <summary>
        /// The external service's part number; null for parts that did not come from it.
        /// </summary>
        public string KeyPartNumber { get => _keyPartNumber; set => this.RaiseAndSetIfChanged(ref _keyPartNumber, value); }

        public string PartType { get => _partType; set => this.RaiseAndSetIfChanged(ref _partType, value); }

        public int Supplement { get => _supplement; set => this.RaiseAndSetIfChanged(ref _supplement, value); }

        public bool Selected { get => _selected; set => this.RaiseAndSetIfChanged(ref _selected, value); }

        public double? TotalPriceLabor { get => _totalPriceLabor; set => this.RaiseAndSetIfChanged(ref _totalPriceLabor, value); }

        public double? TotalPricePaintLabor { get => _totalPricePaintLabor; set => this.RaiseAndSetIfChanged(ref _totalPricePaintLabor, value); }

        public double? TotalPrice { get => _totalPrice; set => this.RaiseAndSetIfChanged(ref _totalPrice, value); }

        public string QuantityFormatted => _quantityFormatted.Value;

        public string PriceFormatted => _priceFormatted.Value;

        public string LaborHoursFormatted => _laborHoursFormatted.Value;

        public string TotalPriceFormatted => _totalPriceFormatted.Value;

        public override string Title => Name;

        public override AbstractValidator<REPLItem> Validator => null;

        /// <summary>
        /// Yields this item, for whoever opens it for editing.
        /// </summary>
        public ReactiveCommand<REPLItem> EditCommand { get; private set; }

        protected override void RegisterObservables()
        {
            // The same formats as a catalogue Part: blank for a zero price or zero hours.
            this.WhenAnyValue(vm => vm.Quantity).Select(qty => string.Format(@"{0:N0}", qty))
                .ToProperty(this, vm => vm.QuantityFormatted, out _quantityFormatted);
            this.WhenAnyValue(vm => vm.Price).Select(price => price > 0 ? string.Format(@"{0:C2}", price) : string.Empty)
                .ToProperty(this, vm => vm.PriceFormatted, out _priceFormatted);
            this.WhenAnyValue(vm => vm.LaborHours).Select(hours => hours > 0 ? string.Format(@"{0:N2}", hours) : string.Empty)
                .ToProperty(this, vm => vm.LaborHoursFormatted, out _laborHoursFormatted);
            this.WhenAnyValue(vm => vm.TotalPrice).Select(total => total.HasValue ? string.Format(@"{0:C2}", total.Value) : string.Empty)
                .ToProperty(this, vm => vm.TotalPriceFormatted, out _totalPriceFormatted);

            EditCommand = ReactiveCommand.CreateAsyncTask(async _ => await Task.FromResult(this));
        }
    }
}
