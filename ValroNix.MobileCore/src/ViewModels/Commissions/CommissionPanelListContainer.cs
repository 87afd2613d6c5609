/*
 * Holds the state for assigning an estimate's work to one tech across five pages: RENTAREL panels,
 * RI parts, REPL parts, conventional body items and conventional paint items. The constructor
 * stores the estimate, the tech, the estimate items and the assignments listed in
 * UnavailablePanels. LoadCommand then builds one page view-model per list from those items,
 * marking anything UnavailablePanels already holds as unavailable or assigned. SaveCommand reads
 * the selections back, builds a fresh TechAssignment and puts it on Tech, so a load must come
 * before a save. SelectAllCommand selects every entry on the page that SelectedPageIndex points
 * at.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using EightBot.BigBang.ViewModel;
using FluentValidation;
using ValroNix.MobileCore.Enums;
using ValroNix.MobileCore.Extensions;
using ValroNix.MobileCore.ViewModels.Estimates;
using ValroNix.MobileCore.ViewModels.RepairOperation;
using ValroNix.MobileCore.ViewModels.Techs;
using ValroNix.MobileCore.ViewModels.Vehicles;
using ValroNix.Models.Enums;
using ReactiveUI;

namespace ValroNix.MobileCore.ViewModels.Commissions
{
    public class CommissionPanelListContainer
        : ViewModelBase<CommissionPanelListContainer>
    {
        #region Fields

        private Estimate _estimate;
        private int _selectedPageIndex;

#pragma warning disable SA1309 // Field names must not begin with underscore
        /// <summary>
        /// Page titles in page order. Their count of five bounds SelectedPageIndex to 0 through 4,
        /// and their positions match the case numbers in SelectAllOperations.
        /// </summary>
        private readonly string[] _availablePageTitles =
#pragma warning restore SA1309 // Field names must not begin with underscore
            new[]
            {
                Values.Strings.RepairOperationRENTARELContainer_Title_RENTAREL,
                Values.Strings.RepairOperationRENTARELContainer_Title_RI,
                Values.Strings.RepairOperationRENTARELContainer_Title_REPL,
                Values.Strings.RepairOperationRENTARELContainer_Title_ConvB,
                Values.Strings.RepairOperationRENTARELContainer_Title_ConvP
            };

        private CommissionTech _tech;
        /// <summary>
        /// The five page view-models stay null until LoadAsync assigns them. SaveAsync and
        /// SelectAllOperations read them without null checks.
        /// </summary>
        private CommissionPanelList _rentarelViewModel;
        private CommissionPanelPartList _riViewModel;
        private CommissionPanelPartList _replViewModel;
        private ConventionalItemsList _convBody;
        private ConventionalItemsList _convPaint;
        /// <summary>
        /// Backing helper for Title, fed in RegisterObservables from the tech's
        /// AccountNameFormatted.
        /// </summary>
        private ObservableAsPropertyHelper<string> _title;

        #endregion

        #region Properties

        public Estimate Estimate
        {
            get
            {
                return _estimate;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _estimate, value);
            }
        }

        public int SelectedPageIndex
        {
            get
            {
                return _selectedPageIndex;
            }
            set
            {
                // Out-of-range values get a plain Exception rather than being clamped, so any
                // index set through here lies between 0 and 4.
                if ((value < 0) || (value >= _availablePageTitles.Length))
                {
                    throw new Exception(Values.Strings.Exception_InvalidPageIndex);
                }

                this.RaiseAndSetIfChanged(ref _selectedPageIndex, value);
            }
        }

        public string[] AvailablePageTitles
        {
            get
            {
                return _availablePageTitles;
            }
        }

        public CommissionTech Tech
        {
            get
            {
                return _tech;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _tech, value);
            }
        }

        public CommissionPanelList RentarelViewModel
        {
            get
            {
                return _rentarelViewModel;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _rentarelViewModel, value);
            }
        }

        public CommissionPanelPartList RiViewModel
        {
            get
            {
                return _riViewModel;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _riViewModel, value);
            }
        }

        public CommissionPanelPartList ReplViewModel
        {
            get
            {
                return _replViewModel;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _replViewModel, value);
            }
        }

        public ConventionalItemsList ConvBodyViewModel
        {
            get
            {
                return _convBody;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _convBody, value);
            }
        }

        public ConventionalItemsList ConvPaintViewModel
        {
            get
            {
                return _convPaint;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _convPaint, value);
            }
        }

        /// <summary>
        /// Filled by the constructor. LoadAsync builds every page from these items, and SaveAsync
        /// looks them up again by Id.
        /// </summary>
        public ReactiveList<EstimateItem> EstimateItems { get; private set; }

        /// <summary>
        /// LoadAsync reads the ids held by these assignments to mark entries as unavailable or as
        /// already assigned. It stays empty when the constructor receives null.
        /// </summary>
        public ReactiveList<TechAssignment> UnavailablePanels { get; private set; }

        #endregion

        #region Public Properties

        public override string Title
        {
            get
            {
                // Reading this before RegisterObservables has created _title would throw a
                // NullReferenceException.
                return _title.Value;
            }
        }

        public override AbstractValidator<CommissionPanelListContainer> Validator
        {
            get
            {
                return null;
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Both commands yield true once their work completes. An exception inside LoadAsync or
        /// SaveAsync ends the command run without a result.
        /// </summary>
        public ReactiveCommand<bool> LoadCommand { get; private set; }

        public ReactiveCommand<bool> SaveCommand { get; private set; }

        /// <summary>
        /// Running this does nothing beyond producing Unit.Default for the command's observers.
        /// </summary>
        public ReactiveCommand<Unit> NavigateBackCommand { get; private set; }

        public ReactiveCommand<Unit> SelectAllCommand { get; private set; }

        #endregion

        /// <summary>
        /// Validates before storing anything. unavailablePanels is the only argument allowed to be
        /// null. The AddRange calls need EstimateItems and UnavailablePanels to exist already, and
        /// only Initialize creates them.
        /// </summary>
        public CommissionPanelListContainer(
            Estimate estimate,
            CommissionTech tech,
            IEnumerable<EstimateItem> estimateItems,
            IEnumerable<TechAssignment> unavailablePanels,
            int selectedPageIndex = 0)
        {
            if (estimate == null)
            {
                throw new ArgumentNullException("estimateId");
            }

            if (estimateItems == null)
            {
                throw new ArgumentNullException("estimateItems");
            }

            if (tech == null)
            {
                throw new ArgumentNullException("tech");
            }

            // The index is checked here so that a bad value raises ArgumentOutOfRangeException
            // instead of the setter's plain Exception. With five titles, 5 or -1 fails and 0
            // through 4 pass.
            if (selectedPageIndex < 0 || selectedPageIndex >= AvailablePageTitles.Count())
            {
                throw new ArgumentOutOfRangeException("selectedPageIndex");
            }

            Estimate = estimate;
            // Replaces the placeholder tech created in Initialize. Because Tech changes, the Title
            // pipeline recomputes from the new tech's AccountNameFormatted.
            Tech = tech;
            SelectedPageIndex = selectedPageIndex;
            EstimateItems.AddRange(estimateItems);

            if (unavailablePanels != null)
            {
                UnavailablePanels.AddRange(unavailablePanels);
            }
        }

        /// <summary>
        /// Writes _tech directly, so no change notification is raised for the placeholder, and it
        /// creates the two lists the constructor later fills.
        /// </summary>
        protected override void Initialize()
        {
            _tech = new CommissionTech();
            EstimateItems = new ReactiveList<EstimateItem>();
            UnavailablePanels = new ReactiveList<TechAssignment>();
        }

        /// <summary>
        /// Only the load and save commands do real work. NavigateBack completes at once, and
        /// SelectAll runs synchronously through SelectAllOperations.
        /// </summary>
        protected override void RegisterObservables()
        {
            LoadCommand = ReactiveCommand.CreateAsyncTask(
                async _ => { return await LoadAsync(); });

            SaveCommand = ReactiveCommand.CreateAsyncTask(
                async _ => { return await SaveAsync(); });

            NavigateBackCommand = ReactiveCommand.CreateAsyncTask(
                _ => { return Task.FromResult(Unit.Default); });

            SelectAllCommand = ReactiveCommand.CreateAsyncTask(
                async _ => { await SelectAllOperations(); });

            // Title
            this.WhenAnyValue(x => x.Tech)
                .Select(x => x.AccountNameFormatted)
                .ToProperty(this, x => x.Title, out _title);
        }

        #region private Methods

        /// <summary>
        /// Works in three stages. It first gathers the ids already held in UnavailablePanels, then
        /// builds the RENTAREL, body and whole-item paint lists before any await, and finally adds
        /// the REPL and RI parts, plus per-part paint items, inside Task.Run. The page view-models
        /// are only assigned at the end, so a failure part-way leaves the earlier ones untouched.
        /// IsLoading is reset in the finally block in either case.
        /// </summary>
        private async Task<bool> LoadAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            try
            {
                IsLoading = true;

                // collect all ids of stuff that's assigned already
                // in some tech
                IEnumerable<int> alreadyAssignedRENTARELIds = UnavailablePanels
                    .Where(y => y.TechAssignmentPDRs != null)
                    .SelectMany(y => y.TechAssignmentPDRs.Select(ta => ta.RepairOperationRENTARELId));

                // These queries are deferred. Each Contains or Any call below walks
                // UnavailablePanels again rather than a stored list of ids.
                IEnumerable<int> alreadyAssignedREPLPartIds = UnavailablePanels
                    .Where(y => y.TechAssignmentREPLs != null)
                    .SelectMany(y => y.TechAssignmentREPLs.Select(ta => ta.RepairOperationREPLPartId));

                IEnumerable<int> alreadyAssignedRIPartIds = UnavailablePanels
                    .Where(y => y.TechAssignmentRIs != null)
                    .SelectMany(y => y.TechAssignmentRIs.Select(ta => ta.RepairOperationRIPartId));

                IEnumerable<int?> alreadyAssignedConvBodyPartIds = UnavailablePanels
                    .Where(y => y.TechAssignmentConventionalBodyItems != null)
                    .SelectMany(y => y.TechAssignmentConventionalBodyItems.Select(ta => ta.EstimateItemId));

                // Paint assignments are keyed by a pair of estimate item id and REPL part id. One
                // estimate item can carry a whole-item paint entry, with a null part id, and also
                // separate paint entries for each REPL part.
                IEnumerable<Tuple<int?, int?>> alreadyAssignedConvPaintPartIds = UnavailablePanels
                    .Where(y => y.TechAssignmentConventionalPaintItems != null)
                    .SelectMany(y => y.TechAssignmentConventionalPaintItems.Select(ta => new Tuple<int?, int?>(ta.EstimateItemId, ta.RepairOperationREPLPartId)));

                // PDRs

                var rentarelPanels = EstimateItems
                    .Where(x => x.HasRENTARELOperation())
                    .Select(x => new Panel(
                        x.Id,
                        x.VehiclePanelName,
                        Tech.TechAssignment.TechAssignmentPDRs.FirstOrDefault(y => y.RepairOperationRENTARELId == x.RepairOperationRENTARELId) != null,
                        !alreadyAssignedRENTARELIds.Contains(x.RepairOperationRENTARELId ?? -1)))
                    .ToList();

                // In the RENTAREL list above, a panel is marked selected when this tech's PDR
                // assignments already hold its RENTAREL id. It is available unless another
                // assignment holds that id. A null RENTAREL id becomes -1, which counts as
                // available unless -1 itself is among the taken ids. The paint entries here are
                // whole-item entries, and both their flags match only a null part id, so they
                // never pick up a per-part paint assignment. An item whose TotalPricePaintLabor is
                // 0 gets no entry.
                var convPaint = EstimateItems
                    .Where(x => x.TotalPricePaintLabor > 0)
                    .Select(x => new ConventionalItem
                    {
                        EstimateItemId = x.Id,
                        VehiclePanelName = x.VehiclePanelName,
                        Operation = "Paint Labor",
                        IsSelected = Tech.TechAssignment.TechAssignmentConventionalPaintItems.Any(
                            o => o.EstimateItemId == x.Id && o.RepairOperationREPLPartId == null),
                        IsAvailable = !alreadyAssignedConvPaintPartIds.Any(
                            o => o.Item1 == x.Id && o.Item2 == null)
                    })
                    .ToList();

                // Body entries are matched by estimate item id alone, because no body entry is
                // given a REPL part id. An item whose TotalPriceRepairBodyLabor is 0 or below is
                // left out.
                var convBody = EstimateItems
                    .Where(x => x.TotalPriceRepairBodyLabor > 0)
                    .Select(x => new ConventionalItem
                    {
                        EstimateItemId = x.Id,
                        VehiclePanelName = x.VehiclePanelName,
                        Operation = "Body Labor",
                        IsSelected = Tech.TechAssignment.TechAssignmentConventionalBodyItems.Any(
                            o => o.EstimateItemId == x.Id),
                        IsAvailable = !alreadyAssignedConvBodyPartIds.Any(
                            o => o == x.Id)
                    })
                    .ToList();

                // The full vehicle price
                if (Estimate.FullVehiclePrice.HasValue)
                {
                    // The id -999 marks the full-vehicle row. SaveAsync recognises the row by that
                    // id to set FullVehiclePrice, and the row adds a PDR entry only if some
                    // estimate item had that same id.
                    if (Estimate.FullVehiclePrice.Value > 0)
                    {
                        // The full-vehicle row is inserted at index 0 after the RENTAREL list is built,
                        // so it always shows first. It is added only when the price is set and
                        // above zero. It stays selectable until any other tech's assignment
                        // already holds the full vehicle price.
                        rentarelPanels.Insert(0, new Panel
                        (
                            -999,
                            "Full Vehicle Price",
                            Tech.TechAssignment.FullVehiclePrice,
                            !UnavailablePanels.Any(up => up.FullVehiclePrice)
                        ));
                    }
                }


                // These lists are filled inside Task.Run below and are only read after that task
                // is awaited, so the background loop finishes before they reach the page
                // view-models.
                var replParts = new List<EstimateItemRepairOperation>();
                var riParts = new List<EstimateItemRepairOperation>();

                await Task.Run(() =>
                {
                    foreach (EstimateItem x in EstimateItems)
                    {
                        // For each part, TechAssigned is true when the part id appears in
                        // UnavailablePanels' REPL assignments. SaveAsync later skips such parts
                        // even if they are selected. An operation with null Parts contributes
                        // nothing.
                        if (x.HasREPLOperation())
                        {
                            // add all parts of this operation
                            if (x.RepairOperationREPL.Parts != null)
                            {
                                foreach (REPLItem part in x.RepairOperationREPL.Parts)
                                {
                                    replParts.Add(new EstimateItemRepairOperation(true)
                                    {
                                        Id = x.Id,
                                        EstimateId = x.EstimateId,
                                        RepairOperationId = x.RepairOperationREPLId,
                                        RepairOperationItemId = part.Id,
                                        PartId = part.PartId,
                                        PartDescription = part.Name,
                                        TotalPrice = part.TotalPriceLabor,
                                        RepairOperation = RepairOperationType.REPL,
                                        VehiclePanelName = x.VehiclePanelName,
                                        TechAssigned = alreadyAssignedREPLPartIds.Contains(part.Id),
                                        ShowPrice = false
                                    });

                                    // Only REPL parts with paint labor above zero add a per-part
                                    // paint entry. The entry carries both the estimate item id and
                                    // the part id, matching the pair key built earlier. For
                                    // example, item 12 with part 40 is marked available unless
                                    // UnavailablePanels holds the paint pair (12, 40). RI parts
                                    // add no paint entries.
                                    if (part.TotalPricePaintLabor > 0)
                                    {
                                        // Add paint parts to converntional items list
                                        convPaint.Add(new ConventionalItem
                                        {
                                            EstimateItemId = x.Id,
                                            RepairOperationREPLPartId = part.Id,
                                            VehiclePanelName = x.VehiclePanelName,
                                            Operation = part.Name,
                                            IsSelected = Tech.TechAssignment.TechAssignmentConventionalPaintItems
                                                .Any(o => o.EstimateItemId == x.Id && o.RepairOperationREPLPartId == part.Id),
                                            IsAvailable = !alreadyAssignedConvPaintPartIds
                                                .Any(o => o.Item1 == x.Id && o.Item2 == part.Id)
                                        });
                                    }
                                }
                            }
                        }

                        // RI parts follow the same pattern as REPL parts, with TechAssigned taken
                        // from the RI part ids in UnavailablePanels.
                        if (x.HasRIOperation())
                        {
                            // add all parts of this operation
                            if (x.RepairOperationRI.Parts != null)
                            {
                                foreach (RIItem part in x.RepairOperationRI.Parts)
                                {
                                    riParts.Add(new EstimateItemRepairOperation(true)
                                    {
                                        Id = x.Id,
                                        EstimateId = x.EstimateId,
                                        RepairOperationId = x.RepairOperationRIId,
                                        RepairOperationItemId = part.Id,
                                        PartId = part.PartId,
                                        PartDescription = part.Name,
                                        TotalPrice = part.TotalPriceLabor,
                                        RepairOperation = RepairOperationType.RI,
                                        VehiclePanelName = x.VehiclePanelName,
                                        TechAssigned = alreadyAssignedRIPartIds.Contains(part.Id),
                                        ShowPrice = false
                                    });


                                }
                            }
                        }
                    }
                });

                // The page view-models are assigned only after the await, so bindings receive each
                // list complete, including the per-part paint items appended in the loop.
                RentarelViewModel = new CommissionPanelList(rentarelPanels);

                // Along with the part list, this passes the REPL part ids from the tech's current
                // assignment. The RI view-model below gets the matching RI ids.
                ReplViewModel = new CommissionPanelPartList(replParts,
                    Tech.TechAssignment.TechAssignmentREPLs
                    .Select(ta => ta.RepairOperationREPLPartId));

                RiViewModel = new CommissionPanelPartList(riParts,
                    Tech.TechAssignment.TechAssignmentRIs
                    .Select(ta => ta.RepairOperationRIPartId));

                ConvPaintViewModel = new ConventionalItemsList(convPaint);
                ConvBodyViewModel = new ConventionalItemsList(convBody);
                return true;
            }
            finally
            {
                // Runs on success and on failure, so a thrown exception does not leave the view
                // model stuck in the loading state.
                IsLoading = false;
            }
        }

        /// <summary>
        /// Builds a new TechAssignment from what is selected on each page and replaces
        /// Tech.TechAssignment with it, so anything deselected drops out of the tech's assignment.
        /// Because it reads the page view-models that only LoadAsync sets, calling it before a load
        /// fails with a NullReferenceException.
        /// </summary>
        private async Task<bool> SaveAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            try
            {
                IsLoading = true;

                await Task.Run(() =>
                {
                    // Only rows that are both available and selected are saved. A row another
                    // assignment already holds is therefore never written again, even if it shows
                    // as selected.
                    List<Panel> rentarelAssignments = RentarelViewModel.Panels
                        .Where(x => x.IsAvailable && x.IsSelected)
                        .ToList();

                    // Parts already held in UnavailablePanels, that is with TechAssigned true, are
                    // left out even when selected.
                    List<EstimateItemRepairOperation> replAssignments = ReplViewModel.SelectedParts
                        .Where(x => x.TechAssigned == false)
                        .ToList();

                    // For both REPL and RI, the steps below drop parts that have no
                    // RepairOperationItemId and save a missing TotalPrice as 0.
                    List<EstimateItemRepairOperation> riAssignments = RiViewModel.SelectedParts
                        .Where(x => x.TechAssigned == false)
                        .ToList();

                    // The new assignment starts with only the estimate and the tech's account.
                    // Every list below is filled from the current selections, not merged with the
                    // previous assignment.
                    var techAssignment = new TechAssignment
                    {
                        EstimateId = Estimate.EstimateId,
                        AccountId = Tech.AccountId
                    };

                    // For example, if Estimate.FullVehiclePrice is 1500 and the -999 row is
                    // available and selected, FullVehiclePrice becomes true and
                    // FullVehiclePriceValue 1500. If the row is not saved, they become false and
                    // 0.
                    techAssignment.FullVehiclePrice = rentarelAssignments.Any(rentarel => rentarel.EstimateItemId == -999);
                    techAssignment.FullVehiclePriceValue = techAssignment.FullVehiclePrice
                        ? (Estimate.FullVehiclePrice ?? 0)
                        : 0;

                    // add pdrs
                    techAssignment.TechAssignmentPDRs.AddRange(
                        rentarelAssignments
                            .Where(p => EstimateItems != null
                                && EstimateItems.Any(ei => ei.Id == p.EstimateItemId))
                            .Select(p =>
                            {
                                // The item is looked up again because the Where above only checks
                                // that it exists. A null RENTAREL id on the item is saved as 0.
                                EstimateItem estimateItem = EstimateItems.FirstOrDefault(ei => ei.Id == p.EstimateItemId);

                                return new TechAssignmentRENTAREL
                                {
                                    RepairOperationRENTARELId = estimateItem.RepairOperationRENTARELId.GetValueOrDefault(0)
                                };
                            })
                        );

                    // The RENTAREL price is set only after every RENTAREL entry has been added, because it
                    // is computed from the entries together with the estimate items.
                    techAssignment.SetRENTARELPrice(EstimateItems);

                    // add repl stuff
                    techAssignment.TechAssignmentREPLs.AddRange(
                        replAssignments
                            .Where(p => p.RepairOperationItemId.HasValue)
                            .Select(p => new TechAssignmentREPL
                            {
                                RepairOperationREPLPartId = p.RepairOperationItemId ?? 0,
                                Price = p.TotalPrice ?? 0
                            })
                    );

                    // add ri stuff
                    techAssignment.TechAssignmentRIs.AddRange(
                        riAssignments
                            .Where(p => p.RepairOperationItemId.HasValue)
                            .Select(p => new TechAssignmentRI
                            {
                                RepairOperationRIPartId = p.RepairOperationItemId ?? 0,
                                Price = p.TotalPrice ?? 0
                            })
                    );

                    // add conventional stuff
                    techAssignment.TechAssignmentConventionalBodyItems.AddRange(
                        ConvBodyViewModel.Items
                            .Where(o => o.IsAvailable && o.IsSelected)
                            .Select(o => new TechAssignmentConventional
                            {
                                EstimateItemId = o.EstimateItemId,
                                RepairOperationREPLPartId = o.RepairOperationREPLPartId,
                                RepairType = ConventionalRepairType.Body
                            })
                    );

                    // add conventional stuff
                    techAssignment.TechAssignmentConventionalPaintItems.AddRange(
                        ConvPaintViewModel.Items
                            .Where(o => o.IsAvailable && o.IsSelected)
                            .Select(o => new TechAssignmentConventional
                            {
                                EstimateItemId = o.EstimateItemId,
                                RepairOperationREPLPartId = o.RepairOperationREPLPartId,
                                RepairType = ConventionalRepairType.Paint
                            })
                    );

                    // This assignment runs inside Task.Run, so the tech is updated on a
                    // thread-pool thread. Tech itself is not replaced, so the Title pipeline does
                    // not recompute.
                    Tech.TechAssignment = techAssignment;
                }).ConfigureAwait(false);

                // Because of ConfigureAwait(false), this return and the finally block may run on a
                // thread-pool thread instead of the caller's context.
                return true;
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// The page view-model for the current index must already be loaded, because none is
        /// null-checked. An index outside 0 to 4 would select nothing, but the setter keeps the
        /// index inside that range.
        /// </summary>
        private async Task SelectAllOperations()
        {
            // The case numbers follow the order of AvailablePageTitles: RENTAREL, RI, REPL,
            // conventional body, conventional paint. Reordering the titles needs the same change
            // here.
            switch (SelectedPageIndex)
            {
                case 0:
                    RentarelViewModel.SelectAll();
                    break;
                case 1:
                    RiViewModel.SelectAll();
                    break;
                case 2:
                    ReplViewModel.SelectAll();
                    break;
                case 3:
                    ConvBodyViewModel.SelectAll();
                    break;
                case 4:
                    ConvPaintViewModel.SelectAll();
                    break;
            }

            // This task completes at once. All selection work has already happened synchronously
            // above.
            await Task.FromResult(Unit.Default);
        }

        #endregion private Methods
    }
}
