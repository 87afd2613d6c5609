/*
 * Lists the sections of one drug label and opens a section page when one is tapped. The
 * constructor creates a FullLabelViewModel, loads and binds the sections, then loads the label
 * HTML. A tap is tracked and the network is checked. The HTML is loaded if still blank, with
 * logout when credentials are invalid. The view model is then passed, with the section URL, to
 * FullLabelChildView. PageIsBusy drops taps while one is being handled.
 */
using System;
using Acr.UserDialogs;
using ValroNix.Core.Areas.Drugs.ViewModels;
using ValroNix.Core.Data.Models;
using ValroNix.Core.Data.Models.Common.Interfaces;
using ValroNix.Core.Data.Models.RentarelNet.Db;
using ValroNix.Core.Utilities;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ValroNix.Core.Tracking.Events.Drugs;
using ValroNix.Core.Tracking.Events;
using ValroNix.Core.Tracking.Interfaces;

namespace ValroNix.Core.Areas.Drugs.Views
{
	public partial class FullLabelListView : ContentPage, ITrackingPage
    {
	    public FullLabelListView ()
	    {
		    InitializeComponent();
	    }

	    public FullLabelListView(IDrugSummaryInfo drugSummary, IDrugLabel drugLabel)
		    : this()
	    {
		    ViewModel = new FullLabelViewModel(drugSummary, drugLabel);
		    InitializeView();
	    }

	    public FullLabelViewModel ViewModel
	    {
		    get => BindingContext as FullLabelViewModel;
		    set => BindingContext = value;
		}

	    /// <summary>
	    /// Without a drug summary no page view event is built and null is returned.
	    /// </summary>
	    public TrackingEvent GetPageViewEvent()
	    {
		    return ViewModel.DrugSummary != null 
				? new FullLabelViewEvent(ViewModel.DrugSummary, ViewModel.DrugLabel) 
				: null;
	    }

	    /// <summary>
	    /// async void, so the constructor does not wait; sections are bound before HTML loading
	    /// starts, letting the list show while the HTML loads.
	    /// </summary>
	    public async void InitializeView()
	    {
		    await ViewModel.LoadSections();
		    LabelListView.ItemsSource = ViewModel.LabelSections;
		    await ViewModel.LoadHtml();
	    }

	    public async void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
	    {
			// A null item arrives when the selection is cleared further down.
			if (e.SelectedItem == null || PageIsBusy)
		    {
			    return;
		    }

		    try
		    {
			    PageIsBusy = true;

				// This return and the later ones still pass through finally, so PageIsBusy is
				// reset.
				if (!(e.SelectedItem is DbFullLabelSection section))
				{
					return;
				}

				await App.Tracking.TrackEventAsync(new FullLabelSectionTappedEvent(ViewModel.DrugSummary, ViewModel.DrugLabel, section.Name));
				var isAvailable = await NetworkHelper.IsNetworkAvailable("Full Label");
				// Offline, nothing opens and the selection is left in place.
				if (!isAvailable)
				{
					return;
				}

				((ListView)sender).SelectedItem = null;
				// The HTML covers the whole label and is shared by all sections, so it is fetched
				// here only when it is still blank.
				if (string.IsNullOrWhiteSpace(ViewModel.LabelHtml))
			    {
				    if (App.RentarelClient.HasInvalidCredentials())
				    {
					    await UserDialogs.Instance.AlertAsync("Your credentials are out of date.  Please log in again.",
						    "Error connecting to service");
					    App.Logout();
					    return;
				    }

				    await ViewModel.LoadHtml();
				    // The alert shows only when loading ended with no HTML; a load still running
				    // falls through to the push below.
				    if (string.IsNullOrWhiteSpace(ViewModel.LabelHtml) && !ViewModel.IsHtmlLoading)
				    {

					    await DisplayAlert("Error", "Content is not available.", "OK");
				    }
			    }

			    // Still loading?
			    if (!string.IsNullOrWhiteSpace(ViewModel.LabelHtml) || ViewModel.IsHtmlLoading)
			    {
				    // Pushed even while loading, since the child page builds its web view when
				    // IsHtmlLoading changes.
				    await Navigation.PushAsync(new FullLabelChildView(ViewModel, section.Url));
			    }
		    }
		    finally
		    {
			    PageIsBusy = false;
			}
	    }

	    private bool PageIsBusy { get; set; }
	}
}
