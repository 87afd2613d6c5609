/*
 * Holds one tech's commission data for an estimate: ids, the account's first and last name,
 * nullable percentages and a panel count. RegisterObservables combines the two name parts into
 * FormattedAccountName, which updates whenever either part changes.
 */
using EightBot.BigBang.ViewModel;
using FluentValidation;
using ReactiveUI;

namespace ValroNix.MobileCore.ViewModels.Techs
{
	public class TechCommission : ViewModelBase<TechCommission>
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

		private string _accountFirstName;
		public string AccountFirstName
		{
			get { return _accountFirstName; }
			set { this.RaiseAndSetIfChanged(ref _accountFirstName, value); }
		}

		private string _accountLastName;
		public string AccountLastName
		{
			get { return _accountLastName; }
			set { this.RaiseAndSetIfChanged(ref _accountLastName, value); }
		}

		/// <summary>
		/// These percentages are nullable, so null means no value and is distinct from 0.
		/// </summary>
		private double? _workCompletedPercent;
		public double? WorkCompletedPercent
		{
			get { return _workCompletedPercent; }
			set { this.RaiseAndSetIfChanged(ref _workCompletedPercent, value); }
		}

		private double? _commissionPercent;
		public double? CommissionPercent
		{
			get { return _commissionPercent; }
			set { this.RaiseAndSetIfChanged(ref _commissionPercent, value); }
		}

		private int _panelCount;
		public int PanelCount
		{
			get { return _panelCount; }
			set { this.RaiseAndSetIfChanged(ref _panelCount, value); }
		}

		/// <summary>
		/// This helper is assigned only in RegisterObservables. That method must run before
		/// FormattedAccountName is read, or the getter dereferences null.
		/// </summary>
		ObservableAsPropertyHelper<string> _formattedAccountName;
		public string FormattedAccountName => _formattedAccountName.Value;

		public override string Title => string.Empty;
		public override AbstractValidator<TechCommission> Validator => null;
		public TechCommission()
		{

		}

		protected override void RegisterObservables()
		{
			// The property starts as string.Empty. It then gets first and last name joined by one
			// space: "A" and "B" give "A B". A null part interpolates as empty, so null and "B"
			// give " B" with a leading space.
			this.WhenAnyValue(vm => vm.AccountFirstName, vm => vm.AccountLastName, (fname, lname) =>
			{
				return $"{fname} {lname}";
			}).ToProperty(this, vm => vm.FormattedAccountName, out _formattedAccountName, string.Empty);
		}
	}
}
