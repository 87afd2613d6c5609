/*
 * View model for default estimate rates: the matrix, the labor rate, the tax rate and whether
 * labor is taxed. Each setter raises a change notification only when the value differs.
 * RegisterObservables turns those notifications into IsValid by running the validator on the whole
 * object.
 */
using EightBot.BigBang.ViewModel;
using FluentValidation;
using ValroNix.MobileCore.Validators;
using ReactiveUI;
using System.Threading.Tasks;

namespace ValroNix.MobileCore.ViewModels
{
    public class EstimateRates : ViewModelBase<EstimateRates>
    {
        /// <summary>
        /// One validator instance per view model, returned by the Validator override.
        /// </summary>
        private readonly EstimateRatesValidator _validator = new EstimateRatesValidator();

        private int _defaultMatrix;
        private int _defaultLaborRate;
        private double _defaultTaxRate;
        private bool _taxLabor;

        public override string Title => Values.Strings.EstimateRates_Title;

        public override AbstractValidator<EstimateRates> Validator => _validator;

        public int DefaultMatrix
        {
            get => _defaultMatrix;
            set
            {
                this.RaiseAndSetIfChanged(ref _defaultMatrix, value);
            }
        }

        public int DefaultLaborRate
        {
            get => _defaultLaborRate;
            set
            {
                this.RaiseAndSetIfChanged(ref _defaultLaborRate, value);
            }
        }

        public double DefaultTaxRate
        {
            get => _defaultTaxRate;
            set
            {
                this.RaiseAndSetIfChanged(ref _defaultTaxRate, value);
            }
        }

        public bool TaxLabor
        {
            get => _taxLabor;
            set
            {
                this.RaiseAndSetIfChanged(ref _taxLabor, value);
            }
        }

        public ReactiveCommand<bool> BackCommand { get; private set; }
        public ReactiveCommand<bool> SaveCommand { get; private set; }

        protected override void RegisterObservables()
        {
            // Completes at once with the result true.
            SaveCommand = ReactiveCommand.CreateAsyncTask(async obj =>
            {
                return await Task.FromResult(true);
            });

            // Re-validates whenever any of the four rates or IsLoading changes, and reports false
            // throughout loading whatever the field values are.
            this.WhenAnyValue(mr => mr.DefaultLaborRate, mr => mr.DefaultMatrix, mr => mr.DefaultTaxRate, tl => tl.TaxLabor, l => l.IsLoading, (dlr, dm, dtr, tl, isLoading) =>
            {
                return (!isLoading) ? Validator.Validate(this).IsValid : false;
            }).ToProperty(this, v => v.IsValid, out _isValid);
        }
    }
}
