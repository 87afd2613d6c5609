/*
 * Holds one technician price entry for a RENTAREL repair operation: an operation id and an
 * optional price. Both properties raise ReactiveUI change notifications, so bound views refresh
 * when they change. There is no title, no validator and no derived state.
 */
using EightBot.BigBang.ViewModel;
using FluentValidation;
using ReactiveUI;
using ValroNix.MobileCore.ViewModels.RepairOperation;

namespace ValroNix.MobileCore.ViewModels.Techs
{
	/// <summary>
	/// RENTAREL technician price assignment. It holds a repair operation id and an optional price.
	/// </summary>
	public class TechAssignmentRENTAREL : ViewModelBase<TechAssignmentRENTAREL>
	{
        private int _repairOperationRENTARELId;
        public int RepairOperationRENTARELId
        {
            get { return _repairOperationRENTARELId; }
            set { this.RaiseAndSetIfChanged(ref _repairOperationRENTARELId, value); }
        }

        private double? _price;
        /// <summary>
        /// Nullable, so an entry with no price can be told apart from one priced at zero.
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

		public override global::FluentValidation.AbstractValidator<TechAssignmentRENTAREL> Validator
		{
			get
			{
				return null;
			}
		}

		public TechAssignmentRENTAREL() { }

		protected override void RegisterObservables()
		{
			
		}
	}
}
