/*
 * View model that holds the ids of one estimate item's repair operation and keeps a reactive list
 * of its REPL items. LoadCommand fetches the items from the repository and replaces the list's
 * contents. DeleteREPLItemCommand deletes one item through the repository and, on success,
 * invalidates the estimate and removes the item from the list. AddREPLItemCommand and
 * EditREPLItemCommand do no work of their own; they only emit Unit or the passed item for
 * subscribers. Load and delete both set IsLoading while they run.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using ValroNix.MobileCore.Interfaces;
using ValroNix.MobileCore.Extensions;
using EightBot.BigBang.ViewModel;
using ValroNix.Models;
using ValroNix.MobileCore.Values;
using ReactiveUI;
using Splat;

namespace ValroNix.MobileCore.ViewModels.RepairOperation
{
	public partial class REPLList : ViewModelBase<REPLList>
	{
		#region Properties

		private int _estimateId;
        public int EstimateId
        {
			get { return _estimateId; }
			set { this.RaiseAndSetIfChanged (ref _estimateId, value); }
        }

        private int _estimateItemId;
        public int EstimateItemId
        {
			get { return _estimateItemId; }
			set { this.RaiseAndSetIfChanged (ref _estimateItemId, value); }
        }

        private int _panelId;
        public int PanelId
        {
			get { return _panelId; }
			set { this.RaiseAndSetIfChanged (ref _panelId, value); }
        }

		private int _vehiclePanelId;
		public int VehiclePanelId
		{
			get { return _vehiclePanelId; }
			set	{ this.RaiseAndSetIfChanged (ref _vehiclePanelId, value); }
		}

		/// <summary>
		/// Nullable: loading passes a null id through as it is, but deleting reads .Value, which
		/// throws InvalidOperationException when the id is null.
		/// </summary>
		private int? _repairOperationReplId;
		public int? RepairOperationReplId
		{
			get { return _repairOperationReplId; }
			set { this.RaiseAndSetIfChanged (ref _repairOperationReplId, value); }
		}

		/// <summary>
		/// Created in Initialize, not in the constructor. The private setter means outside code can
		/// change its contents but cannot replace the list.
		/// </summary>
		public ReactiveList<REPLItem> REPLItems { get; private set; }

		public override string Title { get { return ValroNix.MobileCore.Values.Strings.AddEstimateRepairOperationREPL_Title; } }
		#endregion

		public override FluentValidation.AbstractValidator<REPLList> Validator
		{
			get { return null; }
		}

		#region Commands

		public ReactiveCommand<bool> LoadCommand { get; private set; }
		public ReactiveCommand<Unit> AddREPLItemCommand { get; private set; }
		public ReactiveCommand<REPLItem> EditREPLItemCommand { get; private set; }
		public ReactiveCommand<bool> DeleteREPLItemCommand { get; private set; }


		#endregion

		#region Constructors

		public REPLList (int estimateId, int estimateItemId, int panelId, int vehiclePanelId, int? repairOperationReplId)
		{
			this.EstimateId = estimateId;
			this.EstimateItemId = estimateItemId;
			this.PanelId = panelId;
			this.VehiclePanelId = vehiclePanelId;
			this.RepairOperationReplId = repairOperationReplId;
		}

		#endregion

		protected override void Initialize ()
		{
			this.REPLItems = new ReactiveList<REPLItem> ();
		}


		protected override void RegisterObservables()
		{
			LoadCommand = ReactiveCommand.CreateAsyncTask(async _ => 
				{
					var result = await LoadAsync();
					return result;

				});

			AddREPLItemCommand = ReactiveCommand.CreateAsyncTask(async _ => 
				{
					// Task.FromResult completes at once, so the command finishes immediately and
					// only signals Unit to its subscribers.
					var result = await Task.FromResult(Unit.Default);
					return result;
				});

			// The untyped parameter is cast to REPLItem, so a parameter of any other non-null type
			// throws InvalidCastException. The item is returned unchanged.
			EditREPLItemCommand = ReactiveCommand.CreateAsyncTask(async replItem => 
				{
					var result = await Task.FromResult((REPLItem) replItem);

					return result;
				});

			DeleteREPLItemCommand = ReactiveCommand.CreateAsyncTask(async replItem => 
				{
					var result = await DeleteAsync((REPLItem)replItem);

					return result;
				});
		}

		/// <summary>
		/// Fills REPLItems with the operation's stored parts; with no operation id the list stays
		/// empty.
		/// </summary>
		private async Task<bool> LoadAsync()
		{
			try
			{
				IsLoading = true;

				var items = await ValroNixRepository.Current.LoadREPLItemsAsync(this.EstimateId, this.EstimateItemId, this.RepairOperationReplId, this.CancellationToken);

				// Suppressing notifications makes the clear-and-add reach observers as one reset
				// instead of one event per removed or added item.
				using (this.REPLItems.SuppressChangeNotifications())
				{
					this.REPLItems.Clear();
					this.REPLItems.AddRange(items);
				}

				return true;
			}
			finally
			{
				// Runs in finally so the flag is cleared even when the load throws or is cancelled
				// through CancellationToken.
				IsLoading = false;
			}
		}

		private async Task<bool> DeleteAsync(REPLItem deletedItem)
		{
			try
			{
				IsLoading = true;

				var result = await ValroNixRepository.Current.DeleteREPLItemAsync(this.EstimateId, this.EstimateItemId, this.RepairOperationReplId.Value, deletedItem.Id, this.CancellationToken);

				// When the repository reports failure, the estimate is not invalidated, the list
				// keeps the item, and false is returned.
				if(result)
				{
					await ValroNixRepository.Current.InvalidateEstimate(this.EstimateId);
					this.REPLItems.Remove(deletedItem);
				}

				return result;
			}
			finally
			{
				IsLoading = false;
			}
		}
	}
}
