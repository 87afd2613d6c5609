/*
 * Code-behind for the drug summary page, used both standalone and inside a comparison. The
 * constructor builds a DrugSummaryViewModel from the item, starts loading its section HTML, and
 * sets up the toolbar and compare button. A PropertyChanged handler then pushes the loaded
 * sections into the section list. While the page is visible it listens for compare-list and
 * section-selection messages and for clipboard changes, prefixing copied text with the drug and
 * current section; all three are detached when it disappears. The action sheet saves the drug,
 * within a limit, or opens a mail draft to share it.
 */
namespace ValroNix.Core.Areas.Drugs.Views
{
    using System;
    using Controls;
    using Acr.UserDialogs;
    using Common.ViewModels;
    using Compare.ViewModels;
    using Config;
    using Core;
    using Core.Areas.Tutorial.Views;
    using Data.Models.Common.Interfaces;
    using Controls.Interfaces;
    using Settings.Views;
    using Tracking.Events.Drugs;
    using Tracking.Interfaces;
    using Utilities;
    using Utilities.Interfaces;
    using ViewModels;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    public partial class DrugSummaryView : DrugSummaryPage, ITrackingPage
    {
        private readonly ComparisonViewModel _compareViewModel;
        private readonly bool _fromRecentItemsList;
        /// <summary>
        /// Last section name reported by the section list through the SectionChanged message; it
        /// becomes the middle part of augmented clipboard text.
        /// </summary>
        private string _selectedSectionName;
        /// <summary>
        /// Static, so the clipboard service looked up once is shared by every instance of this
        /// page; the ClipboardService property fills it on first use.
        /// </summary>
        private static IClipboardService _clipboardService;
        /// <summary>
        /// Lets OnAppearing skip reloading on the first appearance, since the constructor has
        /// already started the load.
        /// </summary>
        private bool _firstTime = true;

        public IClipboardService ClipboardService => _clipboardService ?? (_clipboardService = DependencyService.Get<IClipboardService>());
        public ValroNix.Core.Areas.Drugs.ViewModels.DrugSummaryViewModel ViewModel
        {
            get => BindingContext as ValroNix.Core.Areas.Drugs.ViewModels.DrugSummaryViewModel;
            set => BindingContext = value;
        }
        private DrugSummaryView() => InitializeComponent();
        public DrugSummaryView(
            IDrugSummaryInfo item,
            bool isCompareMode,
            bool fromRecentItemsList = false,
            ComparisonViewModel compareViewModel = null) : this()
        {
            // This is async void, so the constructor does not wait for the tips check or the modal
            // it may push.
            CheckFeatureDisplay(isCompareMode);
            _fromRecentItemsList = fromRecentItemsList;
            _compareViewModel = compareViewModel;
            topTabSpace.IsVisible = isCompareMode && App.OnIOS;
            lvSectionList.IsCompareMode = isCompareMode;
            // The ViewModel setter assigns BindingContext, which raises OnBindingContextChanged
            // and attaches the PropertyChanged handler before LoadSections starts.
            ViewModel = new ValroNix.Core.Areas.Drugs.ViewModels.DrugSummaryViewModel(item, isCompareMode);
            LoadSections();
            SetToolbar();
            SetCompareButton();
        }

        private void ClipboardService_OnClipboardChanged(object sender, EventArgs e)
        {
            // Replaces the clipboard contents with augmented text. For example, with monograph
            // Aspirin and section Dosage, copying "take daily" yields "Aspirin; Dosage; take
            // daily".
            ClipboardService.CopyToClipboard(GetAugmentedClipboardText());
        }

        private string GetAugmentedClipboardText()
        {
            var defaultText = _clipboardService.GetClipboardText();
            var drugName = ViewModel.MonographName;
            var section = _selectedSectionName;
            return $"{drugName}; {section}; {defaultText}";
        }

        public Tracking.Events.TrackingEvent GetPageViewEvent()
        {
            // With no drug summary item loaded, null is returned and no page view event is
            // produced.
            if (ViewModel.DrugSummaryItem != null)
            {
                return new DrugSummaryViewEvent(ViewModel.DrugSummaryItem, ViewModel.IsCompareMode);
            }
            return null;
        }

        protected async void CheckFeatureDisplay(bool isCompareMode)
        {
            // Tips are never shown in compare mode. Otherwise they are shown only until the
            // feature is recorded as shown, and that flag is set after the modal push.
            if (isCompareMode) return;
            var hasBeenShown = await App.Features.HasFeatureBeenShown(AppFeatureNames.DrugSummaryTipsView);
            if (hasBeenShown) return;
            await Navigation.PushModalAsync(new DrugSummaryTipsView());
            await App.Features.SetFeatureHasBeenShown(AppFeatureNames.DrugSummaryTipsView, true);
        }

		protected override void OnAppearing()
        {
            base.OnAppearing();
			
            // Refreshes the compare button when the compare list changes, except for messages
            // whose sender is of this page's own type.
            MessagingCenter.Subscribe<object, string>(this, "CompareItemsChanged", (sender, args) => {
                if (sender.GetType() != GetType()) SetCompareButton();
            });

            MessagingCenter.Subscribe<DrugSummaryListView, string>(this, "SectionChanged", (sender, sectionName) =>
            {
                _selectedSectionName = sectionName;
            });
            // Each subscription here is paired with a removal in OnDisappearing, so the handlers
            // live only while the page is visible.
            ClipboardService.OnClipboardChanged += ClipboardService_OnClipboardChanged;
            // The first appearance follows the constructor's load; every later return to the page
            // reloads the sections.
            if (_firstTime == true) _firstTime = false;
            else LoadSections();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<object, string>(this, "CompareItemsChanged");
            MessagingCenter.Unsubscribe<DrugSummaryListView, string>(this, "SectionChanged");
            ClipboardService.OnClipboardChanged -= ClipboardService_OnClipboardChanged;
        }

        private void SetCompareButton()
        {
            // The view model updates the compare text; in compare mode the button also shows a
            // 40-wide close icon.
            ViewModel.SetCompareText();
            if (!ViewModel.IsCompareMode) return;
            btnCompare.ImageName = "iconCloseBlue.png";
            btnCompare.WidthRequest = 40;
        }

        private async void OnCompareClicked(object sender, EventArgs args)
        {
            try
            {
                var btn = (ListButton) sender;
                btn.ImageName = string.Empty;
                // The button's CurrentText decides the action: "compare" in any letter case adds
                // the item, and anything else goes to removal.
                if (string.Compare(btn.CurrentText, "compare", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    var success = App.AddToCompareItems(ViewModel.DrugSummaryItem, true, this);
                    // If adding fails, the method returns with the button text unchanged.
                    if (!success) return;
                    btn.Text = "added";
                    btn.CurrentText = "added";
                }
                else if (!ViewModel.IsCompareMode || await UserDialogs.Instance.ConfirmAsync("Remove drug from current comparison?"))
                {
                    // Reached outside compare mode, where removal needs no confirmation, or after
                    // the user confirms inside compare mode. In compare mode the close icon is put
                    // back after removal.
                    App.RemoveFromCompareItems(ViewModel.DrugSummaryItem.DrugSummaryId, this);
                    if (ViewModel.IsCompareMode)
                    {
                        btn.ImageName = "iconCloseBlue.png";
                        btn.WidthRequest = 40;
                    }
                    btn.Text = "compare";
                    btn.CurrentText = "compare";
                }
                else
                {
                    // The user declined the removal, so the close icon cleared above is restored.
                    btn.ImageName = "iconCloseBlue.png";
                }
            }
            catch (Exception ex)
            {
                // Exceptions are caught here so none escapes this async void handler.
                var s = ex.Message;
            }
        }

        private async void LoadSections()
        {
            await ViewModel.LoadDrugSummarySectionsHtml();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Runs on every view model property change. The item and labels are always copied to
            // the section list, but ItemsSource is reset only for SectionListGrouped. On Android,
            // the comparison's current section is then reapplied as selected or collapsed.
            ViewModel.PropertyChanged += (sender, e) =>
            {
                lvSectionList.DrugSummaryItem = ViewModel.DrugSummaryItem;
                lvSectionList.DrugLabels = ViewModel.DrugLabels;
                if (string.Compare(e.PropertyName, "SectionListGrouped", StringComparison.OrdinalIgnoreCase) != 0) return;
                lvSectionList.ItemsSource = ViewModel.SectionListGrouped;
                if (!App.OnAndroid) return;
                // When there is no comparison view model, the null-conditional yields null here,
                // which ends the handler just like an empty section name.
                if (string.IsNullOrWhiteSpace(_compareViewModel?.CurrentSection.SectionName)) return;
                if (_compareViewModel.CurrentSection.IsExpanded)
                {
                    UpdateSelectedSection(_compareViewModel.CurrentSection.SectionName);
                }
                else
                {
                    UpdateCollapsedSection(_compareViewModel.CurrentSection.SectionName);
                }
            };
        }

        public void UpdateSelectedSection(string sectionname)
        {
            // Clearing first makes the assignment differ from the previous value, even when the
            // same section name is requested again.
            lvSectionList.SelectedHeader = string.Empty;
            lvSectionList.SelectedHeader = sectionname;
        }

        public void UpdateCollapsedSection(string sectionname)
        {
            // Same clear-then-set step as UpdateSelectedSection, applied to the collapsed header.
            lvSectionList.CollapsedHeader = string.Empty;
            lvSectionList.CollapsedHeader = sectionname;
        }

        public void UpdateJumpToPath(string sectionname)
        {
            string temp = lvSectionList.JumpToHeader;

            // The character after the first '|' acts as a toggle that flips on each call, so the
            // value always changes. For example, "Dosage|1" followed by a call for Warnings gives
            // "Warnings|0", and the next call gives "|1". Without a '|', IndexOf returns -1 and
            // the first character is checked instead.
            if (temp.Substring(temp.IndexOf('|') + 1,1)=="1")
            {
                lvSectionList.JumpToHeader = sectionname + "|0";
            }
            else
            {
                lvSectionList.JumpToHeader = sectionname + "|1";
            }
        }

        public async System.Threading.Tasks.Task UpdateListReload()
        {
            await ViewModel.LoadDrugSummarySectionsHtml();
        }


        private void SetToolbar()
        {
            // Guards against adding the items twice; compare mode gets no toolbar items.
            if (ToolbarItems.Count > 0) return;
            if (ViewModel.IsCompareMode) return;
            ToolbarItems.Add(new ToolbarItem("sort", null, OnToolbarItemSortClicked, 0, 0));
            // Only Android gets the overflow icon; other platforms show the text "action".
            ToolbarItems.Add((Device.RuntimePlatform == "Android") ?
                new ToolbarItem("action", "iconOverflow.png", OnStandardToolbarItemActionClicked, 0, 0) :
                new ToolbarItem("action", null, OnStandardToolbarItemActionClicked, 0, 0));
        }

        private async void OnToolbarItemSortClicked()
        {
            await Navigation.PushAsync(new DrugSummarySectionView(ViewModel.DrugSummaryItem));
        }

        public async void OnStandardToolbarItemActionClicked()
        {
            const string saveDrug = "Save this Drug";
            const string shareDrug = "Share this Summary";
            var options = new string[] { saveDrug, shareDrug };
            var action = await DisplayActionSheet(null, "Cancel", null, options);

            switch (action)
            {
                case saveDrug:
                    // The limit is checked before saving: at or above AppSettings.SavedDrugsLimit
                    // the user is told and nothing is saved.
                    if (await App.UserDataAccess.GetSavedDrugCountAsync() >= AppSettings.SavedDrugsLimit)
                    {
                        await DisplayAlert(saveDrug, $"You have reached the maximum of {AppSettings.SavedDrugsLimit} drugs in My Saved Drugs. You can manage your saved drugs profile in Settings.", "OK");
                        break;
                    }

                    // The save event is tracked before the insert, so it is recorded even when the
                    // drug turns out to be already saved.
                    await App.Tracking.TrackEventAsync(new SaveDrugSummaryEvent(ViewModel.DrugSummaryItem));
                    var insert = await App.UserDataAccess.AddSavedDrugAsync(ViewModel.DrugSummaryItem.DrugSummaryId);
                    // An insert count below 1 is treated as the drug already being in the saved
                    // list.
                    if (insert < 1)
                    {
                        await DisplayAlert(saveDrug, "This drug is already in My Saved Drugs list.", "OK");
                        break;
                    }
                    // Tells listeners that the saved list gained an item; this is sent only after
                    // a successful insert.
                    MessagingCenter.Send(MessageSender.GetInstance(), "SavedItemsChanged", "add");
                    break;
                case shareDrug:
                    // The share link is built from the drug label id, not the drug summary id.
                    var id = ViewModel.DrugLabelId.ToString();
                    var subject = $"mobileRENTAREL: {ViewModel.MonographName}";
                    var body = $@"You may be interested in the following drug information:<br/><br/><a href='http://www.drugref.example/drug-summary/?cid=mobileRENTAREL&druglabelid={id}'>http://www.drugref.example/drug-summary/?cid=mobileRENTAREL&druglabelid={id}</a><br/><br/>Sent using the <i>mobile</i>RENTAREL app<br/><br/><a href='http://www.drugref.example/getmobile/'>Learn more</a> about the free mobileRENTAREL app. Versions available for iPhone&reg;, iPad&reg; and Android&trade; devices.<br/><br/><br/>";
                    var mailService = DependencyService.Get<ISendMailService>();
                    // Without a mail service the handler returns without showing anything, and no
                    // share event is tracked.
                    if (mailService == null) return;
                    mailService.ShowDraft(subject, body, true, string.Empty, null);
                    await App.Tracking.TrackEventAsync(new ShareDrugSummaryEvent(ViewModel.DrugSummaryItem));
                    break;
            }
        }
    }
}
