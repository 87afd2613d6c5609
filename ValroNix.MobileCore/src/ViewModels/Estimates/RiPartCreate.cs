/*
 * Backs a form that adds an RI item to an estimate item's repair operation. Picking a part from
 * Parts copies its description and labor hours into the form, the labor text is parsed into
 * LaborHours, and PerPartCost follows LaborHours and the estimate's labor rate. SaveCommand
 * upserts the item through the repository, marks it selected, adds it to the caller's list and
 * fires NavigateBackCommand.
 */
using System;
using System.Linq.Expressions;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using EightBot.BigBang.Extensions;
using EightBot.BigBang.ViewModel;
using FluentValidation;
using ValroNix.MobileCore.Values;
using ValroNix.MobileCore.ViewModels.RepairOperation;
using ValroNix.MobileCore.Extensions;
using ReactiveUI;
using Strings = ValroNix.MobileCore.Values.Strings;

namespace ValroNix.MobileCore.ViewModels.Estimates
{
	public class RiPartCreate : ViewModelBase<RiPartCreate>
	{
		private Estimate _estimate;
		private int _estimateItemId;
		private int _repairOperationRiId;
		private int _riPartId;
		private string _description;
		private double _laborHours;
		private string _laborHoursField;
		private ObservableAsPropertyHelper<double> _perPartCost;
		private ObservableAsPropertyHelper<string> _perPartCostFormatted;
		private int? _selectedPartId;
		private Part _selectedPart;
		private ObservableAsPropertyHelper<string> _selectedPartField;

		/// <summary>
		/// Sentinel with Id -99 placed first in Parts; choosing it, or any part with that Id,
		/// clears Description for free entry.
		/// </summary>
		public readonly Part CustomPart = new Part { Id = -99, Description = Strings.AddRepairOperationRI_CustomPartName };

		public override string Title
		{
			get { return Strings.AddNewRIPart_Title; }
		}

		public override AbstractValidator<RiPartCreate> Validator
		{
			get { return null; }
		}

		public Estimate Estimate
		{
			get { return _estimate; }
			set { this.RaiseAndSetIfChanged(ref _estimate, value); }
		}

		public int EstimateItemId
		{
			get { return _estimateItemId; }
			set { this.RaiseAndSetIfChanged(ref _estimateItemId, value); }
		}

		public int RepairOperationRiId
		{
			get { return _repairOperationRiId; }
			set { this.RaiseAndSetIfChanged(ref _repairOperationRiId, value); }
		}

		/// <summary>
		/// Used as the saved item's Id; nothing in this class assigns it, so it stays 0 unless it
		/// is set from outside.
		/// </summary>
		public int RiItemId
		{
			get { return _riPartId; }
			set { this.RaiseAndSetIfChanged(ref _riPartId, value); }
		}

		public string Description
		{
			get { return _description; }
			set { this.RaiseAndSetIfChanged(ref _description, value); }
		}

		public double LaborHours
		{
			get { return _laborHours; }
			set { this.RaiseAndSetIfChanged(ref _laborHours, value); }
		}

		public string LaborHoursField
		{
			get { return _laborHoursField; }
			set
			{
				var hours = 0D;
				// Unparsable text gives 0; the value is rounded to one decimal, e.g. "2.44"
				// becomes 2.4.
				Double.TryParse(value, out hours);
				LaborHours = Math.Round(hours, 1);
				this.RaiseAndSetIfChanged(ref _laborHoursField, value);
			}
		}

		public double PerPartCost
		{
			get { return _perPartCost.Value; }
		}

		public string PerPartCostFormatted
		{
			get { return _perPartCostFormatted.Value; }
		}

		public int? SelectedPartId
		{
			get { return _selectedPartId; }
			set { this.RaiseAndSetIfChanged(ref _selectedPartId, value); }
		}

		public Part SelectedPart
		{
			get { return _selectedPart; }
			set { this.RaiseAndSetIfChanged(ref _selectedPart, value); }
		}

		public string SelectedPartField
		{
			get { return _selectedPartField.Value; }
		}

		public ReactiveList<Part> Parts { get; private set; }

		public ReactiveList<RIItem> RiListToUpdate { get; private set; }

		public ReactiveCommand<Unit> InitializeCommand { get; private set; }

