/*
 * Loads the add-ons offered by an estimate's rate matrix, marks those already attached to one
 * repair operation add record, and saves the user's changes as a difference. InitializeCommand
 * runs LoadAsync, which fills OriginalAddOns with the stored records and AvailableAddOns with the
 * matrix entries, setting Selected on the ones that match. SaveCommand runs Save only after a load
 * has set Initialized. Save compares the selections in AvailableAddOns with OriginalAddOns,
 * creates the parent add record when RepairOperationAddId is null, removes and adds records, then
 * reloads OriginalAddOns so the next save compares against the stored state.
 */
using EightBot.BigBang.ViewModel;
using FluentValidation;
using ValroNix.MobileCore.ViewModels.RateMatrix;
using ValroNix.MobileCore.Values;
using ReactiveUI;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Reactive;
using System.Reactive.Linq;
using System.Linq;
using ValroNix.Models.Enums;
using System.Collections.Generic;

namespace ValroNix.MobileCore.ViewModels.Estimates
{
	public class RepairOperationAddOns : ViewModelBase<RepairOperationAddOns>
	{
		private bool _initialized;
		private int _estimateId;
		private int _estimateItemId;
		/// <summary>
		/// Null until a parent add record exists; Save creates that record and stores its id here.
		/// </summary>
		private int? _repairOperationAddId;
		private bool _contained;
		private Estimate _currentEstimate;

		public bool Initialized
		{
			get => _initialized;
			set => this.RaiseAndSetIfChanged(ref _initialized, value);
		}

		public int EstimateId
		{
			get => _estimateId;
			set => this.RaiseAndSetIfChanged(ref _estimateId, value);
		}

		public int EstimateItemId
		{
			get => _estimateItemId;
			set => this.RaiseAndSetIfChanged(ref _estimateItemId, value);
		}

		public int? RepairOperationAddId
		{
			get => _repairOperationAddId;
			set => this.RaiseAndSetIfChanged(ref _repairOperationAddId, value);
		}

		public bool Contained
		{
			get => _contained;
			set => this.RaiseAndSetIfChanged(ref _contained, value);
		}

		public Estimate CurrentEstimate
		{
			get => _currentEstimate;
			set => this.RaiseAndSetIfChanged(ref _currentEstimate, value);
		}

		public ReactiveList<AddOn> AvailableAddOns { get; private set; }

		public ReactiveList<ViewModels.RepairOperation.AddOn> OriginalAddOns { get; private set; }

		public override string Title => Strings.RepairOperationAddOns_Title;

		public override AbstractValidator<RepairOperationAddOns> Validator => null;

		#region Commands

		public ReactiveCommand<bool> InitializeCommand { get; private set; }

		public ReactiveCommand<bool> SaveCommand { get; private set; }

		public ReactiveCommand<Unit> NavigateBackCommand { get; private set; }

		#endregion

		#region Constructors

		/// <summary>
		/// A null repairOperationAddId means the add-ons will be attached to a new add record,
		/// which is created on the first save.
		/// </summary>
		public RepairOperationAddOns(int estimateId, int estimateItemId,
			int? repairOperationAddId, bool contained)
		{
			EstimateId = estimateId;
			EstimateItemId = estimateItemId;
			RepairOperationAddId = repairOperationAddId;
			Contained = contained;

			Initialized = false;

		}
		#endregion

		/// <summary>
		/// Both lists are created here and are not replaced anywhere in this class, so views can
		/// bind to them once.
		/// </summary>
		protected override void Initialize()
		{
			AvailableAddOns = new ReactiveList<AddOn>();
			OriginalAddOns = new ReactiveList<ViewModels.RepairOperation.AddOn>();
		}

		protected override void RegisterObservables()
		{
			// The result is LoadAsync's: false when the estimate has no rate matrix, true after
			// the lists are filled.
			InitializeCommand = ReactiveCommand.CreateAsyncTask(async _ =>
			{              
				return await LoadAsync();
			});

			SaveCommand = ReactiveCommand.CreateAsyncTask(async _ =>
			{
				// Initialized is false before the first load and during a reload, so a save cannot
				// compare against half-filled lists.
				if (!Initialized)
				{
					return false;
				}

				return await Save();
			});

			// Completes at once with Unit and does no work of its own.
			NavigateBackCommand = ReactiveCommand.CreateAsyncTask(async _ =>
			{
				return await Task.FromResult(Unit.Default);
			});
		}

