/*
 * Represents one selectable panel of an estimate item, holding its name plus selection and
 * availability flags. SelectPanelCommand toggles selection, but only for available panels.
 * CommissionPanelList.SelectAll sets selection in bulk.
 */
using EightBot.BigBang.ViewModel;
using FluentValidation;
using System;
using System.Reactive;
using ReactiveUI;
using System.Threading.Tasks;

namespace ValroNix.MobileCore.ViewModels.Commissions
{
    public class Panel : ViewModelBase<Panel>
    {
        #region Fields

        private int _estimateItemId;
        private string _panelName;
        private bool _isSelected;
        private bool _isAvailable;

        #endregion

        #region Properties

        public int EstimateItemId
        {
            get { return _estimateItemId; }
            set { this.RaiseAndSetIfChanged(ref _estimateItemId, value, nameof(EstimateItemId)); }
        }

        public string PanelName
        {
            get { return _panelName; }
            set { this.RaiseAndSetIfChanged(ref _panelName, value, nameof(PanelName)); }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { this.RaiseAndSetIfChanged(ref _isSelected, value, nameof(IsSelected)); }
        }

        public bool IsAvailable
        {
            get { return _isAvailable; }
            set { this.RaiseAndSetIfChanged(ref _isAvailable, value, nameof(IsAvailable)); }
        }

        public ReactiveCommand<Unit> SelectPanelCommand { get; private set; }

        #endregion

        /// <summary>
        /// Values go through the property setters rather than the fields, so a change notification
        /// fires for each value that differs from its default.
        /// </summary>
        public Panel(int estimateItemId, string name, bool isSelected, bool isAvailable)
        {
            EstimateItemId = estimateItemId;
            PanelName = name;
            IsSelected = isSelected;
            IsAvailable = isAvailable;
        }

        protected override void RegisterObservables()
        {
            // Flips IsSelected when IsAvailable is true. For an unavailable panel the command
            // still completes with Unit but leaves the selection as it is, even if the panel is
            // already selected.
            SelectPanelCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                if (IsAvailable)
                {
                    this.IsSelected = !this.IsSelected;
                }

                // Task.FromResult is already complete, so the await finishes without yielding.
                return await Task.FromResult(Unit.Default);
            });
        }

        #region ViewModelBase

        public override string Title
        {
            get { return string.Empty; }
        }

        public override AbstractValidator<Panel> Validator
        {
            get { return null; }
        }

        #endregion
    }
}
