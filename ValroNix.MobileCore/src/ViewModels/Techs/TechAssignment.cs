/*
 * Holds one tech assignment's ids, a full-vehicle-price flag and amount, and five item lists for
 * binding. Each scalar setter raises a change notification only when the value changes. The lists
 * are built in Initialize after the base setup. No observables are registered, the title is empty
 * and no validator is supplied.
 */
using EightBot.BigBang.ViewModel;
using FluentValidation;
using ReactiveUI;

namespace ValroNix.MobileCore.ViewModels.Techs
{
	public class TechAssignment : ViewModelBase<TechAssignment>
	{
		private int _id;
		public int Id
		{
			get { return _id; }
			set { this.RaiseAndSetIfChanged(ref _id, value); }
		}

		private int _accountId;
		public int AccountId
		{
			get { return _accountId; }
			set { this.RaiseAndSetIfChanged(ref _accountId, value); }
		}

		private int _estimateId;
		public int EstimateId
		{
			get { return _estimateId; }
			set { this.RaiseAndSetIfChanged(ref _estimateId, value); }
		}

		/// <summary>
		/// No code here ties this flag to FullVehiclePriceValue. Each raises its own notification
		/// and can be set independently.
		/// </summary>
		private bool _fullVehiclePrice;
		public bool FullVehiclePrice
		{
			get { return _fullVehiclePrice; }
			set { this.RaiseAndSetIfChanged(ref _fullVehiclePrice, value); }
		}

		private double _fullVehiclePriceValue;
		public double FullVehiclePriceValue
		{
			get { return _fullVehiclePriceValue; }
			set { this.RaiseAndSetIfChanged(ref _fullVehiclePriceValue, value); }
		}

		public ReactiveList<TechAssignmentRENTAREL> TechAssignmentPDRs { get; set; }
		public ReactiveList<TechAssignmentREPL> TechAssignmentREPLs { get; set; }
		public ReactiveList<TechAssignmentRI> TechAssignmentRIs { get; set; }
		public ReactiveList<TechAssignmentConventional> TechAssignmentConventionalBodyItems { get; set; }
		public ReactiveList<TechAssignmentConventional> TechAssignmentConventionalPaintItems { get; set; }

		public override string Title => string.Empty;
		public override AbstractValidator<TechAssignment> Validator => null;

		public TechAssignment()
		{
			
		}

		/// <summary>
		/// The lists are created here rather than at declaration, so each list property stays null
		/// until Initialize runs.
		/// </summary>
		protected override void Initialize()
		{
			base.Initialize();

			TechAssignmentPDRs = new ReactiveList<TechAssignmentRENTAREL>();
			TechAssignmentREPLs = new ReactiveList<TechAssignmentREPL>();
			TechAssignmentRIs = new ReactiveList<TechAssignmentRI>();
			// Body and paint items share the TechAssignmentConventional type. They are kept apart
			// only by which of the two lists holds them.
			TechAssignmentConventionalBodyItems = new ReactiveList<TechAssignmentConventional>();
			TechAssignmentConventionalPaintItems = new ReactiveList<TechAssignmentConventional>();
		}

		protected override void RegisterObservables()
		{
		}
	}
}
