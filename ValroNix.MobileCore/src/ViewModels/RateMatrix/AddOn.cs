/*
 * Represents one add-on attached to a rate matrix, filled from a RateMatrixAddOnModel through
 * AutoMapper or set property by property. Every stored property raises a change notification only
 * when its value actually changes. RegisterObservables derives a display string from Value and
 * IsMultiplier, so ValueFormatted follows those two properties.
 */
using System.Reactive.Linq;
using System.Runtime.Serialization;
using AutoMapper;
using EightBot.BigBang.ViewModel;
using FluentValidation;
using ReactiveUI;

namespace ValroNix.MobileCore.ViewModels.RateMatrix
{
    public class AddOn : ViewModelBase<AddOn>
    {
        private int _addOnId;
        private int _rateMatrixId;
        private string _name;
        private string _description;
        private double _value;
        private double? _maxPanelValue;
        private bool _isMultiplier;
        private bool _isSoftDeleted;
        /// <summary>
        /// Backs ValueFormatted and is assigned by ToProperty in RegisterObservables, so the
        /// formatted text can only be read after that method has run.
        /// </summary>
        private ObservableAsPropertyHelper<string> _valueFormatted;
        private bool _selected;

        [DataMember]
        public int AddOnId
        {
            get { return _addOnId; }
            set { this.RaiseAndSetIfChanged(ref _addOnId, value); }
        }

        [DataMember]
        public int RateMatrixId
        {
            get { return _rateMatrixId; }
            set { this.RaiseAndSetIfChanged(ref _rateMatrixId, value); }
        }

        [DataMember]
        public string Name
        {
            get { return _name; }
            set { this.RaiseAndSetIfChanged(ref _name, value); }
        }

        [DataMember]
        public string Description
        {
            get { return _description; }
            set { this.RaiseAndSetIfChanged(ref _description, value); }
        }

        [DataMember]
        public double Value
        {
            get { return _value; }
            set { this.RaiseAndSetIfChanged(ref _value, value); }
        }

        [DataMember]
        public double? MaxPanelValue
        {
            get { return _maxPanelValue; }
            set { this.RaiseAndSetIfChanged(ref _maxPanelValue, value); }
        }

        [DataMember]
        public bool IsMultiplier
        {
            get { return _isMultiplier; }
            set { this.RaiseAndSetIfChanged(ref _isMultiplier, value); }
        }

        [DataMember]
        public bool IsSoftDeleted
        {
            get { return _isSoftDeleted; }
            set { this.RaiseAndSetIfChanged(ref _isSoftDeleted, value); }
        }

        public string ValueFormatted
        {
            get { return _valueFormatted.Value; }
        }

        [DataMember]
        public bool Selected
        {
            get { return _selected; }
            set { this.RaiseAndSetIfChanged(ref _selected, value); }
        }

        /// <summary>
        /// Reads the backing field directly, so the title always matches Name.
        /// </summary>
        public override string Title
        {
            get { return _name; }
        }

        public AddOn() : base() { }

        /// <summary>
        /// Runs the parameterless constructor first, then has AutoMapper copy the model's values
        /// onto this instance. A map from RateMatrixAddOnModel to AddOn must be configured for this
        /// to work.
        /// </summary>
        public AddOn(ValroNix.Models.RateMatrixAddOnModel model) : this()
        {
            Mapper.Map(model, this);
        }

        protected override void RegisterObservables()
        {
            // Recomputes whenever either property changes. A multiplier is shown as a whole
            // percentage, so a Value of 0.15 gives "15%" in en-US. A flat value is shown as
            // currency, so 25 gives "$25.00" in en-US. Both formats use the current culture.
            this.WhenAnyValue(vm => vm.Value, vm => vm.IsMultiplier, (value, isMultiplier) => isMultiplier ? value.ToString("P0") : value.ToString("C"))
                .ToProperty(this, vm => vm.ValueFormatted, out _valueFormatted);
        }

        public override AbstractValidator<AddOn> Validator
        {
            get { return null; }
        }
    }
}
