/*
 * Edits one REPLItem through a separate working copy, so the original stays unchanged until the
 * user confirms. The constructor stores the original, and Initialize creates a blank working copy.
 * InitializeCommand then copies the original's fields into the copy and fills the two hour text
 * fields. The text setters parse user input into the copy. DoneCommand writes the editable fields
 * back to the original, and CancelCommand leaves it untouched.
 */
using System.Threading.Tasks;
using Acr.UserDialogs;

using ValroNix.Models;
using ValroNix.API.Client;
using ValroNix.MobileCore.Validators.Estimates;
using ValroNix.MobileCore.Values;

using ReactiveUI;
using Splat;
using ValroNix.MobileCore.Extensions;
using ValroNix.MobileCore.ViewModels.RepairOperation;
using ValroNix.MobileCore.Helpers;
using EightBot.BigBang.ViewModel;

namespace ValroNix.MobileCore.ViewModels.Estimates
{
    public class ReplPartEdit : ViewModelBase<ReplPartEdit>
    {
        public override string Title => "Edit Part";

        public override FluentValidation.AbstractValidator<ReplPartEdit> Validator => null;

        /// <summary>
        /// Working copy that receives every edit; the original ReplItem changes only in
        /// DoneCommand.
        /// </summary>
        REPLItem _replItemInProgress;
        public REPLItem ReplItemInProgress
        {
            get { return _replItemInProgress; }
            set { this.RaiseAndSetIfChanged(ref _replItemInProgress, value); }
        }

        string _laborHoursField;
        public string LaborHoursField
        {
            get { return _laborHoursField; }
            // The setter dereferences ReplItemInProgress, so the working copy must already exist
            // from Initialize.
            set
            {
                var parseVal = 0.0;
                // On a failed parse TryParse sets parseVal to 0, so "abc" or an empty string
                // stores 0 hours while the field keeps the raw text. "1.5" stores 1.5, parsed with
                // the current culture.
                var success = double.TryParse(value, out parseVal);
                // The model is written before the change check below, so it is updated even when
                // the text is unchanged.
                ReplItemInProgress.LaborHours = parseVal;

                this.RaiseAndSetIfChanged(ref _laborHoursField, value);
            }
        }

        string _paintHoursField;
        public string PaintHoursField
        {
            get { return _paintHoursField; }
            set
            {
                var parseVal = 0.0;
                var success = double.TryParse(value, out parseVal);
                // Same parsing as the labor field: unparseable text stores 0 paint hours.
                ReplItemInProgress.PaintLaborHours = parseVal;

                this.RaiseAndSetIfChanged(ref _paintHoursField, value);
            }
        }

        REPLItem _replItem;
        public REPLItem ReplItem
        {
            get { return _replItem; }
            set { this.RaiseAndSetIfChanged(ref _replItem, value); }
        }

        public ReactiveCommand<System.Reactive.Unit> InitializeCommand { get; private set; }
        public ReactiveCommand<System.Reactive.Unit> CancelCommand { get; private set; }
        public ReactiveCommand<System.Reactive.Unit> DoneCommand { get; private set; }

        public ReplPartEdit(REPLItem replItem)
        {
            ReplItem = replItem;
        }

        protected override void Initialize()
        {
            base.Initialize();

            // A fresh, empty working copy; InitializeCommand fills it from ReplItem.
            ReplItemInProgress = new REPLItem(); 
        }

        protected override void RegisterObservables()
        {
            InitializeCommand = ReactiveCommand.CreateAsyncTask(_ =>
            {
                ReplItemInProgress.KeyPartNumber = ReplItem.KeyPartNumber;
                ReplItemInProgress.Name = ReplItem.Name;
                ReplItemInProgress.Quantity = ReplItem.Quantity;
                ReplItemInProgress.Price = ReplItem.Price;
                ReplItemInProgress.LaborHours = ReplItem.LaborHours;
                ReplItemInProgress.PaintLaborHours = ReplItem.PaintLaborHours;
                ReplItemInProgress.PartType = ReplItem.PartType;
                // The hours are turned into text and parsed back by the setters, which write them
                // into the working copy a second time.
                LaborHoursField = ReplItem.LaborHours.ToString();
                PaintHoursField = ReplItem.PaintLaborHours.ToString();

                return Task.FromResult(System.Reactive.Unit.Default);
            });

            DoneCommand = ReactiveCommand.CreateAsyncTask(_ =>
            {
                // Only Quantity, Price, both hour values and PartType are copied back;
                // KeyPartNumber and Name on the original are left as they were.
                ReplItem.Quantity = ReplItemInProgress.Quantity;
                ReplItem.Price = ReplItemInProgress.Price;
                ReplItem.LaborHours = ReplItemInProgress.LaborHours;
                ReplItem.PaintLaborHours = ReplItemInProgress.PaintLaborHours;
                ReplItem.PartType = ReplItemInProgress.PartType;

                return Task.FromResult(System.Reactive.Unit.Default);
            });

            // Edits lived only in the working copy, so completing without copying leaves ReplItem
            // as it was.
            CancelCommand = ReactiveCommand.CreateAsyncTask(_ =>
            {
                return Task.FromResult(System.Reactive.Unit.Default);
            });
        }
    }
}
