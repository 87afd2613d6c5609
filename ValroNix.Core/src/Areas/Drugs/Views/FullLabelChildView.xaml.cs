/*
 * Shows one section of a drug's full label in a web view. The constructor takes the view model
 * shared with the section list and the section's URL, then builds the web view from the view
 * model's label HTML. It uses the section URL as the base URL. While the HTML is still loading it
 * only sets a loading message, and rebuilds the view when the view model reports a change to
 * IsHtmlLoading. On iOS, each appearance runs script that scrolls to the element named after the
 * URL.
 */
using ValroNix.Core.Areas.Drugs.ViewModels;
using ValroNix.Core.Controls;
using ValroNix.Core.Utilities;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValroNix.Core.Areas.Drugs.Views
{
    public partial class FullLabelChildView : ContentPage
    {
        public FullLabelChildView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The view model is the same instance the list page loads HTML into, so loading that
        /// finishes there reaches this page through its change events.
        /// </summary>
        public FullLabelChildView(FullLabelViewModel viewModel, string url)
        {
            InitializeComponent();
            ViewModel = viewModel;
            Title = viewModel.DrugLabel.BrandName; // has to be Brand Name - set at start, otherwise it's blank
            Url = url;
            // InitializeView reads ViewModel and Url, so it must run after both are set.
            InitializeView();
        }

        private string Url { get; }

        /// <summary>
        /// Stored as the BindingContext, so setting it also runs OnBindingContextChanged; the
        /// getter yields null if the context is another type.
        /// </summary>
        public FullLabelViewModel ViewModel
        {
            get => BindingContext as FullLabelViewModel;
            set => BindingContext = value;
        }

        /// <summary>
        /// Content is replaced only when loading has finished and the HTML is not blank; otherwise
        /// the page keeps its current content.
        /// </summary>
        private void InitializeView()
        {

            if (ViewModel.IsHtmlLoading)
            {
                ViewModel.ActivityText = "Loading Content...";
            }
            else
            {
                if (!string.IsNullOrWhiteSpace(ViewModel.LabelHtml))
                {
                    // The web view gets the page's binding context, so bindings inside it resolve
                    // against the same view model.
                    var webview = new BaseUrlWebView
                    {
                        Source = new HtmlWebViewSource
                        {
                            Html = ViewModel.LabelHtml,
                            BaseUrl = Url
                        },
                        BindingContext = BindingContext
                    };
                    try
                    {
                        Content = webview;
                    }
                    catch (NullReferenceException)
                    {
                        // trying to control the navigation on Android cases this exception 
                        // seems to have no effect on the page display
                    }
                }
            }
        }

        protected override void OnAppearing()
        {
            
            // Runs only if Content is already the web view when the page appears. Example: a URL
            // of "#dosage" becomes "dosage", and the script scrolls to the first element with
            // name="dosage".
            if (Device.RuntimePlatform == Device.iOS)
            {
                var webview = Content as BaseUrlWebView;
                if (webview != null)
                {
                    // strip any # from the url
                    // on iOS # is also an indicator of whitespace so it breaks the scroll to name element
                    string newUrl = Url.Replace("#", "");
                    webview.Eval($"let element = document.getElementsByName(\"{newUrl}\")[0]; if (element) {{ element.scrollIntoView(); }}");
                }
            }
            base.OnAppearing();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // The name match ignores case, and any change of IsHtmlLoading, either way, reruns
            // InitializeView so the web view replaces the loading state once HTML arrives.
            ViewModel.PropertyChanged += ((sender, e) =>
            {
                if (string.Compare(e.PropertyName, "IsHtmlLoading", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    InitializeView();
                }
            });
        }
    }
}
