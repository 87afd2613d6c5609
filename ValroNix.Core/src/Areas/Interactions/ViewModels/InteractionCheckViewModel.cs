/*
 * Holds the drugs picked for an interaction check and runs the check against the data service.
 * UpdateDrugProducts must run after InteractionList changes: it rebuilds the pipe-joined
 * DrugProductIds and the count flags the view binds to. LoadInteractionCheckList then sends those
 * ids when at least two drugs are listed and stores the response in InteractionResult, while
 * SearchInteractionDrug turns product search results into pickable entries.
 */
#region Usings

using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Acr.UserDialogs;
using ValroNix.Api.ServiceContract.Portable.Mobile.Info;
using ValroNix.Core.Areas.Common.ViewModels;
using ValroNix.Core.Data.Models.Common;
using ValroNix.Core.Data.Models.Common.Interfaces;
using ValroNix.Core.Tracking.Events.Interactions;
using ValroNix.Core.Utilities;
using ValroNix.Api.ServiceContract.Portable.Mobile.RequestResponse;

#endregion

namespace ValroNix.Core.Areas.Interactions.ViewModels
{
    /// <summary>
    ///     Interaction Check View Model
    /// </summary>
    /// <seealso cref="ValroNix.Core.Areas.Common.ViewModels.BaseViewModel" />
    public class InteractionCheckViewModel : BaseViewModel
    {
        #region Fields

        /// <summary>
        /// Starts as an empty string, matching what UpdateDrugProducts builds for an empty list, so
        /// the first update with no drugs leaves it unchanged.
        /// </summary>
        private string _drugProductIds = string.Empty;

        private bool _hasOneOrMoreInteractionItem;
        private bool _hasTwoOrMoreInteractionItem;
        private ObservableCollection<InteractionDrugSearchInfo> _interactionList;
        private GetInteractionResponse _interactionResult;
        private bool _onlyOneInteractionItem;

        #endregion

        #region Constructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="InteractionCheckViewModel" /> class.
        /// </summary>
        public InteractionCheckViewModel() : base()
        {
            InteractionList = new ObservableCollection<InteractionDrugSearchInfo>();
        }

        #endregion

        #region Properties

        /// <value><c>true</c> if this instance has multiple interaction item; otherwise, <c>false</c>.</value>
        public bool HasTwoOrMoreInteractionItem
        {
            get => _hasTwoOrMoreInteractionItem;
            set => SetProperty(ref _hasTwoOrMoreInteractionItem, value);
        }

        public bool HasOneOrMoreInteractionItem
        {
            get => _hasOneOrMoreInteractionItem;
            set => SetProperty(ref _hasOneOrMoreInteractionItem, value);
        }

        public bool OnlyOneInteractionItem
        {
            get => _onlyOneInteractionItem;
            set => SetProperty(ref _onlyOneInteractionItem, value);
        }

        /// <summary>
        ///     Gets or sets the drug product ids.
        /// </summary>
        /// <value>The drug product ids.</value>
        public string DrugProductIds
        {
            get
            {
                return _drugProductIds;
            }
            set { SetProperty(ref _drugProductIds, value); }
        }

        /// <summary>
        ///     Gets or sets the interaction list.
        /// </summary>
        /// <value>The interaction list.</value>
        public ObservableCollection<InteractionDrugSearchInfo> InteractionList
        {
            get => _interactionList;
            set => SetProperty(ref _interactionList, value);
        }

        /// <summary>
        ///     Gets or sets the interaction result.
        /// </summary>
        /// <value>The interaction result.</value>
        public GetInteractionResponse InteractionResult
        {
            get => _interactionResult;
            set => SetProperty(ref _interactionResult, value);
        }

        #endregion

        #region Methods

        public bool UpdateDrugProducts()
        {
            var productIdCollection = new StringBuilder();

            foreach (var i in InteractionList)
            {
                // Each id gets a trailing separator that is trimmed below: for ids 12 and 34 the
                // builder holds "12|34|", which becomes "12|34", and a single id 12 gives "12".
                productIdCollection.Append(i.ProductId + "|");
            }

            // An empty list leaves the builder empty, which yields an empty string.
            var currentProductIds = productIdCollection.Length > 1
                ? productIdCollection.Remove(productIdCollection.Length - 1, 1).ToString()
                : string.Empty;

            // For a count of 0 all three flags are false, for 1 OnlyOne and OneOrMore are true,
            // and for 3 TwoOrMore and OneOrMore are true.
            OnlyOneInteractionItem = InteractionList.Count() == 1;
            HasTwoOrMoreInteractionItem = InteractionList.Count() >= 2;
            HasOneOrMoreInteractionItem = OnlyOneInteractionItem || HasTwoOrMoreInteractionItem;

            if (DrugProductIds != currentProductIds)
            {
                DrugProductIds = currentProductIds;
            }

            // The result is always true, so callers cannot use it to detect a change.
            return true;
        }

        public async Task<bool> LoadInteractionCheckList()
        {
            // Fewer than two drugs makes no request and leaves InteractionResult untouched; the
            // ids sent are whatever UpdateDrugProducts last stored.
            if (InteractionList.Count() >= 2)
            {
                GetInteractionResponse result = new GetInteractionResponse();
                // The prior IsBusy value is saved and restored in finally, so a busy state set by
                // a caller survives this call.
                var currentIsBusy = IsBusy;

                try
                {
                    IsBusy = true;
                    UserDialogs.Instance.ShowLoading("Checking Interaction");

                    result =
                        await App.RentarelNetDataAccess.GetInteractionAsync(DrugProductIds, true, true, true);

                    await App.Tracking.TrackEventAsync(new DoInteractionsCheckEvent(InteractionList.ToList(),
                        result.DrugDrugResults.Count()));
                }
                finally
                {
                    IsBusy = currentIsBusy;
                    UserDialogs.Instance.HideLoading();
                    // Assigned even if the request or tracking throws: the result is then the
                    // fresh GetInteractionResponse created above or, when only tracking failed,
                    // the service response, and the exception still reaches the caller.
                    InteractionResult = result;

                }
            }

            return true;
        }

        /// <summary>
        ///     Searches the interaction drug.
        /// </summary>
        /// <returns></returns>
        public async Task<InteractionDrugSearchResults> SearchInteractionDrug(string searchText)
        {
            var productResults = await App.RentarelNetDataAccess.GetGsddProductsAsync(searchText, 50);

            var data = new InteractionDrugSearchResults();

            // Each returned product becomes an entry holding only its ProductId and ProductName,
            // in the order the service returned them.
            foreach (var each in productResults.Products)
            {
                data.Results.Add(new InteractionDrugSearchInfo
                {
                    ProductId = each.ProductId,
                    ProductName = each.ProductName,
                });
            }

            return data;
        }

        #endregion
    }
}
