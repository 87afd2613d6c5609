/*
 * Backs a screen where the user picks a vehicle panel for an estimate, marks panels as having no
 * damage, or sets a single price for the whole vehicle. LoadAsync fills VehiclePanelGroups with
 * the panels of the operation's vehicle type, grouped by panel and section. It also restores the
 * selection, the estimate, its rate matrix and the saved full price. Each group's row commands are
 * forwarded to this view model's commands, so a pick in any row lands in SelectedVehiclePanel or
 * goes to the repository. FullVehiclePriceField, the text the user edits, and FullVehiclePrice are
 * kept in step by two subscriptions, and SaveAsync sends the price to the repository.
 */
#region References

using EightBot.BigBang.Extensions;
using EightBot.BigBang.ViewModel;
using ValroNix.MobileCore.Extensions;
using ValroNix.MobileCore.Validators.Vehicles;
using ValroNix.MobileCore.ViewModels.Vehicles;
using ValroNix.MobileCore.Values;
using ValroNix.Models;
using ReactiveUI;
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;

#endregion References

namespace ValroNix.MobileCore.ViewModels.Estimates
{
	public partial class SelectVehiclePanel : ViewModelBase<SelectVehiclePanel>
	{
		#region Fields & Constants

		readonly VehiclePanelValidator _vehicleTypeValidator = new VehiclePanelValidator();

		private VehiclePanel _selectedVehiclePanel;

		private int _estimateId;

		/// <summary>
		/// Set by LoadAsync to whether the estimate already has any items with actions. When it is
		/// true, SaveAsync asks for confirmation before saving the full price. It stays false until
		/// a load finishes.
		/// </summary>
		private bool _hasOperations;

		protected Operation _operation;

		private bool _isSaving;

		private bool _saveSuccessful;

		private ROStatusType? _roStatus;

		private double? _fullVehiclePrice;

		private string _fullVehiclePriceField;

		private Estimate _estimate;

		private RateMatrix.RateMatrix _rateMatrix;

		#endregion Fields & Constants

		#region Properties

		public int EstimateId
		{
			get { return _estimateId; }
			set { this.RaiseAndSetIfChanged(ref _estimateId, value); }
		}

		public Operation Operation
		{
			get { return _operation; }
			set { this.RaiseAndSetIfChanged(ref _operation, value); }
		}

		public override FluentValidation.AbstractValidator<SelectVehiclePanel> Validator => _vehicleTypeValidator;

		public ReactiveList<VehiclePanelGroup> VehiclePanelGroups { get; private set; }
		public VehiclePanel SelectedVehiclePanel {
			get { return _selectedVehiclePanel; }
			set { this.RaiseAndSetIfChanged(ref _selectedVehiclePanel, value); }
		}

		public bool IsSaving {
			get { return _isSaving; }
			set { this.RaiseAndSetIfChanged(ref _isSaving, value); }
		}

		public bool SaveSuccessful {
			get { return _saveSuccessful; }
			set { this.RaiseAndSetIfChanged(ref _saveSuccessful, value); }
		}

		public override string Title => Strings.SelectVehiclePanel_Title;

		public ROStatusType? ROStatus
		{
			get { return _roStatus; }
			set { this.RaiseAndSetIfChanged(ref _roStatus, value); }
		}

		public double? FullVehiclePrice
		{
			get { return _fullVehiclePrice; }
			set { this.RaiseAndSetIfChanged(ref _fullVehiclePrice, value); }
		}

		public string FullVehiclePriceField
		{
			get { return _fullVehiclePriceField; }
			set { this.RaiseAndSetIfChanged(ref _fullVehiclePriceField, value); }
		}

		public Estimate Estimate
		{
			get { return _estimate; }
			set { this.RaiseAndSetIfChanged(ref _estimate, value); }
		}

		public RateMatrix.RateMatrix RateMatrix
		{
			get { return _rateMatrix; }
			set { this.RaiseAndSetIfChanged(ref _rateMatrix, value); }
		}
		#endregion Properties

		#region Commands

		public ReactiveCommand<bool> LoadCommand { get; private set; }
		public ReactiveCommand<Unit> VehiclePanelSelectedCommand { get; private set; }
		public ReactiveCommand<bool> VehiclePanelNoDamageCommand { get; private set; }
		public ReactiveCommand<Unit> VehiclePanelConventionalCommand { get; private set; }
		public ReactiveCommand<bool> NavigateBackCommand { get; private set; }
		public ReactiveCommand<bool> UpdateROStatusCommand { get; private set; }
		public ReactiveCommand<Unit> SaveCommand { get; private set; }
		#endregion Commands

		#region Constructors

		public SelectVehiclePanel(int estimateId, ROStatusType? roStatus, Operation operation, double? fullVehiclePrice)
		{
			// The estimate id is written to the field directly, so no change notice is raised for
			// this first value.
			_estimateId = estimateId;
			FullVehiclePrice = fullVehiclePrice;
			ROStatus = roStatus;
			// A null operation leaves Operation as it is; otherwise the passed operation is handed
			// to Remap on the current Operation object rather than replacing it.
			if (operation != null)
			{
				Operation.Remap(operation);
			}
		}
		#endregion Constructors

