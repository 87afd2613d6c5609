/*
 * Shows a modal list of drug shapes taken from the shared PillIdViewModel and sets
 * DrugShapeSelected to the tapped shape, then pops itself. Items are bound on each appearance
 * rather than at construction. A page flag and the view model's IsBusy together block overlapping
 * taps. ArgumentOutOfRangeException from selection or navigation is swallowed.
 */
using System;
using ValroNix.Core.Areas.Tools.ViewModels;
using ValroNix.Api.ServiceContract.Portable.Mobile.Info;
using Xamarin.Forms;

namespace ValroNix.Core.Areas.Tools.Views
{
	public partial class DrugShapeListView : ContentPage
    {
        private bool PageIsBusy { get; set; }
		public PillIdViewModel ViewModel
		{
			get { return BindingContext as PillIdViewModel; }
			set { BindingContext = value; }
		}
        
        public DrugShapeListView(PillIdViewModel viewModel)
        {
            InitializeComponent();
            SetToolbar();
			ViewModel = viewModel;
			// Cleared here and filled in OnAppearing, so nothing is bound until the page is shown.
			lstResults.ItemsSource = null;
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			// Reads DrugShapeList fresh on each appearance, so a replaced list is picked up the
			// next time the page is shown.
			lstResults.ItemsSource = ViewModel.PillLookupInfo.DrugShapeList;
		}

		private void SetToolbar()
		{
			if (ToolbarItems.Count == 0)
			{
				ToolbarItems.Add(new ToolbarItem("Close", null, async () =>
                {
                    await Navigation.PopModalAsync(true);
                }));
			}
		}

	    async void OnListResultsItemTapped(object sender, EventArgs args)
       {
	       if (ViewModel.IsBusy)
		       return;

           // Set for the length of one tap, so a second tap during the modal pop does nothing.
           if (PageIsBusy)
		       return;

           try
           {
               PageIsBusy = true;

               if (lstResults.SelectedItem != null)
               {
                   // Only DrugShape items cast cleanly, and anything else throws past the catch
                   // below.
                   var c = (DrugShape)lstResults.SelectedItem;
                   ViewModel.DrugShapeSelected = c;
                   await Navigation.PopModalAsync(true);
               }
           }
           catch (ArgumentOutOfRangeException)
           {
               // ignore this
           }
           finally
           {
               PageIsBusy = false;
           }
       }
	}
}
