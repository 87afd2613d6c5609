/*
 * Shows a modal list of drug colors from the shared PillIdViewModel and writes the tapped color
 * back to that view model before closing. The list starts empty in the constructor and is filled
 * from PillLookupInfo.DrugColorList each time the page appears. Taps are ignored while the view
 * model or the page itself is busy.
 */
using System;
using ValroNix.Core.Areas.Tools.ViewModels;
using ValroNix.Api.ServiceContract.Portable.Mobile.Info;
using Xamarin.Forms;

namespace ValroNix.Core.Areas.Tools.Views
{
	public partial class DrugColorListView : ContentPage
    {
        /// <summary>
        /// True only while a tap is being handled, so a second tap during the awaited modal pop
        /// returns at once; the finally block clears it.
        /// </summary>
        private bool PageIsBusy { get; set; }
		public PillIdViewModel ViewModel
		{
			// The "as" cast gives null when BindingContext holds any other type, and the handlers
			// would then throw on ViewModel access.
			get { return BindingContext as PillIdViewModel; }
			set { BindingContext = value; }
		}
        
        public DrugColorListView(PillIdViewModel viewModel)
        {
            InitializeComponent();
            SetToolbar();
			ViewModel = viewModel;
			lstResults.ItemsSource = null;
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			// Rebinding here rather than in the constructor means the page shows whatever
			// DrugColorList holds each time it is shown.
			lstResults.ItemsSource = ViewModel.PillLookupInfo.DrugColorList;
		}

		private void SetToolbar()
		{
			// The count check keeps a second Close item from being added if this runs again.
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

           if (PageIsBusy)
		       return;

           try
           {
               PageIsBusy = true;

               if (lstResults.SelectedItem != null)
               {
                   // A direct cast throws InvalidCastException for any non-DrugColor item, and
                   // only ArgumentOutOfRangeException is caught below.
                   var c = (DrugColor)lstResults.SelectedItem;
                   ViewModel.DrugColorSelected = c;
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
