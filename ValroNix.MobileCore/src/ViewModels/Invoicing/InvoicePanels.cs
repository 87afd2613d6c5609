/*
 * Lets the user choose which billable repair lines of an estimate go onto an invoice, then asks
 * the repository for an invoice preview built from that choice. LoadCommand fetches the estimate's
 * panels and splits each one into per-operation lines in AllEstimateItems. Three derived lists sit
 * on top of it: a filter driven by RentarelOnly and ShowConv, a wrapper that makes each line
 * selectable and starts it selected, and the lines still selected. NavigateNextCommand groups the
 * selected lines back by panel, requests the preview, and stores the result in Invoice,
 * InvoiceModel and HasSite.
 */
using EightBot.BigBang.ViewModel;
using ModernHttpClient;
using ValroNix.MobileCore.Maps.ModelToViewModel;
using ValroNix.MobileCore.Maps.ModelToViewModel.Accounting;
using ValroNix.MobileCore.Maps.ViewModelToModel;
using ValroNix.MobileCore.Services;
using ValroNix.MobileCore.ViewModels.Estimates;
using Plugin.Settings.Abstractions;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using ValroNix.Models;
using ValroNix.Models.Enums;
using ValroNix.MobileCore.Enums;
using ValroNix.MobileCore.ViewModels.Vehicles;
using ValroNix.MobileCore.ViewModels.RepairOperation;

namespace ValroNix.MobileCore.ViewModels.Invoicing
{
    /// <summary>
    /// Properties set through RaiseAndSetIfChanged notify bindings when they change; HasSite is a
    /// plain auto-property, so setting it raises no change notice.
    /// </summary>
    public class InvoicePanels : ViewModelBase<InvoicePanels>
    {
        private IEnumerable<EstimateItemRepairOperation> _availableEstimateItems;

        // To manage binding
        private int? _estimateId;
        /// <summary>
        /// Null means there is no estimate. In that case LoadAsync loads nothing and still returns
        /// true, and Next asks for a preview of estimate 0 when nothing is selected.
        /// </summary>
        public int? EstimateId
        {
            get { return _estimateId; }
            set { this.RaiseAndSetIfChanged(ref _estimateId, value); }
        }

        private Invoice _invoice;
        /// <summary>
        /// Starts as the empty Invoice made in Initialize. The constructor fills in its estimate
        /// id, total and discount, and Next replaces it with the mapped preview.
        /// </summary>
        public Invoice Invoice
        {
            get { return _invoice; }
            set { this.RaiseAndSetIfChanged(ref _invoice, value); }
        }

        public bool HasSite { get; set; }

        /// <summary>
        /// Source list of every operation line. The derived lists below rebuild from it, so
        /// LoadAsync fills it inside a suppression block to send one reset instead of one event per
        /// line.
        /// </summary>
        public ReactiveList<EstimateItemRepairOperation> AllEstimateItems { get; private set; }
        public IReactiveDerivedList<EstimateItemRepairOperation> FilteredEstimateItems { get; private set; }
        /// <summary>
        /// A reset of the filtered list projects its items again. Changing either flag therefore
        /// creates new wrappers, all selected, and earlier unticks are lost.
        /// </summary>
        public IReactiveDerivedList<SelectableEstimateItemRepairOperation> SelectableEstimateItems { get; private set; }
        /// <summary>
        /// Holds the underlying lines whose wrapper is still ticked, in filter order. Next reads
        /// only this list.
        /// </summary>
        public IReactiveDerivedList<EstimateItemRepairOperation> SelectedEstimateItems { get; private set; }

        private InvoiceModel _invoiceModel;
        public InvoiceModel InvoiceModel
        {
            get { return _invoiceModel; }
            set { this.RaiseAndSetIfChanged(ref _invoiceModel, value); }
        }

        // To manage binding
        private int _panelCount;
        /// <summary>
        /// Mirrors the count of SelectableEstimateItems, which means the filtered lines whether
        /// ticked or not. It is written on the main thread by the subscription in
        /// RegisterObservables.
        /// </summary>
        public int PanelCount
        {
            get { return _panelCount; }
            set { this.RaiseAndSetIfChanged(ref _panelCount, value); }
        }

        private bool _rentarelOnly;
        public bool RentarelOnly
        {
            get { return _rentarelOnly; }
            set { this.RaiseAndSetIfChanged(ref _rentarelOnly, value); }
        }

        private bool _showConv;
        /// <summary>
        /// LoadAsync resets this to false on every load, so CONV lines start hidden unless
        /// RentarelOnly is on.
        /// </summary>
        public bool ShowConv
        {
            get { return _showConv; }
            set { this.RaiseAndSetIfChanged(ref _showConv, value); }
        }

