/*
 * Modal page that lists compare groups from a CompareLandingViewModel and, when one is tapped,
 * loads that group's items into the view model, records a tracking event with those items and the
 * group name, and closes itself. The view-model constructor binds the model, fills the list and
 * adds a Cancel button. While visible, the page refreshes the list on each "CompareGroupsChanged"
 * message. A PageIsBusy flag keeps a refresh and a tap from running at the same time.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using ValroNix.Core.Areas.Compare.ViewModels;
using ValroNix.Core.Data.Models.UserInfo.Db;
using ValroNix.Core.Tracking.Events;
using ValroNix.Core.Tracking.Events.Compare;
using ValroNix.Core.Tracking.Interfaces;
using ValroNix.Core.Utilities;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValroNix.Core.Areas.Compare.Views
{
    /// <remarks>
    /// This page expects if it's BindingContext is set that it will contain a <see cref="CompareLandingViewModel"/>.
    /// </remarks>
    public partial class CompareGroupLoadView : ContentPage, ITrackingModalPage, ITrackingPage
    {
        public CompareGroupLoadView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so the XAML controls exist before
        /// InitializeView uses them.
        /// </summary>
        public CompareGroupLoadView(CompareLandingViewModel viewModel) : this()
        {
            this.ViewModel = viewModel;

            this.InitializeView();
            this.SetToolbar();
        }        

        public CompareLandingViewModel ViewModel
        {
            get => this.BindingContext as CompareLandingViewModel;
            set => this.BindingContext = value;
        }

        private bool PageIsBusy { get; set; }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            MessagingCenter.Subscribe<MessageSender, string>(this, "CompareGroupsChanged", (sender, args) =>
            {
                this.InitializeView();
            });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Unsubscribing here means refresh messages only reach the page while it is on screen.
            MessagingCenter.Unsubscribe<MessageSender, string>(this, "CompareGroupsChanged");
        }

        private void SetToolbar()
        {
            // Adds Cancel only when the toolbar is empty, so a repeat call does not add a second
            // button.
            if (this.ToolbarItems.Count == 0)
            {
                this.ToolbarItems.Add(new ToolbarItem("Cancel", null, async () =>
                {
                    await this.DismissPage();
                }, ToolbarItemOrder.Default, 0));
            }
        }

        private void InitializeView()
        {
            if (this.PageIsBusy) return;

            try
            {
                this.PageIsBusy = true;

                lblMessage.Text = "";
                lstCompareGroups.ItemsSource = this.ViewModel.ComparListGrouped;
                // The list is bound to the grouped collection, but emptiness is judged from
                // CompareGroups: with zero groups the message shows and the list hides.
                if (this.ViewModel.CompareGroups.Count == 0)
                    lblMessage.Text = string.Format("There are no {0} available.", "Compare Groups");
                lstCompareGroups.IsVisible = (this.ViewModel.CompareGroups.Count > 0);
                lblMessage.IsVisible = (lblMessage.Text.Length > 0);
            }
            finally
            {
                this.PageIsBusy = false;
            }
        }

        protected async void OnListItemTapped(object sender, EventArgs args)
        {
            if (lstCompareGroups.SelectedItem == null || this.PageIsBusy) return;
            try
            {
                this.PageIsBusy = true;
                var compareGroup = (DbDrugCompareGroup)lstCompareGroups.SelectedItem;
                // Returning here still runs the finally block, so the busy flag is cleared.
                if (!compareGroup.Id.HasValue) return;
                await this.ViewModel.LoadCompareItems(compareGroup.Id.Value);
                // Items are loaded before tracking so the event carries the loaded group's items.
                await App.Tracking.TrackEventAsync(new CompareGroupLoadedEvent(this.ViewModel.CompareItems.ToList(), compareGroup.Name));
                await this.DismissPage();
            }
            finally
            {
                this.PageIsBusy = false;
            }
        }

        #region ITrackingPage implementation
        public TrackingEvent GetPageViewEvent()
        {
            return new CompareGroupLoadViewEvent();
        }
        #endregion

        #region ITrackingModalPage implementation
        public Action<Page> Dismissed { get; set; }

        public async Task DismissPage()
        {
            // The callback runs before the pop, and any exception from PopModalAsync is discarded.
            Dismissed?.Invoke(this);
            try
            {
                await this.Navigation.PopModalAsync(true);
            }
            catch (Exception) { }
        }
        #endregion
    }
}
