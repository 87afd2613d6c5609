/*
 * Holds one technician price entry for a REPL part: a part id and an optional price. Both raise
 * change notifications and nothing is derived from them.
 */
using EightBot.BigBang.ViewModel;
using FluentValidation;
using ReactiveUI;
using ValroNix.MobileCore.ViewModels.RepairOperation;

namespace ValroNix.MobileCore.ViewModels.Techs
{
	public class TechAssignmentREPL : ViewModelBase<TechAssignmentREPL>
    {
        private int _repairOperationREPLPartId;
        public int RepairOperationREPLPartId
        {
            get { return _repairOperationREPLPartId; }
            set { this.RaiseAndSetIfChanged(ref _repairOperationREPLPartId, value); }
        }

        private double? _price;
        /// <summary>
        /// Stays null until a price is given, which is distinct from a price of 0.
        /// </summary>
        public double? Price
        {
            get { return _price; }
            set { this.RaiseAndSetIfChanged(ref _price, value); }
        }

        public override string Title
		{
			get { return string.Empty; }
		}

		public override global::FluentValidation.AbstractValidator<TechAssignmentREPL> Validator
		{
			get
			{
				return null;
			}
		}

		public TechAssignmentREPL() { }

		protected override void RegisterObservables()
		{
			
		}
	}
}
