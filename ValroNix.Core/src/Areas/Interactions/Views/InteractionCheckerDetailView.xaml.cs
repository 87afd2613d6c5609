/*
 * Shows drug–drug interaction results grouped by severity, built from a GetInteractionResponse and
 * the searched drugs. The view model builds the groups, and the page binds them, sets a singular
 * or plural header from InteractionsCount, and reports a page-view event with the drugs and count.
 * Tapping a row's arrow or its grid flips IsExpanded on the matching item through ToggleRow. On
 * iOS the item is read from a Button's CommandParameter, and on other platforms from an Image's
 * BindingContext.
 */
namespace ValroNix.Core.Areas.Interactions.Views
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Data.Models.Common;
    using ValroNix.Core.Areas.Interactions.ViewModels;
    using ValroNix.Core.Models;
    using ValroNix.Core.Tracking.Events;
    using ValroNix.Core.Tracking.Events.Interactions;
    using ValroNix.Api.ServiceContract.Portable.Mobile.RequestResponse;
    using Tracking.Interfaces;
    using Utilities;
    using Xamarin.Forms;

    public partial class InteractionCheckerDetailView: ContentPage, ITrackingPage
    {
        public InteractionCheckerDetailView()
            {
                this.InitializeComponent();
                this.ViewModel = new InteractionCheckDetailViewModel();
            }

            /// <summary>
            /// Chains to the parameterless constructor so the view model exists before Initialize
            /// runs. Example: a count of 1 gives "1 INTERACTION FOUND", and 0 or 3 gives "0
            /// INTERACTIONS FOUND" or "3 INTERACTIONS FOUND".
            /// </summary>
            public InteractionCheckerDetailView(GetInteractionResponse interactionResult, List<InteractionDrugSearchInfo> interactionsSearchDrugs) : this()
            {
                this.ViewModel.Initialize(interactionResult, interactionsSearchDrugs);
                this.lvInteractionResult.ItemsSource = this.ViewModel.DrugDrugInteractionGrouped;
                if(this.ViewModel.InteractionsCount == 1)
                {
                    this.lblHeader.Text = this.ViewModel.InteractionsCount.ToString() + " INTERACTION FOUND";
                }
                else
                {
                    this.lblHeader.Text = this.ViewModel.InteractionsCount.ToString() + " INTERACTIONS FOUND";
                }
            }


        public InteractionCheckDetailViewModel ViewModel
            {
                get { return this.BindingContext as InteractionCheckDetailViewModel; }
                set { this.BindingContext = value; }
            }

            public TrackingEvent GetPageViewEvent()
            {
                return new InteractionsCheckerDetailViewEvent(ViewModel.InteractionsSearchDrugs, ViewModel.InteractionsCount);
            }

            /// <summary>
            /// The cast depends on the platform's row template: a Button on iOS and an Image
            /// elsewhere, each carrying the row's model.
            /// </summary>
            private void OnArrowButtonClicked(object sender, EventArgs EventArgs)
            {
                DrugDrugInteractionModel toggleItem;
                if (App.OnIOS)
                {
                    var button = (Button)sender;
                    toggleItem = (DrugDrugInteractionModel)button.CommandParameter;
                }
                else
                {
                    var button = (Image)sender;
                    toggleItem = ((DrugDrugInteractionModel) button.BindingContext);
                }

                ToggleRow(toggleItem);
            }

            /// <summary>
            /// Finds the first Button (iOS) or Image (other platforms) inside the tapped grid. If
            /// there is none, toggleItem stays null when it reaches ToggleRow.
            /// </summary>
            private void OnTapGestureRecognizerTapped(object sender, EventArgs args)
            {
                DrugDrugInteractionModel toggleItem = null;
                if (App.OnIOS)
                {
                    var grid = (Grid) sender;
                    var button = grid.Children.FirstOrDefault(x => x is Button) as Button;
                    if (button != null)
                    {
                        toggleItem = (DrugDrugInteractionModel)button.CommandParameter;
                    }
                }
                else
                {
                    var grid = (Grid)sender;
                    var image = grid.Children.FirstOrDefault(x => x is Image) as Image;
                    if (image != null)
                    {
                        toggleItem = (DrugDrugInteractionModel)image.BindingContext;
                    }
                }

                ToggleRow(toggleItem);
            }

            /// <summary>
            /// Finds the group whose key equals the item's SeverityDescription, then the entry with
            /// the same ProductAId and ProductBId. It sets that entry's IsExpanded to the inverse
            /// of the tapped item's state.
            /// </summary>
            private void ToggleRow(DrugDrugInteractionModel toggleItem)
            {
                ViewModel.ToggledGroup = ViewModel.DrugDrugInteractionGrouped.FirstOrDefault(x => x.Key == toggleItem.SeverityDescription);
                ViewModel.ToggledItem = ViewModel.ToggledGroup.FirstOrDefault(y => y.ProductAId == toggleItem.ProductAId && y.ProductBId == toggleItem.ProductBId);
                ViewModel.ToggledItem.IsExpanded = !toggleItem.IsExpanded;

                // Rebinding the grouped source makes the list rebuild its rows so the new
                // expansion state is laid out.
                this.lvInteractionResult.ItemsSource = null;
                this.lvInteractionResult.ItemsSource = this.ViewModel.DrugDrugInteractionGrouped;

                // On Android the toggled row is scrolled to the top of the list, with animation.
                if (App.OnAndroid)
                {
                    this.lvInteractionResult
                    .ScrollTo(ViewModel.ToggledItem, ViewModel.ToggledGroup, ScrollToPosition.Start, true);
                }
            }

            /// <summary>
            /// Selection is cleared right away so no row stays highlighted.
            /// </summary>
            private void OnListItemTapped(object sender, EventArgs args)
            {
                if(this.lvInteractionResult.SelectedItem != null)
                {
                    this.lvInteractionResult.SelectedItem = null;
                }

            }

    }
}