        public override string Title { get { return "Select Panels"; } }
        /// <summary>
        /// No validation rules are supplied for this screen.
        /// </summary>
        public override FluentValidation.AbstractValidator<InvoicePanels> Validator
        {
            get { return null; }
        }

        #region Commands

        /// <summary>
        /// Yields LoadAsync's result: false when the repository returns null items, otherwise true.
        /// </summary>
        public ReactiveCommand<bool> LoadCommand { get; private set; }
        public ReactiveCommand<Unit> NavigateBackCommand { get; private set; }
        public ReactiveCommand<Unit> NavigateNextCommand { get; private set; }

        #endregion

        #region Constructors and Initialization

        /// <summary>
        /// Writes into Invoice, so Invoice must already exist when this body runs; Initialize is
        /// where this class creates it. The field is set directly there, so creating it raises no
        /// change notice.
        /// </summary>
        public InvoicePanels(int? estimateId, double? totalPrice, double? discount)
        {
            EstimateId = estimateId;

            Invoice.EstimateId = estimateId;
            Invoice.TotalPrice = totalPrice;
            Invoice.Discount = discount;
        }

        /// <summary>
        /// Sets the backing field rather than the Invoice property. AllEstimateItems must exist
        /// before RegisterObservables builds derived lists on it.
        /// </summary>
        protected override void Initialize()
        {
            // Initialize Object
            _invoice = new Invoice();
            AllEstimateItems = new ReactiveList<EstimateItemRepairOperation>();
        }

        protected override void RegisterObservables()
        {
            // Wraps LoadAsync with its default token, so this command passes no cancellation token
            // of its own.
            LoadCommand = ReactiveCommand.CreateAsyncTask<bool>(async _ => await LoadAsync());

            // Keeps every line when RentarelOnly is off and ShowConv is on. Keeps only RENTAREL lines when
            // RentarelOnly is on, whatever ShowConv says. Keeps everything except CONV lines when both
            // are off. The filter is re-run whenever either flag changes.
            FilteredEstimateItems = AllEstimateItems.CreateDerivedCollection(
                x => x,
                x => (!RentarelOnly && ShowConv) || (RentarelOnly && x.RepairOperation == RepairOperationType.RENTAREL) ||
                (!RentarelOnly && !ShowConv && x.RepairOperation != RepairOperationType.CONV),
                signalReset: this.WhenAnyValue(vm => vm.RentarelOnly, vm => vm.ShowConv));

            // Every wrapper is created with IsSelected true, so all filtered lines start selected.
            SelectableEstimateItems = FilteredEstimateItems.CreateDerivedCollection(x =>
                new SelectableEstimateItemRepairOperation { EstimateItemRo = x, IsSelected = true });

            // IsSelected changes inside a wrapper do not change the list itself. Resetting on
            // ItemChanged makes the Selected list run its filter again after each tick or untick.
            SelectedEstimateItems = SelectableEstimateItems
                .CreateDerivedCollection(
                    x => x.EstimateItemRo,
                    x => x.IsSelected,
                    signalReset: this.WhenAnyObservable(vm => vm.SelectableEstimateItems.ItemChanged)
                );

            // ItemChanged only fires with change tracking on. Without this line, toggling
            // IsSelected would never reach SelectedEstimateItems.
            SelectableEstimateItems.ChangeTrackingEnabled = true;

            // Completes at once with Unit and changes no state in this class.
            NavigateBackCommand = ReactiveCommand.CreateAsyncTask(_ => Task.FromResult(Unit.Default));
            // The command's result is only Unit; what Next produced is read from Invoice,
            // InvoiceModel and HasSite.
            NavigateNextCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                await Next();

                return await Task.FromResult(Unit.Default);
            });

