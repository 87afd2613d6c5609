/*
 * Represents one conventional repair line in a technician's assignment. It carries selection and
 * availability flags and a display name built from the vehicle panel and operation. NameFormatted
 * is the only derived value, kept current by a pipeline set up in RegisterObservables.
 */
using EightBot.BigBang.ViewModel;
using FluentValidation;
using ReactiveUI;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive;
using ValroNix.MobileCore.Extensions;
using ValroNix.Models;

namespace ValroNix.MobileCore.ViewModels.Commissions
{
    public class ConventionalItem : ViewModelBase<ConventionalItem>
    {
        #region Fields

        private int _id;
        /// <summary>
        /// IsSelected and IsAvailable are independent here, and nothing in this class stops an
        /// unavailable item from being selected.
        /// </summary>
        private bool _isSelected;
        private bool _isAvailable;
        private string _operation;
        private string _vehiclePanelName;
        private int _estimateItemId;
        /// <summary>
        /// Nullable, so an item may have no value here, which is distinct from an id of 0.
        /// </summary>
        private int? _repairOperationREPLPartId;
        /// <summary>
        /// Read through NameFormatted and assigned only in RegisterObservables.
        /// </summary>
        private ObservableAsPropertyHelper<string> _nameFormatted;

        #endregion

        #region Properties

        public int Id
        {
            get { return _id; }
            set { this.RaiseAndSetIfChanged(ref _id, value, nameof(Id)); }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { this.RaiseAndSetIfChanged(ref _isSelected, value, nameof(IsSelected)); }
        }

        public bool IsAvailable
        {
            get { return _isAvailable; }
            set { this.RaiseAndSetIfChanged(ref _isAvailable, value, nameof(IsAvailable)); }
        }

        public string Operation
        {
            get { return _operation; }
            set { this.RaiseAndSetIfChanged(ref _operation, value, nameof(Operation)); }
        }

        public string VehiclePanelName
        {
            get { return _vehiclePanelName; }
            set { this.RaiseAndSetIfChanged(ref _vehiclePanelName, value, nameof(VehiclePanelName)); }
        }

        public int EstimateItemId
        {
            get { return _estimateItemId; }
            set { this.RaiseAndSetIfChanged(ref _estimateItemId, value, nameof(EstimateItemId)); }
        }

        public int? RepairOperationREPLPartId
        {
            get { return _repairOperationREPLPartId; }
            set { this.RaiseAndSetIfChanged(ref _repairOperationREPLPartId, value, nameof(RepairOperationREPLPartId)); }
        }

        public string NameFormatted
        {
            get { return _nameFormatted.Value; }
        }

        #endregion

        #region ViewModelBase

        public override string Title
        {
            get { return string.Empty; }
        }

        public override AbstractValidator<ConventionalItem> Validator
        {
            get { return null; }
        }

        /// <summary>
        /// There is nothing to set up before the observables are registered.
        /// </summary>
        protected override void Initialize()
        {

        }

        protected override void RegisterObservables()
        {
            // WhenAnyValue with two selectors and no combiner emits a tuple, so Item1 is the panel
            // name and Item2 the operation. For example, Hood and Repair give Hood - CONV -
            // Repair, and a null part shows as empty.
            _nameFormatted = this.WhenAnyValue(vm => vm.VehiclePanelName, vm => vm.Operation).Select(tuple =>
             {
                 return $"{tuple.Item1} - CONV - {tuple.Item2}";
             }).ToProperty(this, vm => vm.NameFormatted);
        }

        #endregion
    }
}
