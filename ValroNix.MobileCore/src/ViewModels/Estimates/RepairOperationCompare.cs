/*
 * Loads the pricing inputs for one estimate item and turns them into a text note comparing the
 * RENTAREL price with replacing the panel, with and without blending. InitializeCommand fills the
 * part-type choices from the ComparePartType enum. It then loads the estimate summary, the item
 * and the user account from ValroNixRepository, and finds the RENTAREL compare entry for
 * VehiclePanelId when none was passed in. CompareNote is rebuilt from those loaded values each
 * time PanelName, PartType or PartPrice changes. SaveCommand stores that note against the estimate
 * item, so InitializeCommand has to finish before a user change can produce any note to save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Disposables;
using System.Threading;

using ReactiveUI;
using Splat;
using Newtonsoft.Json;
using Plugin.Settings;
using FluentValidation;

using EightBot.BigBang.ViewModel;
using ModernHttpClient;

using ValroNix.MobileCore.Enums;
using ValroNix.MobileCore.Extensions;
using ValroNix.Models;
using ValroNix.API.Client;
using ValroNix.MobileCore.ViewModels.Estimates;
using EightBot.BigBang.Extensions;

namespace ValroNix.MobileCore.ViewModels.Estimates
{
    /// <summary>
    /// Screen model that loads an estimate item's pricing inputs and builds a text note comparing
    /// the RENTAREL price with replacing the panel, with and without blending.
    /// </summary>
    public class RepairOperationCompare : ViewModelBase<RepairOperationCompare>
    {
        #region Fields
        /// <summary>
        /// Backs Title and follows PanelName; Title shows "Compare" only while this value is null,
        /// so an empty PanelName gives an empty title.
        /// </summary>
        protected ObservableAsPropertyHelper<string> _title;

        string _panelName;
        double? _partPrice;
        string _partPriceField;
        RepairOperationComparePartType _partType;
        string _description;
        bool _internal;
        /// <summary>
        /// Assigned in RegisterObservables, so CompareNote can only be read after that method has
        /// run.
        /// </summary>
        ObservableAsPropertyHelper<string> _compareNote;
        int _estimateId;
        int _estimateItemId;
        int _vehiclePanelId;
        EstimateSummaryModel _estimate;
        ValroNix.MobileCore.ViewModels.Vehicles.EstimateItem _estimateItem;
        RENTARELCompareModel _rentarelCompareModel;
        Account _account;
        
        #endregion

        #region Constructors
        /// <summary>
        /// rentarelCompareModel is optional; when null, InitializeCommand looks it up by vehiclePanelId.
        /// </summary>
        public RepairOperationCompare(int estimateId, int estimateItemId, int vehiclePanelId, string panelName, RENTARELCompareModel rentarelCompareModel = null)
        {
            // These go through the raising setters, so the PanelName value is what the title and
            // note pipelines see when they subscribe.
            EstimateId = estimateId;
            EstimateItemId = estimateItemId;
            VehiclePanelId = vehiclePanelId;
            PanelName = panelName;
            RentarelCompareModel = rentarelCompareModel;
        }

        protected override void Initialize()
        {
            base.Initialize();
            
            // Saved notes are marked internal unless the view clears this flag.
            Internal = true;
            PartTypesForDisplay = new ReactiveList<RepairOperationComparePartType>();
        }
        #endregion

        #region Properties

        /// <summary>
        /// The helper starts at string.Empty, not null, so the fallback text does not appear for
        /// that start value.
        /// </summary>
        public override string Title { get { return _title.Value ?? "Compare"; } }

        public override AbstractValidator<RepairOperationCompare> Validator
        {
            // This screen supplies no validator of its own.
            get { return null; }
        }
        
        public string PanelName
        {
            get { return _panelName; }
            set { this.RaiseAndSetIfChanged(ref _panelName, value); }
        }

        public double? PartPrice
        {
            get { return _partPrice; }
            set { this.RaiseAndSetIfChanged(ref _partPrice, value); }
        }

        public string PartPriceField
        {
            get { return _partPriceField; }
            set 
            {
                // PartPrice is set before the field text, so the note recompute triggered by the
                // price change runs while PartPriceField still holds the old text. Setting
                // PartPrice directly does not update this field.
                PartPrice = value.ParseNullable<double>(double.TryParse);
                this.RaiseAndSetIfChanged(ref _partPriceField, value);
            }
        }

        public RepairOperationComparePartType PartType
        {
            get { return _partType; }
            set { this.RaiseAndSetIfChanged(ref _partType, value); }
        }
        
        public string Description
        {
            get { return _description; }
            set { this.RaiseAndSetIfChanged(ref _description, value); }
        }
        
        public bool Internal
        {
            get { return _internal; }
            set { this.RaiseAndSetIfChanged(ref _internal, value); }
        }

        public string CompareNote
        {
            get { return _compareNote.Value; }
        }

        /// <summary>
        /// Created empty in Initialize and filled by InitializeCommand with one entry per
        /// ComparePartType member.
        /// </summary>
        public ReactiveList<RepairOperationComparePartType> PartTypesForDisplay { get; private set; }
        
        public int EstimateId
        {
            get { return _estimateId; }
            set { this.RaiseAndSetIfChanged(ref _estimateId, value); }
        }

        public int EstimateItemId
        {
            get { return _estimateItemId; }
            set { this.RaiseAndSetIfChanged(ref _estimateItemId, value); }
        }

        public int VehiclePanelId
        {
            get { return _vehiclePanelId; }
            set { this.RaiseAndSetIfChanged(ref _vehiclePanelId, value); }
        }

        public EstimateSummaryModel Estimate
        {
            get { return _estimate; }
            set { this.RaiseAndSetIfChanged(ref _estimate, value); }
        }

        public ValroNix.MobileCore.ViewModels.Vehicles.EstimateItem EstimateItem
        {
            get { return _estimateItem; }
            set { this.RaiseAndSetIfChanged(ref _estimateItem, value); }
        }

        public Account Account
        {
            get { return _account; }
            set { this.RaiseAndSetIfChanged(ref _account, value); }
        }

        public RENTARELCompareModel RentarelCompareModel
        {
            get { return _rentarelCompareModel; }
            set { this.RaiseAndSetIfChanged(ref _rentarelCompareModel, value); }
        }
        #endregion

        #region Commands
        /// <summary>
        /// Must run before CompareNote can return text, because the note needs Estimate and
        /// RentarelCompareModel to be loaded.
        /// </summary>
        public ReactiveCommand<Unit> InitializeCommand { get; private set; }
        /// <summary>
        /// Yields false only when the repository returns no saved note; a skipped save still yields
        /// true.
        /// </summary>
        public ReactiveCommand<bool> SaveCommand { get; private set; }
        #endregion

        #region Methods

        protected override void RegisterObservables()
        {
            InitializeCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                try
                {
                    IsLoading = true;

                    // Clearing and refilling happens under suppression, so the bound view sees one
                    // collection reset instead of a change per item.
                    using (PartTypesForDisplay.SuppressChangeNotifications())
                    {
                        var partTypeList = new List<RepairOperationComparePartType>();

                        foreach (var type in Enum.GetValues(typeof(Enums.ComparePartType)))
                        {
                            // Each entry carries only the enum member's name, which the note
                            // prints as PART TYPE.
                            partTypeList.Add(new RepairOperationComparePartType { Name = ((Enums.ComparePartType)type).ToString("g") });
                        }

                        // Clearing first keeps a second run of the command from listing the part
                        // types twice.
                        PartTypesForDisplay.Clear();
                        PartTypesForDisplay.AddRange(partTypeList);
                    }
 
                    // The three loads run one after another with the shared CancellationToken. If
                    // one throws, the loads after it are skipped and the finally block still
                    // clears IsLoading.
                    Estimate = await ValroNixRepository.Current.GetEstimateSummaryInformationAsync(EstimateId, CancellationToken);
                    EstimateItem = await ValroNixRepository.Current.LoadEstimateItemAsync(EstimateItemId, CancellationToken);
                    Account = await ValroNixRepository.Current.GetUserAccountAsync(CancellationToken);

                    // The lookup only runs when no compare model was passed to the constructor or
                    // found by an earlier run.
                    if (RentarelCompareModel == null)
                    {
                        var items = (await ValroNixRepository.Current.GetRENTARELCompares(CancellationToken)).ToList();

                        if (items != null)
                        {
                            // The first entry with a matching VehiclePanelId wins. With no match
                            // the model stays null and the note stays empty.
                            RentarelCompareModel = items.FirstOrDefault(cm => cm.VehiclePanelId == VehiclePanelId);
                        }
                    }

                    if (RentarelCompareModel != null)
                    {
                        // Description is only filled when a compare model exists, and a null Notes
                        // value becomes an empty string.
                        Description = RentarelCompareModel.Notes ?? String.Empty;
                    }
                }
                finally
                {
                    // Cleared in finally, so a failed load does not leave the screen stuck in its
                    // loading state.
                    IsLoading = false;
                }
            });

            SaveCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                // An empty note or a non-positive item id skips the save but still returns true.
                // For example, EstimateItemId 0 saves nothing and reports success.
                if (!String.IsNullOrEmpty(CompareNote) && EstimateItemId > 0)
                {
                    // The note is saved under the estimate but linked to the item through
                    // EntityId. It carries the Internal flag as it stands at save time.
                    var note = new Note { NoteType = NoteType.RENTARELCompare, EntityId = EstimateItemId, Internal = Internal, Value = CompareNote };
                    var resultnote = await ValroNixRepository.Current.SaveNoteAsync(EstimateId, note, CancellationToken);

                    if (resultnote == null)
                    {
                        // The error is raised and awaited before false is returned.
                        await UserError.Throw("Unable to Save Compare Note");
                        return false;
                    }
                }

                return true;
            });

            _title = this.WhenAnyValue(vm => vm.PanelName)
                .ToProperty(this, vm => vm.Title, string.Empty);


            // Recomputed only when PanelName, PartType or PartPrice change; a later change to
            // Estimate, Account, EstimateItem or RentarelCompareModel alone does not refresh the note.
            // While IsLoading is true the note is empty, so values set during InitializeCommand
            // yield no note until one of the three watched properties changes again.
            _compareNote = this.WhenAnyValue(x => x.PanelName, x => x.PartType, x => x.PartPrice)
                .Select(a =>
                {
                    // IsLoading is read when the note is computed and is not watched, so clearing
                    // it does not by itself trigger a recompute.
                    if (!IsLoading)
                    {
                        if (RentarelCompareModel != null && Estimate != null)
                        {
                            // A null PartPrice fails the lifted >= 0 comparison, so an empty or
                            // unparsed price field gives an empty note, while a price of 0 is
                            // accepted.
                            if (!String.IsNullOrEmpty(PanelName) && PartPrice >= 0 && PartType != null && PartType.Name != null)
                            {
                                if (Estimate.LaborRate != null || Account?.LaborRate != null)
                                {
                                    if (Estimate.PMRate != null || Account?.PMRate != null)
                                    {
                                        // A missing line item prices RENTAREL as 0, so both differences
                                        // come out negative. Example: TotalPrice 350,
                                        // LaborMultiplier 2, LaborRate 50, PMMultiplier 1, PMRate
                                        // 30, part 200 gives replace w/ out blend 330 and
                                        // difference 20; blend multipliers 1 and 0.5 add 65,
                                        // giving replace w/ blend 395 and difference -45.
                                        var originalPanelPrice = EstimateItem?.TotalPrice ?? 0;
                                        // Each rate falls back to the account on its own. For
                                        // example, an estimate LaborRate of null with an account
                                        // LaborRate of 45 and an estimate PMRate of 30 uses labor
                                        // 45 and PM 30.
                                        var estimateLaborRate = Estimate.LaborRate ?? Account?.LaborRate;
                                        var estimatePMRate = Estimate.PMRate ?? Account?.PMRate;

                                        // Both rates must still exist after the fallback,
                                        // otherwise the method falls through to the empty note.
                                        if (estimateLaborRate != null && estimatePMRate != null)
                                        {
                                            //([BLM]*[LR]) +([PMM]*[PMR]) + [part replace]
                                            var replaceWithOutBlend = (RentarelCompareModel.LaborMultiplier * estimateLaborRate) +
                                                (RentarelCompareModel.PMMultiplier * estimatePMRate) + PartPrice;

                                            //[replace w/ out blend] + ([BLM]*[LR]) +([BPMM]*[PMR])
                                            var replaceWithBlend = replaceWithOutBlend +
                                                ((RentarelCompareModel.BlendLaborMultiplier * estimateLaborRate) +
                                                (RentarelCompareModel.BlendPMMultiplier * estimatePMRate));

                                            // Both differences are the RENTAREL price minus a
                                            // replace price. A positive value means RENTAREL costs
                                            // more, and the parentheses wrap the number whatever
                                            // its sign. Math.Round with two places uses its
                                            // default midpoint-to-even rounding.
                                            return String.Format(
                                                "{0}\n\nPART TYPE = {1}\n\nRENTAREL Price = ${2}\nReplace w/ blend = ${3}\ndifference = ({4})\nReplace w/ out blend = ${5}\ndifference = ({6})",
                                                    PanelName,
                                                    PartType.Name ?? String.Empty,
                                                    Math.Round((double)originalPanelPrice, 2),
                                                    Math.Round(replaceWithBlend ?? 0, 2),
                                                    Math.Round((originalPanelPrice - replaceWithBlend) ?? 0, 2),
                                                    Math.Round(replaceWithOutBlend ?? 0, 2),
                                                    Math.Round((originalPanelPrice - replaceWithOutBlend) ?? 0, 2)
                                                );


                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Any unmet condition ends here, and SaveCommand treats the resulting empty
                    // note as nothing to save.
                    return String.Empty;
                })
                .ToProperty(this, vm => vm.CompareNote);
        }
        #endregion


    }
}
