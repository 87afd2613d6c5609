/*
 * Holds a vehicle's VIN, year, make, model and colour as bindable strings and offers two commands
 * that complete immediately with true. It defines no validator and no IsValid pipeline. No command
 * reads or changes the vehicle fields, so those fields only change through their setters.
 */
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;

using EightBot.BigBang.ViewModel;
using FluentValidation;

using ValroNix.MobileCore.Values;

using ReactiveUI;

namespace ValroNix.MobileCore.ViewModels.Vehicles
{
    public class ScanVin : ViewModelBase<ScanVin>
    {
        /// <summary>
        /// Returns null, so nothing in this view model runs validation.
        /// </summary>
        public override AbstractValidator<ScanVin> Validator => null;

        private string _vin;
        private string _year;
        private string _make;
        private string _model;
        private string _color;

        /// <summary>
        /// Reuses the account-creation title resource instead of a title of its own.
        /// </summary>
        public override string Title => Strings.CreateNewAccount_Title;


        public string Vin
        {
            get { return _vin; }
            set { this.RaiseAndSetIfChanged(ref _vin, value); }
        }

        public string Year
        {
            get { return _year; }
            set { this.RaiseAndSetIfChanged(ref _year, value); }
        }

        public string Make
        {
            get { return _make; }
            set { this.RaiseAndSetIfChanged(ref _make, value); }
        }

        public string Model
        {
            get { return _model; }
            set { this.RaiseAndSetIfChanged(ref _model, value); }
        }

        public string Color
        {
            get { return _color; }
            set { this.RaiseAndSetIfChanged(ref _color, value); }
        }

        public ReactiveCommand<bool> VinCapturedCommand { get; private set; }

        public ReactiveCommand<bool> CancelCommand { get; private set; }

        protected override void RegisterObservables()
        {
            // Completes at once with true; the VIN and the other vehicle fields are not read here.
            VinCapturedCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                var result = await Task.FromResult(true);

                return result;
            });

            CancelCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                var result = await Task.FromResult(true);

                return result;
            });
        }
    }
}
