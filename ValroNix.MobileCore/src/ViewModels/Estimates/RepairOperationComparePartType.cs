/*
 * A reactive view model holding an id and name for a part type, whose select command returns the
 * item itself to subscribers.
 */
using FluentValidation;
using ReactiveUI;
using System.Threading.Tasks;
using EightBot.BigBang.ViewModel;

namespace ValroNix.MobileCore.ViewModels.Estimates {
    public class RepairOperationComparePartType : ViewModelBase<RepairOperationComparePartType> {
        int _id;
        public int Id {
            get { return _id; }
            set { this.RaiseAndSetIfChanged(ref _id, value); }
        }
        string _name;
        public string Name {
            get { return _name; }
            set { this.RaiseAndSetIfChanged(ref _name, value); }
        }

        public override string Title => string.Empty;

        public override AbstractValidator<RepairOperationComparePartType> Validator => null;

        /// <summary>
        /// Stays null until RegisterObservables assigns it.
        /// </summary>
        public ReactiveCommand<RepairOperationComparePartType> SelectCommand { get; private set; }

        protected override void Initialize() {
        }

        protected override void RegisterObservables() {
            // Completes immediately with this instance, so a list can tell which part type was
            // picked from the command's result.
            SelectCommand = ReactiveCommand.CreateAsyncTask(_ => Task.FromResult(this));
        }
    }
}