            // WhenAnyObservable follows the current SelectableEstimateItems instance, and
            // ObserveOn sends the count back to the main thread for binding.
            this.WhenAnyObservable(vm => vm.SelectableEstimateItems.CountChanged)
                  .ObserveOn(RxApp.MainThreadScheduler)
                  .Subscribe(count => PanelCount = count);
        }

        #endregion

        #region Load data tasks

        protected async Task<bool> LoadAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            try
            {
                // Hides CONV lines again before each load, whatever the user chose before.
                ShowConv = false;
                IsLoading = true;

                // A null EstimateId skips loading, and AllEstimateItems is left as it was.
                if (EstimateId != null)
                {
                    // Disposing the suppression block raises one reset for the whole rebuild. That
                    // happens even on the early return, so the cleared list is still announced.
                    using (AllEstimateItems.SuppressChangeNotifications())
                    {
                        AllEstimateItems.Clear();
                        IEnumerable<EstimateItem> _estimateItems = await ValroNixRepository.Current.LoadEstimateItemsAsync((int)EstimateId, cancellationToken);

                        // Returning here leaves AllEstimateItems empty, because it was cleared
                        // above.
                        if (_estimateItems == null)
                            return false;

                        // Runs inside the suppression block, so the lines added on the worker
                        // thread are announced only when the block ends.
                        await TransformPanelsIntoPanelOperations(_estimateItems);
                    }
                }

                return true;
            }
            finally
            {
                // Runs on every exit path, including the early false return and any exception from
                // the repository.
                IsLoading = false;
            }
        }

        /// <summary>
        /// Splits each estimate panel into one line per billable operation. The order is RENTAREL, body,
        /// paint, RI parts, REPL parts (each with its own paint line), then sublet. An operation is
        /// added only when its total is above zero. Every line keeps the panel's Id, so Next can
        /// group the lines back by panel. For example, a panel with RENTAREL 120 plus add-on 30, and
        /// body labor 80, gives a RENTAREL line of 150 and a CONV Body line of 80.
        /// </summary>
        protected async Task TransformPanelsIntoPanelOperations(IEnumerable<EstimateItem> estimateItems)
        {
            // Moves the loop to a worker task. Inside it, each panel's RI and REPL item requests
            // are awaited one after another, in panel order.
            await Task.Run(async () =>
            {
                foreach (EstimateItem x in estimateItems)
                {
                    // add panel rentarel repair operation
                    if (x.RepairOperationRENTARELId != null && (x.RepairOperationRENTARELTotalPrice != null && x.RepairOperationRENTARELTotalPrice > 0))
                        this.AllEstimateItems.Add(new EstimateItemRepairOperation(true)
                        {
                            Id = x.Id,
                            EstimateId = x.EstimateId,
                            RepairOperationId = x.RepairOperationRENTARELId,
                            RepairOperation = RepairOperationType.RENTAREL,
                            VehiclePanelName = x.VehiclePanelName,
                            TotalPrice = (x.RepairOperationRENTARELTotalPrice ?? 0) + (x.RepairOperationAddTotalPrice ?? 0),
                        });

                    // conv - body
                    if ((x.TotalPriceRepairBodyLabor != null && x.TotalPriceRepairBodyLabor > 0))
                        this.AllEstimateItems.Add(new EstimateItemRepairOperation(true)
                        {
                            Id = x.Id,
                            EstimateId = x.EstimateId,
                            RepairOperation = RepairOperationType.CONV,
                            VehiclePanelName = x.VehiclePanelName,
                            TotalPrice = x.TotalPriceRepairBodyLabor ?? 0,
                            ConventionalRepair = ConventionalRepairType.Body
                        });

                    // conv - paint
                    if ((x.TotalPriceRepairPaintLabor != null && x.TotalPriceRepairPaintLabor > 0))
                        this.AllEstimateItems.Add(new EstimateItemRepairOperation(true)
                        {
                            Id = x.Id,
                            EstimateId = x.EstimateId,
                            RepairOperation = RepairOperationType.CONV,
                            VehiclePanelName = x.VehiclePanelName,
                            TotalPrice = x.TotalPriceRepairPaintLabor ?? 0,
                            ConventionalRepair = ConventionalRepairType.Paint
                        });

                    // add panel ri repair operation
                    if (x.RepairOperationRIId != null && (x.RepairOperationRITotalPrice != null && x.RepairOperationRITotalPrice > 0))
                    {
                        // get the items for the ri repair operation
                        IEnumerable<RIItem> riItems = await ValroNixRepository.Current.LoadRIItemsAsync(x.EstimateId, x.Id, x.RepairOperationRIId.Value, CancellationToken);

                        // resolve repair operations list
                        foreach (var item in riItems.ToList())
                            this.AllEstimateItems.Add(new EstimateItemRepairOperation(true)
                            {
                                Id = x.Id,
                                EstimateId = x.EstimateId,
                                RepairOperationId = x.RepairOperationRIId,
                                RepairOperationItemId = item.Id,
                                PartId = item.PartId,
                                PartDescription = item.Name,
                                TotalPrice = item.TotalPrice,
                                RepairOperation = RepairOperationType.RI,
                                VehiclePanelName = x.VehiclePanelName
                            });
                    }

                    // add panel repl repair operation
                    if (x.RepairOperationREPLId != null && (x.RepairOperationREPLTotalPrice != null && x.RepairOperationREPLTotalPrice > 0))
                    {
                        // get items
                        IEnumerable<REPLItem> items = await ValroNixRepository.Current.LoadREPLItemsAsync(x.EstimateId, x.Id, x.RepairOperationREPLId.Value, CancellationToken);

                        // Each REPL item gives a part line. When the item has paint labor above
                        // zero it gives a second CONV Paint line with the same
                        // RepairOperationItemId, and ConvToModel later sends that line to
                        // REPLConventionalPaintPartIds.
                        foreach (var item in items)
                        {
                            // part
                            this.AllEstimateItems.Add(new EstimateItemRepairOperation(true)
                            {
                                Id = x.Id,
                                EstimateId = x.EstimateId,
                                RepairOperationId = x.RepairOperationREPLId,
                                RepairOperationItemId = item.Id,
                                PartId = item.PartId,
                                PartDescription = item.Name,
                                TotalPrice = item.TotalPrice,
                                RepairOperation = RepairOperationType.REPL,
                                VehiclePanelName = x.VehiclePanelName
                            });

                            // paint labor ?
                            if (item.TotalPricePaintLabor != null && item.TotalPricePaintLabor > 0)
                                this.AllEstimateItems.Add(new EstimateItemRepairOperation(true)
                                {
                                    Id = x.Id,
                                    EstimateId = x.EstimateId,
                                    RepairOperationId = x.RepairOperationREPLId,
                                    RepairOperationItemId = item.Id,
                                    PartId = item.PartId,
                                    PartDescription = item.Name,
                                    TotalPrice = item.TotalPricePaintLabor,
                                    RepairOperation = RepairOperationType.CONV,
                                    VehiclePanelName = x.VehiclePanelName,
                                    ConventionalRepair = ConventionalRepairType.Paint
                                });
                        }
                    }

                    // add panel subl repair operation
                    if (x.RepairOperationSUBLId != null && (x.RepairOperationSUBLTotalPrice != null && x.RepairOperationSUBLTotalPrice > 0))
                        this.AllEstimateItems.Add(new EstimateItemRepairOperation(true)
                        {
                            Id = x.Id,
                            EstimateId = x.EstimateId,
                            RepairOperationId = x.RepairOperationSUBLId,
                            TotalPrice = x.RepairOperationSUBLTotalPrice,
                            RepairOperation = RepairOperationType.SUBL,
                            VehiclePanelName = x.VehiclePanelName
                        });
                }

                // Copies the lines into a new list after all panels are processed.
                _availableEstimateItems = new List<EstimateItemRepairOperation>(AllEstimateItems);
            });
        }

        #endregion

        #region Navigation tasks

        /// <summary>
        /// Groups the selected lines by panel Id into one request model per panel. The first line
        /// for a panel creates the model and later lines fill in its other operations. For example,
        /// selected lines RENTAREL, REPL part 7 and REPL part 9 on panel 5 give one entry: RENTAREL id, REPL
        /// id, and REPL item ids [7, 9].
        /// </summary>
        protected async Task Next()
        {
            // group repair operation panel by estimate item
            Dictionary<int, SelectedRepairOperationsModel> requestItems = new Dictionary<int, SelectedRepairOperationsModel>();

            // Reads the derived Selected list as it stands, so only lines that pass the filter and
            // are still ticked are sent.
            foreach (var item in SelectedEstimateItems)
            {
                // The panel Id is shared by every line made from one panel, so it is the grouping
                // key.
                if (requestItems.ContainsKey(item.Id))
                {
                    // Only the fields that belong to the line's operation are written; later lines
                    // for the same panel fill in the rest.
                    switch (item.RepairOperation)
                    {
                        case RepairOperationType.RENTAREL:
                            requestItems[item.Id].RepairOperationRENTARELId = item.RepairOperationId;
                            break;
                        case RepairOperationType.REPL:
                            // Every REPL line of a panel carries the same RepairOperationId, so
                            // writing it again is harmless; only the item id list grows.
                            requestItems[item.Id].RepairOperationREPLId = item.RepairOperationId;
                            if (requestItems[item.Id].RepairOperationREPLItemIds == null)
                                requestItems[item.Id].RepairOperationREPLItemIds = new List<int?> { item.RepairOperationItemId };
                            else
                                requestItems[item.Id].RepairOperationREPLItemIds.Add(item.RepairOperationItemId);
                            break;
                        case RepairOperationType.RI:
                            // Same pattern as REPL: one RI id per panel and one item id per
                            // selected RI line.
                            requestItems[item.Id].RepairOperationRIId = item.RepairOperationId;
                            if (requestItems[item.Id].RepairOperationRIItemIds == null)
                                requestItems[item.Id].RepairOperationRIItemIds = new List<int?> { item.RepairOperationItemId };
                            else
                                requestItems[item.Id].RepairOperationRIItemIds.Add(item.RepairOperationItemId);
                            break;
                        case RepairOperationType.SUBL:
                            requestItems[item.Id].RepairOperationSUBLId = item.RepairOperationId;
                            break;
                        // CONV lines can be panel body or paint labor, or paint labor on a REPL
                        // part; ConvToModel tells them apart.
                        case RepairOperationType.CONV:
                            ConvToModel(item, requestItems[item.Id]);
                            break;
                        // Operation types not listed here add nothing to an existing group.
                        default:
                            break;
                    }
                }
                else
                {
                    // create
                    var modelGroup = new SelectedRepairOperationsModel
                    {
                        RepairOperationRENTARELId = (item.RepairOperation != RepairOperationType.RENTAREL) ? null : item.RepairOperationId,
                        RepairOperationRIId = (item.RepairOperation == RepairOperationType.RI) ? item.RepairOperationId : null,
                        RepairOperationRIItemIds = (item.RepairOperation == RepairOperationType.RI) ? new List<int?> { item.RepairOperationItemId } : null,
                        RepairOperationREPLId = (item.RepairOperation == RepairOperationType.REPL) ? item.RepairOperationId : null,
                        RepairOperationREPLItemIds = (item.RepairOperation == RepairOperationType.REPL) ? new List<int?> { item.RepairOperationItemId } : null,
                        RepairOperationSUBLId = (item.RepairOperation != RepairOperationType.SUBL) ? null : item.RepairOperationId,
                    };

                    if (item.RepairOperation == RepairOperationType.CONV)
                        ConvToModel(item, modelGroup);

                    requestItems.Add(item.Id, modelGroup);
                }
            }

            // generate invoice preview from estimate repair operations
            InvoiceModel invoicePreviewModel = requestItems.Any()
                ? await ValroNixRepository.Current.PreviewInvoiceFromEstimateItems(requestItems, CancellationToken)
                : await ValroNixRepository.Current.PreviewInvoiceFromEstimate(this.EstimateId ?? 0);

            // Maps the repository's preview model to the Invoice type used by this view model.
            var invoicePreview = new InvoiceModelToInvoice().Map(invoicePreviewModel);

            // find out if site is required
            bool hasSite = false;

            // Without an estimate id no lookup is made and hasSite stays false.
            if (this.EstimateId != null)
            {
                // Passes reload false to the summary lookup.
                var result = await ValroNixRepository.Current.GetEstimateSummaryInformationAsync((int)this.EstimateId, this.CancellationToken, reload: false);

                // The invoice needs a site when the estimate summary has a SiteId.
                hasSite = result.SiteId != null;
            }

            // With a null preview, Invoice, InvoiceModel and HasSite keep their earlier values.
            if (invoicePreviewModel != null)
            {
                this.Invoice = invoicePreview;
                this.InvoiceModel = invoicePreviewModel;
                this.HasSite = hasSite;
            }
        }

        /// <summary>
        /// Sets the CONV flags on a panel's request model. For example, a Body line sets
        /// IncludeEstimateItemConventionalBody. A Paint line with item id 7 adds 7 to
        /// REPLConventionalPaintPartIds. A Paint line with no item id sets
        /// IncludeEstimateItemConventionalPaint.
        /// </summary>
        private static void ConvToModel(EstimateItemRepairOperation estimateItem, SelectedRepairOperationsModel repairModel)
        {
            if (estimateItem.ConventionalRepair == ConventionalRepairType.Body)
            {
                repairModel.IncludeEstimateItemConventionalBody = true;
            }
            else if (estimateItem.ConventionalRepair == ConventionalRepairType.Paint)
            {
                // Only the REPL paint lines built in TransformPanelsIntoPanelOperations carry an
                // item id; panel paint labor lines have none.
                if (estimateItem.RepairOperationItemId != null)
                {
                    if (repairModel.REPLConventionalPaintPartIds == null)
                        repairModel.REPLConventionalPaintPartIds = new List<int?>();

                    repairModel.REPLConventionalPaintPartIds.Add(estimateItem.RepairOperationItemId);
                    // Stops here so that part paint does not also switch on the panel-level paint
                    // flag below.
                    return;
                }
            }

            // Reached for paint lines with no item id, so it marks paint labor for the whole
            // panel.
            if (estimateItem.ConventionalRepair == ConventionalRepairType.Paint)
                repairModel.IncludeEstimateItemConventionalPaint = true;
        }

        #endregion
    }
}
