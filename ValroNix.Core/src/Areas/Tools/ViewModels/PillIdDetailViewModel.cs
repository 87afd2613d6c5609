/*
 * Holds one finished pill search for a detail page: the imprints, color, shape and scoring used,
 * and the matching products.
 */
using System.Collections.Generic;
using ValroNix.Api.ServiceContract.Portable.Mobile.Info;
using ValroNix.Core.Areas.Common.ViewModels;

namespace ValroNix.Core.Areas.Tools.ViewModels
{
    public class PillIdDetailViewModel : BaseViewModel
    {
        public List<DrugIdentifier> ProductList;

        public PillIdDetailViewModel(string imprint1, string imprint2, DrugColor drugColor, DrugShape drugShape, DrugScoring drugScoring, List<DrugIdentifier> products)
        {
            Imprint1 = imprint1;
            Imprint2 = imprint2;
            DrugColor = drugColor;
            DrugShape = drugShape;
            DrugScoring = drugScoring;
            // ResultCount is taken from the list once, here, so it won't follow later changes to
            // ProductList; a null list throws at this point.
            ResultCount = products.Count;
            ProductList = products;
        }

        #region Properties

        public string Imprint1 { get; set; }
        public string Imprint2 { get; set; }
        public DrugColor DrugColor { get; set; }
        public DrugShape DrugShape { get; set; }
        public DrugScoring DrugScoring { get; set; }
        public int ResultCount { get; private set; }
        #endregion
    }
}
