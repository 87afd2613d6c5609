/*
 * Holds one technician price entry for an RI part: a part id plus an optional price. Both raise
 * change notifications, and no rule links them.
 */
using EightBot.BigBang.ViewModel;
using FluentValidation;
using ReactiveUI;
using ValroNix.MobileCore.ViewModels.RepairOperation;

namespace ValroNix.MobileCore.ViewModels.Techs
{
	public class TechAssignmentRI : ViewModelBase<TechAssignmentRI>
    {
        private int _repairOperationRIPartId;
        public int RepairOperationRIPartId
        {
            get { return _repairOperationRIPartId; }
            set { this.RaiseAndSetIfChanged(ref _repairOperationRIPartId, value); }
        }

        private double? _price;
        /// <summary>
        /// Null means no price has been entered, which differs from an explicit 0.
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

		public override global::FluentValidation.AbstractValidator<TechAssignmentRI> Validator
		{
			get
			{
				return null;
			}
		}

		public TechAssignmentRI() { }

		protected override void RegisterObservables()
		{
			
		}
	}
}
