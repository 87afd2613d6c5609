/*
 * Holds an operation's vehicle type id, vehicle type name and vehicle panel id, each raising
 * change notifications when set through its property. The backing fields are protected, so derived
 * classes that write them directly skip those notifications. There is no validator, the title is
 * empty, and no observables are registered.
 */
using System.Reactive.Linq;
using EightBot.BigBang.ViewModel;
using FluentValidation;
using ValroNix.MobileCore.Extensions;
using ReactiveUI;

namespace ValroNix.MobileCore.ViewModels.Estimates
{
    public class Operation : ViewModelBase<Operation>
    {
        protected int _vehicleTypeId;
        protected string _vehicleType;
        protected int _vehiclePanelId;

        public Operation()
        {
        }

        public int VehicleTypeId
        {
            get { return _vehicleTypeId; }
            set { this.RaiseAndSetIfChanged(ref _vehicleTypeId, value); }
        }

        public string VehicleType
        {
            get { return _vehicleType; }
            set { this.RaiseAndSetIfChanged(ref _vehicleType, value); }
        }

        /// <summary>
        /// The panel chosen for the operation; 0 while none is.
        /// </summary>
        public int VehiclePanelId
        {
            get { return _vehiclePanelId; }
            set { this.RaiseAndSetIfChanged(ref _vehiclePanelId, value); }
        }

        public override string Title => string.Empty;

        public override AbstractValidator<Operation> Validator => null;

        protected override void RegisterObservables()
        {

        }
    }
}