		public ReactiveCommand<bool> SaveCommand { get; private set; }

		public ReactiveCommand<Unit> NavigateBackCommand { get; private set; }

		public RiPartCreate(Estimate estimate, int estimateItemId, int repairOperationReplId, ReactiveList<Part> parts, ReactiveList<RIItem> riListToUpdate)
		{
			Estimate = estimate;
			EstimateItemId = estimateItemId;
			// The repairOperationReplId argument becomes RepairOperationRiId, the ID sent with the
			// upsert.
			RepairOperationRiId = repairOperationReplId;
			// The caller's list is kept by reference, so the item added in SaveAsync is visible to
			// the caller.
			RiListToUpdate = riListToUpdate;

			Parts = new ReactiveList<Part>();
			Parts.Insert(0, CustomPart);
			// The custom entry comes first, followed by the supplied parts in their given order.
			Parts.AddRange(parts);
		}

		protected override void Initialize()
		{
			Parts = new ReactiveList<Part>();

			RiListToUpdate = new ReactiveList<RIItem>();
		}

		protected override void RegisterObservables()
		{
			InitializeCommand = ReactiveCommand.CreateAsyncTask(async _ =>
			{
				return await Task.FromResult(Unit.Default);
			});

			SaveCommand = ReactiveCommand.CreateAsyncTask(async _ => await SaveAsync());

			NavigateBackCommand = ReactiveCommand.CreateAsyncTask(async _ =>
			{
				return await Task.FromResult(Unit.Default);
			});

			// Listen to changes in the SelectedPart and update the view model accordingly
			this.WhenAnyValue(a => a.SelectedPart)
				.IsNotNull()
				.Subscribe(part =>
				{
					Description = part.Id == CustomPart.Id ? string.Empty : part.Description;
					// Only the description and labor hours are copied, since this form has no
					// price or paint hours.
					LaborHoursField = part.LaborHours.ToString();
				});

			// Labor hours times the estimate's LaborRate, with 0 when Estimate or its rate is
			// missing: e.g. 1.5 hours at 60 gives 90.
			_perPartCost = this.WhenAnyValue(a => a.LaborHours, c => c.Estimate, (laborHours, currentEstimate) => laborHours * (currentEstimate == null || !currentEstimate.LaborRate.HasValue ? 0D : currentEstimate.LaborRate.Value))
				.ToProperty(this, vm => vm.PerPartCost);

			// F2 gives two fixed decimals with no currency symbol, e.g. 90 shows as 90.00, using
			// the current culture's separator.
			_perPartCostFormatted = this.WhenAnyValue(a => a.PerPartCost, (cost) => cost.ToString("F2"))
				.ToProperty(this, vm => vm.PerPartCostFormatted);

			_selectedPartField = this.WhenAnyValue(a => a.SelectedPart, (selectedPart) =>
			{
				if (selectedPart == null) return string.Empty;

				// Uses Name first, then Description if Name is null, and an empty string when
				// nothing is selected.
				return selectedPart.Name ?? selectedPart.Description;
			})
				.ToProperty(this, vm => vm.SelectedPartField);
		}

		#region Internals

		private async Task<bool> SaveAsync()
		{
			// Quantity is fixed at 1, PartId is left null, and hours are rounded to two decimals.
			var riItem = new RIItem
			{
				Id = RiItemId,
				Name = Description,
				Quantity = 1,
				LaborHours = Math.Round(LaborHours, 2),
				PartId = null
			};

			// Reads Estimate.EstimateId, so Estimate must be set; a null result returns false and
			// leaves the list and navigation untouched.
			var savedRiItem = await ValroNixRepository.Current.UpsertRIItemAsync(Estimate.EstimateId, EstimateItemId, RepairOperationRiId, riItem, CancellationToken);

			if (savedRiItem == null)
				return false;

			// Mark the new item as selected
			savedRiItem.Selected = true;
			await ValroNixRepository.Current.InvalidateEstimate(Estimate.EstimateId);

			RiListToUpdate.Add(savedRiItem);

			// NavigateBackCommand is fired last, after the list update; its own body does nothing
			// beyond completing.
			NavigateBackCommand.Execute(null);

			return true;
		}

		#endregion
	}
}
