/*
 * A reactive view model for one repair-operation part whose serializable properties raise change
 * notifications when set. RegisterObservables derives display strings from quantity, price and
 * labor hours, and recomputes TotalPrice whenever price, quantity, labor hours or part type
 * changes, which then drives its own formatted string. The PartModel constructor copies a model's
 * values onto these properties through AutoMapper. AcceptCommand simply yields this same instance
 * to whoever runs it.
 */
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using ValroNix.MobileCore.Enums;
using ValroNix.MobileCore.ViewModels.Vehicles;
using ReactiveUI;
using EightBot.BigBang.ViewModel;
using FluentValidation;
using AutoMapper;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using ValroNix.Models;

namespace ValroNix.MobileCore.ViewModels.RepairOperation
{
    public class Part : ViewModelBase<Part>
    {
        private int _id;
        [DataMember]
        public int Id
        {
            get { return _id; }
            set { this.RaiseAndSetIfChanged(ref _id, value); }
        }

        private int _vehiclePanelId;
        [DataMember]
        public int VehiclePanelId
        {
            get { return _vehiclePanelId; }
            set { this.RaiseAndSetIfChanged(ref _vehiclePanelId, value); }
        }

        private int _instanceId;
        [DataMember]
        public int InstanceId
        {
            get { return _instanceId; }
            set { this.RaiseAndSetIfChanged(ref _instanceId, value); }
        }

        private bool _newPart;
        [DataMember]
        public bool NewPart
        {
            get { return _newPart; }
            set { this.RaiseAndSetIfChanged(ref _newPart, value); }
        }

        private PartType _partType;
        [DataMember]
        public PartType PartType
        {
            get { return _partType; }
            set { this.RaiseAndSetIfChanged(ref _partType, value); }
        }

        private VehiclePanel _vehiclePanel;
        [DataMember]
        public VehiclePanel VehiclePanel
        {
            get { return _vehiclePanel; }
            set { this.RaiseAndSetIfChanged(ref _vehiclePanel, value); }
        }

        private string _name;
        [DataMember]
        public string Name
        {
            get { return _name; }
            set { this.RaiseAndSetIfChanged(ref _name, value); }
        }

        private string _description;
        [DataMember]
        public string Description
        {
            get { return _description; }
            set { this.RaiseAndSetIfChanged(ref _description, value); }
        }

        private double _price;
        [DataMember]
        public double Price
        {
            get { return _price; }
            set { this.RaiseAndSetIfChanged(ref _price, value); }
        }
        /// <summary>
        /// Assigned only inside RegisterObservables through ToProperty, so PriceFormatted has a
        /// value only after that registration has run.
        /// </summary>
        protected ObservableAsPropertyHelper<string> _priceFormatted;
        public string PriceFormatted
        {
            get { return _priceFormatted.Value; }
        }

        private double _laborHours;
        [DataMember]
        public double LaborHours
        {
            get { return _laborHours; }
            set { this.RaiseAndSetIfChanged(ref _laborHours, value); }
        }
        protected ObservableAsPropertyHelper<string> _laborHoursFormatted;
        public string LaborHoursFormatted
        {
            get { return _laborHoursFormatted.Value; }
        }

        private int _quantity;
        [DataMember]
        public int Quantity
        {
            get { return _quantity; }
            set { this.RaiseAndSetIfChanged(ref _quantity, value); }
        }
        protected ObservableAsPropertyHelper<string> _quantityFormatted;
        public string QuantityFormatted
        {
            get { return _quantityFormatted.Value; }
        }

        private int _supplement;
        [DataMember]
        public int Supplement
        {
            get { return _supplement; }
            set { this.RaiseAndSetIfChanged(ref _supplement, value); }
        }

        /// <summary>
        /// The computed total does not read this value; it takes the labor rate from the
        /// repository's current estimates menu instead.
        /// </summary>
        private double? _currentRate;
        [DataMember]
        public double? CurrentRate
        {
            get { return _currentRate; }
            set { this.RaiseAndSetIfChanged(ref _currentRate, value); }
        }