		private async Task<bool> LoadAsync()
		{
			try
			{
				IsLoading = true;
				// Cleared first so that SaveCommand is refused while this load runs.
				Initialized = false;
				var cancellationToken = new CancellationTokenSource().Token;          
				CurrentEstimate = await ValroNixRepository.Current.GetEstimateDetailInformationAsync(EstimateId, cancellationToken, false);

				// With no rate matrix there is nothing to offer; the view is still marked
				// initialized.
				if (!CurrentEstimate.RateMatrixId.HasValue)
				{
					Initialized = true;
					return false;
				}

				var addons = (await ValroNixRepository.Current
					.LoadAddOnRateMatricies(CurrentEstimate.RateMatrixId.Value, new CancellationTokenSource().Token))
					.ToList();

				using (AvailableAddOns.SuppressChangeNotifications())
				{
					AvailableAddOns.Clear();

					var operation = await ValroNixRepository.Current.LoadAddRepairOperationAsync(EstimateId, EstimateItemId, RepairOperationAddId, cancellationToken);

					if (operation != null)
					{
						var selectedAddons = operation.RateMatrixAddOns;

						using (OriginalAddOns.SuppressChangeNotifications())
						{
							// Selected must be set on the matrix entries here, before the filter
							// below reads it; otherwise already attached add-ons would show
							// unticked.
							await Task.Run(() =>
							{
								OriginalAddOns.Clear();
								OriginalAddOns.AddRange(selectedAddons);

								foreach (var addon in OriginalAddOns)
								{
									// Stored records point at matrix entries through
									// RateMatrixAddOnId; a record with no matching entry leaves
									// nothing ticked.
									var matchingAddon = addons.FirstOrDefault(x => x.AddOnId == addon.RateMatrixAddOnId);

									if (matchingAddon != null)
									{
										matchingAddon.Selected = true;
									}
								}
							});
						}
					}

					using (AvailableAddOns.SuppressChangeNotifications())
					{
						// Soft-deleted entries are hidden unless they are already attached. For
						// example, a deleted entry that this operation uses stays visible and
						// ticked, while a deleted unused one is dropped.
						AvailableAddOns.AddRange(addons.Where(x => !x.IsSoftDeleted || (x.IsSoftDeleted && x.Selected)).ToList());
					}
				}

				Initialized = true;
				return true;
			}
			finally
			{
				// Runs on success, early return or exception, so the busy flag is always cleared.
				IsLoading = false;
			}
		}

		private async Task<bool> Save()
		{
			try
			{
				IsLoading = true;

				var cancellationToken = new CancellationTokenSource().Token;
				var selectedAddons = AvailableAddOns.Where(x => x.Selected).ToList();
				var selectedAddonIds = selectedAddons.Select(x => x.AddOnId).ToList();
				// Removals are found by matrix id but sent as record ids (AddOnId). For example,
				// with stored matrix ids {1, 2} and selected {2, 3}, the record for 1 is removed.
				var removedAddonIds = OriginalAddOns.Where(x => !selectedAddonIds.Contains(x.RateMatrixAddOnId)).Select(x => x.AddOnId).ToList();

				if (!RepairOperationAddId.HasValue)
				{
					// A null result ends the save with false before any add-on is removed or
					// added.
					var addonTemp = await ValroNixRepository.Current.AddRepairOperationAddAsync(EstimateId, EstimateItemId, cancellationToken);

					if (addonTemp != null)
					{
						await ValroNixRepository.Current.InvalidateEstimate(EstimateId);
						RepairOperationAddId = addonTemp.AddId;
					}
					else
					{
						return false;
					}
				}
				
				if (removedAddonIds.Any())
				{
					var results = await ValroNixRepository.Current.RemoveAllAddOnsAsync(EstimateId, EstimateItemId, 
						RepairOperationAddId.Value, removedAddonIds, cancellationToken);

					await ValroNixRepository.Current.InvalidateEstimate(EstimateId);

				}

				var originalAddonIds = OriginalAddOns.Select(x => x.RateMatrixAddOnId).ToList();

				// Continuing the example, only matrix id 3 becomes a new record, linked to the
				// parent add id now known to exist.
				var newAddons = selectedAddons.Where(x => !originalAddonIds.Contains(x.AddOnId)).Select(x => new ViewModels.RepairOperation.AddOn
				{
					RateMatrixAddOnId = x.AddOnId,
					RepairOperationAddId = RepairOperationAddId.Value
				}).ToList();

				if (newAddons.Any())
				{
					var results = await ValroNixRepository.Current.AddAllAddOnsAsync(EstimateId, EstimateItemId,
						RepairOperationAddId.Value, newAddons, cancellationToken);

					await ValroNixRepository.Current.InvalidateEstimate(EstimateId);

				}

				// Reloading makes OriginalAddOns hold the server's record ids, which the next
				// removal needs.
				var savedOperation = await ValroNixRepository.Current.LoadAddRepairOperationAsync(EstimateId, EstimateItemId, RepairOperationAddId, cancellationToken);

				using (OriginalAddOns.SuppressChangeNotifications())
				{
					OriginalAddOns.Clear();
					// Stored records are taken from the server so AddOnId holds each record's id.
					if (savedOperation != null)
						OriginalAddOns.AddRange(savedOperation.RateMatrixAddOns);
					else
					OriginalAddOns.AddRange(selectedAddons.Select(x => new ValroNix.MobileCore.ViewModels.RepairOperation.AddOn
					{
						AddOnId = x.AddOnId,
						RateMatrixAddOnId = x.AddOnId,
						RepairOperationAddId = RepairOperationAddId.Value
					}));
				}

				return true;
			}
			finally
			{
				IsLoading = false;
			}
		}

	}


}
