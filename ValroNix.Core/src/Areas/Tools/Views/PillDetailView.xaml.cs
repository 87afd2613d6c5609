/*
 * Builds a scrollable page of pill search results and opens a full-size image of any result in a
 * modal when it is tapped. The public constructor hands its search criteria and products to a
 * PillIdDetailViewModel, then reads the view model's ProductList and adds one tappable row per
 * product, each followed by a divider, to the XAML-declared MainStack. Every row carries its
 * product's name, company and full-size image name, so the shared tap handler can rebuild the
 * product from the tapped row and push a PillImageView. GetPageViewEvent reports the criteria and
 * result count for tracking.
 */
using System;
using System.Collections.Generic;
using ValroNix.Api.ServiceContract.Portable.Mobile.Info;
using ValroNix.Core.Areas.Tools.ViewModels;
using ValroNix.Core.Controls;
using ValroNix.Core.Tracking.Events;
using ValroNix.Core.Tracking.Events.Tools;
using ValroNix.Core.Tracking.Interfaces;
using Xamarin.Forms;

namespace ValroNix.Core.Areas.Tools.Views
{
    public partial class PillDetailView : ContentPage, ITrackingPage
    {
        /// <summary>
        /// Only loads the XAML; the public constructor chains here so that MainStack and PillScroll
        /// exist before rows are added.
        /// </summary>
        protected PillDetailView()
        {
            InitializeComponent();
        }

        public PillDetailView(string imprint1, string imprint2, DrugColor drugColor, DrugShape drugShape, DrugScoring drugScoring, List<DrugIdentifier> products) : this()
        {
            // The setter stores the view model as BindingContext, and ProductList is then read
            // back through the getter.
            ViewModel = new PillIdDetailViewModel(imprint1, imprint2, drugColor, drugShape, drugScoring, products);

            // One recognizer is shared by every row; the handler tells rows apart by its sender.
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += OnTapGestureRecognizerTapped;

            tapGestureRecognizer.NumberOfTapsRequired = 1;

            foreach (var item in ViewModel.ProductList)
            {
                var pillImage = new Image { Source = item.ProductImageThumbNailName, HeightRequest = 90, WidthRequest = 90 };

                var activityIndicator = new ActivityIndicator();
                activityIndicator.SetDynamicResource(StyleProperty, "ActivityIndicatorStyle");
                // The binding source is the image itself, so "IsLoading" refers to the Image's own
                // loading state and the spinner shows only while that thumbnail loads.
                activityIndicator.BindingContext = pillImage;

                activityIndicator.SetBinding(IsVisibleProperty, "IsLoading");
                activityIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsLoading");

                var nameLabel = new Label
                {
                    Text = item.ProductName,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    VerticalTextAlignment = TextAlignment.Center,
                };

                var companyLabel = new Label { Text = item.CompanyName, LineBreakMode = LineBreakMode.TailTruncation, VerticalTextAlignment = TextAlignment.Center };
                companyLabel.SetDynamicResource(StyleProperty, "DrugSummaryHeaderGenericNameStyle");

                var offmarketLabel = new Label { Text = item.OffMarket, LineBreakMode = LineBreakMode.TailTruncation, VerticalTextAlignment = TextAlignment.Center };
                offmarketLabel.SetDynamicResource(StyleProperty, "OffMarketTextStyle");

                var pillStack = new PillStack { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.StartAndExpand, Padding = new Thickness(0, 10, 0, 5), Children = { nameLabel, companyLabel, offmarketLabel }, CompanyName = item.CompanyName, OffMarket = item.OffMarket };

                // The outer row carries the full-size image name rather than the thumbnail, and it
                // is the only element the recognizer is attached to, so these values are what the
                // tap handler receives.
                var stack = new PillStack { Orientation = StackOrientation.Vertical, Children = { pillImage, activityIndicator, pillStack }, ProductImageSource = item.ProductImageName, ProductName = item.ProductName, CompanyName = item.CompanyName };

                stack.GestureRecognizers.Add(tapGestureRecognizer);

                MainStack.Children.Add(stack);

                // A divider follows every row, including the last.
                BoxView divider = new BoxView { Color = Color.Gray, HeightRequest = 1, Opacity = 0.2 };

                MainStack.Children.Add(divider);
            }

            PillScroll.Content = MainStack;
            Content = PillScroll;

        }

        /// <summary>
        /// Holds the modal page pushed by the most recent tap.
        /// </summary>
        public NavigationPage PillImagePage { get; private set; }

        public PillIdDetailViewModel ViewModel
        {
            get => BindingContext as PillIdDetailViewModel;
            set => BindingContext = value;
        }

        public TrackingEvent GetPageViewEvent()
        {
            // ViewModel is null when BindingContext is not a PillIdDetailViewModel, for example
            // after the protected constructor alone.
            if (ViewModel != null)
            {
                return new PillIdDetailViewEvent(ViewModel.Imprint1, ViewModel.Imprint2, ViewModel.DrugColor.ColorName, ViewModel.DrugShape.ShapeName, ViewModel.DrugScoring.ScoringName, ViewModel.ResultCount);
            }

            return null;
        }

        async void OnTapGestureRecognizerTapped(object sender, EventArgs args)
        {
            // Sender is the outer row stack that the shared recognizer was attached to.
            var pillStack = sender as PillStack;
            if (pillStack == null)
            {
                return;
            }

            // Only the three values stored on the row are carried over; other product fields stay
            // at their defaults.
            var item = new DrugIdentifier
            {
                ProductName = pillStack.ProductName,
                ProductImageName = pillStack.ProductImageSource,
                CompanyName = pillStack.CompanyName
            };

            // Wrapping in a NavigationPage gives the modal a navigation bar where PillImageView's
            // Close toolbar item can appear.
            PillImagePage = new NavigationPage(new PillImageView(item));
            PillImagePage.SetDynamicResource(StyleProperty, "NavigationBarStyle");

            await Navigation.PushModalAsync(PillImagePage);
        }
    }
}
