/*
 * Holds the editable state of one estimate line for a vehicle panel: per-operation ids, counts and
 * totals, labor hours, damage flags and overall prices. Every notifying property goes through
 * RaiseAndSetIfChanged, so bound views refresh only when a value really changes. Two text fields
 * parse typed labor hours into their numeric twins. RegisterObservables derives two read-only
 * values from the totals: HasValueForSomething and TotalPriceFormatted. That method must run
 * before TotalPriceFormatted is read. The totals are set from outside and are never summed or
 * checked against each other here.
 */
using System;
using EightBot.BigBang.ViewModel;
using FluentValidation;
using ReactiveUI;
using Humanizer;
using ValroNix.MobileCore.ViewModels.RepairOperation;
using ValroNix.Models;
using System.Reactive.Linq;
using System.ComponentModel.DataAnnotations;
using ValroNix.Models.Enums;

namespace ValroNix.MobileCore.ViewModels.Vehicles
{
    public class EstimateItem : ViewModelBase<EstimateItem>
    {
        private int _id;
        public int Id
        {
            get { return _id; }
            set { this.RaiseAndSetIfChanged(ref _id, value); }
        }

        private int _estimateId;
        public int EstimateId
        {
            get { return _estimateId; }
            set { this.RaiseAndSetIfChanged(ref _estimateId, value); }
        }

        private int _vehiclePanelId;
        public int VehiclePanelId
        {
            get { return _vehiclePanelId; }
            set { this.RaiseAndSetIfChanged(ref _vehiclePanelId, value); }
        }

        private string _vehiclePanelName;
        public string VehiclePanelName
        {
            get { return _vehiclePanelName; }
            set { this.RaiseAndSetIfChanged(ref _vehiclePanelName, value); }
        }

        private int? _repairOperationAddId;

        /// <summary>
        /// Each operation kind (Add, RENTAREL, REPL, RI, SUBL) has a nullable id and a nullable
        /// total price, and each kind but RENTAREL also has an int count. All are stored values
        /// that this class never sums or cross-checks.
        /// </summary>
        public int? RepairOperationAddId
        {
            get { return _repairOperationAddId; }
            set { this.RaiseAndSetIfChanged(ref _repairOperationAddId, value); }
        }

        private double? _repairOperationAddTotalPrice;

        public double? RepairOperationAddTotalPrice
        {
            get { return _repairOperationAddTotalPrice; }
            set { this.RaiseAndSetIfChanged(ref _repairOperationAddTotalPrice, value); }
        }


        private int _repairOperationAddCount;

        public int RepairOperationAddCount
        {
            get { return _repairOperationAddCount; }
            set { this.RaiseAndSetIfChanged(ref _repairOperationAddCount, value); }
        }


        private int? _repairOperationRENTARELId;

        public int? RepairOperationRENTARELId
        {
            get { return _repairOperationRENTARELId; }
            set { this.RaiseAndSetIfChanged(ref _repairOperationRENTARELId, value); }
        }

        private double? _repairOperationRENTARELTotalPrice;

        public double? RepairOperationRENTARELTotalPrice
        {
            get { return _repairOperationRENTARELTotalPrice; }
            set { this.RaiseAndSetIfChanged(ref _repairOperationRENTARELTotalPrice, value); }
        }

        /// <summary>
        /// Unlike the neighbouring properties, these two auto-properties raise no change
        /// notification, so a binding does not see a replaced REPL or RI object.
        /// </summary>
        public REPL RepairOperationREPL { get; set; }

        public RI RepairOperationRI { get; set; }

        private int? _repairOperationREPLId;

        public int? RepairOperationREPLId
        {
            get { return _repairOperationREPLId; }
            set { this.RaiseAndSetIfChanged(ref _repairOperationREPLId, value); }
        }

        private double? _repairOperationREPLTotalPrice;

        public double? RepairOperationREPLTotalPrice
        {
            get { return _repairOperationREPLTotalPrice; }
            set { this.RaiseAndSetIfChanged(ref _repairOperationREPLTotalPrice, value); }
        }

        private int _repairOperationREPLCount;

        public int RepairOperationREPLCount
        {
            get { return _repairOperationREPLCount; }
            set { this.RaiseAndSetIfChanged(ref _repairOperationREPLCount, value); }
        }


        private int? _repairOperationRIId;

        public int? RepairOperationRIId
        {
            get { return _repairOperationRIId; }
            set { this.RaiseAndSetIfChanged(ref _repairOperationRIId, value); }
        }

        private double? _repairOperationRITotalPrice;