        /// <summary>
        /// The setter stays public, but the subscription in RegisterObservables overwrites this
        /// value each time one of its four inputs changes.
        /// </summary>
        private double? _totalPrice;
        [DataMember]
        public double? TotalPrice
        {
            get { return _totalPrice; }
            set { this.RaiseAndSetIfChanged(ref _totalPrice, value); }
        }
        protected ObservableAsPropertyHelper<string> _totalPriceFormatted;
        public string TotalPriceFormatted
        {
            get { return _totalPriceFormatted.Value; }
        }

        private bool _isEditing;
        [DataMember]
        public bool IsEditing
        {
            get { return _isEditing; }
            set { this.RaiseAndSetIfChanged(ref _isEditing, value); }
        }

        public override string Title
        {
            // Parts show no title of their own, so this is always empty.
            get { return string.Empty; }
        }

        public override AbstractValidator<Part> Validator
        {
            // No validation rules are supplied for a part.
            get { return null; }
        }

        public ReactiveCommand<Part> AcceptCommand { get; private set; }

        public Part() { }

        /// <summary>
        /// Chaining to the parameterless constructor runs any base setup first; the statically
        /// configured AutoMapper mapping then fills the properties, raising change notifications as
        /// each is set.
        /// </summary>
        public Part(ValroNix.Models.PartModel model) : this()
        {
            Mapper.Map(model, this);
        }

        protected override void RegisterObservables()
        {
            // N0 rounds to a whole number with group separators, so a quantity of zero still shows
            // as "0", unlike price and hours below.
            this.WhenAny(vm => vm.Quantity, qty => string.Format(@"{0:N0}", qty.Value))
                .ToProperty(this, vm => vm.QuantityFormatted, out _quantityFormatted);
            // A price of zero or less shows as an empty string rather than a zero amount; 12.5
            // becomes a two-decimal currency string in the current culture.
            this.WhenAny(vm => vm.Price, panelPartPrice => panelPartPrice.Value > 0 ? string.Format(@"{0:C2}", panelPartPrice.Value) : string.Empty)
                .ToProperty(this, vm => vm.PriceFormatted, out _priceFormatted);
            // Hours are shown with two decimals, so 1.5 becomes "1.50"; zero or negative hours
            // show nothing.
            this.WhenAny(vm => vm.LaborHours, laborHours => laborHours.Value > 0 ? string.Format(@"{0:N2}", laborHours.Value) : string.Empty)
                .ToProperty(this, vm => vm.LaborHoursFormatted, out _laborHoursFormatted);
            // Labor cost is hours × rate × quantity. With rate 50, 1.5 hours and quantity 2 that
            // gives 150; a REPL part priced 80 totals 230.
            this.WhenAnyValue(vm => vm.Price, vm => vm.Quantity, vm => vm.LaborHours, vm => vm.PartType, (price, quantity, laborHours, partType) =>
            {
                var rl = ValroNixRepository.Current.CurrentEstimatesMenu;
                // With no estimates menu, or a menu without a labor rate, the rate falls back to
                // 0, so INCL totals become 0 and REPL totals equal the price.
                var laborRate = rl != null && rl.LaborRate.HasValue ? rl.LaborRate.Value : 0;
                switch (partType)
                {
                    // INCL and every other type except REPL use the same labor-only formula,
                    // leaving the part price out.
                    case PartType.INCL:
                        {
                            return (double?)(laborHours * laborRate * quantity);
                        }
                    case PartType.REPL:
                        {
                            // The price is added once and is not multiplied by quantity, whereas
                            // the labor term is.
                            return (double?)(price + (laborHours * laborRate * quantity));
                        }
                    default:
                        {
                            return (double?)(laborHours * laborRate * quantity);
                        }
                }
            })
                .Subscribe(totalPrice => this.TotalPrice = totalPrice);
            // Only a null total shows as empty here, so a computed total of zero still shows as a
            // formatted zero amount.
            this.WhenAny(vm => vm.TotalPrice, totalPrice => totalPrice.Value.HasValue ? string.Format(@"{0:C2}", totalPrice.Value.Value) : string.Empty)
                .ToProperty(this, vm => vm.TotalPriceFormatted, out _totalPriceFormatted);

            // The command finishes at once and returns this part.
            this.AcceptCommand = ReactiveCommand.CreateAsyncTask(async _ => await Task.FromResult(this));
        }
    }
}
