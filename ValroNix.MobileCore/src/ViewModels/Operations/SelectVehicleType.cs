/*
 * Lets the user pick a vehicle type for an operation and hands the updated operation on.
 * InitializeCommand loads the vehicle types into VehicleTypes and wires each item's AcceptCommand
 * to VehicleTypeSelectedCommand. That command records the chosen type in SelectedVehicleType and
 * then runs NavigateToSelectPanel. A subscription on SelectedVehicleType copies its name and id
 * into Operation, so the Operation emitted by NavigateToSelectPanel carries the chosen type.
 * Operation is a single shared instance that is filled in place, both from the constructor
 * argument and by the selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using EightBot.BigBang.Extensions;
using EightBot.BigBang.ViewModel;
using FluentValidation;
using ValroNix.MobileCore.Extensions;
using ValroNix.MobileCore.Validators.Vehicles;
using ValroNix.MobileCore.ViewModels.Estimates;
using ValroNix.MobileCore.ViewModels.Vehicles;
using ValroNix.MobileCore.Values;
using ReactiveUI;
using Strings = ValroNix.MobileCore.Values.Strings;

namespace ValroNix.MobileCore.ViewModels.Operations
{
    public class SelectVehicleType : ViewModelBase<SelectVehicleType>
    {
        private readonly VehicleTypeValidator _vehicleTypeValidator = new VehicleTypeValidator();


        VehicleType _selectedVehicleType;

        int _estimateId;
        protected Operation _operation;

        public SelectVehicleType(int estimateID = 0, Operation operation = null)
        {
            if (operation != null)
            {
                // Copies the passed operation into the instance created by Initialize, so
                // Operation stays non-null when no operation is given.
                this.Operation.Remap(operation);
            }
            EstimateId = estimateID;
        }



        public int EstimateId
        {
            get
            {
                return _estimateId;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _estimateId, value);
            }
        }

        public Operation Operation
        {
            get
            {
                return _operation;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _operation, value);
            }
        }
        public override AbstractValidator<SelectVehicleType> Validator
        {
            get { return _vehicleTypeValidator; }
        }
        public ReactiveList<VehicleType> VehicleTypes
        {
            get; private set;
        }
        public VehicleType SelectedVehicleType
        {
            get
            {
                return _selectedVehicleType;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _selectedVehicleType, value);
            }
        }

        public override string Title
        {
            get { return Strings.VehicleType_Title; }
        }
        public ReactiveCommand<Unit> InitializeCommand { get; private set; }
        public ReactiveCommand<Unit> VehicleTypeSelectedCommand { get; private set; }
        public ReactiveCommand<bool> NavigateBackCommand { get; private set; }
        public ReactiveCommand<Operation> NavigateToSelectPanel { get; private set; }

        protected override void Initialize()
        {
            this.Operation = new Operation();
            VehicleTypes = new ReactiveList<VehicleType>();
        }
        protected override void RegisterObservables()
        {

            InitializeCommand = ReactiveCommand
                .CreateAsyncTask(async _ =>
                {
                    var cts = new CancellationTokenSource();
                    // IsLoading is reset in a finally block, so a failed load does not leave it true.
                    IsLoading = true;
                    try
                    {
                    IEnumerable<VehicleType> vehicleTypes = await ValroNixRepository.Current.LoadVehicleTypesAsync(cts.Token);

                    // Suppressing notifications lets the clear and the bulk add reach bindings as
                    // one reset instead of a notification per item.
                    using (VehicleTypes.SuppressChangeNotifications())
                    {
                        VehicleTypes.Clear();
                        VehicleTypes.AddRange(vehicleTypes);

                        // Each run of InitializeCommand subscribes to the AcceptCommand of the
                        // items loaded in that run.
                        foreach (var vehicleType in VehicleTypes)
                        {
                            // The value emitted by the item's command is forwarded unchanged as
                            // the selection parameter.
                            vehicleType.AcceptCommand.Subscribe(vt =>
                            {
                                VehicleTypeSelectedCommand.Execute(vt);
                            });
                        }
                    }
                    }
                    finally
                    {
                        IsLoading = false;
                    }

                });
            // Attaches handling for an AuthenticationException thrown during the load, using the
            // authentication failure title and message strings.
            InitializeCommand.CatchAndThrowUserError<Unit, ValroNix.API.Client.Exceptions.AuthenticationException>(Strings.Exception_AuthenticationFailureTitle, Strings.Exception_AuthenticationFailure);

            VehicleTypeSelectedCommand = ReactiveCommand.CreateAsyncTask(async selectedVehicleType =>
            {
                // A parameter that is not a VehicleType leaves the previous selection in place,
                // but navigation still proceeds.
                var vehicleType = selectedVehicleType as VehicleType;
                if (vehicleType != null)
                {
                    SelectedVehicleType = vehicleType;
                }

                // The subscription at the end of RegisterObservables has already copied the
                // selection into Operation by this point, so the emitted Operation reflects the
                // new vehicle type.
                NavigateToSelectPanel.Execute(null);

                return await Task.FromResult(Unit.Default);
            });

            NavigateBackCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                return await Task.FromResult(true);
            });

            NavigateToSelectPanel = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                // Emits the shared Operation instance itself, so subscribers see later changes
                // made to it.
                return await Task.FromResult(Operation);
            });

            // Null selections are skipped, so clearing the selection never wipes the vehicle type
            // already stored on Operation.
            this.WhenAnyValue(vm => vm.SelectedVehicleType)
                .Where(vehicleType => vehicleType != null)
                .Subscribe(vehicleType =>
                {
                    Operation.VehicleType = vehicleType.Name;
                    Operation.VehicleTypeId = vehicleType.VehicleTypeId;
                });
        }
    }
}
