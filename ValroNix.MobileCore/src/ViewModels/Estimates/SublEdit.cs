/*
 * Edits one SUBL item of an estimate. The constructor stores the ids and the item, and
 * InitializeCommand copies the item's description, hours and price into the editable fields. The
 * string field setters parse the typed text into LaborHours and Price, from which
 * RegisterObservables derives the formatted display strings; it also derives IsLoading from
 * IsInitializing and IsSaving. SaveCommand writes the edited values back into the item and upserts
 * it through the repository. It then replaces the item with the returned one, invalidates the
 * estimate and fires NavigateBackCommand.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using EightBot.BigBang.Extensions;
using EightBot.BigBang.ViewModel;
using FluentValidation;
using ValroNix.MobileCore.ViewModels.RepairOperation;
using ValroNix.MobileCore.Values;
using ReactiveUI;

namespace ValroNix.MobileCore.ViewModels.Estimates
{
	public class SublEdit : ViewModelBase<SublEdit>
	{
		#region Dependency Properties

		int estimateId;
		public int EstimateId
		{
			get { return estimateId; }
			set { this.RaiseAndSetIfChanged(ref estimateId, value); }
		}

		int estimateItemId;
		public int EstimateItemId
		{
			get { return estimateItemId; }
			set { this.RaiseAndSetIfChanged(ref estimateItemId, value); }
		}

		int vehiclePanelId;
		public int VehiclePanelId
		{
			get { return vehiclePanelId; }
			set { this.RaiseAndSetIfChanged(ref vehiclePanelId, value); }
		}

		int? repairOperationSublId;
		public int? RepairOperationSublId
		{
			get { return repairOperationSublId; }
			set { this.RaiseAndSetIfChanged(ref repairOperationSublId, value); }
		}

		#endregion

		#region Presentation Properties

		string _description;
		public string Description
		{
			get { return _description; }
			set { this.RaiseAndSetIfChanged(ref _description, value); }
		}

		double _laborHours;
		public double LaborHours
		{
			get { return _laborHours; }
			set { this.RaiseAndSetIfChanged(ref _laborHours, value); }
		}

		string _laborHoursField;
		public string LaborHoursField
		{
			get { return _laborHoursField; }
			set
			{
				var hours = 0.0;
				// When the text does not parse, TryParse leaves hours at 0, so typing "abc" sets
				// LaborHours to 0 while the field keeps showing "abc".
				double.TryParse(value, out hours);
				// Hours are kept to one decimal place, so "2.46" becomes 2.5.
				LaborHours = Math.Round(hours, 1);
				// LaborHours is updated before the field raises its own change, so anything
				// reacting to LaborHoursField already sees the parsed value.
				this.RaiseAndSetIfChanged(ref _laborHoursField, value);
			}
		}

		SUBLItem _sublItemToEdit;
		public SUBLItem SublItem
		{
			get { return _sublItemToEdit; }
			set { this.RaiseAndSetIfChanged(ref _sublItemToEdit, value); }
		}

		#endregion

		#region Display properties

		ObservableAsPropertyHelper<string> _laborHoursFormatted;
		public string LaborHoursFormatted
		{
			get { return _laborHoursFormatted.Value; }
		}

		double _price;
		public double Price
		{
			get { return _price; }
			set { this.RaiseAndSetIfChanged(ref _price, value); }
		}

		string _priceField;
		public string PriceField
		{
			get { return _priceField; }
			set
			{
				var price = 0.0;
				// Unparseable text gives a Price of 0; unlike LaborHours, no rounding is applied
				// here.
				double.TryParse(value, out price);
				this.Price = price;
				this.RaiseAndSetIfChanged(ref _priceField, value);
			}
		}

		ObservableAsPropertyHelper<string> _priceFormatted;
		public string PriceFormatted
		{
			get { return _priceFormatted.Value; }
		}

		#endregion

		#region Overrides

		public override string Title
		{
			get { return Strings.RepairOperationSubl_Title; }
		}

		public override AbstractValidator<SublEdit> Validator
		{
			get { return null; }
		}

		#endregion

		#region Commands

		public ReactiveCommand<Unit> InitializeCommand { get; private set; }
		public ReactiveCommand<bool> SaveCommand { get; private set; }
		public ReactiveCommand<Unit> NavigateBackCommand { get; private set; }

		#endregion

		#region Initialization

		public SublEdit (int estimateId, int estimateItemId, int vehiclePanelId, int? repairOperationSublId, SUBLItem sublItemToEdit)
		{
			EstimateId = estimateId;
			EstimateItemId = estimateItemId;
			VehiclePanelId = vehiclePanelId;
			RepairOperationSublId = repairOperationSublId;
			// A null item is replaced with a fresh SUBLItem, so InitializeCommand and Save can
			// read and write SublItem without null checks.
			SublItem = sublItemToEdit ?? new SUBLItem ();
		}

		protected override void RegisterObservables ()
		{
			InitializeCommand = ReactiveCommand.CreateAsyncTask (x => {
				Description = SublItem.Description;
				// Values go through the string fields so that the same parsing and rounding apply
				// as for typed input; the numbers round-trip through ToString and TryParse in the
				// current culture.
				LaborHoursField = SublItem.LaborHours.ToString ();
				PriceField = SublItem.Price.ToString ();
				return Task.FromResult (Unit.Default);
			});

			SaveCommand = ReactiveCommand.CreateAsyncTask (async x => await Save ());
			NavigateBackCommand = ReactiveCommand.CreateAsyncTask (async _ => await Task.FromResult (Unit.Default));

			// "N" uses the current culture's number format with two decimals, so 2.5 shows as
			// "2.50"; "C" on the next line formats Price as currency.
			this.WhenAny(vm => vm.LaborHours, laborHours => { return laborHours.Value.ToString ("N"); }).ToProperty (this, vm => vm.LaborHoursFormatted, out _laborHoursFormatted);
			this.WhenAny(vm => vm.Price, price => { return price.Value.ToString ("C"); }).ToProperty (this, vm => vm.PriceFormatted, out _priceFormatted);
			// IsLoading is true whenever either initializing or saving is in progress.
			this.WhenAny(vm => vm.IsInitializing, vm => vm.IsSaving, (isInitializing, isSaving) => isInitializing.Value || isSaving.Value).ToProperty(this, vm => vm.IsLoading, false);
		}
		#endregion

		#region Async loader

		bool _isInitializing;
		public bool IsInitializing
		{
			get { return _isInitializing; }
			set { this.RaiseAndSetIfChanged (ref _isInitializing, value); }
		}

		bool _isSaving;
		public bool IsSaving
		{
			get { return _isSaving; }
			set { this.RaiseAndSetIfChanged (ref _isSaving, value); }
		}

		async Task<bool> Save ()
		{
			try {
				IsSaving = true;

				// update labor & parts with edited values
				SublItem.Description = Description;
				SublItem.LaborHours = LaborHours;
				SublItem.Price = Price;
				SublItem.VehiclePanelId = VehiclePanelId;

				// When there is no RepairOperationSublId, -1 is passed in its place.
				var repairOperation = await ValroNixRepository.Current.UpsertSUBLItemAsync (EstimateId, EstimateItemId, RepairOperationSublId.GetValueOrDefault (-1), SublItem, CancellationToken);
				// A null result reports failure without navigating back or invalidating the
				// estimate.
				if (repairOperation == null)
					return false;
				// The stored item is replaced with the repository's returned item so that later
				// saves send its values.
				SublItem = repairOperation;
				await ValroNixRepository.Current.InvalidateEstimate(EstimateId); // invalidate caches
				// Navigates back only if the command can currently execute.
				NavigateBackCommand.ExecuteIfCan();

				return true;
			} finally {
				// Runs even when the upsert throws, so IsSaving and IsLoading cannot stay stuck at
				// true.
				IsSaving = false;
			}

		}

		#endregion
	}
}
