/*
 * Holds drug-drug interaction results for a detail screen, grouped under severity headings.
 * Initialize takes a service response and the searched drugs, orders results by SeverityId, groups
 * them by SeverityDescription and replaces DrugDrugInteractionGrouped, recording the raw result
 * count alongside.
 */
#region Usings

using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using ValroNix.Core.Areas.Compare.ViewModels;
using ValroNix.Core.Data.Models.Common;
using ValroNix.Core.Models;
using ValroNix.Api.ServiceContract.Portable.Mobile.RequestResponse;
using ValroNix.Api.ServiceContract.Portable.Mobile.Info;
using ValroNix.Core.Areas.Common.ViewModels;

#endregion

namespace ValroNix.Core.Areas.Interactions.ViewModels
{
    public class InteractionCheckDetailViewModel : BaseViewModel
    {
        #region Fields

        private ObservableCollection<Grouping<string, DrugDrugInteractionModel>> _drugDrugInteractionGrouped;
        private bool _refreshList;

        #endregion

        #region Constructors

        public InteractionCheckDetailViewModel() : base()
        {
            // Starts with an empty collection so bindings have a non-null source before Initialize
            // runs.
            DrugDrugInteractionGrouped = new ObservableCollection<Grouping<string, DrugDrugInteractionModel>>();
        }

        #endregion

        #region Properties

        public ObservableCollection<Grouping<string, DrugDrugInteractionModel>> DrugDrugInteractionGrouped
        {
            get => _drugDrugInteractionGrouped;
            set => SetProperty(ref _drugDrugInteractionGrouped, value);
        }

        public bool RefreshList
        {
            get => _refreshList;
            set => SetProperty(ref _refreshList, value);
        }

        public int InteractionsCount { get; set; }
        public Grouping<string, DrugDrugInteractionModel> ToggledGroup { get; set; }
        public DrugDrugInteractionModel ToggledItem { get; set; }
        public List<InteractionDrugSearchInfo> InteractionsSearchDrugs { get; set; }

        #endregion

        #region Methods

        internal void Initialize(GetInteractionResponse interactionResult, List<InteractionDrugSearchInfo> drugs)
        {
            // LINQ grouping keeps groups in the order their first element appears, so groups come
            // out by ascending SeverityId and entries inside each group keep that order;
            // SeverityIds 3 (Moderate), 1 (Major), 3 (Moderate) yield Major with one entry, then
            // Moderate with two.
            var values = from results in interactionResult.DrugDrugResults.OrderBy(list => list.SeverityId)
                         group new DrugDrugInteractionModel(results) by results.SeverityDescription into listGroup
                         select new Grouping<string, DrugDrugInteractionModel>(listGroup.Key, listGroup);

            // Counts every individual result, not the number of groups.
            InteractionsCount = interactionResult.DrugDrugResults.Count;
            InteractionsSearchDrugs = drugs;
            // A new collection is assigned rather than the old one cleared, so the change goes
            // through SetProperty.
            DrugDrugInteractionGrouped = new ObservableCollection<Grouping<string, DrugDrugInteractionModel>>(values);
        }

        #endregion
    }
}
