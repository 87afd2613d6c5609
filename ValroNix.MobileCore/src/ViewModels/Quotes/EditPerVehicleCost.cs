/*
 * Lets the user edit a per-vehicle cost for a set of selected estimates and shows
 * currency-formatted totals. The cost is held both as a nullable number and as editable text, and
 * two subscriptions keep them in step. The estimate count and summed price are taken once in the
 * constructor. Derived totals are recomputed reactively whenever the cost or count changes.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Reactive.Threading.Tasks;
using System.Linq;
using System.Reactive.Subjects;
using EightBot.BigBang;
using EightBot.BigBang.ViewModel;
using ValroNix.MobileCore.ViewModels.Estimates;
using ValroNix.API.Client;
using FluentValidation;
using ReactiveUI;
using Humanizer;


namespace ValroNix.MobileCore.ViewModels.Quotes
{
	public class EditPerVehicleCost : ViewModelBase<EditPerVehicleCost>
	{
		#region Fields
		double? _perVehicleCost;
		string _perVehicleCostField;
		int _estimateCount;
		double _estimateTotal;

		ObservableAsPropertyHelper<double?> _estimatedPerVehicleTotal;
		ObservableAsPropertyHelper<string> _estimateTotalFormatted;
		ObservableAsPropertyHelper<string> _estimatedPerVehicleTotalFormatted;
		#endregion

		#region Properties
		public double? PerVehicleCost
		{ 
			get { return _perVehicleCost; } 
			set { this.RaiseAndSetIfChanged(ref _perVehicleCost, value); }
		}

		public string PerVehicleCostField
		{ 
			get { return _perVehicleCostField; } 
			set { this.RaiseAndSetIfChanged(ref _perVehicleCostField, value); }
		}

		public int EstimateCount
		{
			get { return _estimateCount; }
			set { this.RaiseAndSetIfChanged(ref _estimateCount, value); }
		}

		public double EstimateTotal
		{
			get { return _estimateTotal; }
			set { this.RaiseAndSetIfChanged(ref _estimateTotal, value); }
		}

		public ReactiveList<Estimate> SelectedEstimates { get; private set; }
 
		public override string Title { get {return "Edit Per Vehicle Cost";}}

		public override AbstractValidator<EditPerVehicleCost> Validator
		{
			get { return null; }
		}

		public double? EstimatedPerVehicleTotal { get { return _estimatedPerVehicleTotal.Value; } }
		public string EstimateTotalFormatted { get { return _estimateTotalFormatted.Value; } }
		public string EstimatedPerVehicleTotalFormatted { get { return _estimatedPerVehicleTotalFormatted.Value; } }

		public IReactiveCommand<Unit> SaveCommand {	get; private set; }
		public IReactiveCommand<Unit> NavigateBackCommand {	get; private set; }
		#endregion

		#region ctor
		public EditPerVehicleCost()
		{
		}

		/// <summary>
		/// Relies on SelectedEstimates already existing, which Initialize creates; AddRange would
		/// fail on a null list.
		/// </summary>
		public EditPerVehicleCost(double? perVehicleCost, IEnumerable<Estimate> estimates)
		{
			PerVehicleCost = perVehicleCost;
			SelectedEstimates.AddRange(estimates );
			EstimateCount = SelectedEstimates.Count;
			// A missing TotalPrice counts as zero, so prices 100, null and 50.25 give 150.25.
			EstimateTotal = SelectedEstimates.Sum(x => x.TotalPrice.GetValueOrDefault(0.0));
		}
		#endregion

		#region ViewModelBase<T> overrides
		protected override void Initialize()
		{
			SelectedEstimates = new ReactiveList<Estimate>();
		}

		protected override void RegisterObservables()
		{
			// This lambda reads NavigateBackCommand only when it executes, so creating that
			// command afterwards still works.
			SaveCommand = ReactiveUI.ReactiveCommand.CreateAsyncTask(
				execute: (_) => 
				{
					// Saving only runs NavigateBackCommand and then completes at once with Unit.
					NavigateBackCommand.Execute(null);
					return Task.FromResult(Unit.Default);
				}
			);

			NavigateBackCommand = ReactiveUI.ReactiveCommand.CreateAsyncTask(
				execute: async 
				(_) => await Task.FromResult(Unit.Default)
			);

			// These two subscriptions feed each other. The loop settles because
			// RaiseAndSetIfChanged ignores an unchanged value: 12.3456 becomes "12.35", which
			// parses back to 12.35.
			this.WhenAnyValue(
				vm => vm.PerVehicleCost
			).Subscribe(
				cost =>
				{
					// A null cost leaves the text alone, so invalid input stays visible instead of
					// being wiped.
					if (cost != null)
					{
						PerVehicleCostField = Math.Round(cost.Value, 2).ToString();
					}
				}
			);

			this.WhenAnyValue(
				vm => vm.PerVehicleCostField
			).Subscribe(
				costText =>
				{
					if (string.IsNullOrEmpty(costText))
					{
						PerVehicleCost = null;
					}
					else
					{
						double result;

						// Unparsable text such as "abc" sets the cost to null. Parsing uses the
						// current culture.
						if (double.TryParse(costText, out result))
						{
							PerVehicleCost = Math.Round(result, 2);
						}
						else
						{
							PerVehicleCost = null;
						}
					}
				}
			);

			// "C" formats with the current culture's currency.
			this.WhenAnyValue(
				vm => vm.EstimateTotal,
				(total) => total.ToString("C")
			).ToProperty(this, vm => vm.EstimateTotalFormatted, out _estimateTotalFormatted);

			this.WhenAnyValue(
				vm => vm.PerVehicleCost,
				vm => vm.EstimateCount,
				(cost, count) =>
				{
					// Lifted multiplication gives null when the cost is null; otherwise 12.5 with
					// 4 estimates gives 50.
					return cost * count;
				}
			).ToProperty(this, vm => vm.EstimatedPerVehicleTotal, out _estimatedPerVehicleTotal);

			this.WhenAnyValue(
				vm => vm.EstimatedPerVehicleTotal,
				(total) => (total ?? 0.0).ToString("C")
			).ToProperty(this, vm => vm.EstimatedPerVehicleTotalFormatted, out _estimatedPerVehicleTotalFormatted);
		}
		#endregion
	}
}
