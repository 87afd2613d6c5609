/*
 * Holds the identifiers of one estimate item, its vehicle panel and up to four repair operations,
 * plus which of four pages is shown. The constructor writes the backing fields directly, but it
 * sets SelectedPageIndex through its setter so the index is range-checked. Title shows the item
 * title when one is given and otherwise the title of the current page. All commands only complete
 * with Unit, except NotesCommand, which first executes NavigateToNotesCommand; any navigation is
 * left to subscribers.
 */
using System;
using System.Reactive;
using System.Threading.Tasks;
using EightBot.BigBang.ViewModel;
using FluentValidation;
using ValroNix.MobileCore.Values;
using ReactiveUI;

namespace ValroNix.MobileCore.ViewModels.Estimates
{
    public class RepairOperationRENTARELContainer : ViewModelBase<RepairOperationRENTARELContainer>
    {
        /// <summary>
        /// The array order defines the page indexes 0 through 3 used by SelectedPageIndex and
        /// Title.
        /// </summary>
        public string[] AvailablePageTitles => _availablePageTitles;

        private readonly string[] _availablePageTitles =
        {
            Strings.RepairOperationRENTARELContainer_Title_RENTAREL,
            Strings.RepairOperationRENTARELContainer_Title_AddOns,
            Strings.RepairOperationRENTARELContainer_Title_RI,
            Strings.RepairOperationRENTARELContainer_Title_REPL
        };

        private int _estimateId;
        public int EstimateId
        {
            get { return _estimateId; }
            set { this.RaiseAndSetIfChanged(ref _estimateId, value); }
        }

        private int _estimateItemId;
        public int EstimateItemId
        {
            get { return _estimateItemId; }
            set { this.RaiseAndSetIfChanged(ref _estimateItemId, value); }
        }

        private int _vehiclePanelId;
        public int VehiclePanelId
        {
            get { return _vehiclePanelId; }
            set { this.RaiseAndSetIfChanged(ref _vehiclePanelId, value); }
        }

        private int _panelId;
        public int PanelId
        {
            get { return _panelId; }
            set { this.RaiseAndSetIfChanged(ref _panelId, value); }
        }

        /// <summary>
        /// Nullable, so an item can be opened without an existing operation id for this page.
        /// </summary>
        private int? _repairOperationRentarelId;
        public int? RepairOperationRentarelId
        {
            get { return _repairOperationRentarelId; }
            set { this.RaiseAndSetIfChanged(ref _repairOperationRentarelId, value); }
        }

        private int? _repairOperationAddId;
        public int? RepairOperationAddId
        {
            get { return _repairOperationAddId; }
            set { this.RaiseAndSetIfChanged(ref _repairOperationAddId, value); }
        }

        private int? _repairOperationRiId;
        public int? RepairOperationRiId
        {
            get { return _repairOperationRiId; }
            set { this.RaiseAndSetIfChanged(ref _repairOperationRiId, value); }
        }

        private int? _repairOperationReplId;
        public int? RepairOperationReplId
        {
            get { return _repairOperationReplId; }
            set { this.RaiseAndSetIfChanged(ref _repairOperationReplId, value); }
        }

        private string _estimateItemTitle;
        public string EstimateItemTitle
        {
            get { return _estimateItemTitle; }
            set { this.RaiseAndSetIfChanged(ref _estimateItemTitle, value); }
        }

        private int _selectedPageIndex;
        public int SelectedPageIndex
        {
            get { return _selectedPageIndex; }
            set
            {
                // Accepts only 0 through 3. For example, 4 throws with the localized invalid index
                // message and leaves the stored index unchanged.
                if (value < 0 || value >= _availablePageTitles.Length)
                    throw new Exception(Strings.Exception_InvalidPageIndex);
                this.RaiseAndSetIfChanged(ref _selectedPageIndex, value);
            }
        }

        /// <summary>
        /// Initialize sets this to false, and nothing in this class sets it to true.
        /// </summary>
        private bool _allInitialized;
        public bool AllInitialized
        {
            get { return _allInitialized; }
            set { this.RaiseAndSetIfChanged(ref _allInitialized, value); }
        }

        /// <summary>
        /// Computed on each read and not notified on its own. For example, a null or empty item
        /// title with page 2 selected gives the third page title.
        /// </summary>
        public override string Title => string.IsNullOrEmpty(_estimateItemTitle) ? _availablePageTitles[SelectedPageIndex] : _estimateItemTitle;

        public override AbstractValidator<RepairOperationRENTARELContainer> Validator => null;

        public ReactiveCommand<Unit> DoneCommand { get; private set; }

        public ReactiveCommand<Unit> NotesCommand { get; private set; }

        public ReactiveCommand<Unit> NavigateBackCommand { get; private set; }

        public ReactiveCommand<Unit> NavigateToNotesCommand { get; private set; }

        public RepairOperationRENTARELContainer(int estimateId, int estimateItemId, int vehiclePanelId, int panelId, 
            int? repairOperationRentarelId, int? repairOperationAddId, int? repairOperationRiId, int? repairOperationReplId, 
            string estimateItemTitle, int selectedPageIndex = 0)
        {
            // Writing the fields directly skips RaiseAndSetIfChanged, so no change notifications
            // fire during construction.
            _estimateId = estimateId;
            _estimateItemId = estimateItemId;
            _vehiclePanelId = vehiclePanelId;
            _panelId = panelId;
            _estimateItemTitle = estimateItemTitle;
            _repairOperationRentarelId = repairOperationRentarelId;
            _repairOperationAddId = repairOperationAddId;
            _repairOperationRiId = repairOperationRiId;
            _repairOperationReplId = repairOperationReplId;
            // Goes through the setter, so an out-of-range index makes the constructor throw.
            SelectedPageIndex = selectedPageIndex;
        }

        protected override void Initialize()
        {
            base.Initialize();

            // Resets the flag after the base initialization has run.
            AllInitialized = false;
        }       
                
        protected override void RegisterObservables()
        {
            DoneCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                return await Task.FromResult(Unit.Default);
            });

            NotesCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                // NavigateToNotesCommand is assigned below, but this lambda reads it only when it
                // runs, so it must not execute before RegisterObservables finishes.
                NavigateToNotesCommand.Execute(null);

                return await Task.FromResult(Unit.Default);
            });

            NavigateToNotesCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                return await Task.FromResult(Unit.Default);
            });

            NavigateBackCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                return await Task.FromResult(Unit.Default);
            });
        }
    }
}