		#region Methods

		protected override void Initialize()
		{
			Operation = new Operation();
			VehiclePanelGroups = new ReactiveList<VehiclePanelGroup>();

		}

		protected override void RegisterObservables()
		{
			// The command can run only while it is not already executing, so loads never overlap.
			// It yields true once LoadAsync completes.
			LoadCommand = ReactiveCommand.CreateAsyncTask(this.WhenAnyObservable(x => x.LoadCommand.IsExecuting).ValueIsFalse(), async a =>
			{
				return await LoadAsync();
			});

			SaveCommand = ReactiveCommand.CreateAsyncTask(async a =>
			{
				await SaveAsync();
			});

			// Only a VehiclePanel argument changes the selection; any other argument is ignored
			// and the command still completes with Unit.
			VehiclePanelSelectedCommand = ReactiveCommand.CreateAsyncTask(async selectedVehiclePanel =>
			{
				if (selectedVehiclePanel is VehiclePanel)
				{
					SelectedVehiclePanel = (VehiclePanel)selectedVehiclePanel;
				}
				return await global::System.Threading.Tasks.Task.FromResult(Unit.Default);
			});

			VehiclePanelNoDamageCommand = ReactiveCommand.CreateAsyncTask(async selectedVehiclePanel =>
			{
				VehiclePanel panel = selectedVehiclePanel as VehiclePanel;
				if (panel == null)
				{
					return false;
				}

				// Reuses the latest item for this panel on the estimate and creates one only when
				// none exists. If both calls give null, the command returns false.
				var existingItem = await ValroNixRepository.Current.LoadLatestEstimateItemAsync(EstimateId, panel.VehiclePanelId, CancellationToken) ??
					await ValroNixRepository.Current.AddEstimateItemAsync(EstimateId, panel.VehiclePanelId, CancellationToken);

					if (existingItem == null)
                    {
                        return false;
                    }

					var success = await ValroNixRepository.Current.SetEstimateItemNoDamageAsync(EstimateId, existingItem.Id, true, CancellationToken);

				// On success the cached estimate is invalidated so later reads see the change. On
				// failure the panels are reloaded through LoadCommand instead, to show the
				// repository's current state.
				if (success)
				{
					await ValroNixRepository.Current.InvalidateEstimate(EstimateId);
				}
				else
				{
					LoadCommand.Execute(null);
				}

				return success; 
			});

			// Behaves the same as VehiclePanelSelectedCommand: a VehiclePanel argument becomes
			// SelectedVehiclePanel.
			VehiclePanelConventionalCommand = ReactiveCommand.CreateAsyncTask(async (selectedVehiclePanel) =>
			{
				if (selectedVehiclePanel is VehiclePanel)
				{
					SelectedVehiclePanel = (VehiclePanel)selectedVehiclePanel;
				}
				return await global::System.Threading.Tasks.Task.FromResult(Unit.Default);
			});	

			// Always produces true.
			NavigateBackCommand = ReactiveCommand.CreateAsyncTask(async a =>
			{
				return await global::System.Threading.Tasks.Task.FromResult(true);
			});

			// Turns the typed text into FullVehiclePrice. Null or empty text gives 0, and a
			// positive number gives that number. Anything else, including "0", "-5" or "abc",
			// gives null.
			this.WhenAnyValue(vm => vm.FullVehiclePriceField)
				.Subscribe(amountField =>
				{
					if (string.IsNullOrEmpty(amountField))
					{
						FullVehiclePrice = 0;
					}
					else
					{
						double? parsedAmount;
						if (amountField.TryParseNullable<double>(out parsedAmount, double.TryParse) &&
						parsedAmount > 0)
						{
							FullVehiclePrice = parsedAmount;
						}
						else
						{
							FullVehiclePrice = null;
						}
					}
				});

			// Writes the price back as text, showing 0 as empty text; a null price leaves the text
			// as typed. Typing "12.50" sets the price to 12.5, which rewrites the text to "12.5".
			// That parses to 12.5 again, RaiseAndSetIfChanged sees no change, and the round trip
			// stops.
			this.WhenAnyValue(vm => vm.FullVehiclePrice)
				.Subscribe(amount =>
				{
					if (amount != null)
					{
						FullVehiclePriceField = amount == 0 ? string.Empty : amount.Value.ToString();
					}
				});
		}

