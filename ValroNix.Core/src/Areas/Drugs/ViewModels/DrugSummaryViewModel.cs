/*
 * Builds the data for a drug summary screen: identifying names, a compare-button label, and a
 * grouped list of collapsible sections. The constructor copies values from the supplied item and
 * sets `CompareText`. The caller then awaits `LoadDrugSummarySectionsHtml`, which first fetches
 * any section content still missing, then merges the stored HTML into the user's section order. It
 * also adds a full-label entry and a trailing blank entry, and publishes both a flat and a grouped
 * collection. The download shows a loading dialog only if it runs longer than two seconds, and it
 * gives up after fifteen.
 */
using ValroNix.Core.Areas.Common.ViewModels;
using ValroNix.Core.Data.Models.Common;
using ValroNix.Core.Data.Models.Common.Interfaces;
using ValroNix.Core.Data.Models.RentarelNet.Db;
using ValroNix.Core.Models;
using ValroNix.Core.Utilities;
using Acr.UserDialogs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ValroNix.Core.Areas.Drugs.ViewModels
{
    public class DrugSummaryViewModel : BaseViewModel
    {
        private int _drugSummaryId;
        public int DrugSummaryId
        {
            get { return _drugSummaryId; }
            // The change notification is raised under the name "MonographId", not "DrugSummaryId".
            set { SetProperty(ref _drugSummaryId, value, "MonographId"); }
        }
        public List<DbDrugLabel> DrugLabels = new List<DbDrugLabel>();
        public int DrugLabelId { get; set; }

        private string _monographName = string.Empty;
        public string MonographName
        {
            get { return _monographName; }
            set { SetProperty(ref _monographName, value); }
        }

        private string _genericName = string.Empty;
        public string GenericName
        {
            get { return _genericName; }
            set { SetProperty(ref _genericName, value); }
        }

        private string _brandNames = string.Empty;
        public string BrandNames
        {
            get { return _brandNames; }
            set { SetProperty(ref _brandNames, value); }
        }

        private string _sectionsHtml = string.Empty;
        public string SectionsHtml
        {
            get { return _sectionsHtml; }
            set { SetProperty(ref _sectionsHtml, value); }
        }

        private bool _hasBoxWarning;
        public bool HasBoxWarning
        {
            get { return _hasBoxWarning; }
            set { SetProperty(ref _hasBoxWarning, value); }
        }

        private string _boxwarningHtml = string.Empty;
        public string BoxwarningHtml
        {
            get { return _boxwarningHtml; }
            set { SetProperty(ref _boxwarningHtml, value); }
        }

        private int _listChangeIndicator;
        public int ListChangeIndicator
        {
            get { return _listChangeIndicator; }
            set { SetProperty(ref _listChangeIndicator, value); }
        }

        private bool _isCompareMode;
        public bool IsCompareMode
        {
            get { return _isCompareMode; }
            set { SetProperty(ref _isCompareMode, value); }
        }

        public ObservableCollection<DrugSummarySectionModel> SectionList { get; set; }
        private ObservableCollection<Grouping<string, DrugSummarySectionModel>> _sectionListGrouped;
        public ObservableCollection<Grouping<string, DrugSummarySectionModel>> SectionListGrouped
        {
            get { return _sectionListGrouped; }
            set { SetProperty(ref _sectionListGrouped, value); }
        }

        public IDrugSummaryInfo DrugSummaryItem { get; set; }

        private bool _hasFullLabel;
        public bool HasFullLabel
        {
            get { return _hasFullLabel; }
            private set { SetProperty(ref _hasFullLabel, value); }
        }

        private bool _showFullLabelButton;
        public bool ShowFullLabelButton
        {
            get { return _showFullLabelButton; }
            private set { SetProperty(ref _showFullLabelButton, value); }
        }

        /// <summary>
        /// `isCompareMode` only sets a flag here, and `CompareText` reflects `App.CompareItems` as
        /// it stands at construction time.
        /// </summary>
        public DrugSummaryViewModel(IDrugSummaryInfo item, bool isCompareMode)
        {
            DrugSummaryItem = item;
            DrugSummaryId = item.DrugSummaryId;
            MonographName = item.MonographName;
            GenericName = item.GenericName;
            BrandNames = item.BrandNames;
            IsCompareMode = isCompareMode;
            SetCompareText();
        }

        private string _compareText = string.Empty;
        public string CompareText
        {
            get { return _compareText; }
            set { SetProperty(ref _compareText, value); }
        }

        /// <summary>
        /// The download must finish before the query below, so that freshly fetched HTML is
        /// included in `dbSections`.
        /// </summary>
        public async Task LoadDrugSummarySectionsHtml()
        {
            await DownloadMissingSectionsAsync();

            var dbSections = await App.RentarelNetDataAccess.GetDrugSummarySectionsAsync(DrugSummaryId);
            var userSections = await App.UserDataAccess.GetUserDrugSummarySections();

            // This is a left join: every user section is kept and ordered by `SortOrder`, and a
            // section without a stored row, or with null HTML, gets an empty string. For example,
            // user sections A (order 1) and B (order 2) with stored HTML only for B give A with ""
            // followed by B with its HTML.
            var sections =
                (from lkupSection in userSections
                 join ds in dbSections on lkupSection.LookupDrugSummarySectionId equals ds.LookupDrugSummarySectionId into lj
                 from sub in lj.DefaultIfEmpty()
                 orderby lkupSection.SortOrder
                 select
                 new
                 {
                     Code = lkupSection.Code,
                     Description = lkupSection.Description,
                     SectionHtml = sub != null ? sub.SectionHtml ?? string.Empty : string.Empty
                 }).ToList();

            SectionList = new ObservableCollection<DrugSummarySectionModel>();
            foreach (var item in sections)
            {
                var newItem = new DrugSummarySectionModel()
                {
                    SectionHeader = item.Description,
                    SectionContent = item.SectionHtml,
                    Collapsed = true,
                    HasDetail = false
                };

                // Only the section whose description matches "DRUG INTERACTION CHECKER" is marked
                // as having detail, and the match ignores case under the current culture.
                if (item.Description.Equals("DRUG INTERACTION CHECKER", StringComparison.CurrentCultureIgnoreCase))
                    newItem.HasDetail = true;

                SectionList.Add(newItem);
            }

            // `HasFullLabel` depends on related labels existing, while the button is additionally
            // limited to Android. When labels exist, the full-label entry goes to index 0 so it
            // always comes first.
            DrugLabels = await App.RentarelNetDataAccess.GetRelatedDrugLabelsAsync(DrugSummaryId, true);
            HasFullLabel = DrugLabels.Count > 0;
            ShowFullLabelButton = HasFullLabel && App.OnAndroid;
            if (DrugLabels.Count > 0)
                SectionList.Insert(0, new DrugSummarySectionModel
                {
                    SectionHeader = "FULL LABEL INFORMATION",
                    SectionContent = "",
                    Collapsed = true,
                    HasDetail = true
                });

            // Add one last description that just fills the page
            // with the appropriate text to line up correctly
            SectionList.Add(new DrugSummarySectionModel()
            {
                SectionHeader = "",
                SectionContent = "",
                Collapsed = true,
                HasDetail = false
            });

            // Items are grouped by header, and groups keep the order in which each header first
            // appears. The trailing blank item forms the "" group, which would also collect any
            // real section whose description is empty.
            var sorted = from list in SectionList
                         group list by list.SectionHeader into listGroup
                         select new Grouping<string, DrugSummarySectionModel>(listGroup.Key, listGroup);

            SectionListGrouped = new ObservableCollection<Grouping<string, DrugSummarySectionModel>>(sorted);

            // `DrugLabelId` is taken from the first returned label, and it keeps its previous
            // value when none come back.
            var drugLabels = await App.RentarelNetDataAccess.GetDrugLabelIdAsync(DrugSummaryId);
            if (drugLabels.Count > 0)
                DrugLabelId = drugLabels.First().DrugLabelId;
        }

        /// <summary>
        /// Call this again after the compare list changes to refresh the button text.
        /// </summary>
        public void SetCompareText()
        {
            CompareText = App.CompareItems.Exists(x => x.DrugSummaryId == this.DrugSummaryId) ? @"added" : @"compare";
        }

        /// <summary>
        /// Returns immediately, without any dialog, when no section needs data or the network is
        /// unavailable.
        /// </summary>
        public async Task DownloadMissingSectionsAsync()
        {
            // look to see if we have any sections with a null SectionHtml              
            var sectionIds = await App.RentarelNetDataAccess.GetDrugSummarySectionIdsNeedingDataForDrugSummaryAsync(DrugSummaryId);           
            if (sectionIds.Count == 0)
                return;

            bool networkAvailable = await NetworkHelper.IsNetworkAvailable();
            if (!networkAvailable)
                return;

            // The single token caps the whole operation at 15 seconds and is shared by the dialog
            // task and the download, so cancelling it ends both.
            CancellationTokenSource cancelSrc = new CancellationTokenSource();
            cancelSrc.CancelAfter(15000);
            var cancelToken = cancelSrc.Token;
            
            // See if we're going to take more the 2 second to download before showing our dialog
            try
            {
                // This task is not awaited. It waits two seconds, and if the token is cancelled
                // first, `Wait` throws inside the task and no dialog appears. Otherwise the dialog
                // stays up until cancellation: `WaitOne` returns true once the token is signalled,
                // the loop ends, and disposing the dialog closes it. Exceptions from this task
                // never reach the catch below.
                Task.Run(() =>
                {
                    Task.Delay(2000, cancelToken).Wait(cancelToken);
                    using (UserDialogs.Instance.Loading("Loading sections", maskType: MaskType.Black))
                    {
                        // Loop until we have a cancel request
                        while (!cancelToken.WaitHandle.WaitOne(15000))
                        {
                            // just waiting for the 'cancelSrc' to be cancelled
                        }
                    }

                    return;
                }, cancelToken);

                // Safe to assume that we will always fire off the '.ContinueWith'
                // even if 'ProcessSectionsForContentAsync' has an exception.
                await App.RentarelNetDataAccess.ProcessSectionsForContentAsync(sectionIds, cancelToken)
                .ContinueWith(t =>
                {
                    // Cancelling here, once the download finishes, is what dismisses the loading
                    // dialog. Because the continuation takes the same token, a 15-second timeout
                    // cancels the continuation itself, and the await then throws into the catch.
                    cancelSrc.Cancel();
                    return;
                }, cancelToken);
            }
            catch (Exception ex)
            {
                // Cancelling again guarantees the dialog closes on failure. The error is logged
                // and swallowed, so `LoadDrugSummarySectionsHtml` continues with whatever sections
                // are already stored.
                cancelSrc.Cancel();
                ErrorLogger.ReportError(ex, "DrugSummaryViewModel.cs", "DownloadMissingSectionsAsync()", $"Error processing sections for drug summary Id {DrugSummaryId}");
                return;
            }
        }
    }
}