        public double? RepairOperationRITotalPrice
        {
            get { return _repairOperationRITotalPrice; }
            set { this.RaiseAndSetIfChanged(ref _repairOperationRITotalPrice, value); }
        }

        private int _repairOperationRICount;

        public int RepairOperationRICount
        {
            get { return _repairOperationRICount; }
            set { this.RaiseAndSetIfChanged(ref _repairOperationRICount, value); }
        }


        private int? _repairOperationSUBLId;

        public int? RepairOperationSUBLId
        {
            get { return _repairOperationSUBLId; }
            set { this.RaiseAndSetIfChanged(ref _repairOperationSUBLId, value); }
        }

        private double? _repairOperationSUBLTotalPrice;

        public double? RepairOperationSUBLTotalPrice
        {
            get { return _repairOperationSUBLTotalPrice; }
            set { this.RaiseAndSetIfChanged(ref _repairOperationSUBLTotalPrice, value); }
        }

        private int _repairOperationSUBLCount;

        public int RepairOperationSUBLCount
        {
            get { return _repairOperationSUBLCount; }
            set { this.RaiseAndSetIfChanged(ref _repairOperationSUBLCount, value); }
        }

        private bool _noDamage;

        /// <summary>
        /// Only a stored flag; setting it does not clear any hours or prices in this class.
        /// </summary>
        public bool NoDamage
        {
            get { return _noDamage; }
            set { this.RaiseAndSetIfChanged(ref _noDamage, value); }
        }

        private double? _repairBodyLaborHours;

        public double? RepairBodyLaborHours
        {
            get { return _repairBodyLaborHours; }
            set { this.RaiseAndSetIfChanged(ref _repairBodyLaborHours, value); }
        }

        private string _repairBodyLaborHoursField;
        /// <summary>
        /// Text entry for body labor hours that keeps the numeric RepairBodyLaborHours in step. The
        /// text "2.5" gives 2.5 under a culture that uses "." as the decimal separator. Text that
        /// fails to parse, including null or empty, sets the hours to 0, not null. Setting
        /// RepairBodyLaborHours directly does not change this text.
        /// </summary>
        public string RepairBodyLaborHoursField
        {
            get { return _repairBodyLaborHoursField; }
            set 
            {
                double hrs;
                // TryParse uses the current culture and leaves hrs at 0 on failure, so its result
                // is not checked.
                double.TryParse(value, out hrs);
                RepairBodyLaborHours = hrs;
                // The hours are assigned before the text is stored, so observers of
                // RepairBodyLaborHours see the new number before this property changes.
                this.RaiseAndSetIfChanged(ref _repairBodyLaborHoursField, value); 
            }
        }
        


        private double? _repairPaintLaborHours;

        public double? RepairPaintLaborHours
        {
            get { return _repairPaintLaborHours; }
            set { this.RaiseAndSetIfChanged(ref _repairPaintLaborHours, value); }
        }

        private string _repairPaintLaborHoursField;
        /// <summary>
        /// Parses exactly as the body hours field does: unparseable, null or empty text sets
        /// RepairPaintLaborHours to 0, and the number is written before the text.
        /// </summary>
        public string RepairPaintLaborHoursField
        {
            get { return _repairPaintLaborHoursField; }
            set
            {
                double hrs;
                double.TryParse(value, out hrs);
                RepairPaintLaborHours = hrs;
                this.RaiseAndSetIfChanged(ref _repairPaintLaborHoursField, value);
            }
        }

        private bool _blend;

        public bool Blend
        {
            get { return _blend; }
            set { this.RaiseAndSetIfChanged(ref _blend, value); }
        }

        private DamageType _typeOfDamage;

        public DamageType TypeOfDamage
        {
            get { return _typeOfDamage; }
            set { this.RaiseAndSetIfChanged(ref _typeOfDamage, value); }
        }

        private double? _totalPriceRepairBodyLabor;

        /// <summary>
        /// These totals are inputs set by other code. The only values derived from them here are
        /// HasValueForSomething and TotalPriceFormatted.
        /// </summary>
        public double? TotalPriceRepairBodyLabor
        {
            get { return _totalPriceRepairBodyLabor; }
            set { this.RaiseAndSetIfChanged(ref _totalPriceRepairBodyLabor, value); }
        }

        private double? _totalPriceRepairPaintLabor;

        public double? TotalPriceRepairPaintLabor
        {
            get { return _totalPriceRepairPaintLabor; }
            set { this.RaiseAndSetIfChanged(ref _totalPriceRepairPaintLabor, value); }
        }

        private double? _totalLaborHours;