		async Task SaveAsync(CancellationToken cancellationToken = default(CancellationToken))
		{
			// Before LoadAsync has run, _hasOperations is false, so no prompt appears. Declining
			// the prompt returns before IsSaving or SaveSuccessful are touched.
			if (_hasOperations)
			{
				if (!await Acr.UserDialogs.UserDialogs.Instance.ConfirmAsync("By setting a Full Vehicle Price all panel prices and related data will be cleared. Do you want to continue?",
					Strings.SelectVehiclePanel_Warning))
				{
					return;
				}
			}
			try
			{
				// SaveSuccessful is reset first so an earlier success does not show while this
				// save runs.
				SaveSuccessful = false;
				IsSaving = true;

				var response = await ValroNixRepository.Current.UpdateEstimateFullVehiclePriceAsync(EstimateId, FullVehiclePrice, cancellationToken);

				// A null response counts as failure. Otherwise the returned value replaces
				// FullVehiclePrice, which also rewrites FullVehiclePriceField.
				SaveSuccessful = response != null;

				if (SaveSuccessful)
				{
					FullVehiclePrice = response;
				}
				else
				{
					await UserError.Throw("Failed to save full vehicle price");
				}
			}
			finally
			{
				// IsSaving is cleared even when the repository call or UserError.Throw throws.
				IsSaving = false;
			}

		}

		async Task<bool> LoadAsync(CancellationToken cancellationToken = default(CancellationToken))
		{
			// The vehicle type is captured before the awaits and written back before the groups
			// are built. The Where filters below are deferred and read Operation.VehicleTypeId
			// only when AddRange enumerates them, so they filter by this captured type.
			var type = this.Operation.VehicleTypeId;
			var existingPanels = await ValroNixRepository.Current.LoadEstimateItemsWithActionsAsync(EstimateId, cancellationToken);

			// Only panels of the operation's vehicle type with HasOperation true are kept. The
			// query and the ConvertGroup projection run lazily, when the groups are ordered and
			// added.
			var computed = (await ValroNixRepository.Current.GetCachedVehiclePanelsAsync(this.Operation.VehicleTypeId, cancellationToken))
				.Where(x => x.VehicleTypeId.Equals(this.Operation.VehicleTypeId))
				.Where(o => o.HasOperation.HasValue && o.HasOperation.Value);

			// Panels sharing both PanelId and PanelSectionId form one group, so one PanelId with
			// two different sections gives two groups.
			var groups = computed.GroupBy(x => (x.PanelId, x.PanelSectionId)).Select(ConvertGroup);

			var estimate = await ValroNixRepository.Current.GetEstimateDetailInformationAsync(EstimateId, cancellationToken);
			// The estimate's own rate matrix is used. This is null when the estimate has none.
			var rateMatrix = estimate.RateMatrixId.HasValue ? await ValroNixRepository.Current.LoadRateMatrixAsync(estimate.RateMatrixId.Value, cancellationToken) : null;

			Operation.VehicleTypeId = type;
			VehiclePanelGroups.Clear();
			// Groups are shown in the ascending Order of their first panel.
			VehiclePanelGroups.AddRange(groups.OrderBy(x => x.OpenVehiclePanels.Min(p => p.Order)));

            // A selection already made is kept. Otherwise the panel whose VehiclePanelId matches
            // Operation.VehiclePanelId is selected, or null if no loaded group contains it.
            if (SelectedVehiclePanel == null && Operation != null && Operation.VehiclePanelId > 0)
                SelectedVehiclePanel = VehiclePanelGroups.SelectMany(vpg => vpg.OpenVehiclePanels).FirstOrDefault(x => x.VehiclePanelId == Operation.VehiclePanelId);

			// Setting this also refreshes FullVehiclePriceField through the subscription, unless
			// the estimate's price is null.
			FullVehiclePrice = estimate.FullVehiclePrice;

			_hasOperations = existingPanels.Any();

            Estimate = estimate;

			RateMatrix = rateMatrix;

			return true;
		}

		/// <summary>
		/// One row of the panel picker: the left, centre and right panels of one panel and section,
		/// named like the panel without its side.
		/// </summary>
		VehiclePanelGroup ConvertGroup(IGrouping<(int PanelId, int? PanelSectionId), VehiclePanel> group)
		{
			// GroupBy never yields an empty group, so panels[0] exists. It is the panel with the
			// lowest Order and supplies the group's name.
			var panels = group.OrderBy(x => x.Order).ToList();
			var first = panels[0];

			// Id is the PanelId alone, so groups for different sections of one panel share an Id.
			// When the first panel has a PanelSectionType, Name puts that value's text and a space
			// before the panel name; otherwise it is the panel name alone.
			var panelGroup = new VehiclePanelGroup
			{
				Id = group.Key.PanelId,
				Name = first.PanelSectionType.HasValue ? $"{first.PanelSectionType} {first.VehiclePanelName}" : first.VehiclePanelName,
				OpenVehiclePanels = new ReactiveList<VehiclePanel>(panels)
			};
			// A pick in the row is a pick on this screen.
			panelGroup.VehiclePanelSelectedCommand.InvokeCommand(VehiclePanelSelectedCommand);
			// No-damage and conventional actions from the row are forwarded the same way, passing
			// on the row's argument.
			panelGroup.NoDamageCommand.InvokeCommand(VehiclePanelNoDamageCommand);
			panelGroup.ConventionalCommand.InvokeCommand(VehiclePanelConventionalCommand);
			return panelGroup;
		}

        #endregion Methods
    }
}
