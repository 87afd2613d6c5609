/*
 * Shows a modal list of drug scoring options from PillIdViewModel and stores the tapped one in
 * DrugScoringSelected before closing. Unlike the color and shape lists, the items are bound once
 * in the constructor, so a PillLookupInfo or DrugScoringList replaced later is not shown. Tap
 * handling ignores taps while the view model or the page is busy.
 */
using System;
using ValroNix.Core.Areas.Tools.ViewModels;
using ValroNix.Api.ServiceContract.Portable.Mobile.Info;
using Xamarin.Forms;

namespace ValroNix.Core.Areas.Tools.Views
{
	public partial class DrugScoringListView : ContentPage
    {
        private bool PageIsBusy { get; set; }
		public PillIdViewModel ViewModel
		{
			get { return BindingContext as PillIdViewModel; }
			set { BindingContext = value; }
		}
        
        public DrugScoringListView(PillIdViewModel viewModel)
        {
            InitializeComponent();
            SetToolbar();
            ViewModel = viewModel;
			// ViewModel must be assigned first because its getter reads BindingContext, and a null
			// viewModel throws here.
			lstResults.ItemsSource = ViewModel.PillLookupInfo.DrugScoringList;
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

           // This flag stops reentry while PopModalAsync is awaited, and the finally block resets
           // it.
           if (PageIsBusy)
		       return;

           try
           {
               PageIsBusy = true;

               if (lstResults.SelectedItem != null)
               {
                   // Any item that is not a DrugScoring throws InvalidCastException, which the
                   // catch below does not handle.
                   var c = (DrugScoring)lstResults.SelectedItem;
                   ViewModel.DrugScoringSelected = c;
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
