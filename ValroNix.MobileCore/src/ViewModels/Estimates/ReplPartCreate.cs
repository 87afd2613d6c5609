/*
 * Backs a form that adds a replacement part line to an estimate item's repair operation. The
 * constructor takes the estimate, IDs, a catalog part list and the caller's item list. Choosing a
 * part copies its description, price and labor hours into the text fields, whose setters parse
 * them into numbers that feed a live per-part cost. SaveCommand sends a new item through the
 * repository, marks it selected, adds it to the caller's list and then fires NavigateBackCommand.
 */
using System;
using System.Collections.Generic;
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
	public class ReplPartCreate : ViewModelBase<ReplPartCreate>
	{
		private Estimate _estimate;
		private int _estimateItemId;
		private int _repairOperationReplId;
		private string _description;
		private double _price;
		private string _priceField;
		private double _laborHours;
		private string _laborHoursField;
		private double _paintLaborHours;
		private string _paintLaborHoursField;
		private ObservableAsPropertyHelper<double> _perPartCost;
		private ObservableAsPropertyHelper<string> _perPartCostFormatted;
		private int? _selectedPartId;
		private Part _selectedPart;
		private ObservableAsPropertyHelper<string> _selectedPartField;

		/// <summary>
		/// Sentinel entry with Id 0 placed first in Parts; selecting it, or any part whose Id is 0,
		/// clears Description so the user types their own name.
		/// </summary>
		public readonly Part CustomPart = new Part { Id = 0, Description = Strings.AddRepairOperationREPL_CustomPartName };

		public override string Title
		{
			get { return Strings.AddNewREPLPart_Title; }
		}

		public override AbstractValidator<ReplPartCreate> Validator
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

		public int RepairOperationReplId
		{
			get { return _repairOperationReplId; }
			set { this.RaiseAndSetIfChanged(ref _repairOperationReplId, value); }
		}

		public string Description
		{
			get { return _description; }
			set { this.RaiseAndSetIfChanged(ref _description, value); }
		}

		/// <summary>
		/// Defaults to 1 and is copied onto the saved item, but it does not enter the PerPartCost
		/// sum.
		/// </summary>
		private int _quantity = 1;
		public int Quantity
		{
			get { return _quantity; }
			set { this.RaiseAndSetIfChanged(ref _quantity, value); }
		}

		public double Price
		{
			get { return _price; }
			set { this.RaiseAndSetIfChanged(ref _price, value); }
		}

		public string PriceField
		{
			get { return _priceField; }
			set
			{
				// TryParse writes 0 on failure, so text such as "abc" or an empty field yields
				// Price 0 while PriceField still keeps the typed text; Price is set first, so its
				// listeners fire before PriceField's own notification.
				var price = 0D;
				Double.TryParse(value, out price);
				Price = price;
				this.RaiseAndSetIfChanged(ref _priceField, value);
			}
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
				Double.TryParse(value, out hours);
				// Unparsable text gives 0; parsed hours are rounded to one decimal, e.g. "1.26"
				// becomes 1.3.
				LaborHours = Math.Round(hours, 1);
				this.RaiseAndSetIfChanged(ref _laborHoursField, value);
			}
		}

		public double PaintLaborHours
		{
			get { return _paintLaborHours; }
			set { this.RaiseAndSetIfChanged(ref _paintLaborHours, value); }
		}

		public string PaintLaborHoursField
		{
			get { return _paintLaborHoursField; }
			set
			{
				var hours = 0D;
				Double.TryParse(value, out hours);
				PaintLaborHours = Math.Round(hours, 1);
				this.RaiseAndSetIfChanged(ref _paintLaborHoursField, value);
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

		public ReactiveList<REPLItem> ReplListToUpdate { get; private set; }

		public ReactiveCommand<Unit> InitializeCommand { get; private set; }

		public ReactiveCommand<bool> SaveCommand { get; private set; }

		public ReactiveCommand<Unit> NavigateBackCommand { get; private set; }

		public ReplPartCreate(Estimate estimate, int estimateItemId, int repairOperationReplId, ReactiveList<Part> parts, ReactiveList<REPLItem> replListToUpdate)
		{
			Estimate = estimate;
			EstimateItemId = estimateItemId;
			RepairOperationReplId = repairOperationReplId;
			// Keeps the caller's list object itself, so the item added in SaveAsync shows up in
			// the caller's list.
			ReplListToUpdate = replListToUpdate;

			Parts = new ReactiveList<Part>();
			// The custom entry is inserted before the supplied parts, so it sits at index 0 here.
			Parts.Insert(0, CustomPart);
			Parts.AddRange(parts);
		}

		protected override void Initialize()
		{
			Parts = new ReactiveList<Part>();

			ReplListToUpdate = new ReactiveList<REPLItem>();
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
				.Where(x => x != null)
				.Subscribe(part =>
				{
					Description = part.Id == CustomPart.Id ? string.Empty : part.Description;
					// Values go through the text-field setters so both the displayed text and the
					// parsed numbers update; ToString and TryParse both use the current culture.
					PriceField = part.Price.ToString();
					LaborHoursField = part.LaborHours.ToString();
				});

			// Recomputes whenever hours, paint hours, price or Estimate changes: e.g. 2 labor
			// hours at rate 50 plus 1 paint hour at rate 40 plus price 100 gives 240; a null
			// Estimate or null rate counts as 0.
			_perPartCost = this.WhenAnyValue(x => x.LaborHours, x => x.PaintLaborHours, x => x.Price, x => x.Estimate, (laborHours, paintHours, price, estimate) =>
				laborHours * (estimate?.LaborRate ?? 0) + paintHours * (estimate?.PaintLaborRate ?? 0) + price)
				.ToProperty(this, vm => vm.PerPartCost);

			// Formatted as currency for the current culture.
			_perPartCostFormatted = this.WhenAnyValue(a => a.PerPartCost, (cost) => cost.ToString("C"))
				.ToProperty(this, vm => vm.PerPartCostFormatted);

			_selectedPartField = this.WhenAnyValue(a => a.SelectedPart, (selectedPart) =>
			{
				if (selectedPart == null) return string.Empty;

				// Shows the part's Name, falling back to Description when Name is null; a null
				// SelectedPart shows an empty string.
				return selectedPart.Name ?? selectedPart.Description;
			})
				.ToProperty(this, vm => vm.SelectedPartField);
		}

		#region Internals

		private async Task<bool> SaveAsync()
		{
			// Builds a new item with Id 0 from the form; PartId is left null whatever part was
			// selected, and the numbers are rounded to two decimals.
			var replItem = new REPLItem
			{
				Id = 0,
				Name = Description,
				Price = Math.Round(Price, 2),
				Quantity = Quantity,
				LaborHours = Math.Round(LaborHours, 2),
				PaintLaborHours = Math.Round(PaintLaborHours, 2),
				PartId = null
			};

			// Estimate must be set here, as its EstimateId is read; a null result ends the save
			// with false before anything is marked, added or navigated.
			var savedReplItem = await ValroNixRepository.Current.UpsertREPLItemAsync(Estimate.EstimateId, EstimateItemId, RepairOperationReplId, replItem, CancellationToken);

			if (savedReplItem == null)
				return false;

			// Mark new item as selected
			savedReplItem.Selected = true;
			await ValroNixRepository.Current.InvalidateEstimate(Estimate.EstimateId);

			// The caller's list receives the item the repository returned, with Selected already
			// set to true.
			ReplListToUpdate.Add(savedReplItem);

			NavigateBackCommand.Execute(null);

			return true;
		}

		#endregion
	}
}
