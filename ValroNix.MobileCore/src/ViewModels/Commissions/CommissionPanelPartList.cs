/*
 * Wraps repair operations for a commission panel so the user can pick among them. Parts feeds
 * SelectableParts, whose wrappers start selected when their id is in the preselected ids.
 * SelectableParts then feeds SelectedParts, which is filtered on IsSelected.
 */
using System.Collections.Generic;
using System.Linq;
using EightBot.BigBang.ViewModel;
using FluentValidation;
using ValroNix.MobileCore.ViewModels.Estimates;
using ReactiveUI;
using EightBot.BigBang.Extensions;

namespace ValroNix.MobileCore.ViewModels.Commissions
{
    public class CommissionPanelPartList : ViewModelBase<CommissionPanelPartList>
    {
        #region Collections

        public ReactiveList<EstimateItemRepairOperation> Parts { get; private set; }

        public IReactiveDerivedList<SelectableEstimateItemRepairOperation> SelectableParts { get; private set; }

        public IReactiveDerivedList<EstimateItemRepairOperation> SelectedParts { get; private set; }

        #endregion

        public override string Title => string.Empty;

        public override AbstractValidator<CommissionPanelPartList> Validator => null;

        public CommissionPanelPartList(IEnumerable<EstimateItemRepairOperation> parts, IEnumerable<int> preSelectedPartIds)
        {
            Parts = new ReactiveList<EstimateItemRepairOperation>();
            Parts.AddRange(parts);

            SelectableParts = Parts.CreateDerivedCollection(
                x => new SelectableEstimateItemRepairOperation
                {
                    EstimateItemRo = x,
                    IsSelected = preSelectedPartIds.Contains(x.RepairOperationItemId ?? -1)
                });

            SelectedParts = SelectableParts.CreateDerivedCollection(
                x => x.EstimateItemRo,
                x => x.IsSelected,
                null,
                this.WhenAnyValue(vm => vm.SelectableParts.ItemChanged));
            // Without change tracking the wrappers raise no ItemChanged, so SelectedParts would
            // not follow toggles.
            SelectableParts.ChangeTrackingEnabled = true;
        }

        protected override void RegisterObservables() { }

        #region Methods

        public void SelectAll()
        {
            if(SelectableParts == null || !SelectableParts.Any())
            {
                return;
            }

            // Selects each part not yet assigned to a tech and clears the assigned ones.
            SelectableParts
                .Where(x => x.EstimateItemRo != null)
                .ForEach(x => x.IsSelected = !x.EstimateItemRo.TechAssigned);
        }

        #endregion
    }
}