        public double? TotalLaborHours
        {
            get { return _totalLaborHours; }
            set { this.RaiseAndSetIfChanged(ref _totalLaborHours, value); }
        }

        private double? _totalPaintLaborHours;

        public double? TotalPaintLaborHours
        {
            get { return _totalPaintLaborHours; }
            set { this.RaiseAndSetIfChanged(ref _totalPaintLaborHours, value); }
        }

        private double? _totalPriceLabor;

        public double? TotalPriceLabor
        {
            get { return _totalPriceLabor; }
            set { this.RaiseAndSetIfChanged(ref _totalPriceLabor, value); }
        }

        private double? _totalPricePaintLabor;

        public double? TotalPricePaintLabor
        {
            get { return _totalPricePaintLabor; }
            set { this.RaiseAndSetIfChanged(ref _totalPricePaintLabor, value); }
        }

        private double? _totalPriceParts;

        public double? TotalPriceParts
        {
            get { return _totalPriceParts; }
            set { this.RaiseAndSetIfChanged(ref _totalPriceParts, value); }
        }

        private double? _totalPrice;

        public double? TotalPrice
        {
            get { return _totalPrice; }
            set { this.RaiseAndSetIfChanged(ref _totalPrice, value); }
        }

        private double? _laborRate;

        /// <summary>
        /// Only stored; no total in this class is computed from the rate.
        /// </summary>
        public double? LaborRate
        {
            get { return _laborRate; }
            set { this.RaiseAndSetIfChanged(ref _laborRate, value); }
        }

        private int _supplement;

        public int Supplement
        {
            get { return _supplement; }
            set { this.RaiseAndSetIfChanged(ref _supplement, value); }
        }

        private int _photoVehiclePanelCount;
        public int PhotoVehiclePanelCount
        {
            get { return _photoVehiclePanelCount; }
            set { this.RaiseAndSetIfChanged(ref _photoVehiclePanelCount, value); }
        }

        /// <summary>
        /// Backing helper for TotalPriceFormatted. It is assigned only in RegisterObservables, so
        /// the getter depends on that method having run.
        /// </summary>
        private ObservableAsPropertyHelper<string> _totalPriceFormatted;

        /// <summary>
        /// The private setter means the subscription in RegisterObservables is the only writer.
        /// </summary>
        public bool HasValueForSomething
        {
            get { return _hasValueForSomething; }
            private set { this.RaiseAndSetIfChanged(ref _hasValueForSomething, value); }
        }
        public string TotalPriceFormatted
        {
            get { return _totalPriceFormatted.Value; }
        }

        /// <summary>
        /// Nothing in this class assigns this public field, so Title returns null unless other code
        /// sets it.
        /// </summary>
        public string _title;

        public override string Title
        {
            get { return _title; }
        }

        /// <summary>
        /// Returns null, so this class provides no validation rules.
        /// </summary>
        public override global::FluentValidation.AbstractValidator<EstimateItem> Validator
        {
            get
            {
                return null;
            }
        }

        private bool _hasValueForSomething;

        public EstimateItem() { }

        protected override void Initialize()
        {

        }
        protected override void RegisterObservables()
        {
            // Watches four totals and recomputes whenever any of them changes; WhenAnyValue also
            // emits once on subscription. For example, TotalPrice null, TotalPriceParts 0 and
            // TotalPriceLabor 120 gives true.
            this.WhenAnyValue(x => x.TotalPrice, x => x.TotalPriceParts, x => x.TotalPriceLabor, x => x.TotalLaborHours,
                (a, b, c, d) =>
                    {
                        // The checks run in order and the first positive value wins. Null, zero
                        // and negative values all count as having no value.
                        if (a != null && a.Value > 0)
                            return true;
                        if (b != null && b.Value > 0)
                            return true;
                        if (c != null && c.Value > 0)
                            return true;
                        if (d != null && d.Value > 0)
                            return true;
                        // Reached only when none of the four values is positive.
                        return false;
                    }).Subscribe(hasValue => { this.HasValueForSomething = hasValue; });


            // Keeps TotalPriceFormatted in step with TotalPrice through an
            // ObservableAsPropertyHelper.
            this.WhenAnyValue(vm => vm.TotalPrice, tp =>
                {
                    // Null shows "--". Any other value uses the current culture's currency format,
                    // so 1234.5 gives "$1,234.50" under en-US, and 0 gives a formatted zero, not
                    // "--".
                    if (tp == null)
                        return "--";
                    else
                        return tp.Value.ToString("C");
                }).ToProperty(this, vm => vm.TotalPriceFormatted, out _totalPriceFormatted);
        }
    }


}
