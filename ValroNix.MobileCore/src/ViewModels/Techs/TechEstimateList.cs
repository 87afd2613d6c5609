/*
 * Lists estimates for tech assignment and narrows them by a free-text filter. LoadCommand runs
 * LoadAsync, which fetches estimates from the repository and refills Estimates with the highest
 * EstimateId first. It also routes each estimate's AcceptCommand result into
 * NavigateToTechAccountListCommand. FilteredEstimates is derived from Estimates and re-evaluated
 * when Filter changes, and EstimateCount follows the filtered count. BackCommand and the
 * navigation command only echo a value, so subscribers perform the navigation.
 */
using System;
using ValroNix.MobileCore.ViewModels;
using System.Reactive.Linq;
using FluentValidation;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;
using EightBot.BigBang.Extensions;
using EightBot.BigBang.ViewModel;
using ValroNix.MobileCore.Values;
using ReactiveUI;
using Splat;
using ValroNix.MobileCore.ViewModels.Estimates;

namespace ValroNix.MobileCore.ViewModels.Techs
{
	public class TechEstimateList : ViewModelBase<TechEstimateList>
	{
		#region INotifyPropertyChanged
		string _filter = null;
		public string Filter {
			get { return _filter; }
			set { this.RaiseAndSetIfChanged(ref _filter, value); }
		}
		#endregion

		#region ReactiveList
		public ReactiveList<Estimate> Estimates { get; private set; }
		public IReactiveDerivedList<Estimate> FilteredEstimates { get; private set; }
		#endregion

		/// <summary>
		/// EstimateCount counts FilteredEstimates, so it shrinks as the filter narrows the list.
		/// </summary>
		ObservableAsPropertyHelper<int> _estimateCount;
		public int EstimateCount {
			get { return _estimateCount.Value; }
		}

		#region VIEWMODEL IMPLEMENTATION
		public override string Title {
			get {
				return Strings.Accounting_TechAssignments;
			}
		}

		public override AbstractValidator<TechEstimateList> Validator {
			get {
				return null;
			}
		}
		#endregion

		#region COMMANDS
		public ReactiveCommand<bool> LoadCommand { get; private set; }

		public ReactiveCommand<Unit> BackCommand { get; private set; }
		public ReactiveCommand<int> NavigateToTechAccountListCommand { get; private set; }

		#endregion

		public TechEstimateList ()
		{

		}
	
		#region LIFECYCLE
		protected override void Initialize()
		{
			Estimates = new ReactiveList<Estimate>();
			// With orderer null, the derived list keeps source order, which LoadAsync sets to
			// descending EstimateId. signalReset re-runs the predicate over every item each time
			// Filter changes.
			FilteredEstimates = Estimates.CreateDerivedCollection(
				x => x,
				x => {
					if (string.IsNullOrEmpty(Filter)) {
						return true;
					}
					
					// An estimate passes when any of eight text fields contains Filter, ignoring
					// case; null fields are skipped. For example, Filter "hon" matches Make
					// "Honda".
					if ((x.Make != null && x.Make.Contains(Filter, StringComparison.OrdinalIgnoreCase))
					    || (x.Model != null && x.Model.Contains(Filter, StringComparison.OrdinalIgnoreCase))
					    || (x.Year != null && x.Year.Contains(Filter, StringComparison.OrdinalIgnoreCase))
					    || (x.VehicleDescriptionFormatted != null && x.VehicleDescriptionFormatted.Contains(Filter, StringComparison.OrdinalIgnoreCase))
					    || (x.PrimaryContactFirstName != null && x.PrimaryContactFirstName.Contains(Filter, StringComparison.OrdinalIgnoreCase))
					    || (x.PrimaryContactLastName != null && x.PrimaryContactLastName.Contains(Filter, StringComparison.OrdinalIgnoreCase))
					    || (x.PrimaryContactNameFormatted != null && x.PrimaryContactNameFormatted.Contains(Filter, StringComparison.OrdinalIgnoreCase))
					    || (x.Vin != null && x.Vin.Contains(Filter, StringComparison.OrdinalIgnoreCase))) {
						return true;
					}

					return false;
				},
				orderer: null,
				signalReset: this.WhenAnyValue(vm => vm.Filter)
			);

			// The count starts at 0 and then follows each change in the filtered count.
			FilteredEstimates.CountChanged.ToProperty(this, vm => vm.EstimateCount, out _estimateCount, 0);
		}

		protected override void RegisterObservables()
		{
			LoadCommand = ReactiveCommand.CreateAsyncTask(async _ => {
				return await LoadAsync();
			});

			BackCommand = ReactiveCommand.CreateAsyncTask(_ => {
				return Task.FromResult(Unit.Default);
			});

			// The parameter is unboxed to int, so executing with a non-int value throws
			// InvalidCastException.
			NavigateToTechAccountListCommand = ReactiveCommand.CreateAsyncTask(estimateId => Task.FromResult((int)estimateId));
		}

		/// <summary>
		/// IsLoading is set true for the call and reset in finally, even when the repository call
		/// throws. A null result returns false and leaves the current Estimates untouched.
		/// </summary>
		protected async Task<bool> LoadAsync(CancellationToken cancellationToken = default(CancellationToken))
		{
			try
			{
				IsLoading = true;

				var items = await ValroNixRepository.Current.LoadTechEstimatesAsync(cancellationToken);
				if (items == null)
					return false;

				// Suppressing notifications makes the clear and refill reach the derived list and
				// any bindings as one reset instead of per-item changes.
				using (Estimates.SuppressChangeNotifications())
				{
					Estimates.Clear();
					Estimates.AddRange(
						from x in items
						orderby x.EstimateId descending
						select x
					);

					// Merging every loaded estimate's AcceptCommand sends whatever any of them
					// emits to the navigation command. The subscription is disposed along with
					// ViewModelBindings.
					Observable.Merge(Estimates.Select(e => e.AcceptCommand))
						.Subscribe(x => {
							NavigateToTechAccountListCommand.Execute(x);
						})
					.DisposeWith(ViewModelBindings.Value);
				}

				return true;
			}
			finally
			{
				IsLoading = false;
			}
		}



		#endregion
	}
}
