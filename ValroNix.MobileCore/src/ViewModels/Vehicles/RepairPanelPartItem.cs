/*
 * Represents one repair panel part as a bindable item. Settable part data (name, description,
 * price, quantity, labor hours and flags) raises change notifications, and RegisterObservables
 * wires read-only values that recompute from that data. Price and quantity together feed
 * TotalPanelPartPrice, while each one alone feeds its own formatted string, and quantity also
 * feeds HasQuantity. An attached IRepairPanelPartManager is stored untyped and read back by type.
 * Two commands let a view confirm the item or set its checked state from a command parameter.
 */
namespace ValroNix.MobileCore.ViewModels.Vehicles
{
	using System;

	using System.Linq.Expressions;
	using System.Reactive;
	using System.Threading.Tasks;

	using EightBot.BigBang.ViewModel;

	using FluentValidation;

	using Humanizer;

	using ValroNix.MobileCore.Validators.Vehicles;

	using ReactiveUI;

	public class RepairPanelPartItem : ViewModelBase<RepairPanelPartItem>
	{
		#region Overrides of ViewModelBase<RepairPanelPartItem>

		public RepairPanelPartItem()
		{
			
		}

		public override string Title => "";

		public override AbstractValidator<RepairPanelPartItem> Validator => null;
		#endregion

		#region Properties

		/// <summary>
		/// Casts the stored manager with as, so it returns null both when none is set and when the
		/// stored manager is not a T.
		/// </summary>
		public T GetManager<T>() where T : class, IRepairPanelPartManager
		{
			return this.Manager as T;
		}

		public void SetManager<T>(T _manager) where T : class, IRepairPanelPartManager
		{
			this.Manager = _manager;
		}

		public IRepairPanelPartManager Manager { get; set; }

		/// <summary>
		/// Assigned only in RegisterObservables; QuantityFormatted reads its Value, so that getter
		/// depends on RegisterObservables having run.
		/// </summary>
		protected ObservableAsPropertyHelper<string> _quantityFormatted;
		private bool _isNewPart;
		public bool IsNewPart
		{
			get
			{
				return _isNewPart;
			}
			set
			{
				this.RaiseAndSetIfChanged(ref _isNewPart, value);
			}
		}
		private bool _isChecked;
		public bool IsChecked
		{
			get
			{
				return _isChecked;
			}
			set
			{
				this.RaiseAndSetIfChanged(ref _isChecked, value);
			}
		}
		private bool _isEditing;
		public bool IsEditing
		{
			get
			{
				return _isEditing;
			}
			set
			{
				this.RaiseAndSetIfChanged(ref _isEditing, value);
			}
		}
		private int _quantity;
		public int Quantity
		{
			get
			{
				return _quantity;
			}
			set
			{
				this.RaiseAndSetIfChanged(ref _quantity, value);
			}
		}
		public string QuantityFormatted => _quantityFormatted.Value;

		protected ObservableAsPropertyHelper<bool> _hasQuantity;
		public bool HasQuantity => _hasQuantity.Value;

		private double _panelPartprice;
		public double PanelPartPrice
		{
			get
			{
				return _panelPartprice;
			}
			set
			{
				this.RaiseAndSetIfChanged(ref _panelPartprice, value);
			}
		}

		protected ObservableAsPropertyHelper<string> _panelPartPriceFormatted;
		public string PanelPartPriceFormatted => _panelPartPriceFormatted.Value;
		protected ObservableAsPropertyHelper<double> _totalPanelPartPrice;
		public double TotalPanelPartPrice => _totalPanelPartPrice.Value;

		private string _panelPartName;
		public string PanelPartName
		{

			get
			{
				return _panelPartName;
			}
			set
			{
				this.RaiseAndSetIfChanged(ref _panelPartName, value);
			}
		}

		private string _panelPartDescription;
		public string PanelPartDescription
		{

			get
			{
				return _panelPartDescription;
			}
			set
			{
				this.RaiseAndSetIfChanged(ref _panelPartDescription, value);
			}
		}

		private double _laborHours;
		public double LaborHours
		{

			get
			{
				return _laborHours;
			}
			set
			{
				this.RaiseAndSetIfChanged(ref _laborHours, value);
			}
		}

		public int Id { get; set; }
		public int? storeId { get; set; }
		#endregion

		#region Commands

		public ReactiveCommand<RepairPanelPartItem> AcceptCommand { get; private set; }
		public ReactiveCommand<Unit> SetCheckStatusCommand { get; private set; }
		#endregion
		#region Methods

		protected override void RegisterObservables()
		{
			// Completes with the item itself, so a subscriber to the command's results receives
			// the confirmed instance.
			this.AcceptCommand =
				ReactiveCommand.CreateAsyncTask<RepairPanelPartItem>(
					async x => await Task.FromResult(this));
			
			this.WhenAnyValue(vm => vm.IsChecked)
				.Subscribe(isChecked => {});

			this.SetCheckStatusCommand =
						ReactiveCommand.CreateAsyncTask(
							async check => {
								bool isChecked = false;
								// The parameter's text is parsed as a boolean, so true or "True"
								// sets IsChecked. Null, or text such as "yes", leaves it
								// unchanged, and the command still completes with Unit.
								if (check != null && bool.TryParse(check.ToString(), out isChecked))
								{
									this.IsChecked = isChecked;									
								}
								return await System.Threading.Tasks.Task.FromResult(Unit.Default);								
							});

			// Seeded with false. HasQuantity is true only while Quantity is above zero, so zero
			// and negative quantities both give false.
			_hasQuantity = this.WhenAnyValue(vm => vm.Quantity, (quantity) => { return quantity > 0; })
				.ToProperty(this, vm => vm.HasQuantity, initialValue: false);

			_quantityFormatted = this.WhenAny(vm => vm.Quantity, qty => string.Format("{0}", qty.Value))
				.ToProperty(this, vm => vm.QuantityFormatted);

			// C2 formats with the current culture's currency symbol and two decimals, so 12.5
			// becomes $12.50 under an en-US culture.
			_panelPartPriceFormatted = this.WhenAny(vm => vm.PanelPartPrice, panelPartPrice => string.Format("{0:C2}", panelPartPrice.Value))
				.ToProperty(this, vm => vm.PanelPartPriceFormatted);

			// Recomputes whenever either input changes and is seeded with 0. A price of 12.5 with
			// a quantity of 3 gives 37.5.
			_totalPanelPartPrice = this.WhenAnyValue(vm => vm.PanelPartPrice, vm => vm.Quantity, (panelPartPrice, quantity) => { return panelPartPrice * quantity; })
				.ToProperty(this, vm => vm.TotalPanelPartPrice, initialValue: 0D);
		}

		#endregion
	}
}
