/*
 * Holds the pill identification search state: two imprint texts, the selected colour, shape and
 * scoring, the lookup lists they come from, and the latest result. LoadPillAttributesLookup must
 * run first. It fetches the lists and selects each list's first entry, which
 * CheckAnyAttributeAdded treats as unset. SearchProductIdentifier searches only when at least one
 * criterion differs from those defaults, and it records an analytics event. ResetSelections
 * restores the defaults while a flag makes search calls return without searching.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

using Acr.UserDialogs;

using ValroNix.Core.Areas.Common.ViewModels;
using ValroNix.Core.Tracking.Events.Tools;

using ValroNix.Api.ServiceContract.Portable.Mobile.Info;
using ValroNix.Api.ServiceContract.Portable.Mobile.RequestResponse;
using Xamarin.Forms;
using System.Linq;

namespace ValroNix.Core.Areas.Tools.ViewModels
{
    public class PillIdViewModel : BaseViewModel
    {
        private string _imprint1;
        private string _imprint2;
        private DrugColor _drugColorSelected;
        private DrugShape _drugShapeSelected;
        private DrugScoring _drugScoringSelected;
        private GetPillLookupResponse _pillLookupInfo;
        private bool _attributeAdded;
        private GetPillIdentifierResponse _pillIdentifierResult;

        public PillIdViewModel()
        {
            Imprint1 = string.Empty;
            Imprint2 = string.Empty;
        }

        public string Imprint1
        {
            get => _imprint1;
            set => SetProperty(ref _imprint1, value);
        }

        public string Imprint2
        {
            get => _imprint2;
            set => SetProperty(ref _imprint2, value);
        }

        public DrugColor DrugColorSelected
        {
            get => _drugColorSelected;
            set => SetProperty(ref _drugColorSelected, value);
        }

        public DrugShape DrugShapeSelected
        {
            get => _drugShapeSelected;
            set => SetProperty(ref _drugShapeSelected, value);
        }

        public DrugScoring DrugScoringSelected
        {
            get => _drugScoringSelected;
            set => SetProperty(ref _drugScoringSelected, value);
        }

        public GetPillLookupResponse PillLookupInfo
        {
            get => _pillLookupInfo;
            set => SetProperty(ref _pillLookupInfo, value);
        }

        public bool AttributeAdded
        {
            get => _attributeAdded;
            set => SetProperty(ref _attributeAdded, value);
        }

        public GetPillIdentifierResponse PillIdentifierResult
        {
            get => _pillIdentifierResult;
            set => SetProperty(ref _pillIdentifierResult, value);
        }

        /// <summary>
        /// True only while ResetSelections runs; SearchProductIdentifier returns at once while it
        /// is set.
        /// </summary>
        private bool ResettingSelections { get; set; }

        public async Task LoadPillAttributesLookup()
        {
            // The caller's busy state is restored afterwards rather than forced to false, so an
            // outer busy operation isn't ended early.
            var currentIsBusy = IsBusy;
            try
            {
                IsBusy = true;
                UserDialogs.Instance.ShowLoading("Loading Data");
                PillLookupInfo = await App.RentarelNetDataAccess.GetPillLookupAsync();
                // The first entry of each list becomes the default that later searches compare
                // against; an empty list leaves the selection null.
                DrugColorSelected = PillLookupInfo.DrugColorList.FirstOrDefault();
                DrugShapeSelected = PillLookupInfo.DrugShapeList.FirstOrDefault();
                DrugScoringSelected = PillLookupInfo.DrugScoringList.FirstOrDefault();
                AttributeAdded = false;
            }
            finally
            {
                IsBusy = currentIsBusy;
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Returns true on every path that doesn't throw. Whether a search ran shows in
        /// AttributeAdded and PillIdentifierResult.
        /// </summary>
        public async Task<bool> SearchProductIdentifier()
        {
            //if we are resetting then do nothing until reset process is finished
            if (ResettingSelections)
            {
                return true;
            }

            //check atleast one search parameter is selected
            AttributeAdded = CheckAnyAttributeAdded();

            // With nothing entered, no request is made and the previous PillIdentifierResult
            // stays.
            if (!AttributeAdded)
            {
                return true;
            }

            var currentIsBusy = IsBusy;
            try
            {
                IsBusy = true;

                var iColorId = DrugColorSelected.ColorId;
                var iShapeId = DrugShapeSelected.ShapeId;
                var iScoring = DrugScoringSelected.ScoringId;
                // The service URL plus "pillimages/" is passed as the image base, with
                // "thumbnails/" as the thumbnail folder and a limit of 100 products.
                var baseUrl = App.RentarelClient.ServiceUrl + "pillimages/";
                PillIdentifierResult = await App.RentarelNetDataAccess.GetProductIdentifier(Imprint1, Imprint2, iColorId, iShapeId, iScoring, 
                    baseUrl, thumbNailFolder: "thumbnails/", limit: 100);
                //limit images to number specified
                if (PillIdentifierResult?.Products != null)
                {
                    var iCount = PillIdentifierResult.Products.Count;
                    if(iCount > 100)
                    {
                        PillIdentifierResult.Products.RemoveAt(iCount-1);
                    }
                }
                //Analytics Stuff
                await App.Tracking.TrackEventAsync(new DoPillIdSearchEvent(Imprint1, Imprint2, DrugColorSelected.ColorName, DrugShapeSelected.ShapeName, DrugScoringSelected.ScoringName, PillIdentifierResult?.Products?.Count ?? 0));
            }
            finally
            {
                IsBusy = currentIsBusy;
            }

            return true;
        }

        private bool CheckAnyAttributeAdded()
        {
            // Criteria are checked in order, stopping at the first one set. An imprint counts when
            // it is non-blank after trimming, so "  " doesn't count. A selection counts when it is
            // not null and not its list's first entry; for example, empty imprints with the second
            // colour chosen give true.
            var isvalid = false;

            if (!string.IsNullOrEmpty(Imprint1.Trim()))
            {
                isvalid = true;
            }
            else if (!string.IsNullOrEmpty(Imprint2.Trim()))
            {
                isvalid = true;
            }
            else if (DrugColorSelected != null && DrugColorSelected != PillLookupInfo.DrugColorList.FirstOrDefault())
            {
                isvalid = true;
            }
            else if (DrugShapeSelected != null && DrugShapeSelected != PillLookupInfo.DrugShapeList.FirstOrDefault())
            {
                isvalid = true;
            }
            else if (DrugScoringSelected != null && DrugScoringSelected != PillLookupInfo.DrugScoringList.FirstOrDefault())
            {
                isvalid = true;
            }

            return isvalid;
        }

        /// <summary>
        /// Needs PillLookupInfo loaded. It clears the imprints, reselects each list's first entry
        /// and replaces the result with an empty response; the flag is cleared in finally even if a
        /// step throws.
        /// </summary>
        public void ResetSelections()
        {
            try
            {
                ResettingSelections = true;

                Imprint1 = "";
                Imprint2 = "";
                DrugColorSelected = PillLookupInfo.DrugColorList.FirstOrDefault();
                DrugShapeSelected = PillLookupInfo.DrugShapeList.FirstOrDefault();
                DrugScoringSelected = PillLookupInfo.DrugScoringList.FirstOrDefault();
                AttributeAdded = false;
                PillIdentifierResult = new GetPillIdentifierResponse();
            }
            finally
            {
                ResettingSelections = false;
            }
        }
    }
}
