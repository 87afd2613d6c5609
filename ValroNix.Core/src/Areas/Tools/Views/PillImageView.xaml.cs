/*
 * Shows one pill's name, image and company taken from a DrugIdentifier, with a Close toolbar item
 * that dismisses the page when it was pushed modally.
 */
using ValroNix.Api.ServiceContract.Portable.Mobile.Info;
using ValroNix.Core.Areas.Tools.ViewModels;
using Xamarin.Forms;

namespace ValroNix.Core.Areas.Tools.Views
{
    public partial class PillImageView : ContentPage
    {
        /// <summary>
        /// This constructor only loads the XAML and adds no Close item.
        /// </summary>
        public PillImageView()
        {
            InitializeComponent();
        }

        public PillImageView(DrugIdentifier item)
        {
            InitializeComponent();

            SetToolbar();

            pillName.Text = item.ProductName;
            pillImage.Source = item.ProductImageName;
            companyName.Text = item.CompanyName;
        }

        public PillImageViewModel ViewModel
        {
            get => BindingContext as PillImageViewModel;
            set => BindingContext = value;
        }

        void SetToolbar()
        {
            // Adds Close only when no toolbar items exist yet, so the item is never duplicated.
            if (ToolbarItems.Count == 0)
            {
                // Pops the modal stack with animation.
                var toolbarItemClose = new ToolbarItem("Close", null, async () => { await Navigation.PopModalAsync(true); });

                ToolbarItems.Add(toolbarItemClose);
            }
        }
    }
}
