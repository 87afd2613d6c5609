/*
 * Holds the insurance details of an estimate and keeps the text bound to entry and date controls
 * in step with the typed values. Deductable and InsurancePrePaid each have a string twin. Edits to
 * the string are parsed into the nullable double, and a present value is rounded to two decimals
 * and written back as text. DateOfLoss drives DateOfLossField, and SelectedTypeOfLoss drives the
 * read-only SelectedTypeOfLossField. Each loop between a string and its number settles because
 * RaiseAndSetIfChanged raises nothing when the value is unchanged.
 */
namespace ValroNix.MobileCore.ViewModels.Estimates
{
    using System;
    using System.Linq;
    using System.Reactive.Linq;
    using EightBot.BigBang.Extensions;
    using EightBot.BigBang.ViewModel;
    using FluentValidation;
    using ValroNix.MobileCore.Values;
    using ReactiveUI;

    public class Insurance : ViewModelBase<Insurance>
    {
        private int _id;
        public int Id
        {
            get => _id;
            set => this.RaiseAndSetIfChanged(ref _id, value);
        }

        private int _estimateId;
        public int EstimateId
        {
            get => _estimateId;
            set => this.RaiseAndSetIfChanged(ref _estimateId, value);
        }

        private string _insuranceCompany;
        public string InsuranceCompany
        {
            get => _insuranceCompany;
            set => this.RaiseAndSetIfChanged(ref _insuranceCompany, value);
        }

        private string _claimNumber;
        public string ClaimNumber
        {
            get => _claimNumber;
            set => this.RaiseAndSetIfChanged(ref _claimNumber, value);
        }

        private DateTimeOffset? _dateOfLoss;
        public DateTimeOffset? DateOfLoss
        {
            get => _dateOfLoss;
            set => this.RaiseAndSetIfChanged(ref _dateOfLoss, value);
        }

        private string _dateOfLossField;//Used to bind datepicker control text
        public string DateOfLossField
        {
            get => _dateOfLossField;
            set => this.RaiseAndSetIfChanged(ref _dateOfLossField, value);
        }

        private string _deductableField;// Used to bind entry control text
        public string DeductableField
        {
            get => _deductableField;
            set => this.RaiseAndSetIfChanged(ref _deductableField, value);
        }

        private double? _deductable;
        public double? Deductable
        {
            get => _deductable;
            set => this.RaiseAndSetIfChanged(ref _deductable, value);
        }

        private string _insurancePrePaidField;//// Used to bind entry control text
        public string InsurancePrePaidField
        {
            get => _insurancePrePaidField;
            set => this.RaiseAndSetIfChanged(ref _insurancePrePaidField, value);
        }

        private double? _insurancePrePaid;
        public double? InsurancePrePaid
        {
            get => _insurancePrePaid;
            set => this.RaiseAndSetIfChanged(ref _insurancePrePaid, value);
        }

        private string _policyNumber;
        public string PolicyNumber
        {
            get => _policyNumber;
            set => this.RaiseAndSetIfChanged(ref _policyNumber, value);
        }

        private string _insuranceAgent;
        public string InsuranceAgent
        {
            get => _insuranceAgent;
            set => this.RaiseAndSetIfChanged(ref _insuranceAgent, value);
        }

        private int? _selectedTypeOfLossId;
        public int? SelectedTypeOfLossId
        {
            get => _selectedTypeOfLossId;
            set => this.RaiseAndSetIfChanged(ref _selectedTypeOfLossId, value);
        }

        private TypeOfLoss _selectedTypeOfLoss;
        public TypeOfLoss SelectedTypeOfLoss
        {
            get => _selectedTypeOfLoss;
            set => this.RaiseAndSetIfChanged(ref _selectedTypeOfLoss, value);
        }

        private ObservableAsPropertyHelper<string> _selectedTypeOfLossField;
        public string SelectedTypeOfLossField => _selectedTypeOfLossField.Value;

        protected override void RegisterObservables()
        {
            //Set the deductable double value to nullable using a string value type and double.TryParse
            //on load and change.
            this.WhenAnyValue(vm => vm.DeductableField)
                .Subscribe(deductableField =>
                {
                    // TryParse uses the current culture. Empty, null or non-numeric text sets
                    // Deductable to null rather than keeping the previous number.
                    if (Double.TryParse(deductableField, out var intResult))
                    {
                        Deductable = intResult;
                    }
                    else
                    {
                        Deductable = null;
                    }
                });

            //Set the string control value for deductable to  round for 2 decimals on change.
            this.WhenAnyValue(vm => vm.Deductable)
                .Where(x => x.HasValue)
                .Subscribe(deductable =>
                {
                    // Together with the field subscription this forms a loop that stops once the
                    // text stops changing. Typing "12.345" sets 12.345, which is written back as
                    // "12.35", parsed as 12.35 and written back as the same "12.35".
                    deductable = Math.Round(deductable.Value, 2);
                    DeductableField = deductable.Value.ToString();
                });

            //Set the selected type of loss field from text type.
            this.WhenAnyValue(a => a.SelectedTypeOfLoss)
                .Select(selectedLoss =>
                {
                    // Gives empty text when nothing is selected or the selection has no name, so
                    // the bound control never receives null.
                    return selectedLoss?.Name ?? string.Empty;
                })
                .ToProperty(this, vm => vm.SelectedTypeOfLossField, out _selectedTypeOfLossField);

            /*** OOA DATE PICKER SETTINGS ***/

            //Set the date of loss field when date of loss datepicker value changes.
            //Has to do this way to accomodate initial value.
            this.WhenAnyValue(x => x.DateOfLoss)
                            .Where(date => date.HasValue)
                            .Select(date => date.Value.ToString("M/d/yyyy"))
                            .Subscribe(dateFormatted =>
                            {
                                // A date already present when the subscription starts also passes
                                // the filter, so a loaded Insurance shows its date at once.
                                // "M/d/yyyy" drops leading zeros on month and day, and clearing
                                // DateOfLoss leaves the old text in place.
                                DateOfLossField = dateFormatted;
                            });


            /*** OOA DATE PICKER SETTINGS ***/

            //Set the Insurance PrePaid double with the value from the field. used for clearing conditions.
            this.WhenAnyValue(x => x.InsurancePrePaidField)
                            .Select(prePaidField =>
                            {
                                // On every change of the text, including the initial value, the
                                // result of ParseNullable with double.TryParse becomes
                                // InsurancePrePaid.
                                return prePaidField.ParseNullable<double>(double.TryParse);
                            })
                            .Subscribe(value =>
                            {
                                this.InsurancePrePaid = value;
                            });

            //Set the string format for Insurance PrePaid control on load and change.
            this.WhenAnyValue(x => x.InsurancePrePaid)
                            .Where(x => x.HasValue)
                            .Subscribe(prePaidValue =>
                            {
                                // This is the same round trip as the deductible. Only present
                                // values are rounded and written back, so a null number leaves the
                                // text untouched until the text itself changes.
                                prePaidValue = Math.Round(prePaidValue.Value, 2);
                                InsurancePrePaidField = prePaidValue.Value.ToString();
                            });
        }

        public override string Title => string.Empty;

        public override AbstractValidator<Insurance> Validator => null;
    }
}
