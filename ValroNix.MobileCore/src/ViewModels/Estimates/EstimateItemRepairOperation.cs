/*
 * Represents one repair operation line of an estimate, with its panel, operation type, optional
 * part or conventional repair kind, and price. RegisterObservables builds two read-only text
 * properties from WhenAnyValue pipelines. TotalPriceFormatted follows TotalPrice, and
 * NameFormatted follows the panel name, operation, part description and conventional repair. The
 * displayed text therefore changes as those properties are set.
 */
namespace ValroNix.MobileCore.ViewModels.Estimates
{
    using System.Reactive.Linq;
    using EightBot.BigBang.Extensions;
    using EightBot.BigBang.ViewModel;
    using Enums;
    using FluentValidation;
    using Humanizer;
    using ValroNix.Models.Enums;
    using ReactiveUI;

    public class EstimateItemRepairOperation : ViewModelBase<EstimateItemRepairOperation>
    {
        private int _id;
        private int _estimateId;
        private int _vehiclePanelId;
        private string _vehiclePanelName;
        private int? _repairOperationId;
        private int? _repairOperationItemId;
        private int? _partId;
        private string _partDescription;
        private double? _totalPrice;
        private RepairOperationType _repairOperation;
        private ConventionalRepairType? _conventionalRepair;
        private bool _techAssigned;
        private bool _showPrice;

        /// <summary>
        /// Assigned by the TotalPrice pipeline in RegisterObservables; reading TotalPriceFormatted
        /// before that assignment dereferences null.
        /// </summary>
        private ObservableAsPropertyHelper<string> _totalPriceFormatted;
        public string TotalPriceFormatted => _totalPriceFormatted.Value;

        private ObservableAsPropertyHelper<string> _nameFormatted;
        public string NameFormatted => _nameFormatted.Value;


        public int Id
        {
            get => _id;
            set => this.RaiseAndSetIfChanged(ref _id, value);
        }

        public int EstimateId
        {
            get => _estimateId;
            set => this.RaiseAndSetIfChanged(ref _estimateId, value);
        }

        public int VehiclePanelId
        {
            get => _vehiclePanelId;
            set => this.RaiseAndSetIfChanged(ref _vehiclePanelId, value);
        }

        public string VehiclePanelName
        {
            get => _vehiclePanelName;
            set => this.RaiseAndSetIfChanged(ref _vehiclePanelName, value);
        }

        public int? RepairOperationId
        {
            get => _repairOperationId;
            set => this.RaiseAndSetIfChanged(ref _repairOperationId, value);
        }

        public int? RepairOperationItemId
        {
            get => _repairOperationItemId;
            set => this.RaiseAndSetIfChanged(ref _repairOperationItemId, value);
        }

        public int? PartId
        {
            get => _partId;
            set => this.RaiseAndSetIfChanged(ref _partId, value);
        }

        public string PartDescription
        {
            get => _partDescription;
            set => this.RaiseAndSetIfChanged(ref _partDescription, value);
        }

        public double? TotalPrice
        {
            get => _totalPrice;
            set => this.RaiseAndSetIfChanged(ref _totalPrice, value);
        }

        public RepairOperationType RepairOperation
        {
            get => _repairOperation;
            set => this.RaiseAndSetIfChanged(ref _repairOperation, value);
        }

        public ConventionalRepairType? ConventionalRepair
        {
            get => _conventionalRepair;
            set => this.RaiseAndSetIfChanged(ref _conventionalRepair, value);
        }

        public bool TechAssigned
        {
            get => _techAssigned;
            set => this.RaiseAndSetIfChanged(ref _techAssigned, value);
        }

        public bool ShowPrice
        {
            get => _showPrice;
            set => this.RaiseAndSetIfChanged(ref _showPrice, value);
        }

        /// <summary>
        /// Title returns this public field, and nothing in this class assigns it, so Title is null
        /// unless outside code sets it.
        /// </summary>
        public string _title;
        public override string Title => _title;

        public override AbstractValidator<EstimateItemRepairOperation> Validator => null;

        /// <summary>
        /// showPrice decides whether TotalPriceFormatted shows a price or stays empty; it defaults
        /// to true.
        /// </summary>
        public EstimateItemRepairOperation(bool showPrice = true)
        {
            this.ShowPrice = showPrice;
        }

        protected override void Initialize()
        {
            TechAssigned = false;
        }

        protected override void RegisterObservables()
        {
            this.WhenAnyValue(vm => vm.TotalPrice)
                .Select(tp =>
                {
                    // ShowPrice is read here, not observed, so the text reflects its value at the
                    // moment TotalPrice last changed.
                    if (!this.ShowPrice)
                    {
                        return string.Empty;
                    }

                    // A missing price shows as "--". Otherwise "C" formats it as currency in the
                    // current culture, so 125.5 becomes $125.50 under en-US.
                    return !tp.HasValue ? "--" : tp.Value.ToString("C");
                }).ToProperty(this, vm => vm.TotalPriceFormatted, out _totalPriceFormatted);

            this.WhenAnyValue(vm => vm.VehiclePanelName, vm =>vm.RepairOperation,vm=>vm.PartDescription,vm =>vm.ConventionalRepair)
               .Select(tuple =>
               {   
                   var vehPanelName = tuple.Item1;
                   var repairOperation = tuple.Item2;
                   var partDesc = tuple.Item3;
                   var conventionalRepair = tuple.Item4;
                   // Labor labels apply only when there is no part description. With
                   // ConventionalRepair set to Body the name reads "{panel} - {operation} - Body
                   // Labor", and any other conventional value gives "Paint Labor".
                   if (conventionalRepair.HasValue && string.IsNullOrEmpty(partDesc))
                   {
                       return $"{vehPanelName} - {repairOperation} - {(conventionalRepair.HasValue && conventionalRepair.Value == ConventionalRepairType.Body ? "Body Labor" : "Paint Labor")}";
                   }
                   else if (!string.IsNullOrEmpty(partDesc))
                   {
                       // A part description takes precedence over the conventional repair, giving
                       // "{panel} - {operation} - {part}".
                       return $"{vehPanelName} - {repairOperation} - {partDesc}";
                   }
                   else
                   {
                       // With neither set, the name is just the panel and the operation. The
                       // operation is shown by its enum ToString name, and a null panel name
                       // leaves an empty slot before the first dash.
                       return $"{vehPanelName} - {repairOperation}";
                   }

               }).ToProperty(this, vm => vm.NameFormatted, out _nameFormatted);
        }
    }
}
