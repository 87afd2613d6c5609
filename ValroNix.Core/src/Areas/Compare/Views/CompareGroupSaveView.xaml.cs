/*
 * Modal page that saves the current comparison items as a named group in user data. The
 * constructor that takes a CompareLandingViewModel makes it the binding context, hides the message
 * label and adds a Cancel toolbar item. On save, the name comes from the entry cell or is built
 * from the first and last item names. It is checked against existing groups with a confirm prompt,
 * tracked, and stored, and the item ids are written under the new group id before a
 * CompareGroupsChanged message goes out. Both the save and the cancel paths end in DismissPage.
 */
using ValroNix.Core.Areas.Compare.ViewModels;
using ValroNix.Core.Data.Models.UserInfo.Db;
using ValroNix.Core.Tracking.Events;
using ValroNix.Core.Tracking.Events.Compare;
using ValroNix.Core.Tracking.Interfaces;
using ValroNix.Core.Utilities;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using ValroNix.Core.Data.Models.Common.Interfaces;

namespace ValroNix.Core.Areas.Compare.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CompareGroupSaveView : ContentPage, ITrackingModalPage
    {
        #region Constructor

        public CompareGroupSaveView()
        {
            InitializeComponent();
        }

        public CompareGroupSaveView(CompareLandingViewModel viewModel) : this()
        {
            ViewModel = viewModel;
            InitializeView();
            SetToolbar();
        }

        #endregion

        #region Properties

        public CompareLandingViewModel ViewModel
        {
            get { return this.BindingContext as CompareLandingViewModel; }
            set { this.BindingContext = value; }
        }

        #endregion

        private void SetToolbar()
        {
            // Guard so that calling this again does not add a second Cancel item.
            if (ToolbarItems.Count > 0)
            {
                return;
            }

            ToolbarItems.Add(new ToolbarItem("Cancel", null, async () =>
            {
                await DismissPage();

            }, ToolbarItemOrder.Default, 0));
        }

        private void InitializeView()
        {
            lblMessage.Text = "";
            // The text was just emptied, so the label always starts hidden.
            lblMessage.IsVisible = lblMessage.Text.Length > 0;
        }

        private async void OnSaveClicked(object sender, EventArgs args)
        {
            DbDrugCompareGroup saveInfo = new DbDrugCompareGroup();
            // Ids are captured before any await, so they reflect the items at the moment Save was
            // tapped.
            List<int> compareItems = ViewModel.CompareItems.Select(item => item.DrugSummaryId).ToList();
			
            // An empty or whitespace-only entry falls back to the generated name; otherwise the
            // typed name is used trimmed.
            saveInfo.Name = !string.IsNullOrWhiteSpace(cellGroupName.Text) ? cellGroupName.Text.Trim() ?? "" : GetDefaultGroupName();
            var existingGroup = await App.UserDataAccess.GetGroupByNameAsync(saveInfo.Name);
            if (existingGroup != null)
            {
                var result = await UserDialogs.Instance.ConfirmAsync("List name already exists.");
                // Declining stops the save; confirming carries on with the same name.
                if (!result)
                {
                    return;
                }
            }

            var compareList = ViewModel.CompareItems.ToList();
            // The event is tracked before the save, so it is recorded even when SaveGroupAsync
            // returns null.
            await App.Tracking.TrackEventAsync(new CompareGroupSavedEvent(compareList, saveInfo.Name));
            
            saveInfo = await App.UserDataAccess.SaveGroupAsync(saveInfo);
            // Items are written only when the stored group came back with an Id, since they are
            // keyed by that Id.
            if (saveInfo != null && saveInfo.Id.HasValue)
            {
                await App.UserDataAccess.CompareMethods.SaveItemsAsync(saveInfo.Id.Value, compareItems);
                MessageSender.GetInstance().Send(nameof(MessageEnum.CompareGroupsChanged), "item saved");
            }

            // Runs whether or not the save produced an Id.
            await ViewModel.Initialize();
            await DismissPage();
        }

        /// <summary>
        /// Needs at least one compare item, because First and Last throw on an empty list. Items
        /// "A", "B", "C" give "Group [A ... C]", and a single item "A" gives "Group [A ... A]".
        /// </summary>
        private string GetDefaultGroupName()
        {
            string result = "Group [";
            result += ViewModel.CompareItems.First().MonographName;
            result += " ... ";
            result += ViewModel.CompareItems.Last().MonographName;
            result += "]";
            return result;
        }


        #region Tracking

        public TrackingEvent GetPageViewEvent()
        {
            return new CompareGroupSaveViewEvent();
        }

        #endregion

        #region Page Control

        public Action<Page> Dismissed { get; set; }

        public async Task DismissPage()
        {
            // The callback runs before the pop, while this page is still on the modal stack.
            Dismissed?.Invoke(this);

            await Navigation.PopModalAsync(true);
        }

        #endregion
    }
}
