/*
 * Holds the editable values of one RENTAREL repair line as separate properties, each raising a
 * change notification through RaiseAndSetIfChanged. Four text properties parse what is typed into
 * a numeric twin. The two cost fields use ParseNullable, while the two hours fields use
 * double.TryParse and fall back to zero. The type has an empty title, no validator and no
 * observables, so any totals or checks on these values are worked out by whoever reads them.
 */
using EightBot.BigBang.ViewModel;
using FluentValidation;
using ValroNix.MobileCore.Values;
using ValroNix.Models.Enums;
using ReactiveUI;
using EightBot.BigBang.Extensions;

namespace ValroNix.MobileCore.ViewModels.Estimates
{
	/// <summary>
	/// Editable state of one RENTAREL repair line. Each "Field" string mirrors typed text and sets its
	/// numeric twin on every change, so the pairs stay in step only when the text is written
	/// through its Field property.
	/// </summary>
	public class RepairOperationRENTARELItem : ViewModelBase<RepairOperationRENTARELItem>
	{
		private int _id;
		private int _rateMatrixSeverityId;
		private string _rateMatrixSeverityField;
		private int _rateMatrixSizeId;
		private string _rateMatrixSizeField;
		private int _rateMatrixPriceId;
		private int _oversize;
		private double? _oversizeTotalPrice;
		private bool _isPushToPaint;
		/// <summary>
		/// Filled from PushToPaintCostField whenever that text is set.
		/// </summary>
		private double? _pushToPaintCost;
		private string _pushToPaintCostField;
		private bool _isConventionalRepair;
		private bool _isSupplement;
		private bool _isLaborOnly;
		private double _laborHours;
		private string _laborHoursField;
		private double _paintLaborHours;
		private string _paintLaborHoursField;
		private double? _discountAmount;
		private double? _discountPercentage;
		private bool _blend;
		private double? _totalPrice;
		/// <summary>
		/// Filled from PriceOverrideField whenever that text is set.
		/// </summary>
		private double? _price;
		private string _priceOverrideField;
		private DamageType _typeOfDamage;

		/// <summary>
		/// Does nothing; every value is assigned through the properties after construction.
		/// </summary>
		public RepairOperationRENTARELItem()
		{
		}

		/// <summary>
		/// Empty because this item is shown as part of a larger screen rather than as a titled page
		/// of its own.
		/// </summary>
		public override string Title => string.Empty;

		public override AbstractValidator<RepairOperationRENTARELItem> Validator => null;

		public int Id
		{
			get => _id;
			set => this.RaiseAndSetIfChanged(ref _id, value);
		}

		public int RateMatrixSeverityId
		{
			get => _rateMatrixSeverityId;
			set => this.RaiseAndSetIfChanged(ref _rateMatrixSeverityId, value);
		}

		public string RateMatrixSeverityField
		{
			get => _rateMatrixSeverityField;
			set => this.RaiseAndSetIfChanged(ref _rateMatrixSeverityField, value);
		}

		public int RateMatrixSizeId
		{
			get => _rateMatrixSizeId;
			set => this.RaiseAndSetIfChanged(ref _rateMatrixSizeId, value);
		}

		public string RateMatrixSizeField
		{
			get => _rateMatrixSizeField;
			set => this.RaiseAndSetIfChanged(ref _rateMatrixSizeField, value);
		}

		public int RateMatrixPriceId
		{
			get => _rateMatrixPriceId;
			set => this.RaiseAndSetIfChanged(ref _rateMatrixPriceId, value);
		}

		public int Oversize
		{
			get => _oversize;
			set => this.RaiseAndSetIfChanged(ref _oversize, value);
		}

		public double? OversizeTotalPrice
		{
			get => _oversizeTotalPrice;
			set => this.RaiseAndSetIfChanged(ref _oversizeTotalPrice, value);
		}

		public bool IsPushToPaint
		{
			get => _isPushToPaint;
			set => this.RaiseAndSetIfChanged(ref _isPushToPaint, value);
		}

		public double? PushToPaintCost
		{
			get => _pushToPaintCost;
			set => this.RaiseAndSetIfChanged(ref _pushToPaintCost, value);
		}

		public string PushToPaintCostField
		{
			get => _pushToPaintCostField;
			set 
			{ 
				// The number is assigned before the text and outside the change check, so it is
				// recomputed even when the same text is set again, and listeners on the text see
				// the number already updated.
				PushToPaintCost = value.ParseNullable<double>(double.TryParse);
				this.RaiseAndSetIfChanged(ref _pushToPaintCostField, value);
			}
		}

		public bool IsConventionalRepair
		{
			get => _isConventionalRepair;
			set => this.RaiseAndSetIfChanged(ref _isConventionalRepair, value);
		}

		public bool IsSupplement
		{
			get => _isSupplement;
			set => this.RaiseAndSetIfChanged(ref _isSupplement, value);
		}

		public bool IsLaborOnly
		{
			get => _isLaborOnly;
			set => this.RaiseAndSetIfChanged(ref _isLaborOnly, value);
		}

		public double LaborHours
		{
			get => _laborHours;
			set => this.RaiseAndSetIfChanged(ref _laborHours, value);
		}

		public string LaborHoursField
		{
			get => _laborHoursField;
			set
			{
				double v;
				// The return value is ignored, and a failed parse leaves v at 0, so null, empty or
				// unreadable text sets LaborHours to 0. The current culture is used, so "1.5"
				// gives 1.5 only where the period is the decimal separator.
				double.TryParse(value, out v);
				LaborHours = v;
				this.RaiseAndSetIfChanged(ref _laborHoursField, value);

			}
		}

		public double PaintLaborHours
		{
			get => _paintLaborHours;
			set => this.RaiseAndSetIfChanged(ref _paintLaborHours, value);
		}

		public string PaintLaborHoursField
		{
			get => _paintLaborHoursField;
			set
			{
				double v;
				double.TryParse(value, out v);
				// Follows the LaborHoursField rule: text that cannot be parsed makes
				// PaintLaborHours 0, never null.
				PaintLaborHours = v;
				this.RaiseAndSetIfChanged(ref _paintLaborHoursField, value);
			}
		}

		public double? DiscountAmount
		{
			get => _discountAmount;
			set => this.RaiseAndSetIfChanged(ref _discountAmount, value);
		}

		public double? DiscountPercentage
		{
			get => _discountPercentage;
			set => this.RaiseAndSetIfChanged(ref _discountPercentage, value);
		}

		public bool Blend
		{
			get => _blend;
			set => this.RaiseAndSetIfChanged(ref _blend, value);
		}

		public double? TotalPrice
		{
			get => _totalPrice;
			set => this.RaiseAndSetIfChanged(ref _totalPrice, value);
		}

		public double? Price
		{
			get => _price;
			set => this.RaiseAndSetIfChanged(ref _price, value);
		}

		public string PriceOverrideField
		{
			get => _priceOverrideField;
			set 
			{ 
				// Set before the text for the same reason as PushToPaintCost, so a change to the
				// override text always refreshes Price first.
				Price = value.ParseNullable<double>(double.TryParse);
				this.RaiseAndSetIfChanged(ref _priceOverrideField, value);
			}
		}

		public DamageType TypeOfDamage
		{
			get => _typeOfDamage;
			set => this.RaiseAndSetIfChanged(ref _typeOfDamage, value);
		}

		/// <summary>
		/// Left empty because the item has no commands or derived values to wire up.
		/// </summary>
		protected override void RegisterObservables()
		{
		}
	}
}
